/*
 * Turns one LayerValuesDefinition XML element into a typed list of portrait layers. Deserialize
 * reads the LayerType attribute, then walks every LayerItem child. For each item it picks a layer
 * class from which child elements are present, fills Id, Weight and sprites, and runs the shared
 * race-restriction and DLC helpers before appending the layer to Layers. Sprites are loaded
 * through Resources from paths under PortraitAPIManager.Constants.PathToLayersTextures. After each
 * append, the new layer is stamped with its position in Layers as its LayerGlobalIndex. Parse
 * failures are logged, and the item is still added with default values.
 */
using static PortraitAPI.Commons;
using PortraitAPI.Layers;
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using TheLastStand.Framework.Serialization;
using UnityEngine;
using System.IO;

namespace PortraitAPI.Definition
{
    public class LayerValuesDefinition : TheLastStand.Framework.Serialization.Definition
    {
        /// <summary>
        /// Instance initializers run before the base constructor, so this list already exists when
        /// the base Definition constructor runs. Layers are only ever appended, and each one's
        /// LayerGlobalIndex equals its index here.
        /// </summary>
        public List<SimpleLayer> Layers { get; set; } = new List<SimpleLayer>();

        public LayerValuesDefinition(XContainer xContainer) : base(xContainer) { }
        /// <summary>
        /// Set from the LayerType attribute, which Enum.TryParse accepts as a member name or a
        /// number. If the text is neither, the error is logged and the enum's default value is
        /// stored.
        /// </summary>
        public E_LayerType LayerType { get; set; }

