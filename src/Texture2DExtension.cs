using UnityEngine;

public static class Texture2DExtension
{
    public static Texture2D Copy(this Texture2D text)
    {
	Texture2D outp = new Texture2D(text.width, text.height, text.format, false, false);
	outp.filterMode = text.filterMode;
	outp.wrapMode = text.wrapMode;
	for(var i = 0; i < text.width; i++)
		for(var j = 0; j < text.height; j++)
			outp.SetPixel(i, j, text.GetPixel(i, j));
	return outp;
    }
}
