/*
 * Shows one entry of a departmental list: a name, a coloured pin square and a thumbnail that loads
 * in the background. The two InfosEnum subclasses declare what the entry reads. The style keys are
 * the pin colour and the fallback image, and the data keys are the "images" array and the "medias"
 * array with url, type and credits. Init sets the colour and text, then starts SetImage. SetImage
 * takes the first non-video path, from "images" first and then from the media urls, and either
 * fades in the cached thumbnail or shows the style's fallback image. Resize switches between a
 * tall card layout and a compact row layout, chosen by the target height.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using SimpleJSON;
using System.IO;

public class DptFicheListItemStyle : InfosEnum
{
    public override EnumerationType GetEnumType()
    {
        return EnumerationType.Style;
    }

    public override string GetRefClassName()
    {
        return "DptFicheListItem";
    }

    public override MenuType GetMenuType()
    {
        return MenuType.MenuItem;
    }

    public DptFicheListItemStyle(string name, InfosType type, string desc) : base(name, type, desc, Template.Departemental)
    { }

    /// <summary>
    /// Init reads Color to tint the PinSquare, and SetImage reads NoImage when no thumbnail file is
    /// found on disk.
    /// </summary>
    static public DptFicheListItemStyle Color = new DptFicheListItemStyle("DptFicheListItem_color", InfosType.Color, "Couleur de fond et de la puce");
    static public DptFicheListItemStyle NoImage = new DptFicheListItemStyle("DptFicheListItem_noImage", InfosType.Image, "(210x134) Image de remplacement utilisé si la donnée ne contient pas d'images");
}

public class DptFicheListItemData : InfosEnum
{
    public override EnumerationType GetEnumType()
    {
        return EnumerationType.Data;
    }

    public override string GetRefClassName()
    {
        return "DptFicheListItem";
    }

    public override MenuType GetMenuType()
    {
        return MenuType.MenuItem;
    }

    public DptFicheListItemData(string name, InfosType type, string desc, InfosEnum pParent = null) : base(name, type, desc, Template.Departemental, pParent)
    { }

    /// <summary>
    /// Medias is passed as the parent of the three keys below it, so they name fields inside each
    /// media object. SetImage reads only the url field, and only when Images yields no still image.
    /// </summary>
    static public DptFicheListItemData Medias = new DptFicheListItemData("medias", InfosType.NodeArray, "Listes des médias liés au poi, seule la première image est affiché pour le moment");
    static public DptFicheListItemData Medias_URL = new DptFicheListItemData("url", InfosType.String, "url du media, doit se terminé par l'extension du fichier", Medias);
    static public DptFicheListItemData Medias_Type = new DptFicheListItemData("type", InfosType.String, "type de media, pas utilisé côté application pour le moment", Medias);
    static public DptFicheListItemData Medias_Credits = new DptFicheListItemData("credits", InfosType.String, "Credits liés au média. Pas encore affichés dans l'application.", Medias);
    static public DptFicheListItemData Images = new DptFicheListItemData("images", InfosType.ImageArray, "Urls des images");
}

public class DptFicheListItem : MonoBehaviour, IMenu<DptFicheListItemStyle, DptFicheListItemData>, IResizable
{
    public RectTransform RectTr { get; set; }
    public DataNode CurrentData { get; set; }
    public bool IsSelected { get; set; }
    public bool IsPopup { get { return false; } }

    /// <summary>
    /// Kept from Init because SetImage needs it later, after the coroutine has waited, to fetch the
    /// fallback texture.
    /// </summary>
    Style currentStyle;

    public void Init(DataNode pDesc, Transform pParent, Style pStyle)
    {
        RectTr = GetComponent<RectTransform>();
        this.CurrentData = pDesc; currentStyle = pStyle;
        
        // Clearing the texture keeps a reused entry from showing its previous thumbnail while
        // SetImage is still loading the new one.
        RectTr.Find("WhiteBackground/MediaMask/Image").GetComponent<RawImage>().texture = null;
        RectTr.Find("PinSquare").GetComponent<Image>().color = currentStyle.GetColor(DptFicheListItemStyle.Color);
        
        RectTr.SetParent(pParent);
        transform.Find("Text").GetComponent<Text>().text = CurrentData.Name;

        // The coroutine runs on this component, so it stops if the entry's GameObject is destroyed
        // before the image has loaded.
        StartCoroutine(SetImage());
    }

    IEnumerator SetImage()
    {
        JSONNode lImagePath = null;

        // The first pass walks "images" in order and keeps the first path that MediaManager does
        // not class as a video, so a leading video is skipped.
        if (CurrentData.ContentNode[DptFicheListItemData.Images.Value] != null)
        {
            for (int i = 0; i < CurrentData.ContentNode[DptFicheListItemData.Images.Value].Count; i++)
            {
                JSONNode lCurrentPath = CurrentData.ContentNode[DptFicheListItemData.Images.Value][i];
                if (!MediaManager.GetInstance().IsVideo(lCurrentPath))
                {
                    lImagePath = lCurrentPath;
                    break;
                }
            }
        }

        // The second pass runs only when the first one found nothing, and it tests each media's
        // url field in the same way.
        if (lImagePath == null && CurrentData.ContentNode[DptFicheListItemData.Medias.Value] != null)
        {
            for (int i = 0; i < CurrentData.ContentNode[DptFicheListItemData.Medias.Value].Count; i++)
            {
                JSONNode lCurrentPath = CurrentData.ContentNode[DptFicheListItemData.Medias.Value][i][DptFicheListItemData.Medias_URL.Value];
                if (!MediaManager.GetInstance().IsVideo(lCurrentPath))
                {
                    lImagePath = lCurrentPath;
                    break;
                }
            }
        }

        RawImage lImg = RectTr.Find("WhiteBackground/MediaMask/Image").gameObject.GetComponent<RawImage>();
        string lThumbnailPath = MediaManager.GetInstance().GetThumbnailPath(lImagePath);
        // A thumbnail is used only when there is a source path and its thumbnail file exists
        // locally. In every other case, including a null path, the else branch shows the fallback
        // image.
        if (lImagePath != null && File.Exists(lThumbnailPath))
        {
            // The image starts fully transparent so it can fade in once the texture has loaded.
            lImg.color = new Color(1, 1, 1, 0);

            // The coroutine waits until the texture has been loaded into lImg, because FitRectTr
            // needs the final texture to size the image to the mask.
            yield return TexturesUtils.TextureFromFile_Coroutine(lThumbnailPath, lImg);
            Utils.FitRectTr(RectTr.Find("WhiteBackground/MediaMask/Image").gameObject.GetComponent<RawImage>(), RectTr.Find("WhiteBackground/MediaMask").GetComponent<RectTransform>());
            float lStartTime = Time.time;
            float lTime = 0;
            Color lStartColor = lImg.color;
            WaitForEndOfFrame lWait = new WaitForEndOfFrame();
            // lTime is the elapsed time divided by 0.3 s, so at 0.15 s the alpha is halfway. The
            // loop ends once lTime reaches 1, and Color.Lerp clamps t, so the last frame is plain
            // white.
            while (lTime < 1f)
            {
                lTime = (Time.time - lStartTime) / 0.3f;
                lImg.color = Color.Lerp(lStartColor, Color.white, lTime);
                yield return lWait;
            }
        }
        else
        {
            // The fallback is applied at once, with no fade. It is fitted to the mask in the same
            // way as a loaded thumbnail.
            lImg.texture = currentStyle.GetTexture2D(DptFicheListItemStyle.NoImage, FilterMode.Trilinear, TextureWrapMode.Clamp);
            Utils.FitRectTr(RectTr.Find("WhiteBackground/MediaMask/Image").gameObject.GetComponent<RawImage>(), RectTr.Find("WhiteBackground/MediaMask").GetComponent<RectTransform>());
        }
    }

    /// <summary>
    /// Applies the layout that matches the current size with a duration of zero, so it takes effect
    /// instantly.
    /// </summary>
    public IEnumerator OnOpen()
    {
        yield return Resize(RectTr.rect.size, 0);
    }

    /// <summary>
    /// Closing destroys the entry at once, without animation, and any exception from Destroy is
    /// ignored.
    /// </summary>
    public IEnumerator OnClose()
    {
        try
        {
            Destroy(gameObject);
        }
        catch { }

        yield break;
    }
    
    public void Select(DataNode pNode)
    {

    }
    public void Deselect(DataNode pNode)
    {

    }

    /// <summary>
    /// The layout is chosen by an exact float match of the height against 210 × ScreenScale. With a
    /// scale of 1, a height of 210 gives the card layout: background visible, a 215×210 pin at the
    /// origin and the text below it. Any other height gives the row layout: background hidden, a
    /// 48×48 pin at x = -83 and the text to its right.
    /// </summary>
    public IEnumerator Resize(Vector2 targetSize, float animDuration)
    {
        UIAnim_Group lAnim = new UIAnim_Group();

        if (targetSize.y == 210 * DepartementalMenuManager.ScreenScale)
        {
            lAnim.AddAnimation(new UIAnim_ChangeAlphaGroup(animDuration, (RectTransform)RectTr.Find("WhiteBackground"), 1));
            lAnim.AddAnimation(new UIAnim_GoToPosition(animDuration, (RectTransform)RectTr.Find("PinSquare"), new Vector2(0, 0) * DepartementalMenuManager.ScreenScale));
            lAnim.AddAnimation(new UIAnim_ChangeSize(animDuration, (RectTransform)RectTr.Find("PinSquare"), new Vector2(215, 210) * DepartementalMenuManager.ScreenScale));
            lAnim.AddAnimation(new UIAnim_GoToPosition(animDuration, (RectTransform)RectTr.Find("Text"), new Vector2(0, -70) * DepartementalMenuManager.ScreenScale));
            lAnim.AddAnimation(new UIAnim_ChangeSize(animDuration, (RectTransform)RectTr.Find("Text"), new Vector2(200, 50) * DepartementalMenuManager.ScreenScale));
        }
        else
        {
            lAnim.AddAnimation(new UIAnim_ChangeAlphaGroup(animDuration, (RectTransform)RectTr.Find("WhiteBackground"), 0));
            lAnim.AddAnimation(new UIAnim_GoToPosition(animDuration, (RectTransform)RectTr.Find("PinSquare"), new Vector2(-83, 0) * DepartementalMenuManager.ScreenScale));
            lAnim.AddAnimation(new UIAnim_ChangeSize(animDuration, (RectTransform)RectTr.Find("PinSquare"), new Vector2(48, 48) * DepartementalMenuManager.ScreenScale));
            lAnim.AddAnimation(new UIAnim_GoToPosition(animDuration, (RectTransform)RectTr.Find("Text"), new Vector2(31, 0) * DepartementalMenuManager.ScreenScale));
            lAnim.AddAnimation(new UIAnim_ChangeSize(animDuration, (RectTransform)RectTr.Find("Text"), new Vector2(160, 50) * DepartementalMenuManager.ScreenScale));
        }

        // DoAnimation is awaited, so a caller that yields on Resize resumes only after the group
        // has finished.
        yield return lAnim.DoAnimation();

    }
}
