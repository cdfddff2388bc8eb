/*
 * Maps one pixel index of the colorizer texture to the color written there, given either as a
 * ready-made Color or as an HTML color string that is parsed.
 */
using UnityEngine;

namespace PortraitAPI.Colors
{
    [System.Serializable]
    public class ColorSwap
    {
        /// <summary>
        /// Index on a specific color palette
        /// </summary>
        public int Index;
        public Color OutputColor;

        public ColorSwap(int index, string hexColor)
        {
            Index = index;
            ColorUtility.TryParseHtmlString(hexColor, out OutputColor);
        }

        public ColorSwap(int index, Color color)
        {
            Index = index;
            OutputColor = color;
        }
    }
}
