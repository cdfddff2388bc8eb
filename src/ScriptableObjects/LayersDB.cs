/*
 * A Unity asset, edited through Odin's serialized scriptable object, that holds layers grouped by
 * type and converts them to and from XML. GenerateXML writes one LayerValuesDefinition per type
 * and one LayerItem per layer, and FillByXML replaces the dictionary with what LayersDefinitions
 * parses. Sprites travel only as names, so the XML refers to assets rather than containing them.
 */
using UnityEngine;
using Sirenix.OdinInspector;
using System.Collections.Generic;
using System.Linq;
using PortraitAPI.Layers;
using System.Xml.Linq;
using PortraitAPI.Definition;
using static PortraitAPI.Commons;
using Constants = PortraitAPI.PortraitAPIManager.Constants;

namespace PortraitAPI.ScriptableObjects
{
	[CreateAssetMenu(fileName = "NewGenderLayersList", menuName = "GALRIVAN/PortraitTool/LayersDB", order = -800)]
	public class LayersDB : SerializedScriptableObject
	{
		public Dictionary<E_LayerType, List<SimpleLayer>> Layers = new Dictionary<E_LayerType, List<SimpleLayer>>();

		public void GenerateXML(E_Gender gender)
		{
			XElement xLayersDefinitions = new XElement(Constants.LayersDefinitions);

			foreach (KeyValuePair<E_LayerType, List<SimpleLayer>> layersByType in Layers)
			{
				XElement xLayerValuesDefinition = new XElement(Constants.LayerValuesDefinitionElement, new XAttribute(Constants.LayerValuesDefinitionAttribute, layersByType.Key));

				foreach (SimpleLayer layer in layersByType.Value)
				{
					XElement xLayerItem = new XElement(Constants.LayerItemElement, new XAttribute(Constants.LayerItemAttribute, layer.Id), new XAttribute(Constants.LayerItemWeightAttribute, layer.Weight));

					if (layer.IsLinkedToDLC)
						xLayerItem.Add(new XAttribute(Constants.LayerItemDLCIdAttribute, layer.DLCId));

					xLayerItem.Add(SpriteElement(Constants.FrontElement, layer.Front));

					// Back is written for any BackFrontLayers, independently of the subtype chain
					// below.
					if (layer is BackFrontLayers backFrontLayer)
						xLayerItem.Add(SpriteElement(Constants.BackElement, backFrontLayer.Back));

					// These subtype checks are exclusive: each item gets at most one of the hair,
					// face, clothes or beard blocks.
					if (layer is HairLayer hairLayer)
					{
						xLayerItem.Add(new XElement(Constants.HairConstraintsOnEarsElement, new XAttribute(Constants.HairConstraintsOnEarsAttribute, hairLayer.HairConstraintsOnEars)));
						xLayerItem.Add(new XElement(Constants.FaceIdElement, hairLayer.FaceId));
					}
					else if (layer is FaceLayer faceLayer)
					{
						// The neck is stored as the text Thin or Large.
						xLayerItem.Add(new XElement(Constants.NeckElement, new XAttribute(Constants.NeckTypeAttribute, faceLayer.IsThinNeck ? "Thin" : "Large")));
					}
					else if (layer is ClotheLayer clotheLayer)
					{
						xLayerItem.Add(SpriteElement(Constants.FrontThinElement, clotheLayer.FrontThinNeck));
						xLayerItem.Add(SpriteElement(Constants.BackThinElement, clotheLayer.BackThinNeck));
					}
					else if (layer is BeardLayers beardLayers)
					{
						xLayerItem.Add(new XElement(Constants.FaceIdsElement, beardLayers.FaceIds.Select(faceId => new XElement(Constants.FaceIdElement, faceId))));
					}

					// Each race list is written as repeated child elements, one per race id; an
					// empty list adds nothing.
					xLayerItem.Add(layer.IncompatibleWithRaceIdsAtGeneration.Select(raceId => new XElement(Constants.LayerItemIncompatibleWithRaceIdElement, raceId)));
					xLayerItem.Add(layer.RestrictedToRaceIdsAtGeneration.Select(raceId => new XElement(Constants.LayerItemRestrictedToRaceIdElement, raceId)));
					xLayerItem.Add(layer.AddedToOnlyAllowedLayersListForRaceIdsAtGeneration.Select(raceId => new XElement(Constants.LayerItemAddToOnlyAllowedListForRaceElement, raceId)));
					xLayerValuesDefinition.Add(xLayerItem);
				}

				xLayersDefinitions.Add(xLayerValuesDefinition);
			}

			// The file name is the gender's enum name plus the root name, so Man gives
			// ManLayersDefinitions.xml, saved relative to the working directory.
			new XDocument(xLayersDefinitions).Save(gender + Constants.LayersDefinitions + ".xml");
		}

		/// <summary>
		/// A null sprite is written as an empty element rather than left out.
		/// </summary>
		static XElement SpriteElement(string elementName, Sprite sprite)
		{
			return new XElement(elementName, sprite != null ? sprite.name : string.Empty);
		}

		/// <summary>
		/// Layers is cleared before parsing, so a parse failure leaves it empty; two definitions
		/// with the same LayerType make Dictionary.Add throw.
		/// </summary>
		public void FillByXML(TextAsset xml)
		{
			Layers.Clear();

			LayersDefinitions layersDefinitions = new LayersDefinitions(XDocument.Parse(xml.text, LoadOptions.PreserveWhitespace).Element(PortraitAPIManager.Constants.LayersDefinitions));

			for (int i = 0; i < layersDefinitions.LayerValuesDefinitions.Count; i++)
			{
				Layers.Add(layersDefinitions.LayerValuesDefinitions[i].LayerType, layersDefinitions.LayerValuesDefinitions[i].Layers);
			}
		}
	}
}
