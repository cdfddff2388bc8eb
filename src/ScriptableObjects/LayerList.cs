using UnityEngine;
using Sirenix.OdinInspector;
using System.Collections.Generic;
using PortraitAPI.Layers;
using System.Xml.Linq;
using PortraitAPI.Definition;
using static PortraitAPI.Commons;

namespace PortraitAPI.ScriptableObjects
{
	[CreateAssetMenu(fileName = "NewGenderLayersList", menuName = "GALRIVAN/PortraitTool/LayersDB", order = -800)]
	public class LayersDB : SerializedScriptableObject
	{
		public Dictionary<E_LayerType, List<SimpleLayer>> Layers = new Dictionary<E_LayerType, List<SimpleLayer>>();

		public void GenerateXML(E_Gender gender)
		{
			LayersDefinitions test = new LayersDefinitions(null);
		}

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
