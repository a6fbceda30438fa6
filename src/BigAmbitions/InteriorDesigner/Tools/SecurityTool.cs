/*
 * Security tool. A left or right click release maps to Perform, which starts moving the selected
 * camera and records Security as the tool to reopen afterwards. Selecting and deselecting the tool
 * show and hide each security item's coverage radius by toggling its child named
 * CoverageRadiusIndicator.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace BigAmbitions.InteriorDesigner.Tools
{
    public class SecurityTool : IInteriorDesignerTool
    {
        public Func<List<GameObject>> getSecurityItems;
        public Func<int> getSelectedCameraIndex;
        public Action<int> startMovingCamera;
        
        public ToolInputAction OnRightClickFinish()
        {
            return ToolInputAction.Perform;
        }

        public ToolInputAction OnLeftClickFinish()
        {
            return ToolInputAction.Perform;
        }

        public IRevertibleAction ProcessAction(ToolInputAction action)
        {
            // Interact is handled the same way, though neither click handler here returns it.
            if (action == ToolInputAction.Perform || action == ToolInputAction.Interact)
            {
                return this.ProcessPerform();
            }

            return null;
        }

        private IRevertibleAction ProcessPerform()
        {
            // A negative index means no camera is selected. The hook is called without a null
            // check.
            int controllerIndex = this.getSelectedCameraIndex();
            if (controllerIndex < 0)
            {
                return null;
            }

            // Set before moving starts, so Security is already recorded when startMovingCamera
            // runs.
            IInteriorDesignerTool.toolToOpenAfterUsage = ToolName.Security;
            this.startMovingCamera(controllerIndex);
            return null;
        }

        public void OnToolSelected(object obj = null)
        {
            this.ShowCoverageRadiusIndicators(true);
        }

        public void OnToolDeselected()
        {
            this.ShowCoverageRadiusIndicators(false);
        }

        private void ShowCoverageRadiusIndicators(bool show)
        {
            List< GameObject > securityItems = this.getSecurityItems?.Invoke();
            if (securityItems == null)
            {
                return;
            }

            foreach (GameObject securityItem in securityItems)
            {
                // Transform.Find searches by name under this transform and returns null when
                // missing, so items without the child are skipped.
                var coverageRadiusIndicator = securityItem.transform.Find("CoverageRadiusIndicator");
                coverageRadiusIndicator?.gameObject.SetActive(show);
            }
        }
    }
}
