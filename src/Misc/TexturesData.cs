/*
 * Holds the size and texture settings used for portrait textures, together with the
 * pixels-per-unit and pivot used for their sprites. Every value is set once through the
 * constructor and can only be read afterwards.
 */
using UnityEngine;

namespace PortraitAPI.Misc
{
    // Size and settings of the portrait textures
    public class TexturesData
    {
        /// <summary>
        /// Arguments are stored as given, with no range checks. The tests read a PixelPerUnit of 28
        /// and a pivot of (0.5, 0) from the portrait data definition.
        /// </summary>
        public TexturesData(int width, int height, TextureFormat textureFormat, bool mipChain, bool linear, FilterMode filterMode, TextureWrapMode textureWrapMode, int pixelPerUnit, Vector2 pivotPoint)
        {
            Width = width;
            Height = height;
            TextureFormat = textureFormat;
            MipChain = mipChain;
            Linear = linear;
            FilterMode = filterMode;
            TextureWrapMode = textureWrapMode;
            PixelPerUnit = pixelPerUnit;
            PivotPoint = pivotPoint;
        }

        public int Width { get; private set; }
        public int Height { get; private set; }
        public TextureFormat TextureFormat { get; private set; }
        public bool MipChain { get; private set; }
        public bool Linear { get; private set; }
        public FilterMode FilterMode { get; private set; }
        public TextureWrapMode TextureWrapMode { get; private set; }
        public int PixelPerUnit { get; private set; }
        public Vector2 PivotPoint { get; private set; }
    }
}
