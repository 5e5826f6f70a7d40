/*
 * Wraps one entry of the config's "styles" object and reads colours and images from it by
 * InfosEnum key. ApplyOnText applies a named entry from "textStyles".
 */
using System;
using System.IO;
using SimpleJSON;
using UnityEngine;
using UnityEngine.UI;

public class Style
{
    private JSONNode mNode;

    public static Style GetStyle(string pName)
    {
        // A null name gives a null Style.
        return pName == null ? null : new Style { mNode = BaseApplication.Config["styles"][pName] };
    }

    private static Color ParseColor(string pHex)
    {
        // The first character is dropped, then the rest is read as hex: "#FF8000" gives r 1, g
        // 128/255 ≈ 0.502, b 0. Alpha is always 1.
        int lRgb = Convert.ToInt32(pHex.Substring(1), 16);
        return new Color((lRgb >> 16) / 255f, ((lRgb >> 8) & 255) / 255f, (lRgb & 255) / 255f);
    }

    public Color GetColor(InfosEnum pKey)
    {
        return ParseColor(mNode[pKey.Value]);
    }

    public Texture2D GetTexture2D(InfosEnum pKey, FilterMode pFilter, TextureWrapMode pWrap)
    {
        // Paths are relative to streamingAssets, and each call loads a new texture.
        Texture2D lTexture = TexturesUtils.TextureFromFile(Path.Combine(Application.streamingAssetsPath, mNode[pKey.Value]));
        lTexture.filterMode = pFilter;
        lTexture.wrapMode = pWrap;
        return lTexture;
    }

    public Sprite GetSprite(InfosEnum pKey)
    {
        Texture2D lTexture = GetTexture2D(pKey, FilterMode.Bilinear, TextureWrapMode.Clamp);
        // The sprite spans the whole texture with a centred pivot.
        return Sprite.Create(lTexture, new Rect(0, 0, lTexture.width, lTexture.height), new Vector2(0.5f, 0.5f));
    }

    public static void ApplyOnText(string pName, Text pText)
    {
        JSONNode lTextStyle = BaseApplication.Config["textStyles"][pName];
        // The "font" value is passed straight to Resources.Load, for example "Fonts/Roboto-Bold"
        // as registered by the kiosk.
        pText.font = Resources.Load<Font>(lTextStyle["font"]);
        pText.fontSize = lTextStyle["size"].AsInt;
        pText.color = ParseColor(lTextStyle["color"]);
    }
}
