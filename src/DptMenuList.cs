/*
 * Shows a node's children as a scrollable grid of items inside "Viewport/Content". Init builds or
 * reuses one item per child, sizes each item to the grid cell, sizes the content area and then
 * places every item at its grid position. Resize recomputes the grid for a new width and animates
 * the items' sizes and positions and the content size together. Resizable children are resized
 * alongside. OnOpen opens the items and fades the list in, and OnClose fades it out, removes the
 * items and destroys the list.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using SimpleJSON;

public class DptMenuListStyle : InfosEnum
{
    public override EnumerationType GetEnumType()
    {
        return EnumerationType.Style;
    }

    public override string GetRefClassName()
    {
        return "DptMenuList";
    }

    public override MenuType GetMenuType()
    {
        return MenuType.Main;
    }

    public DptMenuListStyle(string name, InfosType type, string desc) : base(name, type, desc, Template.Departemental)
    { }
}

public class DptMenuListData : InfosEnum
{
    public override EnumerationType GetEnumType()
    {
        return EnumerationType.Data;
    }

    public override string GetRefClassName()
    {
        return "DptMenuList";
    }

    public override MenuType GetMenuType()
    {
        return MenuType.Main;
    }

    public DptMenuListData(string name, InfosType type, string desc) : base(name, type, desc, Template.Departemental)
    { }
}

public class DptMenuList : BaseListBehavior, IMenu<DptMenuListStyle, DptMenuListData>, IResizable
{
    public RectTransform RectTr { get; set; }
    public DataNode CurrentData { get; set; }
    public bool IsSelected { get; set; }
    public bool IsPopup { get { return false; } }

    /// <summary>
    /// Holds the items in the same order as CurrentData.Children, so index i matches the i-th
    /// position from GetPositionForItems.
    /// </summary>
    protected List<IMenu<InfosEnum, InfosEnum>> mCurrentItems = new List<IMenu<InfosEnum, InfosEnum>>();
    protected GridUtils.GridParameters gridParams;

    public void Init(DataNode pDesc, Transform pParent, Style pStyle)
    {
        RectTr = GetComponent<RectTransform>();
        this.CurrentData = pDesc;

        RectTr.SetParent(pParent);
        // With zero offsets, the list fills the area set by its anchors inside its parent.
        RectTr.offsetMax = RectTr.offsetMin = Vector2.zero;

        // The grid parameters must exist before the loop below, because it sizes each item from
        // gridParams.cellSize.
        UpdateGridParamaters(RectTr.rect.size);

        // Each item gets a top-left pivot and anchors, so its anchoredPosition is measured from
        // the content's top-left corner.
        for (int i = 0; i < CurrentData.Children.Count; i++)
        {
            IMenu<InfosEnum, InfosEnum> lItem = CreateItem(CurrentData.Children[i]);
            mCurrentItems.Add(lItem);
            lItem.RectTr.pivot = new Vector2(0, 1);
            lItem.RectTr.anchorMin = new Vector2(0, 1);
            lItem.RectTr.anchorMax = new Vector2(0, 1);
            lItem.RectTr.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, gridParams.cellSize.x);
            lItem.RectTr.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, gridParams.cellSize.y);
            lItem.RectTr.localScale = Vector3.one;
            // Resizable items receive their cell size at once, with a duration of zero, so their
            // inner layout matches before the list opens.
            if (lItem is IResizable)
                StartCoroutine((lItem as IResizable).Resize(gridParams.cellSize, 0));
        }

        // The content is sized after every item is in mCurrentItems, because GetContentSize counts
        // rows from that list.
        Vector2 targetSize = GetContentSize(RectTr.rect.size);
        ((RectTransform)RectTr.Find("Viewport/Content")).SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, targetSize.x);
        ((RectTransform)RectTr.Find("Viewport/Content")).SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, targetSize.y);

        List<Vector2> lPos = GridUtils.GetPositionForItems(mCurrentItems.Count, gridParams);
        for (int i = 0; i < mCurrentItems.Count; i++)
        {
            mCurrentItems[i].RectTr.anchoredPosition = lPos[i];
        }
    }

    protected IMenu<InfosEnum, InfosEnum> CreateItem(DataNode pNode)
    {
        IMenu<InfosEnum, InfosEnum> lItem = GetItem(pNode.Behaviour.MenuItemTemplate);

        if (lItem == null)
        {
            GameObject go;

            // A new item is built from the node's template name and registered in MenuItemStock
            // under that same name, so GetItem can find it again.
            lItem = (IMenu<InfosEnum, InfosEnum>)Utils.CreateObjectWithInterface(pNode.Behaviour.MenuItemTemplate, typeof(IMenu<InfosEnum, InfosEnum>), out go);

            if (go.GetComponent<Button>() != null)
                go.GetComponent<Button>().onClick.AddListener(() =>
                {
                    OnItemClick(lItem);
                });

            MenuItemStock[pNode.Behaviour.MenuItemTemplate].Add(lItem);
        }
        // The item is initialised with no parent and then attached under Viewport/Content.
        lItem.Init(pNode, null, pNode.Behaviour.MenuItemStyle);

        lItem.RectTr.SetParent(RectTr.Find("Viewport/Content"));

        return lItem;
    }

    public IEnumerator OnOpen()
    {
        Debug.Log("MenuList open");
        // Each item's OnOpen is started without waiting for it. Only the list's own 0.3 s fade-in
        // is awaited.
        for (int i = 0; i < mCurrentItems.Count; i++)
        {
            StartCoroutine(mCurrentItems[i].OnOpen());
        }
        UIAnimation lAnim = new UIAnim_ChangeAlphaGroup(0.3f, RectTr, 1, false, 0);
        yield return lAnim.DoAnimation();
    }

    public IEnumerator OnClose()
    {
        Debug.Log("MenuList close");
        UIAnimation lAnim = new UIAnim_ChangeAlphaGroup(0.3f, RectTr, 0, false, 0);
        yield return lAnim.DoAnimation();

        for (int i = 0; i < mCurrentItems.Count; i++)
        {
            if (mCurrentItems[i] != null)
            {
                StopCoroutine(mCurrentItems[i].OnOpen());
                RemoveItem(mCurrentItems[i]);
            }
        }
        // The list is emptied after every item has been passed to RemoveItem.
        mCurrentItems.Clear();

        // One frame passes before the list destroys itself.
        yield return null;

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

    /// <summary>
    /// A width of exactly 1000 × ScreenScale gives 3 columns with 48 px side padding, using square
    /// 288 cells for up to 6 children and 288×134 cells above that. Any other width gives a single
    /// 288×134 column with 10 px padding. For example, at scale 1, 7 children at width 1000 use
    /// 288×134 cells in 3 columns.
    /// </summary>
    private void UpdateGridParamaters(Vector2 targetSize)
    {
        Vector4 padding;

        Vector2 lCellSize;
        int columnCount = 3;
        Vector2 spacing = new Vector2(20, 20) * DepartementalMenuManager.ScreenScale;

        if (targetSize.x == (1000 * DepartementalMenuManager.ScreenScale))
        {
            padding = new Vector4((int)(48 * DepartementalMenuManager.ScreenScale), 0, (int)(48 * DepartementalMenuManager.ScreenScale), 0);
            if (CurrentData.Children.Count <= 6)
            {
                lCellSize = new Vector2(288, 288) * DepartementalMenuManager.ScreenScale;
            }
            else
            {
                lCellSize = new Vector2(288, 134) * DepartementalMenuManager.ScreenScale;
            }
            columnCount = 3;
        }
        else
        {
            padding = new Vector4((int)(10 * DepartementalMenuManager.ScreenScale), 0, (int)(10 * DepartementalMenuManager.ScreenScale), 0);
            lCellSize = new Vector2(288, 134) * DepartementalMenuManager.ScreenScale;
            columnCount = 1;
        }

        gridParams = new GridUtils.GridParameters(lCellSize, spacing, columnCount, padding);
    }

    Vector2 GetContentSize(Vector2 targetSize)
    {
        Vector2 lContentSize = new Vector2(targetSize.x, 0);

        // The content is never made shorter than the viewport, so a short list still fills the
        // scroll area.
        int lHeightFromHolder = (int)((RectTransform)RectTr.Find("Viewport")).rect.height;

        // This is the row count rounded up. For 7 items in 3 columns it gives (7+2)/3 = 3 rows. At
        // scale 1 the height is 3×134 + 3×20 spacing + 0 top and bottom padding = 462. Spacing is
        // added once per row, including the last.
        int lRowCount = (mCurrentItems.Count + gridParams.columnCount - 1) / gridParams.columnCount;
        int lCellHeight = (int)gridParams.cellSize.y * lRowCount;
        lCellHeight += (int)gridParams.spacing.y * lRowCount;
        lCellHeight += (int)(gridParams.padding.y + gridParams.padding.w);
        lContentSize.y = Mathf.Max(lHeightFromHolder, lCellHeight);
        return lContentSize;
    }

    /// <summary>
    /// Resize recomputes the grid for targetSize before computing positions, so sizes, positions
    /// and content height all come from the same parameters.
    /// </summary>
    public IEnumerator Resize(Vector2 targetSize, float animDuration)
    {
        UpdateGridParamaters(targetSize);
        List<Vector2> lPos = GridUtils.GetPositionForItems(mCurrentItems.Count, gridParams);

        UIAnim_Group lAnim = new UIAnim_Group();

        for (int i = 0; i < mCurrentItems.Count; i++)
        {
            lAnim.AddAnimation(new UIAnim_ChangeSize(animDuration, mCurrentItems[i].RectTr, gridParams.cellSize));
            lAnim.AddAnimation(new UIAnim_GoToPosition(animDuration, mCurrentItems[i].RectTr, lPos[i]));
        }

        Vector2 lContentSize = GetContentSize(targetSize);
        lAnim.AddAnimation(new UIAnim_ChangeSize(animDuration, (RectTransform)RectTr.Find("Viewport/Content"), lContentSize));

        for (int i = 0; i < mCurrentItems.Count; i++)
        {
            // Resizable children are resized with the same duration, running in parallel. Resize
            // waits only on the group animation, not on these child resizes.
            if (mCurrentItems[i] is IResizable)
                StartCoroutine(LaunchAndWait((mCurrentItems[i] as IResizable).Resize(gridParams.cellSize, animDuration)));
        }

        yield return lAnim.DoAnimation();

    }

    /// <summary>
    /// coroutineCount is raised before the wrapped resize runs and lowered after it finishes, so it
    /// counts the child resizes still in progress.
    /// </summary>
    private IEnumerator LaunchAndWait(IEnumerator coroutine)
    {
        coroutineCount++;
        yield return coroutine;
        coroutineCount--;
    }

    private int coroutineCount = 0; 

}
