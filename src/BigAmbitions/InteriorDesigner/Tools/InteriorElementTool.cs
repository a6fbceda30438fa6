/*
 * Previews, prices and applies a chosen material preset and color to single material slots of
 * interior elements as the pointer moves and clicks. ProcessAction routes input: a hover paints a
 * preview on the slot under the pointer, a press starts an action, and the release turns the
 * changed slots into one revertible action that keeps their old values. Individual mode adds each
 * slot dragged over, Neighbors mode paints the floor elements inside the box between the pressed
 * and the current element, and group painting (special behavior held) flood-fills connected slots
 * with the same preset, color and facing. The chosen slots live in four parallel lists that share
 * one index, and costs come from CalculateInteriorElementChangePrice.
 */
namespace BigAmbitions.InteriorDesigner.Tools
{
    using System;
    using System.Linq;
    using System.Collections.Generic;
    using System.Runtime.CompilerServices;
    using UnityEngine;
    using InteriorElements;

    public class InteriorElementTool : IInteriorDesignerTool
    {
        // The bounds tolerance is required to account for miscalculations of bounds without the tolerance (mainly an issue with stairs)
        private const float BoundsTolerance = 0.01f;

        /// <summary>
        /// Static, so every tool instance shares it. Null means no preset is chosen, and
        /// ProcessAction then ignores all input; OnToolDeselected sets it back to null.
        /// </summary>
        public static string selectedPresetId;
        public static int selectedPresetColorIndex;

        /// <summary>
        /// Chooses how a press and drag picks slots: Individual or Neighbors. Group painting
        /// through _isPaintingInGroup overrides it on press.
        /// </summary>
        public PaintMode paintMode;

        public static Action onToolStart;
        public static Action onToolStop;
        public static Action onHoverElement;
        public static Action onUnHoverElement;
        public static Action<bool> disableHighlights;

        public static Action<string, int> selectButtonByPresetId;
        public static Func<bool> isInWarehouse;

        /// <summary>
        /// Returns the element id and material index under the pointer. A null id or an index of -1
        /// means nothing paintable is there, and each caller treats that as no hit.
        /// </summary>
        public Func<(string interiorElementId, int materialIndex)> getInteriorElementClicked;
        public Action onInteriorElementMaterialChanged;
        /// <summary>
        /// Picks the pricing rule in CalculateInteriorElementChangePrice: a price difference
        /// against the current material, or a difference measured against the stored original
        /// snapshot.
        /// </summary>
        public Func<bool> isBlueprintCreatorMode;

        /// <summary>
        /// True between a press that started an action and its release. It stops special-behavior
        /// toggles and new presses from changing the selection mid-drag.
        /// </summary>
        private bool _isPerformingAction;
        private bool _isPaintingInGroup;
        /// <summary>
        /// Set by HoverInteriorElement and cleared by UnHoverCurrentInteriorElement. When it is
        /// false, the next ProcessHover paints a fresh preview.
        /// </summary>
        private bool _isOverAnInteriorElement;
        private string _hoveredElementId;
        private int _hoveredElementMaterialIndex;
        /// <summary>
        /// The preset and color the hovered slot had before its preview.
        /// UnHoverCurrentInteriorElement restores them unless the slot became part of the
        /// selection.
        /// </summary>
        private string _hoveredElementPreviousPresetId;
        private int _hoveredElementPreviousPresetColorIndex;
        /// <summary>
        /// These four lists are parallel: entry i in each describes one slot (element id, material
        /// index, preset before painting, color before painting). Every add and clear touches all
        /// four together, so their counts stay equal.
        /// </summary>
        private readonly List<string> _selectedInteriorElementsIds = new();
        private readonly List<int> _selectedInteriorElementsMaterialIndices = new();
        private readonly List<string> _selectedInteriorElementsOldPresetIds = new();
        private readonly List<int> _selectedInteriorElementsOldPresetColorIndices = new();
        /// <summary>
        /// The element pressed in Neighbors mode. It stays fixed for the whole drag as one corner
        /// of the floor box.
        /// </summary>
        private string _firstInteriorElementSelected;
        /// <summary>
        /// The element that last defined the selection. Neighbors mode rebuilds only when the
        /// pointer reaches a different element, and group painting sets it to the group's start
        /// element.
        /// </summary>
        private string _lastInteriorElementSelected;
        /// <summary>
        /// Necessary for the case in which we hover a new element while still in perform action! <br/>
        /// (OnMouseDown. -> wrong element location on OnMouseDown!!!)
        /// </summary>
        private bool _isOverAnInteriorElementOnClickStart;

