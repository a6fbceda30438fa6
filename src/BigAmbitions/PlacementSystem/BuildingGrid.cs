using UnityEngine;

namespace BigAmbitions.PlacementSystem
{
    /// <summary>
    /// The placement grids of a building, one ground grid and one wall grid per floor. The wall
    /// grid carries the WallGrid-tagged surfaces that wall items are placed on, so they can only be
    /// hit while it is shown.
    /// </summary>
    public class BuildingGrid : MonoBehaviour, IBuildingGrid
    {
        public GameObject[] groundGrids = new GameObject[0];
        public GameObject[] wallGrids = new GameObject[0];

        private void OnEnable()
        {
            PlacementSystem.currentBuildingGrid = this;
        }

        public void ShowGrid(GridType type, int heightIndex = 0)
        {
            SetGridActive(type, heightIndex, true);
        }

        public void HideGrid(GridType type = GridType.Both, int heightIndex = 0)
        {
            SetGridActive(type, heightIndex, false);
        }

        private void SetGridActive(GridType type, int heightIndex, bool active)
        {
            if (type != GridType.Wall)
            {
                groundGrids[heightIndex].SetActive(active);
            }
            if (type != GridType.Ground)
            {
                wallGrids[heightIndex].SetActive(active);
            }
        }
    }
}
