/*
 * Keeps colour swap palettes in a serialized asset that can be created from the editor's asset
 * menu. Palettes reach the single ColorSwapPalettes list in two ways. The test helpers build fixed
 * palettes in code, and the three XML readers turn each parsed ColorSwapPaletteDefinition into a
 * runtime ColorSwapPalette. Every path only appends, so entries keep insertion order and nothing
 * checks for repeated ids. Serialize goes the other way and hands this asset to
 * UnitColorDefinitions for writing.
 */
using PortraitAPI.Colors;
using PortraitAPI.Definition;
using PortraitAPI.Layers;
using Sirenix.OdinInspector;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using UnityEngine;
using static PortraitAPI.Commons;

namespace PortraitAPI.ScriptableObjects
{
    [CreateAssetMenu(fileName = "NewPalettes", menuName = "TLS/PortraitTool/PalettesDB", order = -800)]
    public class PalettesDB : SerializedScriptableObject
    {
        /// <summary>
        /// Shared output of every add and import method; it starts empty and is only appended to
        /// here, never cleared.
        /// </summary>
        [SerializeField]
        public List<ColorSwapPalette> ColorSwapPalettes = new List<ColorSwapPalette>();

        #region Test methods

        /// <summary>
        /// Appends one palette of eight swaps with the indexes listed below, all mapped to the same
        /// colour string. Id is the given name, so two calls with the same name give two palettes
        /// with equal ids.
        /// </summary>
        void AddHairPalette(string name = "")
        {
            ColorSwapPalette colorSwapPalette = new ColorSwapPalette();
            colorSwapPalette.ColorSwaps.AddRange(new List<ColorSwap>
            {
                new ColorSwap(23, "#000"),
                new ColorSwap(30, "#000"),
                new ColorSwap(39, "#000"),
                new ColorSwap(43, "#000"),
                new ColorSwap(56, "#000"),
                new ColorSwap(10, "#000"),
                new ColorSwap(16, "#000"),
                new ColorSwap(25, "#000"),
            });
            colorSwapPalette.Id = name;
            ColorSwapPalettes.Add(colorSwapPalette);

        }
        
        /// <summary>
        /// Same pattern as AddHairPalette, with ten indexes instead of eight.
        /// </summary>
        void AddSkinPalette(string name = "")
        {
            ColorSwapPalette colorSwapPalette = new ColorSwapPalette();
            colorSwapPalette.ColorSwaps.AddRange(new List<ColorSwap>
            {
                new ColorSwap(12, "#000"),
                new ColorSwap(21, "#000"),
                new ColorSwap(28, "#000"),
                new ColorSwap(41, "#000"),
                new ColorSwap(50, "#000"),
                new ColorSwap(61, "#000"),
                new ColorSwap(83, "#000"),
                new ColorSwap(92, "#000"),
                new ColorSwap(34, "#000"),
                new ColorSwap(70, "#000"),
            });
            colorSwapPalette.Id = name;
            ColorSwapPalettes.Add(colorSwapPalette);
        }

        #endregion

        /// <summary>
        /// Parses the whole text, then walks each ColorSwapPalette child of the
        /// UnitHairColorDefinitions root. If that root is missing, Element returns null and the
        /// Elements call throws before anything is added.
        /// </summary>
        void HairPalettesFromXML(TextAsset xml)
        {
            foreach (var element in XDocument.Parse(xml.text, LoadOptions.PreserveWhitespace)
                .Element("UnitHairColorDefinitions")
                .Elements("ColorSwapPalette"))
            {
                var parsedPalette = new ColorSwapPaletteDefinition(element);
                var colorSwapPalette = new ColorSwapPalette
                {
                    Id = parsedPalette.Id
                };

                // Copies each parsed index and output colour into a runtime swap, keeping the
                // order they had in the XML.
                for (int i = 0; i < parsedPalette.ColorSwapDefinitions.Count; i++)
                {
                    colorSwapPalette.ColorSwaps.Add(new ColorSwap(parsedPalette.ColorSwapDefinitions[i].Index, parsedPalette.ColorSwapDefinitions[i].OutputColor));
                }

                // Appended without checking existing ids, so importing the same file twice doubles
                // its palettes.
                ColorSwapPalettes.Add(colorSwapPalette);
            }
        }

        /// <summary>
        /// Works like the hair reader, except it expects a UnitSkinColorDefinitions root.
        /// </summary>
        void SkinPalettesFromXML(TextAsset xml)
        {
            foreach (var element in XDocument.Parse(xml.text, LoadOptions.PreserveWhitespace)
                .Element("UnitSkinColorDefinitions")
                .Elements("ColorSwapPalette"))
            {
                var parsedPalette = new ColorSwapPaletteDefinition(element);
                var colorSwapPalette = new ColorSwapPalette
                {
                    Id = parsedPalette.Id
                };

                for (int i = 0; i < parsedPalette.ColorSwapDefinitions.Count; i++)
                {
                    colorSwapPalette.ColorSwaps.Add(new ColorSwap(parsedPalette.ColorSwapDefinitions[i].Index, parsedPalette.ColorSwapDefinitions[i].OutputColor));
                }

                ColorSwapPalettes.Add(colorSwapPalette);
            }
        }

        /// <summary>
        /// Works like the hair reader, except it expects a UnitEyesColorDefinitions root.
        /// </summary>
        void EyesPalettesFromXML(TextAsset xml)
        {
            foreach (var element in XDocument.Parse(xml.text, LoadOptions.PreserveWhitespace)
                .Element("UnitEyesColorDefinitions")
                .Elements("ColorSwapPalette"))
            {
                var parsedPalette = new ColorSwapPaletteDefinition(element);
                var colorSwapPalette = new ColorSwapPalette
                {
                    Id = parsedPalette.Id
                };

                for (int i = 0; i < parsedPalette.ColorSwapDefinitions.Count; i++)
                {
                    colorSwapPalette.ColorSwaps.Add(new ColorSwap(parsedPalette.ColorSwapDefinitions[i].Index, parsedPalette.ColorSwapDefinitions[i].OutputColor));
                }

                ColorSwapPalettes.Add(colorSwapPalette);
            }
        }

        /// <summary>
        /// Should only be done in the tool, at any other time you should consume, not serialize.
        /// </summary>
        public void Serialize(E_ColorTypes colorTypes)
        {
            // The constructor arguments are fixed here; the requested colour type is passed only
            // to the Serialize call below.
            UnitColorDefinitions unitColorDefinitions = new UnitColorDefinitions(null, E_ColorTypes.Eyes);
            try
            {
                unitColorDefinitions.Serialize(this, colorTypes);
            }
            catch (Exception e)
            {
                // Any exception is logged and swallowed, so the caller gets no sign that writing
                // failed.
                Debug.Log(e);
            }
        }
    }
}