        /// <summary>
        /// A snapshot keyed by element id that holds each material slot's preset and color, filled
        /// by StoreOriginalInteriorElementsData. Pricing outside blueprint creator mode indexes it
        /// directly, so each element being priced must have an entry.
        /// </summary>
        static Dictionary<string, InteriorElementPresetData> OriginalInteriorElementsData = new();

        /// <summary>
        /// Required to block camera rotation and other behaviors. <br/>
        /// Whenever we try to perform an action, camera controller tries to block its behavior, but since interior element action
        /// only needs LEFT CLICK start, it doesn't block the necessary camera controller behaviors.
        /// </summary>
        public ToolInputAction OnLeftClickStart() => ToolInputAction.StartPerforming;
        /// <summary>
        /// The other input hooks map each event straight to its action. ProcessAction then decides
        /// what each action means from _isPerformingAction and paintMode.
        /// </summary>
        public ToolInputAction OnLeftClickFinish() => ToolInputAction.FinishPerforming;
        public ToolInputAction OnSpecialBehaviorStart() => ToolInputAction.StartSpecialBehavior;
        public ToolInputAction OnSpecialBehaviorFinish() => ToolInputAction.StopSpecialBehavior;
        public ToolInputAction OnHover() => ToolInputAction.Hover;

        /// <summary>
        /// Unity runs this at SubsystemRegistration when play starts. It clears the statics so
        /// values and subscribers do not carry over between play sessions when domain reload is
        /// skipped.
        /// </summary>
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        static void ResetStaticData()
        {
            OriginalInteriorElementsData.Clear();

            selectedPresetId = null;
            selectedPresetColorIndex = 0;
            onToolStart = null;
            onToolStop = null;
            onHoverElement = null;
            onUnHoverElement = null;
            disableHighlights = null;
            selectButtonByPresetId = null;
            isInWarehouse = null;
        }

        /// <summary>
        /// Returns a revertible action only for a FinishPerforming that ends an active action.
        /// Every other input returns null after changing preview state.
        /// </summary>
        public IRevertibleAction ProcessAction(ToolInputAction action)
        {
            if (selectedPresetId is null)
                return null;

            // Toggling group painting redoes the hover: the old preview and selection are
            // reverted, then ProcessHover builds the preview again under the new mode. Both
            // toggles are ignored while a drag is in progress.
            if (!_isPerformingAction && action == ToolInputAction.StartSpecialBehavior)
            {
                _isPaintingInGroup = true;
                UnHoverCurrentInteriorElement();
                ProcessHover();
            }

            if (!_isPerformingAction && action == ToolInputAction.StopSpecialBehavior)
            {
                _isPaintingInGroup = false;
                UnHoverCurrentInteriorElement();
                ProcessHover();
            }

            // A press while already performing is ignored, so a second press cannot reset the
            // selection lists mid-drag.
            if (!_isPerformingAction && action == ToolInputAction.StartPerforming)
                ProcessStartPerforming();

            if (action == ToolInputAction.Hover)
            {
                ProcessHover();

                return null;
            }

            // A FinishPerforming with no active action, such as a Neighbors press that hit
            // nothing, falls through and returns null.
            if (_isPerformingAction && action == ToolInputAction.FinishPerforming)
                return ProcessFinishPerforming();

            if (action == ToolInputAction.Stop)
                UnHoverCurrentInteriorElement();

            return null;
        }

        /// <summary>
        /// Only the Wall tool can be refused, and only when isInWarehouse reports true. A missing
        /// delegate counts as not in a warehouse.
        /// </summary>
        public bool CanUseTool(ToolName tool)
        {
            if (tool == ToolName.Wall)
            {
                if (isInWarehouse?.Invoke() ?? false)
                {
                    IInteriorDesignerTool.showErrorNotification?.Invoke("interior_designer_cannot_use_wall_tool_in_warehouse");
                    return false;
                }
            }

            return true;
        }

