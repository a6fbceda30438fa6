/*
 * Declares queries for the current height index, the ceiling height for roof objects and whether
 * an item fits at a position.
 */
using BigAmbitions.Items;
using UnityEngine;

public interface IMultipleHeightsBuildingController
{
	int GetCurrentHeightIndex();
	float GetCeilingYPositionForRoofObject(Vector3 position);
	bool FitsInPosition(Vector3 position, Item item);
}
