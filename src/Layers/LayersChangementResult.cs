/*
 * Holds the SimpleLayer chosen by a layer change.
 */
namespace PortraitAPI.Layers
{
    public class LayersChangementResult
    {
        public LayersChangementResult(SimpleLayer layer)
        {
            Layer = layer;
        }

        public SimpleLayer Layer;
    }
}
