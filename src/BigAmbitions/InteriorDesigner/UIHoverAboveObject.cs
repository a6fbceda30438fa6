using UnityEngine;

namespace BigAmbitions.InteriorDesigner
{
    /// <summary>
    /// Keeps a UI element placed a set number of screen pixels above the top centre of a followed
    /// renderer's bounds.
    /// </summary>
    public class UIHoverAboveObject : MonoBehaviour
    {
        [SerializeField] private float hoverHeight = 20f; // Height above the object
        [SerializeField] private bool keepWithinScreen;

        private Camera _cam; // Reference to the camera
        private RectTransform _uiElement; // Reference to this UI element
        private Renderer _objectRenderer;

        private void Start()
        {
            _uiElement = GetComponent<RectTransform>(); // Get the RectTransform of the UI element
            _cam = Camera.main; // Get the main camera
        }


        private void LateUpdate()
        {
            // Nothing moves until SetObjectToFollow has supplied a renderer.
            if (_objectRenderer == null)
                return;

            Bounds bounds = _objectRenderer.bounds;
            // Top centre of the bounds: with centre y 1 and extents y 0.5 this gives y 1.5.
            Vector3 objectTopCenterWorld = bounds.center + new Vector3(0, bounds.extents.y, 0);

            // Convert the world position of the object to a screen position
            Vector3 screenPosition = _cam.WorldToScreenPoint(objectTopCenterWorld);
            // Adjust the screen position by moving it up by the hover height
            screenPosition.y += hoverHeight;
            
            // Check if the UI element will go outside of the screen boundaries
            if (keepWithinScreen)
            {
                // Clamping uses half the rect size, which keeps the element on screen only if its
                // pivot is centred; each axis is pushed away from one edge at most.
                if (screenPosition.x + _uiElement.rect.width / 2 > Screen.width)
                {
                    screenPosition.x = Screen.width - _uiElement.rect.width / 2;
                }
                else if (screenPosition.x - _uiElement.rect.width / 2 < 0)
                {
                    screenPosition.x = _uiElement.rect.width / 2;
                }
                
                if (screenPosition.y + _uiElement.rect.height / 2 > Screen.height)
                {
                    screenPosition.y = Screen.height - _uiElement.rect.height / 2;
                }
                else if (screenPosition.y - _uiElement.rect.height / 2 < 0)
                {
                    screenPosition.y = _uiElement.rect.height / 2;
                }
            }

            // Set the position of the UI element on the canvas using the adjusted screen position
            _uiElement.position = screenPosition;
        }

        public void SetObjectToFollow(Transform objectToFollow)
        {
            // Only a Renderer on the given transform itself is used; if there is none the label
            // stops following.
            _objectRenderer = objectToFollow.GetComponent<Renderer>(); // Get the Renderer component of the object
        }
    }
}