        private void ProcessStartPerforming()
        {
            // Keeps the hover state from the moment of the press, so BlockMouseMoveInput still
            // blocks when the pointer leaves the element during the drag.
            _isOverAnInteriorElementOnClickStart = _isOverAnInteriorElement;

            // In these modes the press only arms the action. Slots are added later by ProcessHover
            // or were already filled by the group preview.
            if (paintMode == PaintMode.Individual || _isPaintingInGroup)
            {
                _isPerformingAction = true;
                return;
            }
            
            if (paintMode == PaintMode.Neighbors)
            {
                var (interiorElementId, interiorElementMaterialIndex) = getInteriorElementClicked();

                // If the press is not on a paintable slot, _isPerformingAction stays false, so the
                // drag and the release do nothing.
                if (interiorElementId is null || interiorElementMaterialIndex == -1)
                    return;

                var materialData = InteriorElementsHelper.InteriorElementsCache[interiorElementId].materialData
                    .FirstOrDefault(x => x.materialIndex == interiorElementMaterialIndex);

                if (materialData is null)
                    return;

                // The pressed slot is entry 0 and records its pre-paint preset and color, so a
                // later revert or undo can restore it.
                _selectedInteriorElementsIds.Add(interiorElementId);
                _selectedInteriorElementsMaterialIndices.Add(interiorElementMaterialIndex);
                _selectedInteriorElementsOldPresetIds.Add(materialData.preset.uuid);
                _selectedInteriorElementsOldPresetColorIndices.Add(materialData.colorIndex);
                _firstInteriorElementSelected = interiorElementId;
                _lastInteriorElementSelected = _firstInteriorElementSelected;

                var interiorElementPreset = InteriorElementsHelper.PresetsDictionary[selectedPresetId];
                InteriorElementsHelper.InteriorElementsCache[interiorElementId].SetRenderMaterial(interiorElementPreset,
                    interiorElementMaterialIndex, selectedPresetColorIndex);
                onInteriorElementMaterialChanged();

                _isPerformingAction = true;
            }
        }

        /// <summary>
        /// Runs on every pointer move. It keeps the preview on the slot under the pointer and,
        /// during an action, grows or rebuilds the selection for the current mode.
        /// </summary>
        private void ProcessHover()
        {
            var (interiorElementId, interiorElementMaterialIndex) = getInteriorElementClicked();

            if (interiorElementId is null || interiorElementMaterialIndex == -1)
            {
                UnHoverCurrentInteriorElement();
                return;
            }

            var interiorElementMaterialData = InteriorElementsHelper.InteriorElementsCache[interiorElementId].materialData
                .FirstOrDefault(x => x.materialIndex == interiorElementMaterialIndex);

            if (interiorElementMaterialData == null)
            {
                UnHoverCurrentInteriorElement();
                return;
            }

            // Moving to another slot, even another material index on the same element, reverts the
            // old preview before the new one is painted.
            if (interiorElementId != _hoveredElementId || interiorElementMaterialIndex != _hoveredElementMaterialIndex)
                // If we are alredy hovering an interior element, we must ensure we removed the previously selected element's material first
                UnHoverCurrentInteriorElement();
            
            if (!_isOverAnInteriorElement)
                HoverInteriorElement(interiorElementId, interiorElementMaterialIndex, interiorElementMaterialData);

            // Without an active action, the hover preview is all that is needed.
            if (!_isPerformingAction)
                return;

            // The pair check keeps a slot that is dragged over twice from adding a second entry.
            // That entry would record the already-painted preset as its old value and be charged
            // again.
            if (paintMode == PaintMode.Individual)
            {
                // In individual mode, we can always still perform the action even if we pressed another interior element on mouse down
                if (!InteriorElementsContainsPair(interiorElementId, interiorElementMaterialIndex))
                {
                    _selectedInteriorElementsIds.Add(interiorElementId);
                    _selectedInteriorElementsMaterialIndices.Add(interiorElementMaterialIndex);
                    _selectedInteriorElementsOldPresetIds.Add(interiorElementMaterialData.preset.uuid);
                    _selectedInteriorElementsOldPresetColorIndices.Add(interiorElementMaterialData.colorIndex);

                    var interiorElementPreset = InteriorElementsHelper.PresetsDictionary[selectedPresetId];
                    var interiorElement = InteriorElementsHelper.InteriorElementsCache[interiorElementId];
                    interiorElement.SetRenderMaterial(interiorElementPreset, interiorElementMaterialIndex, selectedPresetColorIndex);
                    
                    onInteriorElementMaterialChanged();

                    var pricePerPiece = InteriorElementsHelper.PresetsDictionary[selectedPresetId].price;
                    
                    float cumulativeMoneyChange = 0;
                    // The total is summed again over all entries on each add, so the overlay shows
                    // the running cost of the whole drag. Slots already in the selected preset and
                    // color add nothing.
                    for (var i = 0; i < _selectedInteriorElementsIds.Count; i++)
                    {
                        if (_selectedInteriorElementsOldPresetIds[i] == selectedPresetId &&
                            _selectedInteriorElementsOldPresetColorIndices[i] == selectedPresetColorIndex)
                            continue;

                        cumulativeMoneyChange += CalculateInteriorElementChangePrice(i, pricePerPiece);
                    }

                    onHoverElement();
                    IInteriorDesignerTool.showMoneyAmountOverlay(interiorElement.transform, cumulativeMoneyChange);
                }

                return;
            }

            if (paintMode == PaintMode.Neighbors)
            {
                // In neighbors mode, we cannot do the action from another interior element than the one that was pressed
                // This is because, if we go inside an interior element that doesn't have any neighbors, we can't come out of it
                // since its the only one that can color itself. This is because coloring works from the pressed element
                if (interiorElementId == _lastInteriorElementSelected)
                    return;

                // We reset changes first
                ResetInteriorElementsToPreviousMaterials();

                _selectedInteriorElementsIds.Clear();
                _selectedInteriorElementsMaterialIndices.Clear();
                _selectedInteriorElementsOldPresetIds.Clear();
                _selectedInteriorElementsOldPresetColorIndices.Clear();

                _lastInteriorElementSelected = interiorElementId;
                
                var firstInteriorElement = InteriorElementsHelper.InteriorElementsCache[_firstInteriorElementSelected];
                var secondInteriorElement = InteriorElementsHelper.InteriorElementsCache[_lastInteriorElementSelected];
                var floorNeighbours = GetFloorElementsBetweenTwoPoints(firstInteriorElement, secondInteriorElement);
                foreach (var floorNeighbour in floorNeighbours)
                {
                    // Floor elements in the box that lack a slot with the hovered material index
                    // are left out.
                    var matchingMaterial = floorNeighbour.materialData.FirstOrDefault(x => x.materialIndex == interiorElementMaterialIndex);
                    if (matchingMaterial != null) {
                        _selectedInteriorElementsIds.Add(floorNeighbour.UUID);
                        _selectedInteriorElementsMaterialIndices.Add(interiorElementMaterialIndex);
                        _selectedInteriorElementsOldPresetIds.Add(matchingMaterial.preset.uuid);
                        _selectedInteriorElementsOldPresetColorIndices.Add(matchingMaterial.colorIndex);
                    }
                }

                var interiorElementPreset = InteriorElementsHelper.PresetsDictionary[selectedPresetId];

                float cumulativeMoneyChange = 0;
                for (var i = 0; i < _selectedInteriorElementsIds.Count; i++)
                {
                    InteriorElementsHelper.InteriorElementsCache[_selectedInteriorElementsIds[i]].SetRenderMaterial(interiorElementPreset,
                        _selectedInteriorElementsMaterialIndices[i], selectedPresetColorIndex);
                    
                    if (_selectedInteriorElementsOldPresetIds[i] == selectedPresetId &&
                        _selectedInteriorElementsOldPresetColorIndices[i] == selectedPresetColorIndex)
                        continue;

                    cumulativeMoneyChange += CalculateInteriorElementChangePrice(i, interiorElementPreset.price);
                }

                onHoverElement();
                IInteriorDesignerTool.showMoneyAmountOverlay(secondInteriorElement.transform, cumulativeMoneyChange);
                onInteriorElementMaterialChanged();
            }
        }

