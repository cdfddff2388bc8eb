using System.Collections.Generic;
using static PortraitAPI.Commons;

namespace PortraitAPI.Misc
{
    // The code of a portrait: what is needed to generate the same portrait again
    public static class CodeGenerator
    {
        /// <summary>
        /// A struct: copying it still shares one CodeSectionDatas dictionary, so use the Clone
        /// extension for independent layer data.
        /// </summary>
        public struct CodeData
        {
            // Gender and index of the layer used for each layer type (-1 when none is used)
            public Dictionary<E_LayerType, CodeLayerData> CodeSectionDatas;
            public E_Gender Gender;
            public int PortraitAPIVersion;
        }

        public class CodeLayerData
        {
            public E_Gender Gender;
            public int LayerIndex;

            public CodeLayerData Clone()
            {
                return new CodeLayerData { Gender = Gender, LayerIndex = LayerIndex };
            }
        }

        public class CodeColorData
        {
            public int PaletteIndex;

            public CodeColorData Clone()
            {
                return new CodeColorData { PaletteIndex = PaletteIndex };
            }
        }

        // Entry i of the array is the layer type (E_LayerType)i
        public static void EncodeLayerDatas(KeyValuePair<E_Gender, int>[] layerDatas, ref CodeData codeData)
        {
            // Each call starts a fresh dictionary, so no entry from an earlier call survives; an
            // empty array leaves it with no entries.
            codeData.CodeSectionDatas = new Dictionary<E_LayerType, CodeLayerData>();
            for (int i = 0; i < layerDatas.Length; i++)
            {
                codeData.CodeSectionDatas.Add((E_LayerType)i, new CodeLayerData { Gender = layerDatas[i].Key, LayerIndex = layerDatas[i].Value });
            }
        }

        /// <summary>
        /// The pair's Key becomes the portrait's gender and its Value the version number.
        /// </summary>
        public static void EncodeFooterDatas(KeyValuePair<E_Gender, int> genderAndVersion, ref CodeData codeData)
        {
            codeData.Gender = genderAndVersion.Key;
            codeData.PortraitAPIVersion = genderAndVersion.Value;
        }
    }
}