        public override void Deserialize(XContainer xContainer)
        {
            if (xContainer == null)
                return;

            XElement xelement = xContainer as XElement;


            if (!Enum.TryParse<E_LayerType>(xelement.Attribute("LayerType").Value, out E_LayerType layerType))
                Debug.LogError("The value of LayerType isn't a valid E_LayerType");

            LayerType = layerType;

            // The class is chosen in this order. With a Back element, HairConstraintsOnEars gives
            // HairLayer, otherwise Neck gives FaceLayer, otherwise FrontThinNeck gives
            // ClotheLayer, otherwise BackFrontLayers. Without Back, FaceIds gives BeardLayers,
            // otherwise SimpleLayer. An item holding both HairConstraintsOnEars and Neck therefore
            // becomes a HairLayer.
            foreach (XElement xLayerItemElement in xelement.Elements("LayerItem"))
            {
                var xLayerId = xLayerItemElement.Attribute("Id");
                var xWeight = xLayerItemElement.Attribute("Weight");
                var xDLCId = xLayerItemElement.Attribute("DLCId");

                var xfront = xLayerItemElement.Element("Front");
                var xBack = xLayerItemElement.Element("Back");
                var xFrontThinNeck = xLayerItemElement.Element("FrontThinNeck");
                var xNeck = xLayerItemElement.Element("Neck");

                if (xBack is not null)
                {
                    var xHairConstraintsOnEars = xLayerItemElement.Element("HairConstraintsOnEars");

                    if (xHairConstraintsOnEars is not null)
                    {
                        var xHairConstraintsOnEarsValue = xHairConstraintsOnEars.Attribute("Value");
                        var xFaceId = xLayerItemElement.Element("FaceId");

                        // On a bad value the error is logged and the enum default is stored on the
                        // layer below; parsing goes on.
                        if (!Enum.TryParse(xHairConstraintsOnEarsValue.Value, out E_HairConstraintsOnEars e_HairConstraintsOnEars))
                            Debug.LogError("The value of HairConstraintsOnEars isn't a valid E_HairConstraintsOnEars");

                        HairLayer hairLayer = new HairLayer();
                        hairLayer.Id = xLayerId.Value;

                        // When the attribute is absent, Weight keeps the layer's own default. When
                        // it is present but not an int, the failed TryParse leaves 0, and 0 is
                        // assigned. The same rule holds in every branch.
                        if (xWeight != null)
                        {
                            if (!int.TryParse(xWeight.Value, out int weight))
                                Debug.LogError("The value of Weight isn't a valid int.");

                            hairLayer.Weight = weight;
                        }
                        SetFront(hairLayer, xfront);
                        SetBack(hairLayer, xBack);

                        hairLayer.HairConstraintsOnEars = e_HairConstraintsOnEars;
                        // FaceId is optional for hair; a missing element gives null.
                        hairLayer.FaceId = xFaceId?.Value;
                        SetRaceRestrictions(xLayerItemElement, hairLayer);
                        SetDLCId(xDLCId, hairLayer);
                        Layers.Add(hairLayer);
                    }
                    else if (xNeck is not null)
                    {
                        var xNeckType = xNeck.Attribute("Type");

                        FaceLayer faceLayer = new FaceLayer();
                        faceLayer.Id = xLayerId.Value;
                        // Only the exact, case-sensitive text Thin sets a thin neck. A missing
                        // Type attribute, or any other value such as thin, gives false.
                        faceLayer.IsThinNeck = xNeckType != null ? xNeckType.Value == "Thin" : false;

                        if (xWeight != null)
                        {
                            if (!int.TryParse(xWeight.Value, out int weight))
                                Debug.LogError("The value of Weight isn't a valid int.");

                            faceLayer.Weight = weight;
                        }

                        SetFront(faceLayer, xfront);
                        SetBack(faceLayer, xBack);
                        SetRaceRestrictions(xLayerItemElement, faceLayer);
                        SetDLCId(xDLCId, faceLayer);
                        Layers.Add(faceLayer);
                    }
                    else if(xFrontThinNeck is not null)
                    {
                        // BackThinNeck is optional for clothes, while FrontThinNeck, which
                        // selected this branch, is always set.
                        var xBackThinNeck = xLayerItemElement.Element("BackThinNeck");
                        ClotheLayer clotheLayer = new ClotheLayer();
                        clotheLayer.Id = xLayerId.Value;

                        if (xWeight != null)
                        {
                            if (!int.TryParse(xWeight.Value, out int weight))
                                Debug.LogError("The value of Weight isn't a valid int.");

                            clotheLayer.Weight = weight;
                        }

                        SetFront(clotheLayer, xfront);
                        SetBack(clotheLayer, xBack);
                        SetFrontThinNeck(clotheLayer, xFrontThinNeck);
                        if (xBackThinNeck is not null)
                            SetBackThinNeck(clotheLayer, xBackThinNeck);
                        SetRaceRestrictions(xLayerItemElement, clotheLayer);
                        SetDLCId(xDLCId, clotheLayer);
                        Layers.Add(clotheLayer);
                    }
                    else
                    {
                        // Fallback for items that have Back but none of the markers checked above;
                        // it gets only Front and Back sprites.
                        var backFrontLayer = new BackFrontLayers();
                        backFrontLayer.Id = xLayerId.Value;

                        if (xWeight != null)
                        {
                            if (!int.TryParse(xWeight.Value, out int weight))
                                Debug.LogError("The value of Weight isn't a valid int.");

                            backFrontLayer.Weight = weight;
                        }

                        SetFront(backFrontLayer, xfront);
                        SetBack(backFrontLayer, xBack);
                        SetRaceRestrictions(xLayerItemElement, backFrontLayer);
                        SetDLCId(xDLCId, backFrontLayer);
                        Layers.Add(backFrontLayer);
                    }
                }
                else
                {
                    // Items without Back never get a Back sprite; only Front is loaded for beards
                    // and simple layers.
                    XElement xFaceids = xLayerItemElement.Element("FaceIds");
                    if (xFaceids != null)
                    {
                        var beardLayers = new BeardLayers();
                        beardLayers.Id = xLayerId.Value;
                        SetFront(beardLayers, xfront);
                        // A fresh list, filled with the text of each FaceId under FaceIds in
                        // document order. An empty FaceIds element still selects this branch and
                        // leaves the list empty.
                        beardLayers.FaceIds = new List<string>();
                        foreach (XElement faceIdXElement in xFaceids.Elements("FaceId"))
                        {
                            beardLayers.FaceIds.Add(faceIdXElement.Value);
                        }

                        if (xWeight != null)
                        {
                            if (!int.TryParse(xWeight.Value, out int weight))
                                Debug.LogError("The value of Weight isn't a valid int.");

                            beardLayers.Weight = weight;
                        }

                        SetRaceRestrictions(xLayerItemElement, beardLayers);
                        SetDLCId(xDLCId, beardLayers);
                        Layers.Add(beardLayers);
                    }
                    else
                    {
                        var simpleCharacterCustomLayer = new SimpleLayer();
                        simpleCharacterCustomLayer.Id = xLayerId.Value;
                        SetFront(simpleCharacterCustomLayer, xfront);

                        if (xWeight != null)
                        {
                            if (!int.TryParse(xWeight.Value, out int weight))
                                Debug.LogError("The value of Weight isn't a valid int.");

                            simpleCharacterCustomLayer.Weight = weight;
                        }

                        SetRaceRestrictions(xLayerItemElement, simpleCharacterCustomLayer);
                        SetDLCId(xDLCId, simpleCharacterCustomLayer);
                        Layers.Add(simpleCharacterCustomLayer);
                    }
                }

                // Every branch above appends exactly one layer, so this always indexes the item
                // just added. For example, the third LayerItem lands at index 2 and gets
                // LayerGlobalIndex 2.
                int layersCount = Layers.Count;
                if (layersCount > 0)
                {
                    int layerIndex = layersCount - 1;
                    SetLayerGlobalIndex(layerIndex, Layers[layerIndex]);
                }


            }
        }

