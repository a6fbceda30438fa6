/*
 * Keeps a UI element at the mouse position plus a fixed pixel offset, updated every LateUpdate.
 * The pixel value is written directly as the world position, which matches the cursor on a Screen
 * Space - Overlay canvas.
 */
using UnityEngine;

namespace BigAmbitions.InteriorDesigner
{
    public class UIHoverRelativeToMouse : MonoBehaviour
    {

        [SerializeField] Vector2 offset;

        private RectTransform _rectTransform;
    
        void Start()
        {
            _rectTransform = GetComponent<RectTransform>(); // Get the RectTransform of the UI element
        }

        void LateUpdate()
        {
            Vector2 mouseScreenPosition = new Vector2(Input.mousePosition.x, Input.mousePosition.y)+offset;
                    
            _rectTransform.position = mouseScreenPosition;
        }

    }
}
