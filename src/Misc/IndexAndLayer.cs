/*
 * Pairs a layer with an integer index in one value.
 */
using PortraitAPI.Layers;

namespace PortraitAPI.Misc
{
    public struct IndexAndLayer
    {
        public int Index;
        public SimpleLayer Layer;
    }
}