        /// <summary>
        /// Builds the undo record from the entries whose old preset or color differs from the
        /// selected one. It returns null when nothing would change, for example when every dragged
        /// slot already had the chosen preset and color.
        /// </summary>
        private IRevertibleAction ProcessFinishPerforming()
        {
            var pricePerPiece = InteriorElementsHelper.PresetsDictionary[selectedPresetId].price;
            float cumulativeMoneyChange = 0f;
            var anyChange = false;
            for (var i = 0; i < _selectedInteriorElementsIds.Count; i++)
            {
                if (_selectedInteriorElementsOldPresetIds[i] == selectedPresetId &&
                    _selectedInteriorElementsOldPresetColorIndices[i] == selectedPresetColorIndex)
                    continue;

                anyChange = true;
                cumulativeMoneyChange += CalculateInteriorElementChangePrice(i, pricePerPiece);
            }

            // ToArray copies the lists, so the revertible action keeps its data after the lists
            // are cleared below.
            var revertibleAction = anyChange
                ? new InteriorElementRevertibleAction(cumulativeMoneyChange, _selectedInteriorElementsIds.ToArray(),
                    _selectedInteriorElementsMaterialIndices.ToArray(), _selectedInteriorElementsOldPresetIds.ToArray(),
                    _selectedInteriorElementsOldPresetColorIndices.ToArray(), selectedPresetId, selectedPresetColorIndex)
                : null;

            // The lists are cleared before UnHoverCurrentInteriorElement runs, so its reset loop
            // finds no entries to revert.
            _selectedInteriorElementsIds.Clear();
            _selectedInteriorElementsMaterialIndices.Clear();
            _selectedInteriorElementsOldPresetIds.Clear();
            _selectedInteriorElementsOldPresetColorIndices.Clear();

            _isPerformingAction = false;
            _isOverAnInteriorElementOnClickStart = false;
            IInteriorDesignerTool.hideMoneyAmountOverlay();

            UnHoverCurrentInteriorElement();

            return revertibleAction;
        }

