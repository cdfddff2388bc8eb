/*
 * Reads a root element into one LayerValuesDefinition per LayerValuesDefinition child, kept in
 * document order in LayerValuesDefinitions. Each child element is handed to that class's
 * constructor, and nothing here calls its Deserialize.
 */
using System.Collections.Generic;
using System.Xml.Linq;
using TheLastStand.Framework.Serialization;
using UnityEngine;

namespace PortraitAPI.Definition
{
    public class LayersDefinitions : TheLastStand.Framework.Serialization.Definition
    {
        public List<LayerValuesDefinition> LayerValuesDefinitions { get; set; } = new List<LayerValuesDefinition>();

        public LayersDefinitions(XContainer xContainer) : base(xContainer) { }

        public override void Deserialize(XContainer xContainer)
        {
            if (xContainer == null)
                return;

            XElement xelement = xContainer as XElement;
            
            // Children with other names are ignored, and a null container leaves the list empty.
            foreach (var xLayerValueTypeElement in xelement.Elements("LayerValuesDefinition"))
            {
                var layerValuesDefinition = new LayerValuesDefinition(xLayerValueTypeElement);
                LayerValuesDefinitions.Add(layerValuesDefinition);

            }
        }
    }
}
