/*
 * Builds a portrait background texture from a head-shape mask in which white marks the shape and
 * black marks empty space. The mask is either passed in or built from the alpha of layer sprites.
 * DrawFirstOutline colors the black pixels touching the shape with the first gradient step, and
 * Gradientify grows further one-pixel rings outward for the remaining steps. Ring colors are
 * written into the mask array, and only reach the texture from DefaultTexture.Copy() in the final
 * loop of WriteTexture, followed by Apply.
 */
using static PortraitAPI.Commons;
using PortraitAPI.Database;
using System.Collections.Generic;
using UnityEngine;


namespace PortraitAPI.Misc
{
    public static class BackgroundCreater
    {
        /// <summary>
        /// Loaded from Resources on the first WriteTexture call that finds it null, so a texture
        /// assigned beforehand is used instead.
        /// </summary>
        public static Texture2D DefaultTexture;

        #region temp
        /// <summary>
        /// Shared by both overloads and cleared at the start of each call; only the sprite overload
        /// fills it.
        /// </summary>
        static readonly List<Texture2D> textures = new List<Texture2D>();

        /// <summary>
        /// The mask must span at least Width by Height of the textures data. It is changed in
        /// place, since gradient colors are written into it.
        /// </summary>
        public static Texture2D WriteTexture(Color[,] blackAndWhite)
        {
            TexturesData textureData = PortraitAPIManager.GetTexturesData();

            if (DefaultTexture == null)
                DefaultTexture = Resources.Load<Texture2D>(PortraitAPIManager.Constants.PathToDefaultBackgroundTexture);

            List<GradientData> gradientSteps = PortraitAPIDatabase.GetGradientSteps();

            if (gradientSteps.Count == 0)
            {
                Debug.LogError("ERROR ! You didn't give a value to GradientSteps so we can't create an overlay !");
                return null;
            }
            // Step 0 is drawn exactly once by DrawFirstOutline, so its Repitition is never read.
            if (gradientSteps[0].Repitition > 1)
                Debug.LogWarning("WARNING ! You gave a repetition greater than 1 to the first gradientSteps but first the first one we didn't take care of the repetition.");

            textures.Clear();

            // All drawing targets this texture, whose pixels are also the blend source for every
            // gradient color.
            Texture2D copyOfDefaultBackground = DefaultTexture.Copy();

            Gradientify(DrawFirstOutline(gradientSteps[0], blackAndWhite, copyOfDefaultBackground), blackAndWhite, copyOfDefaultBackground, gradientSteps);

            // White shape pixels and gradient pixels overwrite the texture, while black pixels
            // leave the background visible.
            for (int x = 0; x < textureData.Width; x++)
                for (int y = 0; y < textureData.Height; y++)
                    if (blackAndWhite[x, y] != Color.black)
                        copyOfDefaultBackground.SetPixel(x, y, blackAndWhite[x, y]);

            // SetPixel changes only become visible on the texture after Apply.
            copyOfDefaultBackground.Apply();

            return copyOfDefaultBackground;
        }

        /// <summary>
        /// Builds the mask itself from the textures of the given renderers. Renderers with no
        /// sprite or texture are skipped.
        /// </summary>
        public static Texture2D WriteTexture(List<SpriteRenderer> layersUsed)
        {
            if (DefaultTexture == null)
                DefaultTexture = Resources.Load<Texture2D>(PortraitAPIManager.Constants.PathToDefaultBackgroundTexture);

            List<GradientData> gradientSteps = PortraitAPIDatabase.GetGradientSteps();
            if (gradientSteps.Count == 0)
            {
                Debug.LogError("ERROR ! You didn't give a value to GradientSteps so we can't create an overlay !");
                return null;
            }
            if (gradientSteps[0].Repitition > 1)
            {
                Debug.LogWarning("WARNING ! You gave a repetition greater than 1 to the first gradientSteps but first the first one we didn't take care of the repetition.");
            }

            textures.Clear();
            for (int i = 0; i < layersUsed.Count; i++)
                if (layersUsed[i].sprite != null && layersUsed[i].sprite.texture != null)
                    textures.Add(layersUsed[i].sprite.texture);

            TexturesData textureData = PortraitAPIManager.GetTexturesData();

            Color[,] blackAndWhiteHeadShape = new Color[textureData.Width, textureData.Height];
            Texture2D copyOfDefaultBackground = DefaultTexture.Copy();

            BlackAndWhiteHeadShape(blackAndWhiteHeadShape, textures);

            Gradientify(DrawFirstOutline(gradientSteps[0], blackAndWhiteHeadShape, copyOfDefaultBackground), blackAndWhiteHeadShape, copyOfDefaultBackground, gradientSteps);

            for (int x = 0; x < textureData.Width; x++)
                for (int y = 0; y < textureData.Height; y++)
                    if (blackAndWhiteHeadShape[x, y] != Color.black)
                        copyOfDefaultBackground.SetPixel(x, y, blackAndWhiteHeadShape[x, y]);

            copyOfDefaultBackground.Apply();

            return copyOfDefaultBackground;
        }