        /// <summary>
        /// Gives the cost of entry i. Blueprint creator mode uses new price minus current price: a
        /// current slot priced 10 changed to a preset priced 30 gives 20. Otherwise the current
        /// slot is compared with the original snapshot: a return to the original refunds the
        /// current price (current priced 10 gives -10); from an unchanged original priced 5 to a
        /// preset priced 30 the cost is 30; from a changed slot priced 10 to one priced 30 it is 30
        /// - 10 = 20.
        /// </summary>
        private float CalculateInteriorElementChangePrice(int interiorElementIndex, float pricePerPiece)
        {
            var interiorElementMaterialIndex = _selectedInteriorElementsMaterialIndices[interiorElementIndex];

            var materialData = InteriorElementsHelper.InteriorElementsCache[_selectedInteriorElementsIds[interiorElementIndex]].materialData
                .FirstOrDefault(x => x.materialIndex == interiorElementMaterialIndex);

            // A slot with no material data at this index costs nothing.
            if (materialData is null)
                return 0;
            
            if (isBlueprintCreatorMode())
            {
                if (materialData.preset.uuid == selectedPresetId && materialData.colorIndex == selectedPresetColorIndex)
                    return 0;

                return pricePerPiece - materialData.preset.price;
            }
            else
            {
                var interiorElementOriginalData = OriginalInteriorElementsData[_selectedInteriorElementsIds[interiorElementIndex]]
                    .materialIndicesData.FirstOrDefault(x => x.materialIndex == interiorElementMaterialIndex);

                // A material index missing from the snapshot costs nothing.
                if (interiorElementOriginalData is null)
                    return 0;

                if (interiorElementOriginalData.presetId == selectedPresetId &&
                    interiorElementOriginalData.colorIndex == selectedPresetColorIndex)
                    return -materialData.preset.price;

                // Even if this still recalculates everytime the tool applies a new preset and still sums everything from
                // the start, this amount will be smaller since we are summing only negatives
                float moneyDiff = 0;
                if (materialData.preset.uuid != interiorElementOriginalData.presetId ||
                    materialData.colorIndex != interiorElementOriginalData.colorIndex)
                    moneyDiff -= materialData.preset.price;
                moneyDiff += pricePerPiece;

                return moneyDiff;
            }
        }

        /// <summary>
        /// Marks the slot as hovered and paints the preview. Outside group painting it shows the
        /// plain preset price, but only when not dragging, because a drag shows the running total
        /// instead. In group painting it replaces the selection with the flood-filled group.
        /// </summary>
        private void HoverInteriorElement(string interiorElementId, int interiorElementMaterialIndex,
            MaterialIndexData interiorElementMaterialData)
        {
            _isOverAnInteriorElement = true;
            _hoveredElementId = interiorElementId;
            _hoveredElementMaterialIndex = interiorElementMaterialIndex;
            _hoveredElementPreviousPresetId = interiorElementMaterialData.preset.uuid;
            _hoveredElementPreviousPresetColorIndex = interiorElementMaterialData.colorIndex;
            
            var interiorElementPreset = InteriorElementsHelper.PresetsDictionary[selectedPresetId];
            var interiorElement = InteriorElementsHelper.InteriorElementsCache[interiorElementId];
            interiorElement.SetRenderMaterial(interiorElementPreset, _hoveredElementMaterialIndex, selectedPresetColorIndex);

            if (!_isPaintingInGroup)
            {
                onHoverElement();
                if (!_isPerformingAction)
                    IInteriorDesignerTool.showMoneyAmountOverlay(interiorElement.transform, interiorElementPreset.price);
                return;
            }

            // Entries from an earlier group or drag are reverted and cleared before the new group
            // is collected.
            ResetInteriorElementsToPreviousMaterials();

            _selectedInteriorElementsIds.Clear();
            _selectedInteriorElementsMaterialIndices.Clear();
            _selectedInteriorElementsOldPresetIds.Clear();
            _selectedInteriorElementsOldPresetColorIndices.Clear();

            _lastInteriorElementSelected = interiorElementId;

            var startElement = InteriorElementsHelper.InteriorElementsCache[_lastInteriorElementSelected];
            // The submesh's facing and front position let the flood fill reject slots of the same
            // preset that face another way or lie behind a wall.
            var direction = startElement.GetForwardDirectionOfSubMesh(interiorElementMaterialIndex);
            var frontPosition = startElement.GetFrontPosition(interiorElementMaterialIndex, direction);

            var neighborElements = GetInteriorElementsNeighborsWithSamePresetColorAndDirection(startElement,
                interiorElementMaterialIndex, direction, frontPosition);
            
            for (var i = 0; i < neighborElements.Length; i++)
            {
                var info = neighborElements[i];
                var matchingMaterialIndexData =
                    info.neighborElement.materialData.First(md => md.materialIndex == info.materialIndex);

                _selectedInteriorElementsIds.Add(info.neighborElement.UUID);
                _selectedInteriorElementsMaterialIndices.Add(matchingMaterialIndexData.materialIndex);
                _selectedInteriorElementsOldPresetIds.Add(matchingMaterialIndexData.preset.uuid);
                _selectedInteriorElementsOldPresetColorIndices.Add(matchingMaterialIndexData.colorIndex);
            }

            float cumulativeMoneyChange = 0;
            for (var i = 0; i < _selectedInteriorElementsIds.Count; i++)
            {
                InteriorElementsHelper.InteriorElementsCache[_selectedInteriorElementsIds[i]].SetRenderMaterial(interiorElementPreset,
                    _selectedInteriorElementsMaterialIndices[i], selectedPresetColorIndex);
                
                if (_selectedInteriorElementsOldPresetIds[i] == selectedPresetId &&
                    _selectedInteriorElementsOldPresetColorIndices[i] == selectedPresetColorIndex)
                    continue;

                cumulativeMoneyChange += CalculateInteriorElementChangePrice(i, interiorElementPreset.price);
            }

            onHoverElement();
            IInteriorDesignerTool.showMoneyAmountOverlay(startElement.transform, cumulativeMoneyChange);
            onInteriorElementMaterialChanged();
        }

