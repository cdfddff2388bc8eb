/*
 * Keeps a lazily loaded cache of color swap palettes grouped by color type, and builds one shared
 * 100x1 lookup texture from the palettes a caller picks. The palettes come from the database on
 * the first lookup, while the cache is still empty. UpdateColorizerTexture first resets every
 * pixel to transparent black. It then writes each chosen palette's output colors at their pixel
 * indices and uploads once, so each call returns the same Texture2D holding only the latest
 * selection.
 */
using static PortraitAPI.Commons;
using PortraitAPI.Database;
using System.Collections.Generic;
using System;
using UnityEngine;

namespace PortraitAPI.Colors
{
    public static class ColorManagement
    {
        /// <summary>
        /// Starts empty rather than null, so the first lookup always triggers FillDB.
        /// </summary>
        private static Dictionary<E_ColorTypes, List<ColorSwapPalette>> tlsColorsDB
             = new Dictionary<E_ColorTypes, List<ColorSwapPalette>>();

        private static void FillDB()
        {
            tlsColorsDB = PortraitAPIDatabase.ColorsDefinitionsToDico();
        }

        public static List<ColorSwapPalette> GetAllColorsOfAType(E_ColorTypes colorType)
        {
            BeSureDBIsntEmpty();
            // Throws KeyNotFoundException for a type the database did not add; the database fills
            // only Eyes, Hair and Skin.
            return tlsColorsDB[colorType];
        }

        public static bool IsThisIdExists(string id, out ColorSwapPalette colorSwapPalette)
        {
            BeSureDBIsntEmpty();
            foreach (KeyValuePair<E_ColorTypes,List<ColorSwapPalette>> colorsByType in tlsColorsDB)
            {
                // Types are searched in dictionary order, and the first palette whose Id matches
                // wins.
                colorSwapPalette = colorsByType.Value.Find(x => x.Id == id);
                if (colorSwapPalette != null) return true;
            }
            colorSwapPalette = null;
            return false;
        }

        private static void BeSureDBIsntEmpty()
        {
            if (tlsColorsDB == null || tlsColorsDB.Count == 0)
            {
                FillDB();
            }
        }


        //--------------------GENERATOR--------------------
        /// <summary>
        /// Combined final color swap texture
        /// </summary>
        public static Texture2D ColorSwapTexture { get; private set; }

        /// <summary>
        /// Create the "colorizer" texture used by the shaders and make sure its transparent.
        /// </summary>
        public static Texture2D CreateColorizerTexture()
        {
            if (ColorSwapTexture == null) //first time creation
            {
                // A width of 100 makes 99 the highest usable swap index.
                ColorSwapTexture = new Texture2D(100, 1, TextureFormat.RGBA32, false, false);
                // Point filtering keeps a shader lookup from blending neighbouring swap entries.
                ColorSwapTexture.filterMode = FilterMode.Point;
            }
            
            for (int i = 0; i < ColorSwapTexture.width; i++)
            {
                ColorSwapTexture.SetPixel(i, 0, new Color(0, 0, 0, 0));
            }
            ColorSwapTexture.Apply();
            return ColorSwapTexture;
        }

        public static Texture2D UpdateColorizerTexture(List<(E_ColorTypes type, int id)> colors)
        {
            CreateColorizerTexture();

            for (int i = 0; i < colors.Count; i++)
            {
                // The id is a list position, not the palette's string Id: (Hair, 2) picks the
                // third hair palette, and a later palette overwrites an earlier one at the same
                // index.
                SwapColorsForPalette(GetAllColorsOfAType(colors[i].type)[colors[i].id]);
            }

            ColorSwapTexture.Apply();
            return ColorSwapTexture;
        }

        private static void SwapColorsForPalette(ColorSwapPalette paletteDefinition)
        {
            if (paletteDefinition == null)
            {
                return;
            }

            for (int i = 0, len = paletteDefinition.ColorSwaps.Count ; i < len ; i++)
            {
                SwapColor(paletteDefinition.ColorSwaps[i].Index, paletteDefinition.ColorSwaps[i].OutputColor);
            }
        }

        private static void SwapColor(int index, Color color)
        {
            ColorSwapTexture.SetPixel(index, 0, color);
        }
    }
}
