/*
 * Tool with no behaviour: ProcessAction returns null and selecting or deselecting it does nothing.
 */
using UnityEngine;

namespace BigAmbitions.InteriorDesigner.Tools
{
    public class SaveBlueprintTool : IInteriorDesignerTool
    {
        public IRevertibleAction ProcessAction(ToolInputAction action)
        {
            return null;
        }
        
        public void OnToolSelected(object obj = null)
        {
        }

        public void OnToolDeselected()
        {
        }
    }
}
