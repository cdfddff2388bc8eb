/*
 * A serializable layer carrying an ears constraint value and the id of one face.
 */
using Sirenix.OdinInspector;
using System;
using static PortraitAPI.Commons;

namespace PortraitAPI.Layers
{
    [Serializable]
    public class HairLayer : BackFrontLayers
    {
        public E_HairConstraintsOnEars HairConstraintsOnEars;
        public string FaceId;
    }
}
