/*
 * Shared enums and resource-name constants for the portrait code, nested in Commons and imported
 * elsewhere with using static.
 */
using System;


namespace PortraitAPI
{
	public class Commons
	{
		public static class Constants
		{
			public static string PathToScriptablesObjects = "Misc/";
			public static string PrefixScriptableObjectName = "_GenderLayersList";
		}

		[Serializable]
		public enum E_Gender
		{
			Man,
			Woman,
			Any
		}

		[Serializable]
		public enum E_HairConstraintsOnEars
		{
			EarsOnBack,
			ForceEarsToFront,
			NoEars
		}

		[Serializable]
		public enum E_ColorTypes
		{
			Skin,
			Hair,
			Eyes,
			Background,
		}

		/// <summary>
		/// Declaration order matters: position i of an index list is read back as (E_LayerType)i.
		/// </summary>
		[Serializable]
		public enum E_LayerType
		{
			Face,
			Hair,
			Eyes,
			Mouth,
			Ears,
			Nose,
			Beard,
			EyeBrows,
			Details,
			Clothes
		}

		public enum E_LayerKind
		{
			HairBack,
			FaceBack,
			FaceFront,
			EarsBack,
			Detail,
			Mouth,
			Beard,
			Eyes,
			Nose,
			EyeBrows,
			HairFront,
			EarsFront,
			ClotheFront,
			ClotheBack
		}
	}
}
