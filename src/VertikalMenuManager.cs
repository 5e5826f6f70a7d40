/*
 * Menu manager that toggles the menu area between a shorter size leaving room for the map and a
 * taller one without it. It also records the node the map camera centres on.
 */
using UnityEngine;

public class VertikalMenuManager : MenuManager
{
    public static Vector2 sizeWithMap = new Vector2(1000, 900);
    public static Vector2 sizeWithoutMap = new Vector2(1000, 1700);

    public Vector2 CurrentSize { get; private set; } = sizeWithMap;

    public void SwitchMapNavigation()
    {
        // Any size other than sizeWithMap switches back to it.
        CurrentSize = CurrentSize == sizeWithMap ? sizeWithoutMap : sizeWithMap;
        ((RectTransform)MenuParent).sizeDelta = CurrentSize;
        // MenuParent jumps to the new size at once; only a resizable current menu animates, over
        // 0.3 seconds.
        if (CurrentMenu is IResizable lMenu)
        {
            StartCoroutine(lMenu.Resize(CurrentSize, 0.3f));
        }
    }

    public static void CenteringCamera(DataNode pNode)
    {
        BaseApplication.GetInstance().Disp3D.CenteredNode = pNode;
    }
}
