// Stand-in for the native gallery picker plugin (not to be had here): its events, and what the
// device's gallery does when the player picks a file or cancels.
using System;
using System.IO;
using UnityEngine;

namespace ImageAndVideoPicker
{
    public enum ImageOrientation { Normal }
}

public static class PickerEventListener
{
    public static event Action<string, ImageAndVideoPicker.ImageOrientation> onImageSelect;
    public static event Action<string, Texture2D, ImageAndVideoPicker.ImageOrientation> onImageLoad;
    public static event Action<string> onVideoSelect;
    public static event Action<string> onError;
    public static event Action onCancel;

    static readonly string[] videoTypes = { ".mp4", ".mov", ".3gp", ".webm", ".mkv", ".avi" };

    /// <summary>
    /// Hands on the picked file: a video by its path; an image read into a texture, which is null
    /// when the file holds no image; a missing file as an error.
    /// </summary>
    public static void Pick(string path)
    {
        if (!File.Exists(path)) onError?.Invoke("No such file: " + path);
        else if (Array.IndexOf(videoTypes, Path.GetExtension(path).ToLowerInvariant()) >= 0) onVideoSelect?.Invoke(path);
        else
        {
            var texture = new Texture2D(2, 2);
            if (!texture.LoadImage(File.ReadAllBytes(path))) texture = null;
            onImageSelect?.Invoke(path, ImageAndVideoPicker.ImageOrientation.Normal);
            onImageLoad?.Invoke(path, texture, ImageAndVideoPicker.ImageOrientation.Normal);
        }
    }

    public static void Cancel() => onCancel?.Invoke();
}
