/*
 * Has two members with Male at 0, so an unset field reads as Male.
 */
using System;
using NaughtyAttributes;
using UnityEngine;

namespace BigAmbitions.Characters
{
    [Serializable]
    public enum Gender
    {
        Male, 
        Female,
    }
}
