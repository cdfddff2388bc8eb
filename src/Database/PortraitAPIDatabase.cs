/*
 * Parses six XML text assets into definition objects on a single instance and exposes them through
 * static getters: two layer files, three color palette files and one portrait data file. Each
 * getter calls Deserialize first while the static Deserialized flag is false, so whichever getter
 * runs first loads every file at once. Layers come out as one LayersByGender per gender, man then
 * woman. Palettes come out as a dictionary keyed by Eyes, Hair and Skin, which ColorManagement
 * caches.
 */
using PortraitAPI.Definition;
using PortraitAPI.Layers;
using PortraitAPI.Misc;
using System.Collections.Generic;
using UnityEngine;
using TheLastStand.Framework.Database;
using TPLib;
using static PortraitAPI.Commons;
using PortraitAPI.Colors;
using System.Xml.Linq;

namespace PortraitAPI.Database
{
    internal class PortraitAPIDatabase : TheLastStand.Framework.Database.Database<PortraitAPIDatabase>
    {
        /// <summary>
        /// The XML sources are assigned as serialized fields, and only Deserialize builds the
        /// parsed objects below from them.
        /// </summary>
        [SerializeField] private TextAsset manLayersDefinitionsFile = null;
        [SerializeField] private TextAsset womanLayersDefinitionsFile = null;

        [SerializeField] private TextAsset eyesUnitColorDefinitionsFile = null;
        [SerializeField] private TextAsset hairUnitColorDefinitionsFile = null;
        [SerializeField] private TextAsset skinUnitColorDefinitionsFile = null;

        [SerializeField] private TextAsset portraitDataDefinitionFile = null;

        private LayersDefinitions manLayersDefinitions;
        private LayersDefinitions womanLayersDefinitions;
        private UnitColorDefinitions eyesColorDefinitions;
        private UnitColorDefinitions hairColorDefinitions;
        private UnitColorDefinitions skinColorDefinitions;
        private PortraitDataDefinition portraitDataDefinition;
        /// <summary>
        /// Static, so it is shared; it becomes true only after all six files are parsed, so a parse
        /// that throws leaves it false and the next getter tries again.
        /// </summary>
        public static bool Deserialized { get; private set; } = false;

        public static List<LayersByGender> LayersDefinitionsToList()
        {
            if(!Deserialized)
                Instance.Deserialize();
            
            List<LayersByGender> layersByGenders = new List<LayersByGender>();
            LayersByGender man = new LayersByGender(E_Gender.Man, new Dictionary<E_LayerType, List<SimpleLayer>>());
            LayersByGender woman = new LayersByGender(E_Gender.Woman, new Dictionary<E_LayerType, List<SimpleLayer>>());

            // Both genders are filled before LinkGenderToSimpleLayers runs on each, and man is
            // added to the returned list before woman.
            FillDataLayersInThisLayersByGender(Instance.manLayersDefinitions.LayerValuesDefinitions, ref man);
            FillDataLayersInThisLayersByGender(Instance.womanLayersDefinitions.LayerValuesDefinitions, ref woman);

            man.LinkGenderToSimpleLayers();
            woman.LinkGenderToSimpleLayers();

            layersByGenders.Add( man );
            layersByGenders.Add( woman );
            return layersByGenders;
        }

        public static Dictionary<E_ColorTypes, List<ColorSwapPalette>> ColorsDefinitionsToDico()
        {
            if(!Deserialized)
                Instance.Deserialize();
            
            // A new dictionary is built on every call with exactly the three color types;
            // ColorManagement keeps the one it receives.
            Dictionary<E_ColorTypes, List<ColorSwapPalette>> colorsDescriptionDefinitionsToDico = new Dictionary<E_ColorTypes, List<ColorSwapPalette>>();
            colorsDescriptionDefinitionsToDico.Add( E_ColorTypes.Eyes, Instance.eyesColorDefinitions.ToColorSwapList() );
            colorsDescriptionDefinitionsToDico.Add( E_ColorTypes.Hair, Instance.hairColorDefinitions.ToColorSwapList() );
            colorsDescriptionDefinitionsToDico.Add( E_ColorTypes.Skin, Instance.skinColorDefinitions.ToColorSwapList() );
            
            return colorsDescriptionDefinitionsToDico;
        }

