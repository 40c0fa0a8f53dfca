/*
 * Extension method that copies a texture's pixels into a new Texture2D of the same size and the
 * given format, without mipmaps.
 */
using UnityEngine;

public static class TextureHelperClass
{
    public static Texture2D ChangeFormat(this Texture2D oldTexture, TextureFormat newFormat)
    {
        Texture2D texture2D = new Texture2D(oldTexture.width, oldTexture.height, newFormat, false);
        texture2D.SetPixels(oldTexture.GetPixels());
        texture2D.Apply();
        return texture2D;
    }

}