        /// <summary>
        /// Builds an axis-aligned box spanning the two element positions and returns the floor
        /// neighbors inside it. Example: start (0,0,0) and end (3,0,2) give center (1.5,0,1) and
        /// size (3,0,2), which becomes (3.01,1,2.01) after the height and the tolerance are added.
        /// </summary>
        static List<InteriorElement> GetFloorElementsBetweenTwoPoints(InteriorElement start, InteriorElement end)
        {
            Bounds bounds = new(start.transform.position, Vector3.zero);
            // Encapsulate grows the zero-size box from start until it covers end, so the press
            // order of the two elements does not matter for the box.
            bounds.Encapsulate(end.transform.position);
            
            // Uses a height of 1 meter by default
            bounds.size += Vector3.up;
            
            // Widens only x and z, so elements lying exactly on the box edge are still counted.
            bounds.size += new Vector3(BoundsTolerance, 0, BoundsTolerance);

            List<InteriorElement> selectedNeighbors = new();
            end.GetFloorNeighboursInBounds(bounds, selectedNeighbors);

            return selectedNeighbors;
        }

        /// <summary>
        /// Static scratch collections that every call reuses. A call clears them at its start and
        /// copies the result out before clearing again, so calls must not overlap.
        /// </summary>
        private static readonly List<MaterialIndexData.NeighborInfo> VisitedNodes = new();
        private static readonly Stack<MaterialIndexData.NeighborInfo> NeighborsToCheck = new();
        private static readonly List<MaterialIndexData.NeighborInfo> SelectedNeighbors = new();
        /// <summary>
        /// Depth-first flood fill from the start slot. It follows wall neighbors of the same
        /// material index and floor neighbors, and keeps only slots that match the start slot's
        /// preset and color and pass IsValidMaterialDataInDirection. The start slot is always the
        /// first element of the result.
        /// </summary>
        static MaterialIndexData.NeighborInfo[] GetInteriorElementsNeighborsWithSamePresetColorAndDirection(InteriorElement startElement,
            int materialIndex, Vector3 direction, Vector3 frontPosition)
        {
            var startElementInfo = new MaterialIndexData.NeighborInfo(startElement, materialIndex);
            VisitedNodes.Clear();
            VisitedNodes.Add(startElementInfo);
            SelectedNeighbors.Clear();
            SelectedNeighbors.Add(startElementInfo);

            var matchingMaterialData = startElement.materialData.First(x => x.materialIndex == materialIndex);
            var currentPresetId = matchingMaterialData.preset.uuid;
            var currentColorIndex = matchingMaterialData.colorIndex;

            NeighborsToCheck.Clear();
            // The start element's own neighbors are pushed without duplicate checks, so one
            // element can be queued as both a wall and a floor neighbor.
            foreach (var neighborInfo in startElement.materialData.Where(md => md.materialIndex == materialIndex)
                         .SelectMany(md => md.wallNeighbors))
            {
                NeighborsToCheck.Push(neighborInfo);
            }
            // We then add the floor neighbours from the first element, since when using neighbors clicking it doesn't matter which
            // face of the floor you clicked, you can extend the paint
            // The neighbor materialIndex doesn't matter for the added floor neighbours
            foreach (var floorNeighbor in startElement.floorNeighbors)
            {
                NeighborsToCheck.Push(new MaterialIndexData.NeighborInfo(floorNeighbor, materialIndex));
            }

            while (NeighborsToCheck.TryPop(out var info))
            {
                if (info is null)
                    continue;

                // The Unity object bool test also skips elements that have been destroyed but are
                // still referenced.
                if (!info.neighborElement)
                    continue;
                
                // The node is marked visited before the checks, so a slot rejected once is not
                // queued again through another path.
                VisitedNodes.Add(info);

                var matchingMaterialIndexData =
                    info.neighborElement.materialData.FirstOrDefault(x => x.materialIndex == info.materialIndex);
                if (matchingMaterialIndexData is null)
                    continue;

                if (matchingMaterialIndexData.preset.uuid != currentPresetId)
                    continue;

                if (matchingMaterialIndexData.colorIndex != currentColorIndex)
                    continue;
                
                // Must do the angle and distance checks
                // We check if the distance to the back wall is greater than the distance to the first wall: In this case,
                // if we have more than 2 interior elements in this method call, checking the distance between the neighbors of these
                // two elements will define whether or not they are on the same wall. If the distance is smaller than the distance from
                // the first element then that means the neighbor element is behind a wall and should be not added
                 if (!info.neighborElement.IsValidMaterialDataInDirection(matchingMaterialIndexData, frontPosition, direction))
                    continue;
                
                // Maintain a list of elements that have the said neighbors and push the neighbors of every element to the List to process the neighbors
                SelectedNeighbors.Add(info);

                // DFS - Search deep in the node before processing nodes with the same depth
                foreach (var neighborInfo in info.neighborElement.materialData.Where(md => md.materialIndex == info.materialIndex)
                             .SelectMany(md => md.wallNeighbors))
                {
                    if (ContainsNeighborInfo(VisitedNodes, neighborInfo) ||
                        ContainsNeighborInfo(NeighborsToCheck, neighborInfo))
                        continue;
                    
                    // A wall neighbor counts as seen only when both element and material index
                    // match, so other slots of a visited element can still be reached.
                    NeighborsToCheck.Push(neighborInfo);
                }

                foreach (var floorNeighbor in info.neighborElement.floorNeighbors)
                {
                    // Floor neighbors are matched by element alone and always use the start
                    // material index, so each floor element is queued at most once from here.
                    if (ContainsNeighborElement(VisitedNodes, floorNeighbor) ||
                        ContainsNeighborElement(NeighborsToCheck, floorNeighbor))
                        continue;
                    
                    NeighborsToCheck.Push(new MaterialIndexData.NeighborInfo(floorNeighbor, materialIndex));
                }
            }

            // The result is copied to an array before the shared list is cleared. NeighborsToCheck
            // is already empty once the loop ends.
            var neighbors = SelectedNeighbors.ToArray();
            
            VisitedNodes.Clear();
            SelectedNeighbors.Clear();
            
            return neighbors;
        }

