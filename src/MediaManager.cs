/*
 * Classifies media URLs by file extension and maps them to a local file under
 * streamingAssets/medias. MediaInfo reads a node's "url" and asks the singleton whether it is a
 * video.
 */
using System.IO;
using SimpleJSON;
using UnityEngine;

public class MediaInfo
{
    public enum MediaType { Image, Video }

    public string url;
    public MediaType type;

    public MediaInfo(JSONNode pNode)
    {
        url = pNode["url"];
        type = MediaManager.GetInstance().IsVideo(url) ? MediaType.Video : MediaType.Image;
    }
}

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
        // Matching ignores case, so "clip.MP4" is a video. A URL without an extension gives "" and
        // counts as an image.
        return System.Array.IndexOf(cVideoExtensions, Path.GetExtension(pUrl).ToLowerInvariant()) >= 0;
    }

    public string GetThumbnailPath(string pUrl)
    {
        // Only the file name is kept: "a/b/photo.jpg" maps to streamingAssets/medias/photo.jpg. A
        // null URL gives null.
        return pUrl == null ? null : Path.Combine(Application.streamingAssetsPath, "medias", Path.GetFileName(pUrl));
    }
}