        public static List<string> GetFaceIdUnauthorizedBeards()
        {
            if(!Deserialized)
                Instance.Deserialize();
                
            // Like the three getters below, this returns one member of the parsed portrait data
            // definition.
            return Instance.portraitDataDefinition.FaceIdUnauthorizedBeards;
        }

        public static List<GradientData> GetGradientSteps()
        {
            if(!Deserialized)
                Instance.Deserialize();
            
            return Instance.portraitDataDefinition.GradientSteps;
        }

        public static Dictionary<int, E_LayerKind> GetLayersOrder()
        {
            if(!Deserialized)
                Instance.Deserialize();
            
            return Instance.portraitDataDefinition.LayersOrder;
        }

        public static TexturesData GetTexturesData()
        {
            if(!Deserialized)
                Instance.Deserialize();
            
            return Instance.portraitDataDefinition.TexturesData;
        }

        private static void FillDataLayersInThisLayersByGender(List<LayerValuesDefinition> layerValuesDefinitions, ref LayersByGender layersByGender)
        {
            for (int i = 0, len = layerValuesDefinitions.Count ; i < len ; i++)
	        {
                LayerValuesDefinition value = layerValuesDefinitions[i];
                // Each layer type gets its own new list holding the same layer entries in file
                // order, so later additions to it do not change the definition's list.
                List<SimpleLayer> layersOfLayerType = new List<SimpleLayer>();
                for (int j = 0, leng = value.Layers.Count ; j < leng ; j++)
                {
                    layersOfLayerType.Add(value.Layers[j]);
                }
                // Add throws ArgumentException if a layer type appears twice in one gender's file.
                layersByGender.Layers.Add(value.LayerType, layersOfLayerType);
            }
        }

        /// <summary>
        /// The container argument is not read; every source comes from the serialized text assets.
        /// </summary>
        public override void Deserialize(XContainer container = null)
        {
            // Parses in a fixed order: layers, then the three palettes, then portrait data, and
            // only then sets the flag.
            DeserializeLayersDefinitions(manLayersDefinitionsFile, ref manLayersDefinitions);
            DeserializeLayersDefinitions(womanLayersDefinitionsFile, ref womanLayersDefinitions);
            DeserializeColorPalette(eyesUnitColorDefinitionsFile, ref eyesColorDefinitions, E_ColorTypes.Eyes);
            DeserializeColorPalette(hairUnitColorDefinitionsFile, ref hairColorDefinitions, E_ColorTypes.Hair);
            DeserializeColorPalette(skinUnitColorDefinitionsFile, ref skinColorDefinitions, E_ColorTypes.Skin);
            DeserializePortraitDatas();

            Deserialized = true;
        }

        private void DeserializePortraitDatas()
        {
            // The root element must be named PortraitDataDefinition; Element returns null for any
            // other root name.
            XDocument document = XDocument.Parse(portraitDataDefinitionFile.text, LoadOptions.SetBaseUri);
            XElement portraitDataDefinitionElement = document.Element("PortraitDataDefinition");
            portraitDataDefinition = new PortraitDataDefinition(portraitDataDefinitionElement);
        }

        private void DeserializeColorPalette(TextAsset textAsset, ref UnitColorDefinitions unitColorDefinitions, E_ColorTypes colorType)
        {
            XDocument document = XDocument.Parse(textAsset.text, LoadOptions.SetBaseUri);
            // The root name depends on the color type: Hair looks for UnitHairColorDefinitions,
            // Eyes for UnitEyesColorDefinitions.
            XElement unitColorDefinitionsElement = document.Element("Unit" + colorType.ToString() + "ColorDefinitions");
            unitColorDefinitions = new UnitColorDefinitions(unitColorDefinitionsElement, colorType);
        }

        private void DeserializeLayersDefinitions(TextAsset textAsset, ref LayersDefinitions definitions)
        {
            XDocument document = XDocument.Parse(textAsset.text, LoadOptions.SetBaseUri);
            // Both gender files share the LayersDefinitions root name; only the text asset
            // differs.
            XElement unitLayersDefinitionsElement = document.Element("LayersDefinitions");
            definitions = new LayersDefinitions(unitLayersDefinitionsElement);
        }
    }
}
