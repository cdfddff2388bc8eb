/*
 * Extension helpers for uniform and weighted random picks, per-entry cloning of code dictionaries
 * and finding a key's position in a dictionary.
 */
using static PortraitAPI.Misc.CodeGenerator;
using static PortraitAPI.Commons;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace PortraitAPI.Misc
{
    public static class IEnumerableExtension
    {
        public static T Random<T>(this IEnumerable<T> list, System.Random random) where T : class
        {
            // An empty sequence gives null. Otherwise random.Next(count) picks an index from 0 to
            // count-1 with equal chance.
            if (list.Count() == 0) return null;            
            return list.ElementAt(random.Next(list.Count()));
        }

        public static int RandomIndex<T>(this IEnumerable<T> list, System.Random random) where T : class
        {
            // -1 marks an empty sequence.
            if (list.Count() == 0) return -1;
            return random.Next(list.Count());
        }

        public static int RandomWeightedIndex<T>(this List<T> list, System.Random random) where T : Weighted
        {
            if (list.Count == 0) return -1;

            int totalWeight = 0;
            for (int i = 0; i < list.Count; i++)
                totalWeight += list[i].Weight;

            // NextDouble is below 1, so value runs from 0 to totalWeight-1. Example: weights
            // [3,1,6] give total 10; values 0-2 pick index 0, value 3 picks index 1, values 4-9
            // pick index 2.
            int value = (int)(random.NextDouble() * totalWeight);
            int currentWeightKept = 0;
            for (int i = 0; i < list.Count; i++)
            {
                // This branch is the general rule with currentWeightKept still 0.
                if (i == 0)
                {
                    if (value >= 0 && value < list[i].Weight)
                        return i;
                    else currentWeightKept += list[i].Weight;
                }
                else
                {
                    if (value >= currentWeightKept && value < (list[i].Weight + currentWeightKept))
                        return i;
                    else currentWeightKept += list[i].Weight;
                }
            }
            // Reached when no range matched, for example when all weights are 0, so value 0 falls
            // in no range and index 0 is returned.
            return 0;
        }


        public static Dictionary<E_LayerType, CodeLayerData> Clone(this Dictionary<E_LayerType, CodeLayerData> dico)
        {
            Dictionary<E_LayerType, CodeLayerData> clone = new Dictionary<E_LayerType, CodeLayerData>();
            foreach (KeyValuePair<E_LayerType, CodeLayerData> kvp in dico)
                clone.Add(kvp.Key, kvp.Value.Clone());
            return clone;
        }

        public static Dictionary<E_ColorTypes, CodeColorData> Clone(this Dictionary<E_ColorTypes, CodeColorData> dico)
        {
            Dictionary<E_ColorTypes, CodeColorData> clone = new Dictionary<E_ColorTypes, CodeColorData>();
            foreach (KeyValuePair<E_ColorTypes, CodeColorData> kvp in dico)
                clone.Add(kvp.Key, kvp.Value.Clone());
            return clone;
        }

        /// <summary>
        /// The position follows enumeration order, and since T is constrained to class, == compares
        /// keys by reference. It returns -1 if the key is absent.
        /// </summary>
        public static int IndexOf<T, Q>(this IDictionary<T, Q> dictionnary, T key) where T : class
        {
            for (int i = 0; i < dictionnary.Count; i++)
                if (dictionnary.ElementAt(i).Key == key)
                    return i;
            return -1;
        }
    }
}
