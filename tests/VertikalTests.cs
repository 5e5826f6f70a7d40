/*
 * Drives the Vertikal service card end to end. Each test loads the Vertikal scene, optionally at a
 * service URL, and takes the current menu as the card. It then checks the card's texts, hidden
 * blocs, tabs, borders, media view, availability, QR popup and map state. Clicks invoke the
 * button's onClick and then run the engine until idle, so layout and coroutines have settled
 * before any assertion. The menu manager and the 3D map are read from the application instance,
 * and mCanvas keeps the loaded canvas for name lookups.
 */
using System;
using System.Linq;
using QRCoder;
using SimpleJSON;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class VertikalTests
{
    private GameObject mCanvas;

    private static VertikalMenuManager Menus { get { return (VertikalMenuManager)BaseApplication.GetInstance().MenuMgr; } }
    private static Disp3D Map { get { return BaseApplication.GetInstance().Disp3D; } }

    /// <summary>
    /// Without a URL, the scene opens on the Hôtel des Alpes card that most tests use.
    /// </summary>
    private VtkFicheService Open(string pUrl = null)
    {
        mCanvas = Scenes.Load("Vertikal", pUrl);
        return (VtkFicheService)Menus.CurrentMenu;
    }

    private void Click(string pName)
    {
        Kiosk.Find(mCanvas, pName).GetComponent<Button>().onClick.Invoke();
        Engine.RunUntilIdle();
    }

    /// <summary>
    /// Splits 0xRRGGBB into channels, each divided by 255: 0x2E9E44 gives 46, 158 and 68.
    /// </summary>
    private static Color Hex(int pRgb)
    {
        return new Color((pRgb >> 16) / 255f, ((pRgb >> 8) & 255) / 255f, (pRgb & 255) / 255f);
    }

    /// <summary>
    /// Returns the texture names of the RawImages under the media view's Content, in hierarchy
    /// order.
    /// </summary>
    private static string[] Images(VtkFicheService pFiche)
    {
        return pFiche.mediaView.Find("Content").GetComponentsInChildren<RawImage>().Select(i => i.texture.name).ToArray();
    }

    [Fact]
    public void AFullServiceShowsEveryBlocItsGridsMediasAvailabilityAndMap()
    {
        VtkFicheService lFiche = Open();
        Text[] lTexts = { lFiche.TitleTxt, lFiche.TypeTxt, lFiche.CityTxt, lFiche.PhoneTxt, lFiche.OpeningTxt, lFiche.PricingTxt, lFiche.LanguagesTxt };
        Assert.Equal(new[] { "Hôtel des Alpes", "Hôtel", "12 quai du Lac, 74000 Annecy", "04 50 00 00 00", "Toute l'année", "De 80 à 140 € la nuit", "Français - English - Deutsch" }, lTexts.Select(t => t.text));
        Assert.StartsWith("Hôtel familial", lFiche.DescriptionTxt.text);
        Assert.Equal(new[] { "Wifi", "Parking", "Petit-déjeuner", "Animaux acceptés", "Navette gare" }, lFiche.servicesGrid.Cast<Transform>().Select(c => c.GetComponentInChildren<Text>(true).text));
        Assert.Equal(2, lFiche.equipmentsGrid.childCount);
        Assert.True(lFiche.TabsButton[2].gameObject.activeSelf);
        Click("MédiasTab");
        Assert.Equal(new[] { "hotel", "lac" }, Images(lFiche));
        Assert.Equal(2, lFiche.mediaView.Find("Paging").childCount);

        // The expected status depends on today's date: closed only on Sunday, shown in red, and
        // open otherwise, shown in green.
        bool lOpen = DateTime.Now.DayOfWeek != DayOfWeek.Sunday;
        Assert.Equal(lOpen ? "Ouvert" : "Fermé", lFiche.DispoTxt.text);
        Assert.Equal(lOpen ? Hex(0x2E9E44) : Hex(0xC8102E), lFiche.DispoIcon.color);

        // Opening a card shows its node and the parent vertikal node on the map, centers the map
        // on the card's data and switches its label to detail mode.
        Assert.Equal(new[] { "vertikal/hotel-des-alpes", "vertikal" }, Map.ShownNodes.Select(n => n.Url));
        Assert.Same(lFiche.CurrentData, Map.CenteredNode);
        Assert.Equal(POI.LabelMode.detail, lFiche.CurrentData.MapObject.Mode);
    }

    [Fact]
    public void AvailabilityGivesTheWeekStatusOfTheNextSevenDays()
    {
        AvailablityModule lModule = new GameObject("Module").AddComponent<AvailablityModule>();
        // Each listed weekday becomes a dated entry, and an unrecognized value such as Friday's
        // "works" maps to Unknown. The loop derives the expected status from the weekday of each
        // date.
        DataNode lNode = new DataNode { ContentNode = JSON.Parse("{\"availability\":{\"Monday\":\"open\",\"Tuesday\":\"close\",\"Friday\":\"works\"}}") };
        AvailablityModule.AvailableInfos lInfos = lModule.GetAvailablity(lNode);
        Assert.Equal(3, lInfos.statusByDate.Count);
        foreach (var lDay in lInfos.statusByDate)
        {
            DayOfWeek lWeekDay = DateTime.Parse(lDay.Key).DayOfWeek;
            Assert.Equal(lWeekDay == DayOfWeek.Monday ? AvailablityModule.Status.Open : lWeekDay == DayOfWeek.Tuesday ? AvailablityModule.Status.Close : AvailablityModule.Status.Unknown, lDay.Value);
        }
        // Without an availability object, the module returns null.
        Assert.Null(lModule.GetAvailablity(new DataNode { ContentNode = JSON.Parse("{}") }));
    }

    [Fact]
    public void AServiceWithOnlyANameHidesItsEmptyParts()
    {
        VtkFicheService lFiche = Open("vertikal/refuge-du-col");
        Assert.Equal("Refuge du Col", lFiche.TitleTxt.text);
        // With only a name, every optional bloc, the second and third tabs and the media view must
        // stay inactive.
        GameObject[] lHidden = { lFiche.TypeBloc, lFiche.CityBloc, lFiche.DescriptionTxt.gameObject, lFiche.PhoneBloc, lFiche.OpeningBloc, lFiche.PricingBloc,
                                 lFiche.LanguagesBloc, lFiche.DispoBloc, lFiche.WebBloc, lFiche.TabsButton[1].gameObject, lFiche.TabsButton[2].gameObject,
                                 lFiche.mediaView.gameObject };
        Assert.All(lHidden, g => Assert.False(g.activeSelf, g.name));
        // The top border then spans the full width of 950.
        Assert.Equal(950f, lFiche.border_top.rect.width);
    }

    [Fact]
    public void ClickingATabShowsItsContentAndMovesTheBorders()
    {
        VtkFicheService lFiche = Open();
        Click("ServicesTab");
        Assert.Equal(new[] { false, true, false }, lFiche.TabsContent.Select(c => c.activeSelf));
        // The three borders still add up to the full width: 316 + 316 + 318 = 950.
        Assert.Equal(new[] { 316f, 316f, 318f }, new[] { lFiche.border_bottomLeft, lFiche.border_top, lFiche.border_bottomRight }.Select(b => b.rect.width));
        Assert.Equal(Hex(0x0B6E4F), lFiche.TabsButton[1].GetComponentInChildren<Text>().color);
    }

    [Fact]
    public void SwitchMapTogglesTheCardSizeTheMediaViewAndTheButtonText()
    {
        VtkFicheService lFiche = Open();
        Text lButton = lFiche.SwitchMap.GetComponentInChildren<Text>();
        Assert.Equal("Voir le détail :", lButton.text);
        // In the initial map mode, the media view lives inside the Médias tab content.
        Assert.Same(lFiche.TabsContent[2].transform, lFiche.mediaView.parent);

        Click("MédiasTab");
        // Detail mode falls back to the first tab and resizes the card. It moves the media view
        // onto the card at y = -220 and hides the Médias tab, while keeping the images already
        // loaded.
        Click("SwitchMap");
        Assert.Equal(new[] { true, false, false }, lFiche.TabsContent.Select(c => c.activeSelf));
        // The bottom-left border collapses, and the other two share the width: 0 + 475 + 475 =
        // 950.
        Assert.Equal(new[] { 0f, 475f, 475f }, new[] { lFiche.border_bottomLeft, lFiche.border_top, lFiche.border_bottomRight }.Select(b => b.rect.width));
        Assert.Equal(VertikalMenuManager.sizeWithoutMap, lFiche.RectTr.rect.size);
        Assert.Same(lFiche.transform, lFiche.mediaView.parent);
        Assert.Equal(new Vector2(0, -220), lFiche.mediaView.anchoredPosition);
        Assert.Equal(new[] { "hotel", "lac" }, Images(lFiche));
        Assert.Equal(new Vector2(0, -750), lFiche.tabs.anchoredPosition);
        Assert.Equal(610f, ((RectTransform)lFiche.tabs.Find("TabsContent")).rect.height);
        Assert.False(lFiche.TabsButton[2].gameObject.activeSelf);
        Assert.Equal("Voir la carte :", lButton.text);

        // Switching back restores the map size, returns the media view to the Médias tab and moves
        // the tabs to y = -210.
        Click("SwitchMap");
        Assert.Equal(VertikalMenuManager.sizeWithMap, Menus.CurrentSize);
        Assert.Same(lFiche.TabsContent[2].transform, lFiche.mediaView.parent);
        Click("MédiasTab");
        Assert.Equal(new[] { "hotel", "lac" }, Images(lFiche));
        Assert.Equal(new Vector2(0, -210), lFiche.tabs.anchoredPosition);
        Assert.Equal("Voir le détail :", lButton.text);
    }

    [Fact]
    public void WebButtonOpensAPopupWithTheNameAndAQRCodeOfTheUrl()
    {
        Open();
        Click("WebButton");
        VtkQRPopup lPopup = Kiosk.Find(mCanvas, "VtkQRPopup").GetComponent<VtkQRPopup>();
        Assert.Equal("Hôtel des Alpes", lPopup.Title.text);

        Texture2D lQR = (Texture2D)lPopup.QRImage.texture;
        // The expected code comes from QRCoder at error-correction level M, with one texture pixel
        // per module.
        QRCodeData lExpected = new QRCodeGenerator().CreateQrCode("https://hotel-des-alpes.example", QRCodeGenerator.ECCLevel.M);
        int lSize = lExpected.ModuleMatrix.Count;
        Assert.Equal(lSize, lQR.width);
        for (int y = 0; y < lSize; y++)
        {
            for (int x = 0; x < lSize; x++)
            {
                // Matrix row y is compared with pixel row lSize - 1 - y because texture rows count
                // from the bottom. Dark modules are black and light ones white.
                Assert.Equal(lExpected.ModuleMatrix[y][x] ? Color.black : Color.white, lQR.GetPixel(x, lSize - 1 - y));
            }
        }
    }

    [Fact]
    public void ClosingTheCardHidesTheServiceOnTheMap()
    {
        DataNode lHotel = Open().CurrentData;
        // Navigating to another service closes the hotel card: its node leaves the map, its label
        // returns to unique mode and the map centers on the new service.
        Menus.NavigateTo("vertikal/refuge-du-col");
        Engine.RunUntilIdle();
        Assert.DoesNotContain(lHotel, Map.ShownNodes);
        Assert.Equal(POI.LabelMode.unique, lHotel.MapObject.Mode);
        Assert.Equal("vertikal/refuge-du-col", Map.CenteredNode.Url);
        Assert.Null(Kiosk.Find(mCanvas, "Hôtel des Alpes"));
    }
}