        /// <summary>
        /// Builds the resource path by combining the textures folder with the element text; for
        /// example, text Hair/Front01 gives that folder plus Hair/Front01. Empty text stores null
        /// without calling Resources.Load, and a path that names no sprite also yields null from
        /// Resources.Load.
        /// </summary>
        private void SetFront(SimpleLayer simpleLayer, XElement xfront)
        {
            var pathToFront = Path.Combine(PortraitAPIManager.Constants.PathToLayersTextures, xfront.Value);
            simpleLayer.Front = xfront.Value != string.Empty ? Resources.Load<Sprite>(pathToFront) : null;
        }

        /// <summary>
        /// Same empty-text rule as SetFront, applied to the Back sprite. Hair, face and clothe
        /// layers are passed here, so they derive from BackFrontLayers.
        /// </summary>
        private void SetBack(BackFrontLayers backfrontLayer, XElement xBack)
        {
            var pathToBack = Path.Combine(PortraitAPIManager.Constants.PathToLayersTextures, xBack.Value);
            backfrontLayer.Back = xBack.Value != string.Empty ? Resources.Load<Sprite>(pathToBack) : null;
        }

        /// <summary>
        /// Same empty-text rule as SetFront, writing the thin-neck front sprite here and the
        /// thin-neck back sprite in SetBackThinNeck.
        /// </summary>
        private void SetFrontThinNeck(ClotheLayer clotheLayer, XElement xfront)
        {
            var pathToFront = Path.Combine(PortraitAPIManager.Constants.PathToLayersTextures, xfront.Value);
            clotheLayer.FrontThinNeck = xfront.Value != string.Empty ? Resources.Load<Sprite>(pathToFront) : null;
        }

        private void SetBackThinNeck(ClotheLayer clotheLayer, XElement xBack)
        {
            var pathToBack = Path.Combine(PortraitAPIManager.Constants.PathToLayersTextures, xBack.Value);
            clotheLayer.BackThinNeck = xBack.Value != string.Empty ? Resources.Load<Sprite>(pathToBack) : null;
        }

