/*
 * Creates one page dot per page under this object, 30 units apart; the first dot gets the selected
 * colour.
 */
using UnityEngine;
using UnityEngine.UI;

public class VtkPaging : MonoBehaviour
{
    public void SetPages(RectTransform pViewer, ScrollRect pScroll, int pCount, Color pSelectedColor, Color pColor)
    {
        // A count of 0 creates nothing. Calling again adds dots without removing the earlier ones.
        for (int i = 0; i < pCount; i++)
        {
            Image lPage = new GameObject("Page" + i).AddComponent<Image>();
            lPage.transform.SetParent(transform);
            lPage.rectTransform.anchoredPosition = new Vector2(i * 30, 0);
            lPage.color = i == 0 ? pSelectedColor : pColor;
        }
    }
}