        /// <summary>
        /// Expands outward from the first outline, one ring per pass. Step i runs Repitition
        /// passes, and each pass writes that step's color into the 4-neighbours of the current ring
        /// that are not white, not yet written and not in the first outline. Example: steps [A, B
        /// with Repitition 2, C with Repitition 1] give ring 1 = A, rings 2 and 3 = B, ring 4 = C.
        /// The outline list passed in is overwritten.
        /// </summary>
        static void Gradientify(List<Vector2Int> outline, Color[,] allLayers, Texture2D copy, List<GradientData> gradientSteps)
        {
            List<Vector2Int> firstOutlineUsed = new List<Vector2Int>();
            // Copy kept so the original first ring stays excluded after outline is replaced each
            // pass.
            firstOutlineUsed.AddRange(outline);

            List<Vector2Int> pixelsAlreadyChecked = new List<Vector2Int>();

            Vector2Int coordToCheck;

            List<Vector2Int> alreadyWrote = new List<Vector2Int>();
            // Starts at 1 because step 0 is the first outline.
            for (int i = 1, count = gradientSteps.Count; i < count; i++)
            {
                for (int j = 0; j < gradientSteps[i].Repitition; j++)
                {
                    for (int k = 0, partCount = outline.Count; k < partCount; k++)
                    {
                        if (outline[k].y - 1 >= 0)
                        {
                            coordToCheck = new Vector2Int(outline[k].x, outline[k].y - 1);
                            if (WriteThisPixel(coordToCheck, alreadyWrote, allLayers, copy, gradientSteps[i], firstOutlineUsed))
                            {
                                pixelsAlreadyChecked.Add(coordToCheck);
                                alreadyWrote.Add(coordToCheck);
                            }
                        }

                        // Bounds come from the textures data, so neighbours past the edges are
                        // never tested.
                        if (outline[k].y + 1 < PortraitAPIManager.GetTexturesData().Height)
                        {
                            coordToCheck = new Vector2Int(outline[k].x, outline[k].y + 1);
                            if (WriteThisPixel(coordToCheck, alreadyWrote, allLayers, copy, gradientSteps[i], firstOutlineUsed))
                            {
                                pixelsAlreadyChecked.Add(coordToCheck);
                                alreadyWrote.Add(coordToCheck);
                            }
                        }

                        if (outline[k].x - 1 >= 0)
                        {
                            coordToCheck = new Vector2Int(outline[k].x - 1, outline[k].y);
                            if (WriteThisPixel(coordToCheck, alreadyWrote, allLayers, copy, gradientSteps[i], firstOutlineUsed))
                            {
                                pixelsAlreadyChecked.Add(coordToCheck);
                                alreadyWrote.Add(coordToCheck);
                            }
                        }

                        if (outline[k].x + 1 < PortraitAPIManager.GetTexturesData().Width)
                        {
                            coordToCheck = new Vector2Int(outline[k].x + 1, outline[k].y);
                            if (WriteThisPixel(coordToCheck, alreadyWrote, allLayers, copy, gradientSteps[i], firstOutlineUsed))
                            {
                                pixelsAlreadyChecked.Add(coordToCheck);
                                alreadyWrote.Add(coordToCheck);
                            }
                        }
                    }

                    // The pixels written in this pass become the front for the next one. If none
                    // were written, every later pass finds nothing to expand.
                    outline.Clear();
                    outline.AddRange(pixelsAlreadyChecked);
                    pixelsAlreadyChecked.Clear();
                }
            }
        }


