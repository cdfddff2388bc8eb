/*
 * Carries what is needed to pick one portrait layer: id, front sprite, weight via Weighted,
 * gender, DLC link and three sets of race ids used at generation. The boolean properties report
 * whether the DLC id or a race set is non-empty.
 */
using static PortraitAPI.Commons;
using PortraitAPI.Misc;
using System.Collections.Generic;
using UnityEngine;

namespace PortraitAPI.Layers
{
    // Class layer simple with just the information to pick a layer
    [System.Serializable]
    public class SimpleLayer : Weighted
    {
        public string Id;
        public Sprite Front;

        public string DLCId { get; set; }
        public E_Gender Gender { get; set; }
        /// <summary>
        /// These sets start empty and can't be replaced from outside, only filled.
        /// </summary>
        public HashSet<string> IncompatibleWithRaceIdsAtGeneration { get; private set; } = new HashSet<string>();
        public HashSet<string> RestrictedToRaceIdsAtGeneration { get; private set; } = new HashSet<string>();
        public HashSet<string> AddedToOnlyAllowedLayersListForRaceIdsAtGeneration { get; private set; } = new HashSet<string>();

        public bool HasRaceOnlyAllowedLayersList
        {
            get { return AddedToOnlyAllowedLayersListForRaceIdsAtGeneration.Count > 0; }
        }

        public bool HasRaceRestrictions
        {
            get { return RestrictedToRaceIdsAtGeneration.Count > 0; }
        }

        public bool IsLinkedToDLC
        {
            // Any non-null, non-empty id counts, whitespace included.
            get { return string.IsNullOrEmpty(DLCId) == false; }
        }

        public int LayerGlobalIndex { get; set; }
    }
}
