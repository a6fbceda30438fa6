/*
 * Tool with no input handling or selection behavior that only forwards hour changes through a
 * static event; it records no undoable actions.
 */
using System;
using UnityEngine;

namespace BigAmbitions.InteriorDesigner.Tools
{
    public class TimeOfDayTool : IInteriorDesignerTool
    {
        public static Action<float> onEnvironmentPeriodChanged;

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

        /// <summary>
        /// Static, so callers need no tool instance; listeners receive the hour value unchanged.
        /// </summary>
        public static void OnHourChanged(float timeInHours)
        {
            onEnvironmentPeriodChanged?.Invoke(timeInHours);
        }
    }
}
