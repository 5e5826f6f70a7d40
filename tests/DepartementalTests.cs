/*
 * Loads the Departemental scene and drives its menus by invoking button onClick handlers and then
 * running engine frames until idle. The tests check the four-at-a-time pager on the home page, the
 * list's item layout before and after a resize, the reuse and discarding of list items across
 * departments, navigation to a point of interest, and each list item's image, colours and resize
 * animation.
 */
using System.Collections;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class DepartementalTests
{
    /// <summary>
    /// xUnit makes a new instance for every test, so each test loads the scene anew.
    /// </summary>
    private GameObject mCanvas = Scenes.Load("Departemental");

    private MenuManager Menus { get { return BaseApplication.GetInstance().MenuMgr; } }

    private void Click(string pName)
    {
        Kiosk.Find(mCanvas, pName).GetComponent<Button>().onClick.Invoke();
        // Runs frames until no coroutine or pending Start is left, or 2000 frames have passed, so
        // the assertions see the settled UI.
        Engine.RunUntilIdle();
    }

    private static void Run(MonoBehaviour pOwner, IEnumerator pRoutine)
    {
        pOwner.StartCoroutine(pRoutine);
        Engine.RunUntilIdle();
    }

    private RectTransform[] Items(string pPath)
    {
        // Enumerating a Transform yields its children, so this returns the items under pPath in
        // the current menu.
        return ((Component)Menus.CurrentMenu).transform.Find(pPath).Cast<RectTransform>().ToArray();
    }

    private string[] Names(string pPath)
    {
        return Items(pPath).Select(i => i.Find("Text").GetComponent<Text>().text).ToArray();
    }

    [Fact]
    public void HomePagesTheDepartmentsFourAtATime()
    {
        Assert.Equal(new[] { "Ain", "Aisne", "Allier", "Ardèche" }, Names("GridButton"));
        Assert.Null(Kiosk.Find(mCanvas, "Previous"));
        Image lNext = Kiosk.Find(mCanvas, "Next").GetComponent<Image>();
        Assert.Equal("arrow", lNext.sprite.name);
        Assert.Equal(new Color(0x1E / 255f, 0x5A / 255f, 0xA8 / 255f), lNext.color);

        Click("Next");
        // The second page holds a single department, so the home page lists five in all; the first
        // page shows no Previous arrow and the last shows no Next arrow.
        Assert.Equal(new[] { "Ardennes" }, Names("GridButton"));
        Assert.Null(Kiosk.Find(mCanvas, "Next"));
        Click("Previous");
        Assert.Equal(4, Names("GridButton").Length);
        Assert.Null(Kiosk.Find(mCanvas, "Previous"));

        Click("Aisne");
        Assert.IsType<DptMenuList>(Menus.CurrentMenu);
        Assert.Equal("departement/aisne", Menus.CurrentMenu.CurrentData.Url);
    }

    [Fact]
    public void DepartmentListLaysOutItsItemsAndReusesThemAfterClosing()
    {
        Click("Ain");
        RectTransform[] lAin = Items("Viewport/Content");
        Assert.Equal(3, lAin.Length);
        Assert.Equal(new Vector2(288, 288), lAin[2].rect.size);
        // Items are 288 wide and laid out 308 apart, which leaves a gap of 20; the third item, at
        // index 2, sits at x = 48 + 616 = 664.
        Assert.Equal(new Vector2(48 + 2 * 308, 0), lAin[2].anchoredPosition);

        // A zero duration applies the new layout in one step. At 400 wide the items stack
        // vertically at height 134, 154 apart, so the third one lands at y = -308.
        Run((DptMenuList)Menus.CurrentMenu, ((DptMenuList)Menus.CurrentMenu).Resize(new Vector2(400, 1600), 0));
        Assert.Equal(new Vector2(288, 134), lAin[2].rect.size);
        Assert.Equal(new Vector2(10, -2 * 154), lAin[2].anchoredPosition);

        Menus.NavigateTo("departement/aisne");
        Engine.RunUntilIdle();
        RectTransform[] lAisne = Items("Viewport/Content");
        Assert.Equal(7, lAisne.Length);
        Assert.Equal(new Vector2(288, 134), lAisne[6].rect.size);
        // All three of Ain's item objects reappear among Aisne's seven, so the list reuses its
        // items rather than creating new ones.
        Assert.All(lAin, i => Assert.Contains(i, lAisne));

        Menus.NavigateTo("departement/allier");
        Engine.RunUntilIdle();
        Assert.Empty(Items("Viewport/Content"));
        // Allier has no items, and every earlier item has been moved under Menus.Trash.
        Assert.All(lAisne, i => Assert.Same(Menus.Trash, i.parent));
    }

    [Fact]
    public void NavigatingToAPointOfInterestLeavesTheListOpen()
    {
        Click("Ain");
        IMenu<InfosEnum, InfosEnum> lList = Menus.CurrentMenu;
        Click("Parc des oiseaux");
        Assert.Same(lList, Menus.CurrentMenu);
        Assert.NotNull(Kiosk.Find(mCanvas, "DptMenuList"));
    }

    [Fact]
    public void ListItemShowsItsFirstImageThatIsNotAVideoOrTheNoImagePicture()
    {
        Click("Ain");
        RectTransform[] lItems = Items("Viewport/Content");
        RawImage[] lImages = lItems.Select(i => i.Find("WhiteBackground/MediaMask/Image").GetComponent<RawImage>()).ToArray();
        // The third item has no image to pick, so it falls back to the texture named noimage.
        Assert.Equal(new[] { "brou", "perouges", "noimage" }, lImages.Select(i => i.texture.name));
        Assert.Equal(210f, lImages[0].rectTransform.rect.width, 3);
        // 157.5 is three quarters of 210, so the image keeps a 4:3 ratio.
        Assert.Equal(157.5f, lImages[0].rectTransform.rect.height, 3);
        Assert.Equal(Color.white, lImages[0].color);
        Assert.Equal("Monastère royal de Brou", lItems[0].Find("Text").GetComponent<Text>().text);
        Assert.Equal(new Color(0xE2 / 255f, 0x40 / 255f, 0x1C / 255f), lItems[0].Find("PinSquare").GetComponent<Image>().color);

        DptFicheListItem lItem = lItems[0].GetComponent<DptFicheListItem>();
        // At height 210 the pin square grows to 215 by 210 and the white background is opaque; at
        // height 134 the pin shrinks to 48 by 48 and the background becomes fully transparent.
        Run(lItem, lItem.Resize(new Vector2(288, 210), 0));
        Assert.Equal(new Vector2(215, 210), lItems[0].Find("PinSquare").GetComponent<RectTransform>().rect.size);
        Assert.Equal(1f, lItems[0].Find("WhiteBackground").GetComponent<CanvasGroup>().alpha);
        Run(lItem, lItem.Resize(new Vector2(288, 134), 0));
        Assert.Equal(new Vector2(48, 48), lItems[0].Find("PinSquare").GetComponent<RectTransform>().rect.size);
        Assert.Equal(0f, lItems[0].Find("WhiteBackground").GetComponent<CanvasGroup>().alpha);
    }
}
