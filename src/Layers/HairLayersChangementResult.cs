/*
 * Result of changing a hair layer: the base result keeps the layer, and this class adds whether
 * the beard must also change along with the beard's own result tuple, both set once in the
 * constructor.
 */
namespace PortraitAPI.Layers
{
    public class HairLayersChangementResult : LayersChangementResult
    {
        public bool ShouldUpdateBeard;
        public (SimpleLayer, int, int) BeardChangementResult;

        public HairLayersChangementResult(SimpleLayer layer, bool shouldUpdateBeard, (SimpleLayer, int, int) beardChangementResult) : base(layer)
        {
            ShouldUpdateBeard = shouldUpdateBeard;
            BeardChangementResult = beardChangementResult;
        }
    }
}
