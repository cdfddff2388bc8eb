/*
 * Builds character portraits from layered sprites in one of two ways: by drawing a random layer of
 * each type that passes gender, DLC and race filters, or by rebuilding the layers named in a
 * decoded CodeData. Both paths merge the chosen layers into colour arrays through LayerManagement,
 * derive a background from the black-and-white merge, and wrap the face and background textures as
 * sprites returned with the code. Random picks read the static Random property, so SetRandom must
 * run first; the string overload calls it itself. Results also land in static fields, so every
 * call overwrites the previous portrait's state.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using PortraitAPI.Layers;
using PortraitAPI.Misc;
using PortraitAPI.Database;

using UnityEngine;
using static PortraitAPI.Commons;
using static PortraitAPI.Misc.CodeGenerator;

using Random = System.Random;

namespace PortraitAPI
{
	public static class PortraitAPIManager
	{
		#region Fields
		/// <summary>
		/// Scratch state shared by both GeneratePortrait overloads; each call overwrites it, so it
		/// only ever holds the latest portrait.
		/// </summary>
		private static Color[,] faceUncolorized;
		private static Color[,] blackAndWhite;
		private static Texture2D backgroundUncolorized;
		private static Sprite faceUncolorizedSprite;
		private static Sprite backgroundUncolorizedSprite;

		/// <summary>
		/// Latest random pick per layer type; Index is -1 and Layer is null when no layer passed
		/// that type's filter.
		/// </summary>
		private static IndexAndLayer faceIndexAndLayer;
		private static IndexAndLayer hairIndexAndLayer;
		private static IndexAndLayer eyesIndexAndLayer;
		private static IndexAndLayer mouthIndexAndLayer;
		private static IndexAndLayer earsIndexAndLayer;
		private static IndexAndLayer noseIndexAndLayer;
		private static IndexAndLayer beardIndexAndLayer;
		private static IndexAndLayer eyeBrowsIndexAndLayer;
		private static IndexAndLayer detailsIndexAndLayer;
		private static IndexAndLayer clotheIndexAndLayer;
		#endregion

		#region Properties
		/// <summary>
		/// Written into the footer of each code made by the string overload of GeneratePortrait, so
		/// changing it changes the footer of every code produced afterwards.
		/// </summary>
		public static int PortraitAPIVersion = 2;

		public static Random Random { get; private set; }
		/// <summary>
		/// Refilled in place by InitOwnedDLCIds; the generation filter in this class checks the
		/// ownedDLCs argument instead of this set.
		/// </summary>
		public static HashSet<string> OwnedDLCIds { get; private set; } = new HashSet<string>();
		#endregion

		/// <summary>
		/// Element and attribute names of the XML layer definitions, plus resource paths;
		/// LayersDB.GenerateXML writes its elements under these names, so renaming one changes the
		/// XML it produces.
		/// </summary>
		public static class Constants
		{
			public const string LayersDefinitions = "LayersDefinitions";
			public const string XmlnsAttribute = "xmlns:xsi";
			public const string XmlnsAttributeValue = "http://www.w3.org/2001/XMLSchema-instance";

			public const string LayerValuesDefinitionElement = "LayerValuesDefinition";
			public const string LayerValuesDefinitionAttribute = "LayerType";
			public const string LayerItemElement = "LayerItem";
			public const string LayerItemAddToOnlyAllowedListForRaceElement = "AddToOnlyAllowedListForRace";
			public const string LayerItemAttribute = "Id";
			public const string LayerItemDLCIdAttribute = "DLCId";
			public const string LayerItemIncompatibleWithRaceIdElement = "IncompatibleWithRace";
			public const string LayerItemRestrictedToRaceIdElement = "RestrictedToRace";
			public const string LayerItemWeightAttribute = "Weight";


			public const string FrontElement = "Front";
			public const string BackElement = "Back";
            		public const string FrontThinElement = "FrontThinNeck";
			public const string NeckTypeAttribute = "Type";
			public const string NeckElement = "Neck";
            		public const string BackThinElement = "BackThinNeck";

			public const string HairConstraintsOnEarsElement = "HairConstraintsOnEars";
			public const string HairConstraintsOnEarsAttribute = "Value";

			public const string FaceIdElement = "FaceId";
			public const string FaceIdsElement = "FaceIds";

			public const string GradientSteps = "GradientSteps";
			public const string GradientData = "GradientData";

			public const string FaceIdUnauthorizedBeards = "FaceIdUnauthorizedBeards";

			public const string LayersOrder = "LayersOrder";
			public const string Repetition = "Repetition";
			public const string Lerp = "Lerp";
			public const string Color = "Color";
			public const string LayerKindAndOrderValue = "LayerKindAndOrderValue";
			public const string Kind = "Kind";
			public const string Order = "Order";

			public const string TexturesData = "TexturesData";
			public const string Width = "Width";
			public const string Height = "Height";
			public const string TextureFormat = "TextureFormat";
			public const string MipChain = "MipChain";
			public const string Linear = "Linear";
			public const string FilterMode = "FilterMode";
			public const string TextureWrapMode = "TextureWrapMode";
			public const string PixelPerUnit = "PixelPerUnit";
			public const string PivotPoint = "PivotPoint";

			public const string PathToLayersTextures = "LayersByGender/";
			public const string PathToDefaultBackgroundTexture = "Misc/HeroesPortrait_BG_04";
		}

		public static List<string> GetFaceIdUnauthorizedBeards()
		{
			return PortraitAPIDatabase.GetFaceIdUnauthorizedBeards();
		}

		public static Dictionary<int, E_LayerKind> GetLayersOrder()
		{
			return PortraitAPIDatabase.GetLayersOrder();
		}

		public static TexturesData GetTexturesData()
		{
			return PortraitAPIDatabase.GetTexturesData();
		}

		/// <summary>
		/// Allocates a blank texture whose size, format, mip chain and linear flag come from
		/// TexturesData, then copies its filter and wrap modes; filling the pixels is left to the
		/// caller.
		/// </summary>
		public static Texture2D CreateEmptyTexture()
		{
			TexturesData texturesData = GetTexturesData();
			Texture2D result = new Texture2D(texturesData.Width, texturesData.Height, texturesData.TextureFormat, texturesData.MipChain, texturesData.Linear);

			result.filterMode = texturesData.FilterMode;
			result.wrapMode = texturesData.TextureWrapMode;
			
			return result;
		}

		/// <summary>
		/// Rebuilds a portrait from an existing code: layers come from the code's sections rather
		/// than random picks, so Random isn't read, and the given codeData is returned as is.
		/// Sprites here use a bottom-centre pivot and 28 pixels per unit rather than the
		/// TexturesData values.
		/// </summary>
		public static PortraitGenerationResult GeneratePortrait(CodeData codeData)
		{
			//Retrieve layers
			Dictionary<E_LayerType, SimpleLayer> layers = RetrieveLayersFromDatas(codeData.CodeSectionDatas);

			//Textures for colorization
			faceUncolorized = LayerManagement.CreateOneTextureFromMultipleTextures(layers, new Color(), new Color());
			// Same layers merged again with only the two colour arguments changed (the face merge
			// passes new Color(), all channels zero, for both); this result feeds the background
			// generator.
			blackAndWhite = LayerManagement.CreateOneTextureFromMultipleTextures(layers, Color.white, Color.black);

			//Backgroud generation
			backgroundUncolorized = BackgroundCreater.WriteTexture(blackAndWhite);

			//Final textures generation
			Texture2D face = CreateEmptyTexture();
			TexturesData texturesData = GetTexturesData();

			// Copies the merged colours into the texture one pixel at a time; faceUncolorized must
			// cover at least Width by Height, or the array index throws.
			for (int i = 0; i < texturesData.Width; i++)
			{
				for (int j = 0; j < texturesData.Height; j++)
				{
					face.SetPixel(i, j, faceUncolorized[i, j]);
				}
			}

			// Apply uploads the SetPixel changes to the texture; without it the sprite would show
			// the texture's previous contents.
			face.Apply();

			faceUncolorizedSprite = Sprite.Create(face, new Rect(0f, 0f, texturesData.Width, texturesData.Height), new Vector2(0.5f, 0f), 28f);
			backgroundUncolorizedSprite = Sprite.Create(backgroundUncolorized, new Rect(0f, 0f, backgroundUncolorized.width, backgroundUncolorized.height), new Vector2(0.5f, 0f), 28f);

			return new PortraitGenerationResult
			{
				Front = faceUncolorizedSprite,
				Back = backgroundUncolorizedSprite,
				Code = codeData
			};
		}

		/// <summary>
		/// Rolls a new portrait: gender, faceId, raceId and the owned DLC ids constrain which
		/// layers can be picked, random drives each weighted choice, and the picked indexes are
		/// encoded into a CodeData returned with the sprites.
		/// </summary>
		public static PortraitGenerationResult GeneratePortrait(string genderStr, string faceId, Random random, string raceId, HashSet<string> ownedDLCs)
		{
			SetRandom(random);

			// Only the exact string "Male" gives Man; any other value, including "male" or null,
			// gives Woman.
			E_Gender gender = genderStr == "Male" ? E_Gender.Man : E_Gender.Woman;

			bool atLeastOneLayerInOnlyAllowedLayersListForRace;

			//Pick random layers
			{
				// Recomputed for each type because the only-allowed rule applies per type. For
				// example, if some Face layer lists the race in its only-allowed list, only such
				// Face layers qualify, while Hair still filters normally unless a Hair layer also
				// lists that race.
				atLeastOneLayerInOnlyAllowedLayersListForRace = HaveLayersInOnlyAllowedLayersListForRace(E_LayerType.Face, gender, raceId);
				faceIndexAndLayer = GetRandomIndexAndLayer(E_LayerType.Face, gender
				                                            , x => CanUseLayer(x, ownedDLCs, atLeastOneLayerInOnlyAllowedLayersListForRace, raceId)
				);
			}
			{
				atLeastOneLayerInOnlyAllowedLayersListForRace = HaveLayersInOnlyAllowedLayersListForRace(E_LayerType.Hair, gender, raceId);
				// Hair is further limited to layers whose FaceId equals the faceId argument; the
				// comparison uses the argument, not the face picked just above.
				hairIndexAndLayer = GetRandomIndexAndLayer(E_LayerType.Hair, gender
				                                            , x => (x as HairLayer).FaceId == faceId
				                                            && CanUseLayer(x, ownedDLCs, atLeastOneLayerInOnlyAllowedLayersListForRace, raceId)
				);
			}
			{
				atLeastOneLayerInOnlyAllowedLayersListForRace = HaveLayersInOnlyAllowedLayersListForRace(E_LayerType.Eyes, gender, raceId);
				eyesIndexAndLayer = GetRandomIndexAndLayer(E_LayerType.Eyes, gender
				                                            , x => CanUseLayer(x, ownedDLCs, atLeastOneLayerInOnlyAllowedLayersListForRace, raceId)
				);
			}
			{
				atLeastOneLayerInOnlyAllowedLayersListForRace = HaveLayersInOnlyAllowedLayersListForRace(E_LayerType.Mouth, gender, raceId);
				mouthIndexAndLayer = GetRandomIndexAndLayer(E_LayerType.Mouth, gender
				                                             , x => CanUseLayer(x, ownedDLCs, atLeastOneLayerInOnlyAllowedLayersListForRace, raceId)
				);
			}
			{
				atLeastOneLayerInOnlyAllowedLayersListForRace = HaveLayersInOnlyAllowedLayersListForRace(E_LayerType.Ears, gender, raceId);
				earsIndexAndLayer = GetRandomIndexAndLayer(E_LayerType.Ears, gender
				                                            , x => CanUseLayer(x, ownedDLCs, atLeastOneLayerInOnlyAllowedLayersListForRace, raceId)
				);
			}
			{
				atLeastOneLayerInOnlyAllowedLayersListForRace = HaveLayersInOnlyAllowedLayersListForRace(E_LayerType.Nose, gender, raceId);
				noseIndexAndLayer = GetRandomIndexAndLayer(E_LayerType.Nose, gender
				                                            , x => CanUseLayer(x, ownedDLCs, atLeastOneLayerInOnlyAllowedLayersListForRace, raceId)
				);
			}
			{
				atLeastOneLayerInOnlyAllowedLayersListForRace = HaveLayersInOnlyAllowedLayersListForRace(E_LayerType.Beard, gender, raceId);
				// A beard must list faceId among its FaceIds; if none does, the pick comes back
				// with Index -1.
				beardIndexAndLayer = GetRandomIndexAndLayer(E_LayerType.Beard, gender
				                                             , x => (x as BeardLayers).FaceIds.Contains(faceId)
				                                             && CanUseLayer(x, ownedDLCs, atLeastOneLayerInOnlyAllowedLayersListForRace, raceId)
				);
			}
			{
				atLeastOneLayerInOnlyAllowedLayersListForRace = HaveLayersInOnlyAllowedLayersListForRace(E_LayerType.EyeBrows, gender, raceId);
				eyeBrowsIndexAndLayer = GetRandomIndexAndLayer(E_LayerType.EyeBrows, gender
				                                                , x => CanUseLayer(x, ownedDLCs, atLeastOneLayerInOnlyAllowedLayersListForRace, raceId)
				);
			}
			{
				atLeastOneLayerInOnlyAllowedLayersListForRace = HaveLayersInOnlyAllowedLayersListForRace(E_LayerType.Details, gender, raceId);
				detailsIndexAndLayer = GetRandomIndexAndLayer(E_LayerType.Details, gender
				                                               , x => CanUseLayer(x, ownedDLCs, atLeastOneLayerInOnlyAllowedLayersListForRace, raceId)
				);
			}
			{
				atLeastOneLayerInOnlyAllowedLayersListForRace = HaveLayersInOnlyAllowedLayersListForRace(E_LayerType.Clothes, gender, raceId);
				clotheIndexAndLayer = GetRandomIndexAndLayer(E_LayerType.Clothes, gender
				                                              , x => CanUseLayer(x, ownedDLCs, atLeastOneLayerInOnlyAllowedLayersListForRace, raceId)
				);
			}



			Dictionary<E_LayerType, SimpleLayer> dico = new Dictionary<E_LayerType, SimpleLayer>
			{
				{ E_LayerType.Face, faceIndexAndLayer.Layer },
				{ E_LayerType.Clothes, clotheIndexAndLayer.Layer },
				{ E_LayerType.Hair, hairIndexAndLayer.Layer },
				{ E_LayerType.Eyes, eyesIndexAndLayer.Layer },
				{ E_LayerType.Mouth, mouthIndexAndLayer.Layer },
				{ E_LayerType.Ears, earsIndexAndLayer.Layer },
				{ E_LayerType.Nose, noseIndexAndLayer.Layer },
				{ E_LayerType.EyeBrows, eyeBrowsIndexAndLayer.Layer },
				{ E_LayerType.Details, detailsIndexAndLayer.Layer }
			};

			// A beard Index of -1 means no beard matched, so the Beard key is left out of the
			// merge, although -1 is still written into the code below.
			if (beardIndexAndLayer.Index != -1)
			{
				dico.Add(E_LayerType.Beard, beardIndexAndLayer.Layer);
			}

			//Generate code
			var list = new KeyValuePair<E_Gender, int>[]
			{
				new KeyValuePair<E_Gender, int>(gender, faceIndexAndLayer.Index),
				new KeyValuePair<E_Gender, int>(gender, hairIndexAndLayer.Index),
				new KeyValuePair<E_Gender, int>(gender, eyesIndexAndLayer.Index),
				new KeyValuePair<E_Gender, int>(gender, mouthIndexAndLayer.Index),
				new KeyValuePair<E_Gender, int>(gender, earsIndexAndLayer.Index),
				new KeyValuePair<E_Gender, int>(gender, noseIndexAndLayer.Index),
				new KeyValuePair<E_Gender, int>(gender, beardIndexAndLayer.Index),
				new KeyValuePair<E_Gender, int>(gender, eyeBrowsIndexAndLayer.Index),
				new KeyValuePair<E_Gender, int>(gender, detailsIndexAndLayer.Index),
				new KeyValuePair<E_Gender, int>(gender, clotheIndexAndLayer.Index)
			};

			// The ten indexes above follow the declaration order of E_LayerType, the same order
			// RetrieveLayersFromIndexes assumes when it casts a list position to E_LayerType.
			CodeData codeData = new CodeData();
			EncodeLayerDatas(list, ref codeData);
			// Encoded after the layer data: the footer pairs the gender with PortraitAPIVersion.
			EncodeFooterDatas(new KeyValuePair<E_Gender, int>(gender, PortraitAPIVersion), ref codeData);

			//Textures for colorization
			faceUncolorized = LayerManagement.CreateOneTextureFromMultipleTextures(dico, new Color(), new Color());
			blackAndWhite = LayerManagement.CreateOneTextureFromMultipleTextures(dico, Color.white, Color.black);
	
			//Backgroud generation
			Texture2D background = BackgroundCreater.WriteTexture(blackAndWhite);

			//Final textures generation
			Texture2D face = CreateEmptyTexture();
			TexturesData texturesData = GetTexturesData();

			for (int i = 0; i < texturesData.Width; i++)
			{
				for (int j = 0; j < texturesData.Height; j++)
				{
					face.SetPixel(i, j, faceUncolorized[i, j]);
				}
			}

			face.Apply();

			// Unlike the CodeData overload, the pivot and pixels per unit come from TexturesData
			// here.
			faceUncolorizedSprite = Sprite.Create(face, new Rect(0f, 0f, texturesData.Width, texturesData.Height), texturesData.PivotPoint, texturesData.PixelPerUnit);
			backgroundUncolorizedSprite = Sprite.Create(background, new Rect(0f, 0f, background.width, background.height), texturesData.PivotPoint, texturesData.PixelPerUnit);

			return new PortraitGenerationResult
			{
				Front = faceUncolorizedSprite,
				Back = backgroundUncolorizedSprite,
				Code = codeData
			};
		}

		/// <summary>
		/// Replaces the contents of OwnedDLCIds with the given ids but keeps the same set object,
		/// so existing references to OwnedDLCIds see the new contents; a null argument throws in
		/// the foreach.
		/// </summary>
		public static void InitOwnedDLCIds(HashSet<string> ownedDLCIds)
		{
			if (OwnedDLCIds.Count > 0)
				OwnedDLCIds.Clear();

			foreach (var dlcId in ownedDLCIds)
			{
				if (!OwnedDLCIds.Contains(dlcId))
					OwnedDLCIds.Add(dlcId);
			}
		}

		/// <summary>
		/// Filters the layers that LayerManagement reports as available for this gender and type,
		/// then makes a weighted pick; a -1 pick yields Index -1 and a null Layer. Index is the
		/// layer's LayerGlobalIndex, not its position in the filtered list, so it doesn't depend on
		/// which other layers the filter dropped.
		/// </summary>
		private static IndexAndLayer GetRandomIndexAndLayer(E_LayerType layerType, E_Gender gender, Func<SimpleLayer, bool> where)
		{
			List<SimpleLayer> availableLayers = LayerManagement.GetAvailableLayers<SimpleLayer>(gender, layerType).Where(where).ToList();
			int layerIndexToUse = availableLayers.RandomWeightedIndex(Random);
			SimpleLayer layerToUse = layerIndexToUse == -1 ? null : availableLayers[layerIndexToUse];

			return new IndexAndLayer
			{
				Index = layerToUse != null ? layerToUse.LayerGlobalIndex : -1,
				Layer = layerToUse
			};
		}

		/// <summary>
		/// Returns layers according to indexes
		/// </summary>
		/// <param name="gender"></param>
		/// <param name="datas"></param>
		public static Dictionary<E_LayerType, SimpleLayer> RetrieveLayersFromIndexes(E_Gender gender, List<int> datas)
		{
			Dictionary<E_LayerType, SimpleLayer> dico = new Dictionary<E_LayerType, SimpleLayer>();

			for (int i = 0; i < datas.Count; i++)
			{
				if (datas[i] >= 0)
				{
					E_LayerType layerType = (E_LayerType)i;

					List<SimpleLayer> layers = LayerManagement.GetAllLayers<SimpleLayer>(gender, layerType);
					SimpleLayer layer = layers[datas[i]];

					dico.Add(layerType, layer);
				}
			}

			return dico;
		}

		/// <summary>
		/// Returns layers according to code
		/// </summary>
		/// <param name="dico">Code Datas</param>
		public static Dictionary<E_LayerType, SimpleLayer> RetrieveLayersFromDatas(Dictionary<E_LayerType, CodeLayerData> dico)
		{
			Dictionary<E_LayerType, SimpleLayer> retDico = new Dictionary<E_LayerType, SimpleLayer>();

			for (int i = 0; i < dico.Count; i++)
			{
				if (dico.ElementAt(i).Value.LayerIndex >= 0)
				{
					E_LayerType layerType = dico.ElementAt(i).Key;

					List<SimpleLayer> layers = LayerManagement.GetAllLayers<SimpleLayer>(dico.ElementAt(i).Value.Gender, layerType);
					SimpleLayer layer = layers[dico.ElementAt(i).Value.LayerIndex];

					retDico.Add(layerType, layer);
				}
			}

			return retDico;
		}

		/// <summary>
		/// Must run before any random pick because GetRandomIndexAndLayer reads this property; the
		/// string overload of GeneratePortrait calls it first.
		/// </summary>
		public static void SetRandom(System.Random random)
		{
			Random = random;
		}

		/// <summary>
		/// The checks run in this order: DLC ownership, race incompatibility, race restriction,
		/// then the only-allowed list; once one fails, the rest are skipped. Example: a layer with
		/// no DLC, no incompatible races and no restrictions passes when the flag is false; when
		/// the flag is true, it passes only if its only-allowed list contains raceId.
		/// </summary>
		private static bool CanUseLayer(SimpleLayer simpleLayer, HashSet<string> ownedDLCIds, bool haveLayersInOnlyAllowedLayersListForRace, string raceId)
		{
			bool res = true;

			if (simpleLayer.IsLinkedToDLC && !ownedDLCIds.Contains(simpleLayer.DLCId))
			{
				res = false;
			}

			if (res && simpleLayer.IncompatibleWithRaceIdsAtGeneration.Contains(raceId))
			{
				res = false;
			}

			if (res && simpleLayer.HasRaceRestrictions && !simpleLayer.RestrictedToRaceIdsAtGeneration.Contains(raceId))
			{
				res = false;
			}

			if (res && haveLayersInOnlyAllowedLayersListForRace)
			{
				res = simpleLayer.AddedToOnlyAllowedLayersListForRaceIdsAtGeneration.Contains(raceId);
			}

			return res;
		}

		/// <summary>
		/// True when any available layer of this type has an only-allowed list that contains
		/// raceId; the caller then narrows CanUseLayer to such layers.
		/// </summary>
		private static bool HaveLayersInOnlyAllowedLayersListForRace(E_LayerType layerType, E_Gender gender, string raceId)
		{
			return LayerManagement.GetAvailableLayers<SimpleLayer>(gender, layerType).Any(layer => layer.HasRaceOnlyAllowedLayersList
			&& layer.AddedToOnlyAllowedLayersListForRaceIdsAtGeneration.Contains(raceId));
		}
	}
}
