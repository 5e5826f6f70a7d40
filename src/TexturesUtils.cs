/*
 * Loads image files into textures, either at once or one frame later inside a coroutine that
 * assigns the result to a RawImage.
 */
using System.Collections;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

public static class TexturesUtils
{
    public static Texture2D TextureFromFile(string pPath)
    {
        // The 2×2 texture is replaced by the file's size when LoadImage decodes it. Its name is
        // the file name without extension.
        Texture2D lTexture = new Texture2D(2, 2);
        lTexture.name = Path.GetFileNameWithoutExtension(pPath);
        lTexture.LoadImage(File.ReadAllBytes(pPath));
        return lTexture;
    }

    public static IEnumerator TextureFromFile_Coroutine(string pPath, RawImage pImage)
    {
        // Waiting one frame lets every image VtkMediaViewer queues in one call load after the
        // current frame.
        yield return null;
        pImage.texture = TextureFromFile(pPath);
    }
}
