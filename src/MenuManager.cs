/*
 * Navigates by URL: looks up the node and, when it names a menu template, closes the current menu,
 * instantiates that template's prefab and opens it under MenuParent.
 */
using System.Collections;
using UnityEngine;

public class MenuManager : MonoBehaviour
{
    public Transform MenuParent;
    public Transform Trash;

    public IMenu<InfosEnum, InfosEnum> CurrentMenu { get; private set; }

    public void NavigateTo(string pUrl)
    {
        DataNode lNode = DataManager.GetInstance().GetNode(pUrl);
        // An unknown URL only logs. A node without a template does nothing, and the current menu
        // stays open.
        if (lNode == null)
        {
            Debug.LogWarning("No data at " + pUrl);
        }
        else if (!string.IsNullOrEmpty(lNode.Behaviour.MenuTemplate))
        {
            StartCoroutine(Navigate(lNode));
        }
    }

    /// <summary>
    /// Runs as a coroutine, so the new menu is created only after the old one's OnClose has
    /// finished.
    /// </summary>
    private IEnumerator Navigate(DataNode pNode)
    {
        if (CurrentMenu != null)
        {
            yield return CurrentMenu.OnClose();
        }

        GameObject lGo;
        // The prefab must carry a component implementing IMenu, or Init fails on a null menu.
        CurrentMenu = (IMenu<InfosEnum, InfosEnum>)Utils.CreateObjectWithInterface(pNode.Behaviour.MenuTemplate, typeof(IMenu<InfosEnum, InfosEnum>), out lGo);
        CurrentMenu.Init(pNode, MenuParent, pNode.Behaviour.MenuStyle);
        yield return CurrentMenu.OnOpen();
    }
}
