// Stand-in for the SearchableEnum package (RoboRyanTron.SearchableEnum): the inspector attribute for enum fields.
using System;

namespace RoboRyanTron.SearchableEnum
{
    [AttributeUsage(AttributeTargets.Field)]
    public class SearchableEnumAttribute : Attribute
    {
    }
}