        /// <summary>
        /// A linear scan, so each duplicate check costs time in proportion to the collection's
        /// size.
        /// </summary>
        private static bool ContainsNeighborInfo(IEnumerable<MaterialIndexData.NeighborInfo> enumerable,
            MaterialIndexData.NeighborInfo info)
        {
            foreach (var neighborInfo in enumerable)
            {
                if (neighborInfo.neighborElement == info.neighborElement && neighborInfo.materialIndex == info.materialIndex)
                    return true;
            }

            return false;
        }
        
        private static bool ContainsNeighborElement(IEnumerable<MaterialIndexData.NeighborInfo> enumerable,
            InteriorElement neighborElement)
        {
            foreach (var neighborInfo in enumerable)
            {
                if (neighborInfo.neighborElement == neighborElement)
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Whatever obj holds, this raises the start event and turns highlights off. When obj is a
        /// two-item tuple of element id and material index, the matching preset button is also
        /// selected from that slot's current preset and color.
        /// </summary>
        public void OnToolSelected(object obj)
        {
            onToolStart?.Invoke();
            disableHighlights?.Invoke(true);

            if (obj is not ITuple { Length: 2 } tuple || tuple[0] is not string interiorElementId || tuple[1] is not int interiorElementMaterialIndex)
                return;

            // An index of -1 means no slot was given, so the current preset choice is kept.
            if (interiorElementMaterialIndex == -1)
                return;

            // Sets the selected preset to the previous selected material from the interior elemnt present in the object
            var materialData = InteriorElementsHelper.InteriorElementsCache[interiorElementId].materialData
                .FirstOrDefault(x => x.materialIndex == interiorElementMaterialIndex);
        
            if (materialData is null)
                return;
            
            selectButtonByPresetId(materialData.preset.uuid, materialData.colorIndex);
        }

        public void OnToolDeselected()
        {
            // Leaving mid-drag reverts every previewed slot and drops the selection, so no
            // revertible action is made.
            if (_isPerformingAction)
            {
                ResetInteriorElementsToPreviousMaterials();

                _isPerformingAction = false;
                _selectedInteriorElementsIds.Clear();
                _selectedInteriorElementsMaterialIndices.Clear();
                _selectedInteriorElementsOldPresetIds.Clear();
                _selectedInteriorElementsOldPresetColorIndices.Clear();
                IInteriorDesignerTool.hideMoneyAmountOverlay();
            }

            UnHoverCurrentInteriorElement();

            disableHighlights?.Invoke(false);
            // Clearing the preset makes ProcessAction ignore input until a new preset is chosen.
            selectedPresetId = null;
            onToolStop();
        }

        /// <summary>
        /// Restores each entry's old preset and color but leaves the lists as they are. Each caller
        /// clears the lists afterwards.
        /// </summary>
        private void ResetInteriorElementsToPreviousMaterials()
        {
            for (var i = 0; i < _selectedInteriorElementsIds.Count; i++)
            {
                var originalPreset = InteriorElementsHelper.PresetsDictionary[_selectedInteriorElementsOldPresetIds[i]];
                InteriorElementsHelper.InteriorElementsCache[_selectedInteriorElementsIds[i]]
                    .SetRenderMaterial(originalPreset, _selectedInteriorElementsMaterialIndices[i],
                        _selectedInteriorElementsOldPresetColorIndices[i]);
            }
        }

        /// <summary>
        /// A linear scan over the parallel lists. It is true when the same element id and material
        /// index are already selected.
        /// </summary>
        private bool InteriorElementsContainsPair(string interiorElementId, int materialIndex)
        {
            for (var i = 0; i < _selectedInteriorElementsIds.Count; i++)
            {
                if (_selectedInteriorElementsIds[i] == interiorElementId && _selectedInteriorElementsMaterialIndices[i] == materialIndex)
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Clears the old snapshot first, so Add cannot throw on an id recorded by an earlier call.
        /// Only the preset id, color index and material index of each slot are kept.
        /// </summary>
        public static void StoreOriginalInteriorElementsData()
        {
            ClearOriginalInteriorElementsData();
            foreach (var (interiorElementId, interiorElement) in InteriorElementsHelper.InteriorElementsCache)
            {
                var presetData = new InteriorElementPresetData()
                {
                    materialIndicesData = interiorElement.materialData
                        .Select(y => new BA_Packages.InteriorDesigner.Scripts.InteriorElements.MaterialIndexDataSimplified()
                        {
                            materialIndex = y.materialIndex, presetId = y.preset.uuid, colorIndex = y.colorIndex
                        })
                        .ToArray()
                };

                OriginalInteriorElementsData.Add(interiorElementId, presetData);
            }
        }

        public static void ClearOriginalInteriorElementsData()
        {
            OriginalInteriorElementsData.Clear();
        }

        public bool BlockMouseMoveInput()
        {
            // Blocks mouse-move input only when a preset is chosen and the pointer is over a slot,
            // or the current press began over one.
            return selectedPresetId is not null && (_isOverAnInteriorElement || _isOverAnInteriorElementOnClickStart);
        }

        /// <summary>
        /// Removes the hover. When no drag is active, the whole preview selection is reverted and
        /// cleared as well. The hovered slot itself is restored afterwards unless it is still a
        /// selected entry, which can only happen during a drag because otherwise the lists were
        /// just cleared.
        /// </summary>
        public void UnHoverCurrentInteriorElement()
        {
            if (!_isOverAnInteriorElement)
                return;
            
            // This early return means repeated calls are harmless: events fire and materials
            // change only once per hover.
            onUnHoverElement();
            _isOverAnInteriorElement = false;

            if (!_isPerformingAction)
            {
                ResetInteriorElementsToPreviousMaterials();

                _selectedInteriorElementsIds.Clear();
                _selectedInteriorElementsMaterialIndices.Clear();
                _selectedInteriorElementsOldPresetIds.Clear();
                _selectedInteriorElementsOldPresetColorIndices.Clear();
                IInteriorDesignerTool.hideMoneyAmountOverlay();
            }

            // When performing an action, we first must Remove the material from the elements and then add it back to all the selected elements, so
            // here we don't revert to the original material but instead assume the action was applied and change to that material instead.
            if (InteriorElementsContainsPair(_hoveredElementId, _hoveredElementMaterialIndex))
                return;

            var interiorElementPreset = InteriorElementsHelper.PresetsDictionary[_hoveredElementPreviousPresetId];
            InteriorElementsHelper.InteriorElementsCache[_hoveredElementId].SetRenderMaterial(interiorElementPreset,
                _hoveredElementMaterialIndex, _hoveredElementPreviousPresetColorIndex);
        }
    }
}
