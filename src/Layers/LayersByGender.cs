using static PortraitAPI.Commons;
using System;
using System.Collections.Generic;

namespace PortraitAPI.Layers
{
    // Layers for each layerType for a gender
    public class LayersByGender
    {
        /// <summary>
        /// The dictionary is stored as given, not copied, and it replaces the initializer's empty
        /// one.
        /// </summary>
        public LayersByGender(E_Gender gender, Dictionary<E_LayerType, List<SimpleLayer>> layers)
        {
            Gender = gender;
            Layers = layers;
        }

        // Layers dictionnary<Type Of layer, layers>
        public Dictionary<E_LayerType, List<SimpleLayer>> Layers { get; private set; } = new Dictionary<E_LayerType, List<SimpleLayer>>();

        // Gender of the layers
        public E_Gender Gender { get; private set; }

        // Link the gender to each layers
        public void LinkGenderToSimpleLayers()
        {
            foreach (KeyValuePair<E_LayerType, List<SimpleLayer>> layersList in Layers)
            {
                foreach (SimpleLayer simpleLayer in layersList.Value)
                {
                    // SimpleLayer instances are shared, so a layer listed under both genders keeps
                    // whichever gender was linked last.
                    simpleLayer.Gender = this.Gender;
                }
            }
        }
    }
}
