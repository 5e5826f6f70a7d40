/*
 * Pools menu items by name in a static dictionary shared by every list behaviour. An item with
 * null CurrentData is free; RemoveItem parks an item in Trash and clears its data so GetItem can
 * hand it out again.
 */
using System.Collections.Generic;
using UnityEngine;

public class BaseListBehavior : MonoBehaviour
{
    protected static Dictionary<string, List<IMenu<InfosEnum, InfosEnum>>> MenuItemStock = new Dictionary<string, List<IMenu<InfosEnum, InfosEnum>>>();

    protected IMenu<InfosEnum, InfosEnum> GetItem(string pName)
    {
        // The first request for a name creates its empty list.
        if (!MenuItemStock.ContainsKey(pName))
        {
            MenuItemStock.Add(pName, new List<IMenu<InfosEnum, InfosEnum>>());
        }

        for (int i = 0; i < MenuItemStock[pName].Count; i++)
        {
            if (MenuItemStock[pName][i].CurrentData == null)
            {
                return MenuItemStock[pName][i];
            }
        }
        // Nothing here adds items to the lists, so on null the caller has to create one.
        return null;
    }

    /// <summary>
    /// Requires the item to still hold its node.
    /// </summary>
    protected void OnItemClick(IMenu<InfosEnum, InfosEnum> pItem)
    {
        BaseApplication.GetInstance().MenuMgr.NavigateTo(pItem.CurrentData.Url);
    }

    protected void RemoveItem(IMenu<InfosEnum, InfosEnum> pItem)
    {
        pItem.RectTr.SetParent(BaseApplication.GetInstance().MenuMgr.Trash);
        pItem.CurrentData = null;
    }
}
