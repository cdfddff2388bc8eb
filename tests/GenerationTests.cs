/*
 * Covers portrait generation. Random portraits are built from a gender string, a face id, a seeded
 * Random and a race id. A portrait is rebuilt from its code, layers are sorted into textures by
 * layer kind and flattened into one color grid, and the background outline is drawn around
 * sprites. Fixed seeds make each random pick repeatable. Expected colors are compared through Hex,
 * and pixel coordinates refer to the 16 by 16 test textures.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PortraitAPI.Layers;
using PortraitAPI.Misc;
using UnityEngine;
using Xunit;
using static PortraitAPI.Commons;
using static PortraitAPI.Tests.DatabaseTests;

namespace PortraitAPI.Tests
{
    public class GenerationTests
    {
        /// <summary>
        /// The expected Hex colors at pixel (4, 9) of the flattened portrait: Skin when nothing
        /// covers it, Ear when the ears are drawn in front of the hair.
        /// </summary>
        const string Skin = "E0B18FFF";
        const string Ear = "C87878FF";

        /// <summary>
        /// The gender is passed as "Male" or "Female" and comes back in the code as Man or Woman.
        /// Each call gets an empty DLC set.
        /// </summary>
        static PortraitGenerationResult Generate(string gender, string faceId, int seed, string raceId = "Human")
        {
            return PortraitAPIManager.GeneratePortrait(gender, faceId, new System.Random(seed), raceId, new HashSet<string>());
        }

        /// <summary>
        /// The layer index stored in the portrait's code for this type, where -1 means that type
        /// has no layer.
        /// </summary>
        static int Index(PortraitGenerationResult result, E_LayerType layerType) => result.Code.CodeSectionDatas[layerType].LayerIndex;

        /// <summary>
        /// Builds a man's layers from indexes in layer-type order: face and hair as given, 0 for
        /// the other types, and -1 in the seventh entry, which leaves that type without a layer.
        /// </summary>
        static Dictionary<E_LayerType, SimpleLayer> Layers(int face, int hair)
        {
            return PortraitAPIManager.RetrieveLayersFromIndexes(E_Gender.Man, new List<int> { face, hair, 0, 0, 0, 0, -1, 0, 0, 0 });
        }

        [Fact]
        public void RandomPortraitHasItsFaceItsOutlinedBackgroundAndItsCode()
        {
            PortraitGenerationResult result = Generate("Male", "1", 3);

            Texture2D front = result.Front.texture;
            Assert.Equal(Skin, Hex(front.GetPixel(8, 9)));
            Assert.Equal("5A3214FF", Hex(front.GetPixel(8, 13)));
            Assert.Equal("1428A0FF", Hex(front.GetPixel(6, 10)));
            // Pixel (0, 9) lies outside the face, so the front texture stays transparent there.
            Assert.Equal("00000000", Hex(front.GetPixel(0, 9)));

            Texture2D back = result.Back.texture;
            // The back texture is filled under the head, and the outline then takes a different
            // step color at each pixel further out along row 9.
            Assert.Equal("FFFFFFFF", Hex(back.GetPixel(8, 9)));
            Assert.Equal("FF0000FF", Hex(back.GetPixel(1, 9)));
            Assert.Equal("008040FF", Hex(back.GetPixel(0, 9)));
            Assert.Equal("000080FF", Hex(back.GetPixel(0, 15)));

            Assert.Equal(E_Gender.Man, result.Code.Gender);
            Assert.Equal(PortraitAPIManager.PortraitAPIVersion, result.Code.PortraitAPIVersion);
            // The code holds an entry for every one of the 10 layer types, including types the
            // portrait may not draw. Face "1" allows only hair indexes 0 and 1.
            Assert.Equal(10, result.Code.CodeSectionDatas.Count);
            Assert.Contains(Index(result, E_LayerType.Hair), new[] { 0, 1 });
            Assert.Equal(0, Index(result, E_LayerType.Beard));
        }

        [Fact]
        public void HairAndBeardFollowTheFaceIdAndWomenHaveNoBeard()
        {
            // Face "2" refuses beards and takes hair index 2, so the beard's index is -1 and pixel
            // (2, 9) stays transparent.
            PortraitGenerationResult result = Generate("Male", "2", 1);
            Assert.Equal(2, Index(result, E_LayerType.Hair));
            Assert.Equal(-1, Index(result, E_LayerType.Beard));
            Assert.Equal("00000000", Hex(result.Front.texture.GetPixel(2, 9)));

            result = Generate("Female", "1", 1);
            Assert.Equal(E_Gender.Woman, result.Code.Gender);
            // Women have no beard layers, so the index is -1 for them too.
            Assert.Equal(-1, Index(result, E_LayerType.Beard));
        }

        [Fact]
        public void RaceRulesAndDLCsLimitThePick()
        {
            // Over 20 seeds, race rules force these picks: Elf eyes 0, Human nose 0, Dwarf mouth
            // 1. Without an owned DLC, details stay at 0.
            for (int seed = 0; seed < 20; seed++)
            {
                Assert.Equal(0, Index(Generate("Male", "1", seed, "Elf"), E_LayerType.Eyes));
                Assert.Equal(0, Index(Generate("Male", "1", seed), E_LayerType.Nose));
                Assert.Equal(1, Index(Generate("Male", "1", seed, "Dwarf"), E_LayerType.Mouth));
                Assert.Equal(0, Index(Generate("Male", "1", seed), E_LayerType.Details));
            }
            // An Elf can get nose 1 for some seed, so the Human nose rule doesn't bind Elves.
            Assert.Contains(1, Enumerable.Range(0, 20).Select(seed => Index(Generate("Male", "1", seed, "Elf"), E_LayerType.Nose)));

            var dlc = new HashSet<string> { "DLC1" };
            // Ownership is set both in the manager and in the set passed to GeneratePortrait. With
            // DLC1 owned, seed 0 picks the DLC details layer at index 1.
            PortraitAPIManager.InitOwnedDLCIds(dlc);
            try
            {
                Assert.Equal(1, PortraitAPIManager.GeneratePortrait("Male", "1", new System.Random(0), "Human", dlc).Code.CodeSectionDatas[E_LayerType.Details].LayerIndex);
            }
            finally
            {
                PortraitAPIManager.InitOwnedDLCIds(new HashSet<string>());
            }
        }

        [Fact]
        public void PortraitFromItsCodeIsTheSame()
        {
            for (int seed = 0; seed < 4; seed++)
            {
                PortraitGenerationResult result = Generate("Male", "1", seed);
                // Rebuilding from the code alone must give the same front texture, pixel for
                // pixel.
                PortraitGenerationResult fromCode = PortraitAPIManager.GeneratePortrait(result.Code);

                for (int x = 0; x < 16; x++)
                    for (int y = 0; y < 16; y++)
                        Assert.Equal(result.Front.texture.GetPixel(x, y), fromCode.Front.texture.GetPixel(x, y));

                // Layers found from the code's entries and layers found from the bare index list
                // must match. A layer's LayerGlobalIndex equals the index stored in the code.
                Dictionary<E_LayerType, SimpleLayer> layers = PortraitAPIManager.RetrieveLayersFromDatas(result.Code.CodeSectionDatas);
                List<int> indexes = Enum.GetValues<E_LayerType>().Select(layerType => Index(result, layerType)).ToList();
                Assert.Equal(layers, PortraitAPIManager.RetrieveLayersFromIndexes(E_Gender.Man, indexes));
                Assert.Equal(Index(result, E_LayerType.Hair), layers[E_LayerType.Hair].LayerGlobalIndex);
            }
        }

        [Fact]
        public void HairPlacesTheEarsAndTheNeckPicksTheClothes()
        {
            // Hair 0 puts the ears behind, hair 1 puts them in front, and hair 2 (NoEars) draws
            // none. With face 1, the clothes use their thin-neck sprites.
            Dictionary<E_LayerKind, Texture2D> earsBack = LayerManagement.GetTexturesByLayerKind(Layers(0, 0));
            Dictionary<E_LayerKind, Texture2D> earsFront = LayerManagement.GetTexturesByLayerKind(Layers(1, 1));
            Dictionary<E_LayerKind, Texture2D> noEars = LayerManagement.GetTexturesByLayerKind(Layers(1, 2));
            // There is one entry per layer kind, with null where no texture applies.
            Assert.Equal(14, earsBack.Count);
            Assert.Equal((true, false), (earsBack[E_LayerKind.EarsBack] != null, earsBack[E_LayerKind.EarsFront] != null));
            Assert.Equal((false, true), (earsFront[E_LayerKind.EarsBack] != null, earsFront[E_LayerKind.EarsFront] != null));
            Assert.Equal((false, false), (noEars[E_LayerKind.EarsBack] != null, noEars[E_LayerKind.EarsFront] != null));
            foreach (int hair in new[] { 0, 1 })
            {
                // With no Ears layer, neither ear kind gets a texture, whatever the hair. The
                // flattened pixel (4, 9) then shows skin.
                Dictionary<E_LayerType, SimpleLayer> withoutEars = Layers(0, hair);
                withoutEars.Remove(E_LayerType.Ears);
                Dictionary<E_LayerKind, Texture2D> textures = LayerManagement.GetTexturesByLayerKind(withoutEars);
                Assert.Equal((false, false), (textures[E_LayerKind.EarsBack] != null, textures[E_LayerKind.EarsFront] != null));
                Assert.Equal(Skin, Hex(LayerManagement.CreateOneTextureFromMultipleTextures(withoutEars)[4, 9]));
            }

            ClotheLayer clothes = (ClotheLayer)Layers(0, 0)[E_LayerType.Clothes];
            Assert.Same(clothes.Front.texture, earsBack[E_LayerKind.ClotheFront]);
            Assert.Same(clothes.FrontThinNeck.texture, earsFront[E_LayerKind.ClotheFront]);
            // The clothes have no thin-neck back, so with face 1 ClotheBack is null instead of
            // falling back to the normal back.
            Assert.Null(earsFront[E_LayerKind.ClotheBack]);

            Assert.Equal(Skin, Hex(LayerManagement.CreateOneTextureFromMultipleTextures(Layers(0, 0))[4, 9]));
            Assert.Equal(Ear, Hex(LayerManagement.CreateOneTextureFromMultipleTextures(Layers(0, 1))[4, 9]));
            // The grid is indexed [x, y]. With two colors given, a covered pixel takes the first
            // color and an uncovered pixel takes the second.
            Color[,] blackAndWhite = LayerManagement.CreateOneTextureFromMultipleTextures(Layers(0, 0), Color.white, Color.black);
            Assert.Equal((Color.white, Color.black), (blackAndWhite[4, 9], blackAndWhite[0, 9]));
        }

        [Fact]
        public void BackgroundIsDrawnAroundTheSpriteRenderers()
        {
            SimpleLayer face = Layers(0, 0)[E_LayerType.Face];
            // The second renderer has no sprite, and WriteTexture still draws the outline around
            // the first.
            var renderers = new List<SpriteRenderer> { new SpriteRenderer { sprite = face.Front }, new SpriteRenderer() };

            Texture2D background = BackgroundCreater.WriteTexture(renderers);
            // Column 3 lies inside the face, and each column further out along row 9 takes the
            // next gradient step.
            Assert.Equal("FFFFFFFF", Hex(background.GetPixel(3, 9)));
            Assert.Equal("FF0000FF", Hex(background.GetPixel(2, 9)));
            Assert.Equal("008040FF", Hex(background.GetPixel(1, 9)));
            Assert.Equal("000080FF", Hex(background.GetPixel(0, 9)));

            // GetGradientSteps returns the database's own list. Clearing it empties the steps that
            // WriteTexture reads, which makes WriteTexture log an error and return null.
            List<GradientData> gradientSteps = Database.PortraitAPIDatabase.GetGradientSteps();
            List<GradientData> kept = gradientSteps.ToList();
            gradientSteps.Clear();
            try
            {
                string errors = CaptureLog(() => background = BackgroundCreater.WriteTexture(renderers));
                Assert.Null(background);
                Assert.Contains("didn't give a value to GradientSteps", errors);
            }
            finally
            {
                // The saved steps are put back in finally, so later tests draw backgrounds again.
                gradientSteps.AddRange(kept);
            }
        }
    }
}
