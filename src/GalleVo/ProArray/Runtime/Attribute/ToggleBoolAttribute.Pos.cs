/*
 * Marks a field with a Unity property attribute that stores one integer position given at
 * construction.
 */
using UnityEngine;

namespace GalleVo.ProArray.Runtime.Attribute
{
    public partial class ToggleBoolAttribute : PropertyAttribute
    {
        public int Pos;

        public ToggleBoolAttribute(int pos)
        {
            Pos = pos;
        }
    }
}
