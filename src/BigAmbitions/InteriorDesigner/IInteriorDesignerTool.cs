/*
 * Contract each interior designer tool implements: it turns input actions into optional revertible
 * actions and reacts to selection changes.
 */
using UnityEngine;

namespace BigAmbitions.InteriorDesigner
{
    public partial interface IInteriorDesignerTool
    {

        IRevertibleAction ProcessAction(ToolInputAction action);

        void OnToolSelected(object obj = null);

        void OnToolDeselected();

    }


}
