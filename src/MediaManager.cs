using System.IO;
using UnityEngine;

public class MediaManager
{
    private static MediaManager mInstance;
    private static readonly string[] cVideoExtensions = { ".mp4", ".mov", ".avi", ".webm", ".mkv" };

    public static MediaManager GetInstance()
    {
        if (mInstance == null)
        {
            mInstance = new MediaManager();
        }
        return mInstance;
    }

    public bool IsVideo(string pUrl)
    {
        return System.Array.IndexOf(cVideoExtensions, Path.GetExtension(pUrl).ToLowerInvariant()) >= 0;
    }

    public string GetThumbnailPath(string pUrl)
    {
        return pUrl == null ? null : Path.Combine(Application.streamingAssetsPath, "medias", Path.GetFileName(pUrl));
    }
}
