/*
 * Holds a layer together with its maximum and current value.
 */
namespace PortraitAPI.Layers
{
    public struct LayerInitializeResult
    {
        public SimpleLayer Layer;
        public int MaxValue;
        public int CurrentValue;
    }
}
