/*
 * Reads the portrait settings element: gradient steps, face ids that forbid beards, the draw order
 * of layer kinds, and the texture and sprite settings. Deserialize reads the four child sections
 * in sequence and fills the readonly collections and TexturesData. Each value that fails to parse
 * is reported with Debug.Log and replaced by its type's default, so a bad entry still produces an
 * object instead of stopping the load.
 */
using static PortraitAPI.Commons;
using PortraitAPI.Misc;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml.Linq;
using TheLastStand.Framework.Serialization;
using UnityEngine;

namespace PortraitAPI.Definition
{
    public class PortraitDataDefinition : TheLastStand.Framework.Serialization.Definition
    {
        /// <summary>
        /// Filled once per GradientData element, in document order; each step keeps its Repetition
        /// count, Lerp factor and Color.
        /// </summary>
        public readonly List<GradientData> GradientSteps = new List<GradientData>();
        public readonly List<string> FaceIdUnauthorizedBeards = new List<string>();
        /// <summary>
        /// Keyed by the Order attribute, so each order value maps to one layer kind; two entries
        /// with the same Order make Dictionary.Add throw.
        /// </summary>
        public readonly Dictionary<int, E_LayerKind> LayersOrder = new Dictionary<int, E_LayerKind>();
        public TexturesData TexturesData { get; private set; }

        public PortraitDataDefinition(XContainer container) : base(container) { }

        public override void Deserialize(XContainer container)
        {
            if (container == null)
                return;

            XElement xelement = container as XElement;

            XElement xGradientSteps = xelement.Element("GradientSteps");
            XElement xFaceIdUnauthorizedBeards = xelement.Element("FaceIdUnauthorizedBeards");
            XElement xLayersOrder = xelement.Element("LayersOrder");
            XElement xTexturesData = xelement.Element("TexturesData");

            foreach (var xGradientData in xGradientSteps.Elements("GradientData"))
            {
                var xRepetition = xGradientData.Element("Repetition");
                var xLerp = xGradientData.Element("Lerp");
                var xColor = xGradientData.Element("Color");

                // Integers parse with the current culture, while Lerp and the pivot coordinates
                // use the invariant culture, so a decimal point such as 0.5 reads the same on
                // every system locale.
                if (!int.TryParse(xRepetition.Value, out int repetition))
                    Debug.Log("Error ! Repetition isn't valid ! It should be an int !");

                if (!float.TryParse(xLerp.Value, NumberStyles.Float, CultureInfo.InvariantCulture, out float lerp))
                    Debug.Log("Error ! Lerp isn't valid ! It should be a float !");

                // ColorUtility.TryParseHtmlString takes forms such as #RRGGBB or #RRGGBBAA. On
                // failure the message is logged and the step is still added.
                if (!ColorUtility.TryParseHtmlString(xColor.Value, out Color color))
                    Debug.Log("Error ! Color isn't valid ! This should an hex code like : #000000 !");

                var gradientData = new GradientData(repetition, lerp, color);
                GradientSteps.Add(gradientData);
            }

            // Face ids are stored as raw element text, keeping duplicates and document order.
            foreach (var xFaceId in xFaceIdUnauthorizedBeards.Elements("FaceId"))
            {
                FaceIdUnauthorizedBeards.Add(xFaceId.Value);
            }

            foreach (var xLayerKindAndOrderValue in xLayersOrder.Elements("LayerKindAndOrderValue"))
            {
                var xKind = xLayerKindAndOrderValue.Attribute("Kind");
                var xOrder = xLayerKindAndOrderValue.Attribute("Order");

                // Enum.TryParse here is case-sensitive and also accepts a numeric string.
                if (!Enum.TryParse(xKind.Value, out E_LayerKind layerKind))
                    Debug.Log("Error ! Kind should be a E_LayerKind !");

                if (!int.TryParse(xOrder.Value, out int order))
                    Debug.Log("Error ! Order should be an int !");

                LayersOrder.Add(order, layerKind);
            }

            // All nine TexturesData elements and the PivotPoint X and Y attributes are looked up
            // first. Each is then parsed on its own, so every bad value gets its own log message.
            var xWidth = xTexturesData.Element("Width");
            var xHeight = xTexturesData.Element("Height");
            var xTextureFormat = xTexturesData.Element("TextureFormat");
            var xMipChain = xTexturesData.Element("MipChain");
            var xLinear = xTexturesData.Element("Linear");
            var xFilterMode = xTexturesData.Element("FilterMode");
            var xTextureWrapMode = xTexturesData.Element("TextureWrapMode");
            var xPixelPerUnit = xTexturesData.Element("PixelPerUnit");
            var xPivotPoint = xTexturesData.Element("PivotPoint");
            var xPivotPointX = xPivotPoint.Attribute("X");
            var xPivotPointY = xPivotPoint.Attribute("Y");

            if (!int.TryParse(xWidth.Value, out int width))
                Debug.Log("Error ! Width should be an int !");

            if (!int.TryParse(xHeight.Value, out int height))
                Debug.Log("Error ! Height should be an int !");

            if (!Enum.TryParse(xTextureFormat.Value, out TextureFormat textureFormat))
                Debug.Log("Error ! TextureFormat should be an UnityEngine.TextureFormat !");

            if (!bool.TryParse(xMipChain.Value, out bool mipChain))
                Debug.Log("Error ! MipChain should be a bool !");

            if (!bool.TryParse(xLinear.Value, out bool linear))
                Debug.Log("Error ! Linear should be a bool !");

            if (!Enum.TryParse(xFilterMode.Value, out FilterMode filterMode))
                Debug.Log("Error ! FilterMode should be an UnityEngine.FilterMode !");

            if (!Enum.TryParse(xTextureWrapMode.Value, out TextureWrapMode textureWrapMode))
                Debug.Log("Error ! TextureWrapMode should be an UnityEngine.TextureWrapMode !");

            if (!int.TryParse(xPixelPerUnit.Value, out int pixelPerUnit))
                Debug.Log("Error ! PixelPerUnit should be an int !");

            if (!float.TryParse(xPivotPointX.Value, NumberStyles.Float, CultureInfo.InvariantCulture, out float pivotPointX))
                Debug.Log("Error ! PivotPoint's attribute X should be a float !");

            if (!float.TryParse(xPivotPointY.Value, NumberStyles.Float, CultureInfo.InvariantCulture, out float pivotPointY))
                Debug.Log("Error ! PivotPoint's attribute Y should be a float !");

            // Built in one call after all parsing; the pivot is packed into a Vector2, so X 0.5
            // and Y 0 give (0.5, 0).
            TexturesData = new TexturesData(width, height, textureFormat, mipChain, linear, filterMode, textureWrapMode, pixelPerUnit, new Vector2(pivotPointX, pivotPointY));
        }

    }
}
