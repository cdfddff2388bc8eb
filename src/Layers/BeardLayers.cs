/*
 * A serializable layer that also keeps a list of face ids, empty by default.
 */
using PortraitAPI.Colors;
using PortraitAPI.ScriptableObjects;
using System;
using System.Collections.Generic;

namespace PortraitAPI.Layers
{
    [Serializable]
    public class BeardLayers : SimpleLayer
    {
        public List<string> FaceIds = new List<string>();
    }
}
