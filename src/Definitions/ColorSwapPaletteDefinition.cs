/*
 * Reads one palette element's Id and its ColorSwap children into a list of ColorSwap entries.
 * ToColorSwapList then hands out a new list of newly built entries.
 */
using PortraitAPI.Colors;
using System.Collections.Generic;
using System.Xml.Linq;

namespace PortraitAPI.Definition
{
    // One ColorSwapPalette element: <ColorSwapPalette Id="..."><ColorSwap Index="12" Color="#RRGGBBAA"/>...</ColorSwapPalette>
    public class ColorSwapPaletteDefinition : TheLastStand.Framework.Serialization.Definition
    {
        public string Id { get; private set; }
        public List<ColorSwap> ColorSwapDefinitions { get; private set; } = new List<ColorSwap>();

        public ColorSwapPaletteDefinition(XContainer container) : base(container) { }

        public override void Deserialize(XContainer container)
        {
            // A container that is not an XElement becomes null here and fails on the next line.
            XElement xelement = container as XElement;
            Id = xelement.Attribute("Id").Value;

            foreach (XElement xColorSwap in xelement.Elements("ColorSwap"))
            {
                // The (int) cast throws ArgumentNullException when Index is missing and
                // FormatException when it is not an integer. A missing Color attribute throws at
                // .Value.
                ColorSwapDefinitions.Add(new ColorSwap((int)xColorSwap.Attribute("Index"), xColorSwap.Attribute("Color").Value));
            }
        }

        public List<ColorSwap> ToColorSwapList()
        {
            // The new list and entries are rebuilt from Index and OutputColor, so adding to or
            // removing from the result leaves ColorSwapDefinitions as it is.
            return ColorSwapDefinitions.ConvertAll(x => new ColorSwap(x.Index, x.OutputColor));
        }
    }
}