        /// <summary>
        /// Writes only into the mask array and returns whether it did. Color.Lerp with t =
        /// gradientData.Lerp gives 0 as the pure step color and 1 as the pure background; t = 0.25
        /// gives 75% step color and 25% background.
        /// </summary>
        static bool WriteThisPixel(Vector2Int currentCoord, List<Vector2Int> alreadyWrote, Color[,] allLayers, Texture2D copy, GradientData gradientData, List<Vector2Int> outline)
        {
            if (outline.Contains(currentCoord) == false && allLayers[currentCoord.x, currentCoord.y] != Color.white && alreadyWrote.Contains(currentCoord) == false)
            {
                Color newColor = Color.Lerp(gradientData.Color, copy.GetPixel(currentCoord.x, currentCoord.y), gradientData.Lerp);
                allLayers[currentCoord.x, currentCoord.y] = newColor;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Scans every pixel for white ones with black 4-neighbours and collects those neighbours
        /// without duplicates. It colors them with step 0 blended with the background and returns
        /// them as the starting ring.
        /// </summary>
        static List<Vector2Int> DrawFirstOutline(GradientData gradientData, Color[,] allLayers, Texture2D copyOfDefaultBackground)
        {
            TexturesData texturesData = PortraitAPIManager.GetTexturesData();
            List<Vector2Int> allCoordsToDo = new List<Vector2Int>();
            for (int i = 0; i < texturesData.Width; i++)
            {
                for (int j = 0; j < texturesData.Height; j++)
                {
                    if (allLayers[i, j] == Color.white && IsAtLeastOneOfYourNeighborsEmpty(i, j, allLayers, out List<Vector2Int> nonEmptyNeighbors, Color.black))
                        for (int k = 0, count = nonEmptyNeighbors.Count; k < count; k++)
                            if (allCoordsToDo.Contains(nonEmptyNeighbors[k]) == false)
                                allCoordsToDo.Add(nonEmptyNeighbors[k]);
                }
            }
            // Coloring waits until the full scan ends, so a colored pixel is no longer black but
            // still counts during the scan.
            for (int i = 0, count = allCoordsToDo.Count; i < count; i++)
            {
                Color newColor = Color.Lerp(gradientData.Color, copyOfDefaultBackground.GetPixel(allCoordsToDo[i].x, allCoordsToDo[i].y), gradientData.Lerp);
                allLayers[allCoordsToDo[i].x, allCoordsToDo[i].y] = newColor;
            }

            return allCoordsToDo;
        }


        /// <summary>
        /// Collects into nonEmptyNeighbors the in-bounds down, right, up and left neighbours equal
        /// to emptyColor. Returns true if any were found.
        /// </summary>
        static bool IsAtLeastOneOfYourNeighborsEmpty(int i, int j, Color[,] finalTexture, out List<Vector2Int> nonEmptyNeighbors, Color emptyColor)
        {
            TexturesData texturesData = PortraitAPIManager.GetTexturesData();

            nonEmptyNeighbors = new List<Vector2Int>();

            // Cyan stands for an out-of-range neighbour, so the tests below skip it without
            // reading outside the array.
            Color downNeighbor = j - 1 >= 0 ? finalTexture[i, j - 1] : Color.cyan;
            Color rightNeighbor = i + 1 < texturesData.Width ? finalTexture[i + 1, j] : Color.cyan;
            Color upNeighbor = j + 1 < texturesData.Height ? finalTexture[i, j + 1] : Color.cyan;
            Color leftNeighbor = i - 1 >= 0 ? finalTexture[i - 1, j] : Color.cyan;

            if (downNeighbor != Color.cyan && finalTexture[i, j - 1] == emptyColor)
                nonEmptyNeighbors.Add(new Vector2Int(i, j - 1));
            if (rightNeighbor != Color.cyan && finalTexture[i + 1, j] == emptyColor)
                nonEmptyNeighbors.Add(new Vector2Int(i + 1, j));
            if (upNeighbor != Color.cyan && finalTexture[i, j + 1] == emptyColor)
                nonEmptyNeighbors.Add(new Vector2Int(i, j + 1));
            if (leftNeighbor != Color.cyan && finalTexture[i - 1, j] == emptyColor)
                nonEmptyNeighbors.Add(new Vector2Int(i - 1, j));

            return nonEmptyNeighbors.Count > 0;
        }


        /// <summary>
        /// Marks a cell white if any texture has alpha above 0 there, and black otherwise. A cell
        /// stays white once set, so the result is the union of all layers. Each texture must fit
        /// inside the array. Cells no texture reaches keep the default all-zero Color, which is
        /// neither white nor black.
        /// </summary>
        static void BlackAndWhiteHeadShape(Color[,] finalTexture, List<Texture2D> textures)
        {
            for (int i = 0, count = textures.Count; i < count; i++)
                for (int x = 0; x < textures[i].width; x++)
                    for (int y = 0; y < textures[i].height; y++)
                        if (finalTexture[x, y] != Color.white)
                            finalTexture[x, y] = textures[i].GetPixel(x, y).a > 0 ? Color.white : Color.black;

        }
        #endregion
    }
}
