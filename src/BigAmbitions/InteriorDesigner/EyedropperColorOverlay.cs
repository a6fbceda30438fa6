/*
 * Shows copied colors as a row of swatches. Each call clears the previous swatches, clones the
 * hidden template image once per color under the template's parent, and then shows or hides the
 * whole overlay depending on whether any colors were given.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace BigAmbitions.InteriorDesigner
{
    public class EyedropperColorOverlay : MonoBehaviour
    {
        [SerializeField] private Image colorTemplate;

        private readonly List<GameObject> _colorTemplates = new List<GameObject>();

        private void Awake()
        {
            // The template itself stays hidden, so only its clones appear as swatches.
            colorTemplate.gameObject.SetActive(false);
        }

        public void SetSelectedColors(List<Items.CustomColor> colors)
        {
            // Null or an empty list removes all swatches and hides the overlay; EyedropperTool
            // passes null to dismiss it.
            if (colors == null || colors.Count == 0)
            {
                ClearColorTemplates();
                gameObject.SetActive(false);
                return;
            }

            ClearColorTemplates();
            foreach (var color in colors)
            {
                var template = Instantiate(colorTemplate, colorTemplate.transform.parent);
                template.color = color.color;
                template.gameObject.SetActive(true);
                _colorTemplates.Add(template.gameObject);
            }
            
            gameObject.SetActive(true);
        }

        private void ClearColorTemplates()
        {
            foreach (var template in _colorTemplates)
            {
                Destroy(template);
            }
            _colorTemplates.Clear();
        }
    }
}
