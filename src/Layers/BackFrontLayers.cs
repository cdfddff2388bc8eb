/*
 * Extends the base layer with a separate back sprite, serialized by Unity.
 */
using PortraitAPI.ScriptableObjects;
using System;
using UnityEngine;

namespace PortraitAPI.Layers
{
    [Serializable]
    public class BackFrontLayers : SimpleLayer
    {
        public Sprite Back;
    }
}
