/*
 * Instantiates prefabs by name and sizes a RawImage to cover a mask while keeping its proportions.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public static class Utils
{
    public static Component CreateObjectWithInterface(string pPrefabName, Type pType, out GameObject pGo)
    {
        // Returns the first component of pType on the instance, or null if there is none.
        pGo = Object.Instantiate(Resources.Load<GameObject>(pPrefabName));
        return pGo.GetComponent(pType);
    }

    // Dimensionne l'image pour couvrir le masque en gardant ses proportions.
    public static void FitRectTr(RawImage pImage, RectTransform pMask)
    {
        Texture lTexture = pImage.texture;
        // The larger scale wins: a 400×200 texture in a 210×134 mask gives max(0.525, 0.67) =
        // 0.67, so 268×134 overflows horizontally.
        float lScale = Mathf.Max(pMask.rect.width / lTexture.width, pMask.rect.height / lTexture.height);
        pImage.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, lTexture.width * lScale);
        pImage.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, lTexture.height * lScale);
    }
}
