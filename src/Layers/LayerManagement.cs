/*
 * Looks up portrait layer definitions per gender and composites chosen layers into pixel data.
 * Layer queries share a static cache that is loaded from PortraitAPIDatabase on first use and
 * reloaded whenever it is empty, and can filter out layers whose DLC is not owned. Rendering picks
 * one texture per layer kind through GetTextureByOrder, where the hair layer's ear constraint and
 * the face layer's thin-neck flag decide which ear and clothing textures appear.
 * CreateOneTextureFromMultipleTextures stacks those textures in the manager's layer order into a
 * Color grid, while GetTexturesByLayerKind returns them unstacked, keyed by kind.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using static PortraitAPI.Commons;
using PortraitAPI.Database;
using UnityEngine;

namespace PortraitAPI.Layers
{
    public static class LayerManagement
    {
        /// <summary>
        /// Layer definitions grouped by gender, filled lazily by FillDB and shared by every query;
        /// a reload replaces the whole list.
        /// </summary>
        static List<LayersByGender> tlsLayersDB;

        /// <summary>
        /// Ignores DLC ownership; GetAvailableLayers differs only in dropping layers whose DLC is
        /// not in PortraitAPIManager.OwnedDLCIds.
        /// </summary>
        public static List<T> GetAllLayers<T>(E_Gender gender, E_LayerType layerType) where T : SimpleLayer
        {
            return GetLayers<T>(gender, layerType, false);
        }

        public static List<T> GetAvailableLayers<T>(E_Gender gender, E_LayerType layerType) where T : SimpleLayer
        {
            return GetLayers<T>(gender, layerType, true);
        }

        public static bool IsTheseLayersAvailableForThisGender(E_Gender gender, E_LayerType layerType)
        {
            // Same lazy-load condition as GetLayers, so whichever query runs first triggers the
            // load.
            if (tlsLayersDB == null || tlsLayersDB.Count == 0) FillDB();

            // Only the first entry whose Gender matches is checked; unlike GetLayers, Any gets no
            // merging of Man and Woman here.
            return tlsLayersDB.FirstOrDefault(x => x.Gender == gender).Layers.ContainsKey(layerType);
        }

        public static bool IsThisIndexAvailable(E_Gender gender, E_LayerType layerType, int index)
        {
            // The index points into the unfiltered list; the layer found there counts as available
            // only if a layer with the same Id survives the DLC filter. Example: with 5 layers
            // where layer 3 needs an unowned DLC, index 3 gives false, index 4 true, index 5
            // false.
            var allLayers = GetAllLayers<SimpleLayer>(gender, layerType);
            if (index < allLayers.Count)
            {
                var simpleLayer = allLayers[index];

                var availableLayers = GetAvailableLayers<SimpleLayer>(gender, layerType);

                return availableLayers.Find(simpleLayer1 => simpleLayer1.Id == simpleLayer.Id) != null;
            }
            return false;
        }

        static void FillDB()
        {
            // Replaces the cache with a fresh list from the database; if that list is empty, the
            // next query calls this again.
            tlsLayersDB = PortraitAPIDatabase.LayersDefinitionsToList();
        }

        /// <summary>
        /// Builds a new list on each call, so callers can change it without touching the cache.
        /// Each layer is cast with as T, which gives null for a layer that is not a T, and such
        /// entries are still added rather than dropped.
        /// </summary>
        static List<T> GetLayers<T>(E_Gender gender, E_LayerType layerType, bool removeUnavailableLayersFromMissingDLC) where T : SimpleLayer
        {
            if (tlsLayersDB == null || tlsLayersDB.Count == 0) FillDB();

            var result = new List<T>();
            switch (gender)
            {
                case E_Gender.Man:
                case E_Gender.Woman:
                    // Man and Woman read only their own entry; a layer type missing from it yields
                    // an empty list rather than an error.
                    if (tlsLayersDB.Find(x => x.Gender == gender).Layers.ContainsKey(layerType))
                        result.AddRange(GetLayers(tlsLayersDB.Find(x => x.Gender == gender).Layers, gender, layerType)
                            .Where(layer => IsLayerAvailable(removeUnavailableLayersFromMissingDLC, layer))
                            .Select(x => x as T)
                            .ToList());
                    break;
                // Any puts the Man layers first and then the Woman layers, so indices into the
                // result follow that order.
                case E_Gender.Any:
                    if (tlsLayersDB.Find(x => x.Gender == E_Gender.Man).Layers.ContainsKey(layerType))
                    {
                        result.AddRange(
                            GetLayers(tlsLayersDB.Find(x => x.Gender == E_Gender.Man).Layers, E_Gender.Man, layerType)
                                .Where(layer => IsLayerAvailable(removeUnavailableLayersFromMissingDLC, layer))
                                .Select(x => x as T).ToList());
                    }

                    // Clothes are left out of the Woman half, so Any with Clothes returns only the
                    // Man clothes.
                    if (layerType != E_LayerType.Clothes)
                    {
                        if (tlsLayersDB.Find(x => x.Gender == E_Gender.Woman).Layers.ContainsKey(layerType))
                        {
                            result.AddRange(
                                GetLayers(tlsLayersDB.Find(x => x.Gender == E_Gender.Woman).Layers, E_Gender.Woman,
                                        layerType).Where(layer => IsLayerAvailable(removeUnavailableLayersFromMissingDLC, layer))
                                    .Select(x => x as T)
                                    .ToList());
                        }
                    }
                    break;
                // Any other gender value returns an empty list.
                default:
                    break;
            }

            return result;
        }
        
        /// <summary>
        /// With filtering off every layer passes; with it on, a layer passes when it is not tied to
        /// a DLC or when its DLCId is in the owned set.
        /// </summary>
        static bool IsLayerAvailable(bool removeUnavailableLayersFromMissingDLC, SimpleLayer layer)
        {
            if (!removeUnavailableLayersFromMissingDLC)
                return true;

            return !layer.IsLinkedToDLC || PortraitAPIManager.OwnedDLCIds.Contains(layer.DLCId);
        }

        /// <summary>
        /// Composites the layers into a Width by Height grid taken from
        /// PortraitAPIManager.GetTexturesData. Passing default(Color) as forceColor copies the real
        /// pixels; any other value paints a silhouette in that color. A forVoidColor other than
        /// default fills transparent pixels that do not already hold forceColor.
        /// </summary>
        public static Color[,] CreateOneTextureFromMultipleTextures(Dictionary<E_LayerType, SimpleLayer> layers, Color forceColor = default, Color forVoidColor = default)
        {
            var texData = PortraitAPIManager.GetTexturesData();
            // Cells start as default Color, which is transparent black, so a pixel covered by no
            // layer stays that way unless forVoidColor fills it.
            Color[,] finalTexture = new Color[texData.Width, texData.Height];

            // Sorted by key so the loop below draws lower keys first and later kinds paint over
            // them.
            var layersOrder = PortraitAPIManager.GetLayersOrder()
                    .OrderBy(x => x.Key).ToDictionary(x => x.Key, x => x.Value);

            // Ear placement and thin neck come from the first hair and face layers found; when
            // there is none, the enum default and false apply.
            var hairConstraints = layers.Where(x => x.Value is HairLayer).Select(x => ((HairLayer)x.Value).HairConstraintsOnEars).FirstOrDefault();
            var thinNeck = layers.Where(x => x.Value is FaceLayer).Select(x => ((FaceLayer)x.Value).IsThinNeck).FirstOrDefault();

            for (int k = 0; k < layersOrder.Count; k++)
            {
                var texture = GetTextureByOrder(layersOrder.ElementAt(k).Value, layers, hairConstraints, thinNeck);

                // A kind with no texture for these layers is skipped and leaves the pixels drawn
                // so far untouched.
                if (texture == null)
                    continue;

                for (int x = 0; x < texData.Width; x++)
                {
                    for (int y = 0; y < texData.Height; y++)
                    {
                        // The texture is read at the grid coordinates directly, with no scaling to
                        // the grid size.
                        var col = texture.GetPixel(x, y);

                        // Any nonzero alpha replaces the cell outright. There is no blending, so a
                        // half-transparent pixel hides everything below it.
                        if (col.a != 0 && forceColor == default(Color))
                        {
                            finalTexture[x, y] = col;
                        }
                        else if (col.a != 0)
                        {
                            finalTexture[x, y] = forceColor;
                        }
                        else if (col.a == 0 && forVoidColor != default(Color) && finalTexture[x, y] != forceColor)
                        {
                            // The forceColor check keeps a later layer's transparent pixel from
                            // erasing the silhouette. Example: with forceColor black and
                            // forVoidColor white, a pixel that is opaque in the face but
                            // transparent in the hair stays black, while one that is transparent
                            // in every layer ends up white.
                            finalTexture[x, y] = forVoidColor;
                        }
                    }
                }
            }

            return finalTexture;
        }

        /// <summary>
        /// Returns one entry per layer kind, with a null value where the layers give no texture.
        /// Selection follows the same rules as the compositor, but nothing is stacked.
        /// </summary>
        public static Dictionary<E_LayerKind, Texture2D> GetTexturesByLayerKind(Dictionary<E_LayerType, SimpleLayer> layers)
        {
            Dictionary<E_LayerKind, Texture2D> textures = new Dictionary<E_LayerKind, Texture2D>();
            var hairConstraints = layers.Where(x => x.Value is HairLayer)
                .Select(x => ((HairLayer) x.Value).HairConstraintsOnEars).FirstOrDefault();

            var thinNeck = layers.Where(x => x.Value is FaceLayer)
                .Select(x => ((FaceLayer) x.Value).IsThinNeck).FirstOrDefault();
            
            var length = Enum.GetValues(typeof(E_LayerKind)).Length;
            // Counts from 0 to Length-1 and casts each number, which covers every kind only when
            // the E_LayerKind values run contiguously from zero.
            for (int i = 0; i < length; i++)
            {
                var layerKind = (E_LayerKind) i;
                textures.Add(layerKind, GetTextureByOrder(layerKind, layers, hairConstraints, thinNeck));
            }

            return textures;
        }

        /// <summary>
        /// Copies the cached list for the type into a new list, so later filtering never edits the
        /// cache; an absent type gives an empty list.
        /// </summary>
        static List<SimpleLayer> GetLayers(Dictionary<E_LayerType, List<SimpleLayer>> allLayers, E_Gender gender, E_LayerType layerType)
        {
            var availLayers = new List<SimpleLayer>();
            if (allLayers.ContainsKey(layerType))
                availLayers.AddRange(allLayers[layerType]);

            return availLayers;
        }

        /// <summary>
        /// Maps a layer kind to a single texture from the chosen layers. Returns null when the
        /// matching layer, its Back or Front part, or a case for the kind is missing.
        /// </summary>
        static Texture2D GetTextureByOrder(E_LayerKind value, Dictionary<E_LayerType, SimpleLayer> layers, E_HairConstraintsOnEars hairConstraintsOnEars, bool isThinNeck)
        {
            switch (value)
            {
                case E_LayerKind.HairBack:
                    // The Hair entry is used only if it is a HairLayer; otherwise FirstOrDefault
                    // yields a default pair whose Value is null, and this case returns null.
                    var hairLayer = (HairLayer)layers.Where(x => x.Key == E_LayerType.Hair)
                        .Where(x => x.Value is HairLayer).FirstOrDefault().Value;

                    if (hairLayer == null)
                        return null;

                    if (hairLayer.Back != null)
                    {
                        return hairLayer.Back.texture;
                    }
                    return null;

                case E_LayerKind.FaceBack:
                    var faceLayerBack = (BackFrontLayers)layers.Where(x => x.Key == E_LayerType.Face)
                        .Where(x => x.Value is BackFrontLayers).FirstOrDefault().Value;

                    if (faceLayerBack == null)
                        return null;

                    if (faceLayerBack.Back != null)
                    {
                        return faceLayerBack.Back.texture;
                    }
                    return null;

                case E_LayerKind.ClotheBack:
                    var clotheLayerBack = (ClotheLayer)layers.Where(x => x.Key == E_LayerType.Clothes)
                        .Where(x => x.Value is ClotheLayer).FirstOrDefault().Value;

                    if (clotheLayerBack != null)
                    {
                        // A thin neck uses only the thin-neck variant; when that variant is
                        // missing, the case returns null instead of falling back to the normal
                        // Back.
                        if (isThinNeck)
                        {
                            if (clotheLayerBack.BackThinNeck != null)
                            {
                                return clotheLayerBack.BackThinNeck.texture;
                            }
                            return null;
                        }

                        if (clotheLayerBack.Back != null)
                        {
                            return clotheLayerBack.Back.texture;
                        }
                    }
                    return null;

                case E_LayerKind.ClotheFront:
                    var clotheLayerFront = (ClotheLayer)layers.Where(x => x.Key == E_LayerType.Clothes)
                        .Where(x => x.Value is ClotheLayer).FirstOrDefault().Value;

                    if (clotheLayerFront != null)
                    {
                        // Same thin-neck rule as ClotheBack, using FrontThinNeck in place of
                        // Front.
                        if (isThinNeck)
                        {
                            if (clotheLayerFront.FrontThinNeck != null)
                            {
                                return clotheLayerFront.FrontThinNeck.texture;
                            }
                            return null;
                        }

                        if (clotheLayerFront.Front != null)
                        {
                            return clotheLayerFront.Front.texture;
                        }
                    }

                    return null;

                case E_LayerKind.FaceFront:
                    var faceLayerFront = (BackFrontLayers)layers.Where(x => x.Key == E_LayerType.Face)
                        .Where(x => x.Value is BackFrontLayers).FirstOrDefault().Value;

                    if (faceLayerFront == null)
                        return null;

                    if (faceLayerFront.Front != null)
                    {
                        return faceLayerFront.Front.texture;
                    }
                    return null;

                case E_LayerKind.EarsBack:
                    // Ears always draw their Front texture, and the hair constraint only picks the
                    // slot. ForceEarsToFront or NoEars empty this back slot, while EarsOnBack or
                    // NoEars empty the front slot, so any other value draws the ears in both
                    // slots.
                    if (hairConstraintsOnEars == E_HairConstraintsOnEars.ForceEarsToFront ||
                        hairConstraintsOnEars == E_HairConstraintsOnEars.NoEars)
                        return null;

                    // On a dictionary, FirstOrDefault returns a default pair when the key is
                    // missing, and that pair's Value is null, hence the null check.
                    var earsLayerBack = layers.FirstOrDefault(x => x.Key == E_LayerType.Ears).Value;
                    if (earsLayerBack == null || earsLayerBack.Front == null)
                        return null;
                    return earsLayerBack.Front.texture;

                case E_LayerKind.Detail:
                    var detailsLayer = layers.FirstOrDefault(x => x.Key == E_LayerType.Details).Value;

                    if (detailsLayer == null)
                        return null;

                    if (detailsLayer.Front != null)
                    {
                        return detailsLayer.Front.texture;
                    }
                    return null;

                case E_LayerKind.Mouth:
                    var mouthLayer = layers.FirstOrDefault(x => x.Key == E_LayerType.Mouth).Value;

                    if (mouthLayer == null)
                        return null;

                    if (mouthLayer.Front != null)
                    {
                        return mouthLayer.Front.texture;
                    }
                    return null;

                case E_LayerKind.Beard:
                    // The ContainsKey check exits early, and the null check below still covers a
                    // Beard key mapped to null.
                    if (!layers.ContainsKey(E_LayerType.Beard))
                        return null;

                    var beardLayer = layers.FirstOrDefault(x => x.Key == E_LayerType.Beard).Value;

                    if (beardLayer == null)
                        return null;

                    if (beardLayer.Front != null)
                    {
                        return beardLayer.Front.texture;
                    }
                    return null;

                case E_LayerKind.Eyes:
                    var eyesLayer = layers.FirstOrDefault(x => x.Key == E_LayerType.Eyes).Value;

                    if (eyesLayer == null)
                        return null;

                    if (eyesLayer.Front != null)
                    {
                        return eyesLayer.Front.texture;
                    }
                    return null;

                case E_LayerKind.Nose:
                    var noseLayer = layers.FirstOrDefault(x => x.Key == E_LayerType.Nose).Value;

                    if (noseLayer == null)
                        return null;

                    if (noseLayer.Front != null)
                    {
                        return noseLayer.Front.texture;
                    }
                    return null;

                case E_LayerKind.EyeBrows:
                    var eyeBrows = layers.FirstOrDefault(x => x.Key == E_LayerType.EyeBrows).Value;

                    if (eyeBrows == null)
                        return null;

                    if (eyeBrows.Front != null)
                    {
                        return eyeBrows.Front.texture;
                    }
                    return null;

                case E_LayerKind.HairFront:
                    var hairLayerFront = (HairLayer)layers.Where(x => x.Key == E_LayerType.Hair)
                        .Where(x => x.Value is HairLayer).FirstOrDefault().Value;

                    if (hairLayerFront == null)
                        return null;

                    if (hairLayerFront.Front != null)
                    {
                        return hairLayerFront.Front.texture;
                    }
                    return null;
                case E_LayerKind.EarsFront:
                    // Mirror of EarsBack: EarsOnBack or NoEars keep the ears out of the front
                    // slot.
                    if (hairConstraintsOnEars == E_HairConstraintsOnEars.EarsOnBack ||
                        hairConstraintsOnEars == E_HairConstraintsOnEars.NoEars)
                        return null;

                    var earsLayerFront = layers.FirstOrDefault(x => x.Key == E_LayerType.Ears).Value;
                    if (earsLayerFront == null || earsLayerFront.Front == null)
                        return null;
                    return earsLayerFront.Front.texture;
            }

            // Reached for kinds that have no case, and they add no texture.
            return null;
        }
    }
}
