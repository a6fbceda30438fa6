/*
 * A toolbar button bound to one ToolName. SetUp either hides the button together with its divider,
 * or shows it and wires its click to the selection callback; SetSelected toggles the highlight
 * background.
 */
using System;
using BigAmbitions.InteriorDesigner.Tools;
using UnityEngine;
using UnityEngine.UI;

namespace BigAmbitions.InteriorDesigner
{
    public class ToolButton : MonoBehaviour
    {
        public ToolName toolName;
        [SerializeField] private Button button;
        [SerializeField] private GameObject selectedBackground;
        [SerializeField] private GameObject dividerObj;
        
        public void SetUp(Action<ToolName> selectTool, bool isDisabled)
        {
            if (isDisabled)
            {
                dividerObj?.SetActive(false);
                gameObject.SetActive(false);
                return;
            }
            
            dividerObj?.SetActive(true);
            gameObject.SetActive(true);
            // Removing old listeners first keeps repeated SetUp calls from firing the callback
            // more than once per click.
            button.onClick.RemoveAllListeners();
            button.onClick.AddListener(() =>
            {
                // A direct click clears any follow-up tool, and its arguments, queued on the
                // shared interface statics before switching tools.
                Tools.IInteriorDesignerTool.toolToOpenAfterUsage = ToolName.None;
                Tools.IInteriorDesignerTool.toolToOpenAfterUsageArguments = null;
                selectTool.Invoke(toolName);
            });
            SetSelected(false);
        }

        public void SetSelected(bool selected)
        {
            selectedBackground.SetActive(selected);
        }
    }
}
