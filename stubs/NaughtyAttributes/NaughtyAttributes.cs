// Stand-in for the NaughtyAttributes package: the inspector attributes the project uses (no inspector here, so they only carry their arguments).
using System;

namespace NaughtyAttributes
{
    [AttributeUsage(AttributeTargets.Field)]
    public class ShowIfAttribute : Attribute
    {
        /// <summary>
        /// Only the single-condition constructor exists here, while the package also takes several
        /// conditions joined by an operator.
        /// </summary>
        public ShowIfAttribute(string condition)
        {
            Condition = condition;
        }

        public string Condition { get; }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class HideIfAttribute : Attribute
    {
        public HideIfAttribute(string condition)
        {
            Condition = condition;
        }

        public string Condition { get; }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class AllowNestingAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class ReadOnlyAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class MinMaxSliderAttribute : Attribute
    {
        public MinMaxSliderAttribute(float minValue, float maxValue)
        {
            MinValue = minValue;
            MaxValue = maxValue;
        }

        public float MinValue { get; }
        public float MaxValue { get; }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class DropdownAttribute : Attribute
    {
        public DropdownAttribute(string valuesName)
        {
            ValuesName = valuesName;
        }

        public string ValuesName { get; }
    }

    [AttributeUsage(AttributeTargets.Method)]
    public class ButtonAttribute : Attribute
    {
    }
}
