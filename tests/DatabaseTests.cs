/*
 * Checks what the library reads from its XML data: layers sorted by gender and type, which layers
 * owned DLCs unlock, the portrait definition's order, texture and gradient values, the color
 * palettes and the colorizer texture they fill, and how a bad definition is reported. Every test
 * goes through static state, so the tests run one at a time. Tests that change DLC ownership set
 * it back to an empty set in a finally block, so later tests start with no DLC owned. Ids, Hex and
 * CaptureLog are reused by the other test classes through using static.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using PortraitAPI.Colors;
using PortraitAPI.Definition;
using PortraitAPI.Layers;
using UnityEngine;
using Xunit;
using static PortraitAPI.Commons;

// The library keeps its database, layers and palettes in static state: its tests run one at a time
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PortraitAPI.Tests
{
    public class DatabaseTests
    {
        /// <summary>
        /// The array keeps the list's order, so an assertion on it checks order as well as
        /// membership.
        /// </summary>
        internal static string[] Ids(IEnumerable<SimpleLayer> layers) => layers.Select(layer => layer.Id).ToArray();

        /// <summary>
        /// Gives eight hex digits, red, green, blue then alpha, with no leading '#'. For example,
        /// opaque white gives "FFFFFFFF".
        /// </summary>
        internal static string Hex(Color color) => ColorUtility.ToHtmlStringRGBA(color);

        // What Debug writes while the action runs
        internal static string CaptureLog(Action action)
        {
            // Both streams are saved so they can be put back afterwards.
            TextWriter output = Console.Out;
            TextWriter error = Console.Error;
            var writer = new StringWriter();
            // Output and error go to the same writer, so messages from either stream appear
            // together in the returned string.
            Console.SetOut(writer);
            Console.SetError(writer);
            try
            {
                action();
            }
            finally
            {
                // The streams are restored in finally, so an action that throws doesn't leave
                // later tests writing into this writer.
                Console.SetOut(output);
                Console.SetError(error);
            }
            return writer.ToString();
        }

        [Fact]
        public void LayersOfADLCNotOwnedAreNotAvailable()
        {
            // With no DLC owned, GetAllLayers still lists DetailsDLC but GetAvailableLayers drops
            // it. Index 2, past the two Details layers, also reports false instead of throwing.
            PortraitAPIManager.InitOwnedDLCIds(new HashSet<string>());
            Assert.Equal(new[] { "Details", "DetailsDLC" }, Ids(LayerManagement.GetAllLayers<SimpleLayer>(E_Gender.Man, E_LayerType.Details)));
            Assert.Equal(new[] { "Details" }, Ids(LayerManagement.GetAvailableLayers<SimpleLayer>(E_Gender.Man, E_LayerType.Details)));
            Assert.True(LayerManagement.IsThisIndexAvailable(E_Gender.Man, E_LayerType.Details, 0));
            Assert.False(LayerManagement.IsThisIndexAvailable(E_Gender.Man, E_LayerType.Details, 1));
            Assert.False(LayerManagement.IsThisIndexAvailable(E_Gender.Man, E_LayerType.Details, 2));

            // Owning "DLC1" makes DetailsDLC available at index 1.
            PortraitAPIManager.InitOwnedDLCIds(new HashSet<string> { "DLC1" });
            try
            {
                Assert.Equal(new[] { "Details", "DetailsDLC" }, Ids(LayerManagement.GetAvailableLayers<SimpleLayer>(E_Gender.Man, E_LayerType.Details)));
                Assert.True(LayerManagement.IsThisIndexAvailable(E_Gender.Man, E_LayerType.Details, 1));
            }
            finally
            {
                // Resets ownership to none, because ownership is static and the other tests expect
                // no DLC.
                PortraitAPIManager.InitOwnedDLCIds(new HashSet<string>());
            }
        }

        [Fact]
        public void LayersAreKeptByGender()
        {
            Assert.True(LayerManagement.IsTheseLayersAvailableForThisGender(E_Gender.Man, E_LayerType.Beard));
            Assert.False(LayerManagement.IsTheseLayersAvailableForThisGender(E_Gender.Woman, E_LayerType.Beard));

            // Any gathers the faces of both genders, the man's faces first, and each layer keeps
            // its own Gender.
            List<SimpleLayer> faces = LayerManagement.GetAllLayers<SimpleLayer>(E_Gender.Any, E_LayerType.Face);
            Assert.Equal(new[] { "FaceLarge", "FaceThin", "WomanFace" }, Ids(faces));
            Assert.Equal(new[] { E_Gender.Man, E_Gender.Man, E_Gender.Woman }, faces.Select(layer => layer.Gender));
            Assert.Equal(new[] { "Clothes" }, Ids(LayerManagement.GetAllLayers<SimpleLayer>(E_Gender.Any, E_LayerType.Clothes)));
        }

        [Fact]
        public void PortraitDataIsReadFromItsDefinition()
        {
            // Face id "2" is the only face that refuses beards, which is why a man with face "2"
            // gets beard index -1 in GenerationTests.
            Assert.Equal(new[] { "2" }, PortraitAPIManager.GetFaceIdUnauthorizedBeards());
            Dictionary<int, E_LayerKind> layersOrder = PortraitAPIManager.GetLayersOrder();
            // Every E_LayerKind appears exactly once among the order's values. Position 0 holds
            // HairBack and position 13 holds HairFront.
            Assert.Equal(Enum.GetValues<E_LayerKind>().OrderBy(kind => kind), layersOrder.Values.OrderBy(kind => kind));
            Assert.Equal(E_LayerKind.HairBack, layersOrder[0]);
            Assert.Equal(E_LayerKind.HairFront, layersOrder[13]);

            // The empty texture takes its size and settings from TexturesData.
            Texture2D texture = PortraitAPIManager.CreateEmptyTexture();
            Assert.Equal((16, 16, TextureFormat.RGBA32, FilterMode.Point, TextureWrapMode.Clamp), (texture.width, texture.height, texture.format, texture.filterMode, texture.wrapMode));
            Assert.Equal(28, PortraitAPIManager.GetTexturesData().PixelPerUnit);

            // Where the system's decimal separator is a comma, the data's dotted values still read the same
            CultureInfo culture = CultureInfo.CurrentCulture;
            // German formatting uses a comma as the decimal separator, so this checks that "0.5"
            // in the data still reads as 0.5.
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                // The definition is built straight from the file instead of through the loaded
                // database, so its parsing runs again under the changed culture.
                var definition = new PortraitDataDefinition(XDocument.Load(Path.Combine(AppContext.BaseDirectory, "Resources/Definitions/PortraitDataDefinition.xml")).Root);
                Assert.Equal(0.5f, definition.GradientSteps[1].Lerp);
                Assert.Equal((0.5f, 0f), (definition.TexturesData.PivotPoint.x, definition.TexturesData.PivotPoint.y));
            }
            finally
            {
                // Restored in finally, so a failed assertion doesn't leave the German culture in
                // place for later tests.
                CultureInfo.CurrentCulture = culture;
            }
        }

        [Fact]
        public void PalettesAreFoundAndWrittenIntoTheColorizerTexture()
        {
            Assert.Equal(new[] { "Brown", "Blond" }, ColorManagement.GetAllColorsOfAType(E_ColorTypes.Hair).Select(palette => palette.Id));
            // On a miss the out value is null, so callers must check the returned bool first.
            Assert.True(ColorManagement.IsThisIdExists("Pale", out ColorSwapPalette pale));
            Assert.Equal(12, pale.ColorSwaps.Single().Index);
            Assert.False(ColorManagement.IsThisIdExists("Green", out ColorSwapPalette none));
            Assert.Null(none);

            // Each pair is a color type and a palette index. The chosen palettes' swap colors are
            // written into row 0 of the colorizer, and the pixel x values asserted below are
            // positions the data fills.
            Texture2D colorizer = ColorManagement.UpdateColorizerTexture(new List<(E_ColorTypes type, int id)> { (E_ColorTypes.Hair, 0), (E_ColorTypes.Eyes, 0) });
            Assert.Equal("4A2E1BFF", Hex(colorizer.GetPixel(23, 0)));
            Assert.Equal("2E1B10FF", Hex(colorizer.GetPixel(30, 0)));
            Assert.Equal("3B6FA0FF", Hex(colorizer.GetPixel(10, 0)));

            // A fresh colorizer is 100 by 1, with every pixel fully transparent.
            colorizer = ColorManagement.CreateColorizerTexture();
            Assert.Equal((100, 1), (colorizer.width, colorizer.height));
            Assert.All(Enumerable.Range(0, 100), x => Assert.Equal(new Color(0, 0, 0, 0), colorizer.GetPixel(x, 0)));
        }

        [Fact]
        public void ReadingReportsAnUnknownLayerTypeOrWeightAndGoesOn()
        {
            // The definition is assigned inside the lambda so that both the log and the result can
            // be checked.
            LayerValuesDefinition definition = null;
            // "Wings" is not a layer type and "heavy" is not an int. Reading logs both problems
            // and still builds both items.
            string errors = CaptureLog(() => definition = new LayerValuesDefinition(XElement.Parse(
                "<LayerValuesDefinition LayerType=\"Wings\"><LayerItem Id=\"A\" Weight=\"heavy\"><Front /></LayerItem><LayerItem Id=\"B\"><Front /></LayerItem></LayerValuesDefinition>")));

            Assert.Contains("LayerType isn't a valid E_LayerType", errors);
            Assert.Contains("Weight isn't a valid int", errors);
            Assert.Equal(new[] { "A", "B" }, Ids(definition.Layers));
            // LayerGlobalIndex counts the items from 0 in file order. B has no Weight attribute,
            // so it keeps the default of 1.
            Assert.Equal(new[] { 0, 1 }, definition.Layers.Select(layer => layer.LayerGlobalIndex));
            Assert.Equal(1, definition.Layers[1].Weight);
        }
    }
}
