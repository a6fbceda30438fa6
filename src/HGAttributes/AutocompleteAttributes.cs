using System;
using UnityEngine;

namespace HGAttributes
{
    /// <summary>
    /// Editor hint: the field offers the names that the provider for the given label lists.
    /// </summary>
    public class AutocompleteDropdownAttribute : PropertyAttribute
    {
        public readonly string providerLabel;

        public AutocompleteDropdownAttribute(string providerLabel)
        {
            this.providerLabel = providerLabel;
        }
    }

    /// <summary>
    /// Marks the class that provides the names for an AutocompleteDropdown label.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class AutocompleteProviderAttribute : Attribute
    {
        public readonly string label;

        public AutocompleteProviderAttribute(string label)
        {
            this.label = label;
        }
    }
}
