/*
 * Renders the camera once into a temporary RenderTexture of the requested size and saves the
 * pixels as a PNG at the given path.
 */
using System;
using System.IO;
using UnityEngine;

public class SnapShotCamera: MonoBehaviour {
    [SerializeField] private References refs;
    /// <summary>
    /// Shifts the camera by xOffset for a single render and restores the offset, the camera's
    /// target and the active RenderTexture afterwards.
    /// </summary>
    public void Snap(float xOffset, int width, int height, string path) {
        refs.camera.transform.Translate(xOffset, 0, 0);
        RenderTexture currentRT = RenderTexture.active;
        RenderTexture currentTarget = refs.camera.targetTexture;

        // A 32-bit depth buffer lets the off-screen render depth-sort the same way the normal one
        // does.
        var renderTexture = new RenderTexture(width, height, 32);

        refs.camera.targetTexture = renderTexture;
        // ReadPixels copies from the active RenderTexture, so the new texture must be active
        // before both the render and the read.
        RenderTexture.active = refs.camera.targetTexture;
        refs.camera.Render();

        Texture2D Image = new Texture2D(refs.camera.targetTexture.width, refs.camera.targetTexture.height);
        Image.ReadPixels(new Rect(0, 0, refs.camera.targetTexture.width, refs.camera.targetTexture.height), 0, 0);
        // Apply uploads the copied pixels, and EncodeToPNG then encodes that image data.
        Image.Apply();
        // An existing file at the path is overwritten.
        File.WriteAllBytes(path, Image.EncodeToPNG());
        // Both textures are native Unity objects, so they are destroyed explicitly and not left to
        // the garbage collector.
        Destroy(Image);
        Destroy(renderTexture);

        RenderTexture.active = currentRT;
        refs.camera.targetTexture = currentTarget;

        refs.camera.transform.Translate(-xOffset, 0, 0);
    }

    [Serializable]
    private struct References {
        public Camera camera;
    }

}
