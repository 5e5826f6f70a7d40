/*
 * Menu contract used by MenuManager and BaseListBehavior; covariance lets any implementation pass
 * as IMenu<InfosEnum, InfosEnum>.
 */
using System.Collections;
using UnityEngine;

public interface IMenu<out S, out D> where S : InfosEnum where D : InfosEnum
{
    RectTransform RectTr { get; set; }
    DataNode CurrentData { get; set; }

    void Init(DataNode pDesc, Transform pParent, Style pStyle);
    IEnumerator OnOpen();
    IEnumerator OnClose();
}

public interface IResizable
{
    IEnumerator Resize(Vector2 targetSize, float animDuration);
}
