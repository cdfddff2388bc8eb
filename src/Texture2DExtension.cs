/*
 * Adds a Copy extension that duplicates a texture's size, format, filter and wrap modes, and
 * pixels into a new Texture2D.
 */
using UnityEngine;

public static class Texture2DExtension
{
    public static Texture2D Copy(this Texture2D texture)
    {
	Texture2D copy = new Texture2D(texture.width, texture.height, texture.format, false, false);
	copy.filterMode = texture.filterMode;
	copy.wrapMode = texture.wrapMode;
	for(var i = 0; i < texture.width; i++)
		for(var j = 0; j < texture.height; j++)
			copy.SetPixel(i, j, texture.GetPixel(i, j));
	return copy;
    }
}
