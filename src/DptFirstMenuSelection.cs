/*
 * Builds the first departmental selection screen as a paged grid of up to four buttons. The
 * entries are the children of the "dpt_offices" node, or of "departement" when that node is
 * missing. Init chooses the cell size and column count from the entry count, computes four slot
 * positions once and fills page 0. The previous and next buttons change gridPage, and UpdateItems
 * then moves the shown items to the menu manager's Trash and builds the new page in the same
 * slots. Items come from a static pool keyed by template, and clicking one navigates to its node's
 * Url.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using SimpleJSON;

public class DptFirstMenuSelectionStyle : InfosEnum
{
    public override EnumerationType GetEnumType()
    {
        return EnumerationType.Style;
    }

    public override string GetRefClassName()
    {
        return "DptFirstMenuSelection";
    }

    public override MenuType GetMenuType()
    {
        return MenuType.Main;
    }

    public DptFirstMenuSelectionStyle(string name, InfosType type, string desc)
        : base(name, type, desc, Template.Departemental)
    { }
}

public class DptFirstMenuSelectionData : InfosEnum
{
    public override EnumerationType GetEnumType()
    {
        return EnumerationType.Data;
    }

    public override string GetRefClassName()
    {
        return "DptFirstMenuSelection";
    }

    public override MenuType GetMenuType()
    {
        return MenuType.Main;
    }

    public DptFirstMenuSelectionData(string name, InfosType type, string desc)
        : base(name, type, desc, Template.Departemental)
    { }
}

public class DptFirstMenuSelection : MonoBehaviour, IMenu<DptFirstMenuSelectionStyle, DptFirstMenuSelectionData>
{
    public RectTransform RectTr { get; set; }
    public DataNode CurrentData { get; set; }
    public bool IsSelected { get; set; }
    public bool IsPopup { get { return false; } }
    
    /// <summary>
    /// Set in Init from the entry count. CreateItem reads its cell size for every item it places.
    /// </summary>
    GridUtils.GridParameters gridParams;
    int gridPage;
    GameObject previousButton;
    GameObject nextButton;
    protected List<IMenu<InfosEnum, InfosEnum>> mCurrentItems = new List<IMenu<InfosEnum, InfosEnum>>();
    /// <summary>
    /// Pages of four entries, rounded up. For example, 9 entries give 9/4 = 2.25, so 3 pages (0 to
    /// 2).
    /// </summary>
    private int maxPage { get { return Mathf.CeilToInt(datas.Count / 4f); } }

    public void Init(DataNode pDesc, Transform pParent, Style pStyle)
    {
        RectTr = GetComponent<RectTransform>();
        this.CurrentData = pDesc;

        RectTr.SetParent(pParent);
        // With zero offsets, the menu's rect exactly covers the area given by its anchors inside
        // the new parent.
        RectTr.offsetMax = RectTr.offsetMin = Vector2.zero;

        previousButton = RectTr.Find("Previous").gameObject;
        nextButton = RectTr.Find("Next").gameObject;

        previousButton.GetComponent<Button>().onClick.AddListener(OnPreviousClicked);
        nextButton.GetComponent<Button>().onClick.AddListener(OnNextClicked);

        // Clearing first stops a repeated Init from appending the same entries twice.
        datas.Clear();

        DataNode lDptOffices = DataManager.GetInstance().GetNode("dpt_offices");
        if (lDptOffices != null)
        {
            datas.AddRange(lDptOffices.Children);
        }
        else
        {
            datas.AddRange(DataManager.GetInstance().GetNode("departement").Children);
        }

        // Two or fewer entries use two wide 410×350 cells, and three entries use three 266×350
        // columns. Four or more entries use a 2×2 page of 420×240 cells, and the last two branches
        // are identical.
        if (datas.Count <= 2)
        {
            gridParams = new GridUtils.GridParameters(new Vector2(410, 350), new Vector2(60, 10), 2, new Vector4(60, -75, 60, 0), -1);
        }
        else if (datas.Count == 3)
        {
            gridParams = new GridUtils.GridParameters(new Vector2(266, 350), new Vector2(30, 10), 3, new Vector4(70, -75, 70, 0), -1);
        }
        else if (datas.Count == 4)
        {
            gridParams = new GridUtils.GridParameters(new Vector2(420, 240), new Vector2(10, 10), 2, new Vector4(75, -0f, 75, 0), -1);
        }
        else
        {
            gridParams = new GridUtils.GridParameters(new Vector2(420, 240), new Vector2(10, 10), 2, new Vector4(75, -0f, 75, 0), -1);
        }

        gridPage = 0;
        // Four slot positions are always computed and reused on every page, whatever the entry
        // count. The page's j-th item goes into slot j.
        gridPositions = GridUtils.GetPositionForItems(4, gridParams);
        for (int i = 0; i < datas.Count && i < 4; i++)
        {
            CreateItem(datas[i], gridPositions[i]);
        }
        UpdateNextAndPreviousVisibility();
        SetArrowStyle();
    }

    void SetArrowStyle()
    {
        Style lDptMenuStyle = Style.GetStyle("DepartementalMenu");
        previousButton.GetComponent<Image>().sprite = lDptMenuStyle.GetSprite(DptMenuStyle.homeDpt_ArrowIcon);
        nextButton.GetComponent<Image>().sprite = lDptMenuStyle.GetSprite(DptMenuStyle.homeDpt_ArrowIcon);
        previousButton.GetComponent<Image>().color = lDptMenuStyle.GetColor(DptMenuStyle.homeDpt_ArrowColor);
        nextButton.GetComponent<Image>().color = lDptMenuStyle.GetColor(DptMenuStyle.homeDpt_ArrowColor);
    }

    private void OnPreviousClicked()
    {
        gridPage--;
        if (gridPage < 0) gridPage = 0;
        UpdateItems();
    }
    private void OnNextClicked()
    {
        gridPage++;
        // Next is hidden once gridPage reaches maxPage - 1, so this clamp only limits clicks made
        // while the button is still active.
        if (gridPage > maxPage) gridPage = maxPage;
        UpdateItems();
    }

    private void UpdateItems()
    {
        UpdateNextAndPreviousVisibility();
        RemoveItems();
        int j = 0;
        // Page p covers indices 4p to 4p+3, cut off at the end of the list. For 9 entries, page 2
        // creates only index 8, placed in slot 0.
        for (int i = gridPage * 4; i < (gridPage + 1) * 4 && i < datas.Count; i++)
        {
            CreateItem(datas[i], gridPositions[j++]);
        }
    }
    private void UpdateNextAndPreviousVisibility()
    {
        previousButton.SetActive(gridPage > 0);
        // With 9 entries (maxPage 3), Next is shown on pages 0 and 1 and hidden on page 2.
        // Previous is hidden only on page 0.
        nextButton.SetActive(gridPage < maxPage - 1);
    }

    private void OnItemClick(IMenu<InfosEnum, InfosEnum> pItem)
    {
        // Navigation uses the Url of the item's data at the moment of the click, so a reused item
        // follows its current node.
        string lUrl = pItem.CurrentData.Url;
        BaseApplication.GetInstance().MenuMgr.NavigateTo(lUrl);
    }

    private void RemoveItems()
    {
        for (int i = 0; i < mCurrentItems.Count; i++)
        {
            // Items are moved under the menu manager's Trash rather than destroyed.
            mCurrentItems[i].RectTr.SetParent(BaseApplication.GetInstance().MenuMgr.Trash);
        }
    }

    protected IMenu<InfosEnum, InfosEnum> CreateItem(DataNode pNode, Vector2 pos)
    {
        // The pool is looked up by the node's template name. Null means no free item was found,
        // and a new one is built.
        IMenu<InfosEnum, InfosEnum> lItem = GetItem(pNode.Behaviour.MenuItemTemplate);

        if (lItem == null)
        {
            GameObject go;
            // The object is always built from "DptFirstFicheItem" but stored under the node's
            // template key. The click listener captures lItem, so the item passes itself to
            // OnItemClick however often it is reused.
            lItem = (IMenu<InfosEnum, InfosEnum>)Utils.CreateObjectWithInterface("DptFirstFicheItem", typeof(IMenu<InfosEnum, InfosEnum>), out go);
            if (go.GetComponent<Button>() != null)
                go.GetComponent<Button>().onClick.AddListener(() =>
                {
                    OnItemClick(lItem);
                });
            MenuItemStock[pNode.Behaviour.MenuItemTemplate].Add(lItem);
        }

        // The item is initialised with no parent and is attached under GridButton just below.
        lItem.Init(pNode, null, pNode.Behaviour.MenuItemStyle);
        lItem.RectTr.SetParent(RectTr.Find("GridButton"));
        // A top-left pivot and anchors make each position from GridUtils an offset from the grid's
        // top-left corner.
        lItem.RectTr.pivot = lItem.RectTr.anchorMin = lItem.RectTr.anchorMax = new Vector2(0, 1);
        lItem.RectTr.localScale = Vector3.one;
        lItem.RectTr.anchoredPosition3D = pos;
        lItem.RectTr.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, gridParams.cellSize.x);
        lItem.RectTr.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, gridParams.cellSize.y);

        mCurrentItems.Add(lItem);

        // The item must be a DptFirstFicheItem for this call. Its layout is then applied at once
        // for the cell size.
        StartCoroutine((lItem as DptFirstFicheItem).Resize(gridParams.cellSize, 0));

        return lItem;
    }

    private List<DataNode> datas = new List<DataNode>();
    private List<Vector2> gridPositions = new List<Vector2>();

    /// <summary>
    /// Static, so the pool is shared by every instance of this menu and outlives each one. It maps
    /// a template name to the items built for it.
    /// </summary>
    private static Dictionary<string, List<IMenu<InfosEnum, InfosEnum>>> MenuItemStock = new Dictionary<string, List<IMenu<InfosEnum, InfosEnum>>>();
    protected IMenu<InfosEnum, InfosEnum> GetItem(string pName)
    {
        if (!MenuItemStock.ContainsKey(pName))
        {
            MenuItemStock.Add(pName, new List<IMenu<InfosEnum, InfosEnum>>());
        }

        for (int i = 0; i < MenuItemStock[pName].Count; i++)
        {
            // An item counts as free when its CurrentData is null, and the first free item found
            // is returned.
            if (MenuItemStock[pName][i].CurrentData == null)
            {
                return MenuItemStock[pName][i];
            }
        }
        return null;
    }

    public IEnumerator OnOpen()
    {
        // Fades the whole menu to full opacity over 0.3 s.
        UIAnim_ChangeAlphaGroup lAnim = new UIAnim_ChangeAlphaGroup(0.3f, RectTr, 1, false, 0);
        yield return lAnim.DoAnimation();
    }

    public IEnumerator OnClose()
    {
        // The fade-out finishes before the GameObject is destroyed, and any exception from Destroy
        // is ignored.
        UIAnim_ChangeAlphaGroup lAnim = new UIAnim_ChangeAlphaGroup(0.3f, RectTr, 0, false, 0);
        yield return lAnim.DoAnimation();
        try
        {
            Destroy(gameObject);
        }
        catch { }
    }
    
    public void Select(DataNode pNode)
    {

    }
    public void Deselect(DataNode pNode)
    {

    }

}
