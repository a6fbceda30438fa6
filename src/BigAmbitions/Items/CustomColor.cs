using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace BigAmbitions.Items
{
    /// <summary>
    /// The colour channels an item can be painted in; an item's supported channels are a set of these.
    /// </summary>
    [Flags]
    public enum CustomColorChannel
    {
        Channel1 = 1 << 0,
        Channel2 = 1 << 1,
        Channel3 = 1 << 2,
        Channel4 = 1 << 3
    }

    /// <summary>
    /// The colour an item has in one channel.
    /// </summary>
    [Serializable]
    public class CustomColor
    {
        public CustomColorChannel channel;
        public SerializableColor color;

        public CustomColor Copy()
        {
            return new CustomColor { channel = channel, color = color.color };
        }
    }

    /// <summary>
    /// A colour change of one channel: the colour before, the new one and, for a channel that had
    /// no custom colour, the item's original colour.
    /// </summary>
    [Serializable]
    public class CustomizableColor
    {
        public CustomColorChannel channel;
        public SerializableColor newColor;
        public SerializableColor initialColor;
        public SerializableColor originalColor;
    }

    public static class CustomizableColorExtensions
    {
        /// <summary>
        /// A new list of copies, so later changes to the given colours do not reach it.
        /// </summary>
        public static List<CustomizableColor> Copy(this List<CustomizableColor> colors)
        {
            return colors.Select(x => new CustomizableColor
            {
                channel = x.channel,
                newColor = CopyColor(x.newColor),
                initialColor = CopyColor(x.initialColor),
                originalColor = CopyColor(x.originalColor)
            }).ToList();
        }

        private static SerializableColor CopyColor(SerializableColor color)
        {
            return color == null ? null : (SerializableColor)color.color;
        }
    }

    [Serializable]
    public class SerializableColor
    {
        public float r;
        public float g;
        public float b;
        public float a;

        public Color color => new Color(r, g, b, a);

        public static implicit operator Color(SerializableColor serializableColor)
        {
            return serializableColor.color;
        }

        public static implicit operator SerializableColor(Color color)
        {
            return new SerializableColor { r = color.r, g = color.g, b = color.b, a = color.a };
        }
    }
}