        /// <summary>
        /// Leaves DLCId untouched when the attribute is missing or empty, so such layers keep
        /// whatever value the layer class starts with.
        /// </summary>
        private void SetDLCId(XAttribute xDLCIdAttribute, SimpleLayer simpleLayer)
        {
            if (xDLCIdAttribute != null && !string.IsNullOrEmpty(xDLCIdAttribute.Value))
            {
                simpleLayer.DLCId = xDLCIdAttribute.Value;
            }
        }

        private void SetLayerGlobalIndex(int layerIndex, SimpleLayer simpleLayer)
        {
            simpleLayer.LayerGlobalIndex = layerIndex;
        }

        /// <summary>
        /// Fills the three race lists in a fixed order. Each helper skips empty element text and
        /// duplicates, so repeated or overlapping entries end up once per list.
        /// </summary>
        private void SetRaceRestrictions(XElement xLayerItemElement, SimpleLayer simpleLayer)
        {
            AddIncompatibleWithRaceIdAtGeneration(xLayerItemElement, simpleLayer);
            AddRestrictedToRaceIdAtGeneration(xLayerItemElement, simpleLayer);
            AddRaceIdToOnlyAllowedLayersListAtGeneration(xLayerItemElement, simpleLayer);
        }

        private void AddRaceIdToOnlyAllowedLayersListAtGeneration(XElement xLayerItemElement, SimpleLayer simpleLayer)
        {
            foreach (var xAddToOnlyAllowedListForRaceIdElements in xLayerItemElement.Elements("AddToOnlyAllowedListForRace"))
            {
                if (string.IsNullOrEmpty(xAddToOnlyAllowedListForRaceIdElements.Value))
                    continue;

                var raceId = xAddToOnlyAllowedListForRaceIdElements.Value;

                if (!simpleLayer.AddedToOnlyAllowedLayersListForRaceIdsAtGeneration.Contains(raceId))
                    simpleLayer.AddedToOnlyAllowedLayersListForRaceIdsAtGeneration.Add(raceId);
            }
        }

        private void AddIncompatibleWithRaceIdAtGeneration(XElement xLayerItemElement, SimpleLayer simpleLayer)
        {
            foreach (var xIncompatibleWithIdElements in xLayerItemElement.Elements("IncompatibleWithRace"))
            {
                if (string.IsNullOrEmpty(xIncompatibleWithIdElements.Value))
                    continue;

                var raceId = xIncompatibleWithIdElements.Value;

                if (!simpleLayer.IncompatibleWithRaceIdsAtGeneration.Contains(raceId))
                    simpleLayer.IncompatibleWithRaceIdsAtGeneration.Add(raceId);
            }
        }

        private void AddRestrictedToRaceIdAtGeneration(XElement xLayerItemElement, SimpleLayer simpleLayer)
        {
            foreach (var xRestrictedToIdElements in xLayerItemElement.Elements("RestrictedToRace"))
            {
                if (string.IsNullOrEmpty(xRestrictedToIdElements.Value))
                    continue;

                var raceId = xRestrictedToIdElements.Value;

                if (!simpleLayer.RestrictedToRaceIdsAtGeneration.Contains(raceId))
                    simpleLayer.RestrictedToRaceIdsAtGeneration.Add(raceId);

                // A RestrictedToRace element with AddToOnlyAllowedListForRace set to true
                // (bool.TryParse ignores case) also puts the race in the only-allowed list;
                // missing or unparsable values add nothing. Because both paths check Contains, a
                // race given here and also in an AddToOnlyAllowedListForRace element is stored
                // once.
                if (xRestrictedToIdElements.Attribute("AddToOnlyAllowedListForRace") is XAttribute xAddToListRaceIdAttribute
                    && bool.TryParse(xAddToListRaceIdAttribute.Value, out bool addToList) && addToList)
                {
                    if (!simpleLayer.AddedToOnlyAllowedLayersListForRaceIdsAtGeneration.Contains(raceId))
                        simpleLayer.AddedToOnlyAllowedLayersListForRaceIdsAtGeneration.Add(raceId);
                }
            }

        }
    }
}
