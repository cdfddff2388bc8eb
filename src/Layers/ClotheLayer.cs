/*
 * A serializable layer adding two more sprites, named for thin-neck front and back.
 */
using Sirenix.OdinInspector;
using System;
using UnityEngine;

namespace PortraitAPI.Layers
{
    [Serializable]
    public class ClotheLayer : BackFrontLayers
    {
        public Sprite FrontThinNeck;
        public Sprite BackThinNeck;
    }
}
