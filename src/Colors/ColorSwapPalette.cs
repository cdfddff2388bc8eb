/*
 * A named palette: the color swaps applied together when it is selected.
 */
using System.Collections.Generic;

namespace PortraitAPI.Colors
{
    [System.Serializable]
    public class ColorSwapPalette
    {
        public string Id;
        public List<ColorSwap> ColorSwaps = new List<ColorSwap>();
    }
}
