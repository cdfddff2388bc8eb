using UnityEngine;
using static PortraitAPI.Misc.CodeGenerator;

namespace PortraitAPI.Misc
{
    /// <summary>
    /// Copies of this struct share the Code's layer dictionary.
    /// </summary>
    public struct PortraitGenerationResult
    {
        public Sprite Front;
        public Sprite Back;
        /// <summary>
        /// Unique identifier for the portrait
        /// </summary>
        public CodeData Code;
    }
}
