/*
 * A layer with front and back sprites plus a thin-neck flag defaulting to true.
 */
using Sirenix.OdinInspector;
using UnityEngine;

namespace PortraitAPI.Layers
{
    public class FaceLayer : BackFrontLayers
    {
        public bool IsThinNeck = true;
    }
}
