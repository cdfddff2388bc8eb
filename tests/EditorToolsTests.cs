/*
 * Exercises the editor-side tools that write data files and the readers that load those files
 * back. LayersDB.FillByXML fills per-type layer lists from a layers definition. GenerateXML writes
 * those lists back out, and the test reloads the written file and compares it item by item.
 * PalettesDB.Serialize writes palettes in the form that UnitColorDefinitions reads. The writing
 * tests run inside a temporary working folder, because the tools write files with relative names
 * into the current directory.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using PortraitAPI.Colors;
using PortraitAPI.Definition;
using PortraitAPI.Layers;
using PortraitAPI.ScriptableObjects;
using UnityEngine;
using Xunit;
using static PortraitAPI.Commons;
using static PortraitAPI.Tests.DatabaseTests;

namespace PortraitAPI.Tests
{
    public class EditorToolsTests
    {
        /// <summary>
        /// A relative path is resolved against the current directory, so inside InTempFolder this
        /// reads what the tool just wrote.
        /// </summary>
        static LayersDB FilledLayersDB(string path)
        {
            LayersDB layersDB = ScriptableObject.CreateInstance<LayersDB>();
            layersDB.FillByXML(new TextAsset(File.ReadAllText(path)));
            return layersDB;
        }

        /// <summary>
        /// Joins every field any layer class can carry into one string, with missing parts left
        /// empty. Two layers therefore compare equal only if all fields match. For example,
        /// "HairLayer|HairNoEars|1||Hair|||||NoEars|2|" reads as: weight 1, no DLC, front sprite
        /// "Hair", four empty fields from Back to IsThinNeck, ear constraint NoEars, face id 2.
        /// </summary>
        static string Describe(SimpleLayer layer)
        {
            var hair = layer as HairLayer;
            var clothe = layer as ClotheLayer;
            return string.Join("|", layer.GetType().Name, layer.Id, layer.Weight, layer.DLCId, layer.Front?.name, (layer as BackFrontLayers)?.Back?.name,
                clothe?.FrontThinNeck?.name, clothe?.BackThinNeck?.name, (layer as FaceLayer)?.IsThinNeck, hair?.HairConstraintsOnEars, hair?.FaceId,
                string.Join(",", (layer as BeardLayers)?.FaceIds ?? new List<string>()), string.Join(",", layer.IncompatibleWithRaceIdsAtGeneration),
                string.Join(",", layer.RestrictedToRaceIdsAtGeneration), string.Join(",", layer.AddedToOnlyAllowedLayersListForRaceIdsAtGeneration));
        }

        // Runs the action in an empty working folder, where the tools write their files
        static void InTempFolder(Action action)
        {
            // The temporary subdirectory is new and unique, so files from other runs can't be read
            // back by mistake.
            string folder = Directory.CreateTempSubdirectory().FullName;
            string current = Directory.GetCurrentDirectory();
            Directory.SetCurrentDirectory(folder);
            try
            {
                action();
            }
            finally
            {
                // The working directory is restored before the delete, and the recursive delete
                // removes everything the tools wrote.
                Directory.SetCurrentDirectory(current);
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void FillByXMLFillsTheLayersByType()
        {
            LayersDB layersDB = FilledLayersDB(Path.Combine(AppContext.BaseDirectory, "Resources/Definitions/WomanLayersDefinitions.xml"));

            // The woman's file fills every layer type except Beard, and the keys are compared in
            // enum order.
            Assert.Equal(Enum.GetValues<E_LayerType>().Where(layerType => layerType != E_LayerType.Beard), layersDB.Layers.Keys);
            HairLayer hair = Assert.IsType<HairLayer>(layersDB.Layers[E_LayerType.Hair].Single());
            Assert.Equal(("WomanHair", "1", "Hair"), (hair.Id, hair.FaceId, hair.Front.name));

            // A clothe item without its thin-neck back and a hair item without its face id are read all the same
            layersDB.FillByXML(new TextAsset("<LayersDefinitions><LayerValuesDefinition LayerType=\"Clothes\"><LayerItem Id=\"C\"><Front /><Back>Clothes</Back><FrontThinNeck>ClothesThin</FrontThinNeck></LayerItem></LayerValuesDefinition>"
                + "<LayerValuesDefinition LayerType=\"Hair\"><LayerItem Id=\"H\"><Front /><Back /><HairConstraintsOnEars Value=\"NoEars\" /></LayerItem></LayerValuesDefinition></LayersDefinitions>"));
            // A second FillByXML replaces the earlier lists, as Single shows: each type holds only
            // the new item. A missing BackThinNeck stays null while FrontThinNeck is still read.
            ClotheLayer clothes = Assert.IsType<ClotheLayer>(layersDB.Layers[E_LayerType.Clothes].Single());
            Assert.Equal(("ClothesThin", null), (clothes.FrontThinNeck.name, clothes.BackThinNeck));
            hair = Assert.IsType<HairLayer>(layersDB.Layers[E_LayerType.Hair].Single());
            // A hair item without a face id gets a null FaceId.
            Assert.Equal((E_HairConstraintsOnEars.NoEars, null), (hair.HairConstraintsOnEars, hair.FaceId));
        }

        [Fact]
        public void GenerateXMLWritesTheLayersThatFillByXMLReads()
        {
            LayersDB layersDB = FilledLayersDB(Path.Combine(AppContext.BaseDirectory, "Resources/Definitions/ManLayersDefinitions.xml"));
            InTempFolder(() =>
            {
                // Writes ManLayersDefinitions.xml into the temporary folder. The reloaded lists
                // are then compared type by type, in order, through Describe.
                layersDB.GenerateXML(E_Gender.Man);
                LayersDB readBack = FilledLayersDB("ManLayersDefinitions.xml");

                Assert.Equal(layersDB.Layers.Keys, readBack.Layers.Keys);
                foreach (E_LayerType layerType in layersDB.Layers.Keys)
                    Assert.Equal(layersDB.Layers[layerType].Select(Describe), readBack.Layers[layerType].Select(Describe));
            });
            // These checks run on the original data after the folder is gone. They confirm the
            // round trip compared real content: a clothe layer with a thin-neck front, a hair
            // layer with NoEars and face id 2, and a weight-1000 layer tied to DLC1.
            string described = string.Join("\n", layersDB.Layers.Values.SelectMany(layers => layers).Select(Describe));
            Assert.Contains("ClotheLayer|Clothes|1||Clothes||ClothesThin|", described);
            Assert.Contains("HairLayer|HairNoEars|1||Hair|||||NoEars|2|", described);
            Assert.Contains("SimpleLayer|DetailsDLC|1000|DLC1|", described);
        }

        [Fact]
        public void PalettesDBSerializeWritesThePalettesThatUnitColorDefinitionsReads()
        {
            PalettesDB palettesDB = ScriptableObject.CreateInstance<PalettesDB>();
            // The two palettes cover two cases: one holds a color with an alpha digit pair and one
            // without, and the other holds no swaps at all.
            palettesDB.ColorSwapPalettes.Add(new ColorSwapPalette { Id = "Red", ColorSwaps = { new ColorSwap(3, "#FF000080"), new ColorSwap(7, "#0A141E") } });
            palettesDB.ColorSwapPalettes.Add(new ColorSwapPalette { Id = "Empty" });

            InTempFolder(() =>
            {
                palettesDB.Serialize(E_ColorTypes.Hair);
                // The file name comes from the color type, here UnitHairColorDefinitions.xml, with
                // a root element of the same name.
                var readBack = new UnitColorDefinitions(XDocument.Load("UnitHairColorDefinitions.xml").Element("UnitHairColorDefinitions"), E_ColorTypes.Hair);

                Assert.Equal(new[] { "Red", "Empty" }, readBack.ColorSwapPalettes.Select(palette => palette.Id));
                // "#FF000080" keeps its alpha. "#0A141E", which has no alpha digits, reads back as
                // fully opaque.
                Assert.Equal(new[] { (3, "FF000080"), (7, "0A141EFF") }, readBack.ToColorSwapList()[0].ColorSwaps.Select(swap => (swap.Index, Hex(swap.OutputColor))));
                // A palette with no swaps is written and read back as an empty palette, not
                // dropped.
                Assert.Empty(readBack.ColorSwapPalettes[1].ColorSwapDefinitions);

                // A folder with the target file's name makes writing fail. Serialize logs a
                // message naming the file and doesn't throw, since CaptureLog would pass an
                // exception on.
                Directory.CreateDirectory("UnitEyesColorDefinitions.xml");
                Assert.Contains("UnitEyesColorDefinitions.xml", CaptureLog(() => palettesDB.Serialize(E_ColorTypes.Eyes)));
            });
        }
    }
}
