/*
 * Menu entry that shows a data node's name and can be resized with an animation. Init must run
 * first, since it caches the RectTransform that Resize uses. Closing destroys the object rather
 * than returning it to a pool.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class DptFirstFicheItem : MonoBehaviour, IMenu<DptFirstMenuSelectionStyle, DptFirstMenuSelectionData>, IResizable
{
    public RectTransform RectTr { get; set; }
    public DataNode CurrentData { get; set; }

    public void Init(DataNode pDesc, Transform pParent, Style pStyle)
    {
        RectTr = GetComponent<RectTransform>();
        CurrentData = pDesc;
        RectTr.SetParent(pParent);
        // Requires a child named "Text" carrying a Text component.
        transform.Find("Text").GetComponent<Text>().text = CurrentData.Name;
    }

    public IEnumerator OnOpen()
    {
        yield break;
    }

    public IEnumerator OnClose()
    {
        // Destroy is requested before the coroutine ends, so a caller waiting on OnClose continues
        // at once.
        Destroy(gameObject);
        yield break;
    }

    public IEnumerator Resize(Vector2 targetSize, float animDuration)
    {
        yield return new UIAnim_ChangeSize(animDuration, RectTr, targetSize).DoAnimation();
    }
}
