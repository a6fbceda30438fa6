using System;
using UnityEngine;

namespace BigAmbitions.PlacementSystem
{
    /// <summary>
    /// Takes over the outlines of the item being placed while its predicate holds for the item and
    /// the collider it overlaps.
    /// </summary>
    public class PlacementOutlineAltBehavior
    {
        public Func<IPlaceableItem, Collider, bool> predicate;
        public Action<IPlaceableItem, Collider> onPlacementValid;
        public Action<IPlaceableItem, Collider> onPlacementInvalid;
    }
}
