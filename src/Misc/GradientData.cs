using UnityEngine;

namespace PortraitAPI.Misc
{
    // One step of the outline drawn around the head on the background
    public class GradientData
    {
        /// <summary>
        /// The values are kept exactly as given; their ranges are not checked here.
        /// </summary>
        public GradientData(int repetition, float lerp, Color color)
        {
            Repitition = repetition;
            Lerp = lerp;
            Color = color;
        }

        // How many rings of pixels this step draws
        public int Repitition { get; private set; }
        // How much of the background shows through the step's color
        public float Lerp { get; private set; }
        public Color Color { get; private set; }
    }
}
