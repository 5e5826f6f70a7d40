/*
 * Fills the scroll view's content with one RawImage per media, side by side one viewer width
 * apart, and loads each thumbnail a frame later.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class VtkMediaViewer : MonoBehaviour
{
    public void Init(List<MediaInfo> pMedias)
    {
        RectTransform lContent = GetComponent<ScrollRect>().content;
        // The width is read once, so with an 800-wide viewer, media 2 sits at x 1600.
        float lWidth = ((RectTransform)transform).rect.width;
        for (int i = 0; i < pMedias.Count; i++)
        {
            RawImage lImage = new GameObject("Media" + i).AddComponent<RawImage>();
            lImage.transform.SetParent(lContent);
            lImage.rectTransform.anchoredPosition = new Vector2(i * lWidth, 0);
            StartCoroutine(TexturesUtils.TextureFromFile_Coroutine(MediaManager.GetInstance().GetThumbnailPath(pMedias[i].url), lImage));
        }
    }
}
