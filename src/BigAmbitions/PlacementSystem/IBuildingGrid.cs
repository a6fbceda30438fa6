/*
 * Declares how ground grids, wall grids or both are shown and hidden at a given height index.
 */
namespace BigAmbitions.PlacementSystem
{
	public enum GridType
	{
		Both,
		Ground,
		Wall
	}
	
	public interface IBuildingGrid
	{
		void ShowGrid(GridType type, int heightIndex = 0);
		void HideGrid(GridType type = GridType.Both, int heightIndex = 0);
	}
}
