/*
 * Holds the color swap palettes for one E_ColorTypes value and converts between three forms.
 * Deserialize builds ColorSwapPaletteDefinition objects from ColorSwapPalette elements, and
 * ToColorSwapList turns them into runtime ColorSwapPalette objects. Serialize writes palettes from
 * a PalettesDB back to an XML file.
 */
using static PortraitAPI.Commons;
using System.Collections.Generic;
using System.Xml.Linq;
using TheLastStand.Framework.Serialization;
using PortraitAPI.Colors;
using PortraitAPI.ScriptableObjects;
using UnityEngine;

namespace PortraitAPI.Definition
{
    public class UnitColorDefinitions : TheLastStand.Framework.Serialization.Definition
    {
        public List<ColorSwapPaletteDefinition> ColorSwapPalettes { get; set; } = new List<ColorSwapPaletteDefinition>();

        /// <summary>
        /// ColorType is assigned after the base constructor has run; Deserialize does not read it.
        /// </summary>
        public UnitColorDefinitions(XContainer container, E_ColorTypes colorType) : base(container)
        {
            ColorType = colorType;
        }

        public E_ColorTypes ColorType { get; set; }

        public override void Deserialize(XContainer container)
        {
            if (container == null)
                return;

            XElement xelement = container as XElement;

            foreach (var xColorSwapPaletteElement in xelement.Elements("ColorSwapPalette"))
            {
                var colorSwapPaletteDefinition = new ColorSwapPaletteDefinition(xColorSwapPaletteElement);
                ColorSwapPalettes.Add(colorSwapPaletteDefinition);
            }
        }

        /// <summary>
        /// Writes from palettesDB and the colorType argument, not from this instance's palettes or
        /// its ColorType. Each palette becomes a ColorSwapPalette element with its Id and one
        /// ColorSwap child per swap, holding Index and the output color as # plus RRGGBBAA hex.
        /// </summary>
        public void Serialize(PalettesDB palettesDB, E_ColorTypes colorType)
        {
            string rootName = "Unit" + colorType.ToString() + "ColorDefinitions";
            XElement xRoot = new XElement(rootName);

            foreach (ColorSwapPalette colorSwapPalette in palettesDB.ColorSwapPalettes)
            {
                XElement xColorSwapPalette = new XElement("ColorSwapPalette", new XAttribute("Id", colorSwapPalette.Id));
                foreach (ColorSwap colorSwap in colorSwapPalette.ColorSwaps)
                    xColorSwapPalette.Add(new XElement("ColorSwap", new XAttribute("Index", colorSwap.Index), new XAttribute("Color", "#" + ColorUtility.ToHtmlStringRGBA(colorSwap.OutputColor))));

                xRoot.Add(xColorSwapPalette);
            }

            // Saves to a file named after the root, such as UnitXColorDefinitions.xml for a color
            // type named X, relative to the working directory. An existing file of that name is
            // replaced.
            new XDocument(xRoot).Save(rootName + ".xml");
        }

        /// <summary>
        /// Produces one new ColorSwapPalette per definition, in the same order, copying Id and
        /// taking the swaps from each definition's own ToColorSwapList.
        /// </summary>
        internal List<ColorSwapPalette> ToColorSwapList()
        {
            var colorSwapPalettes = new List<ColorSwapPalette>();

            for (int i = 0; i < ColorSwapPalettes.Count; i++)
            {
                var colorSwapPalette = new ColorSwapPalette()
                {
                    ColorSwaps = ColorSwapPalettes[i].ToColorSwapList(),
                    Id = ColorSwapPalettes[i].Id,
                };

                colorSwapPalettes.Add(colorSwapPalette);
            }

            return colorSwapPalettes;
        }
    }
}
