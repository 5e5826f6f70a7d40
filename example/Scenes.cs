// The host's part: builds the scene objects and prefabs that the scripts look up or bind (Unity scenes and prefabs are not written).
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Scenes
{
    /// <summary>
    /// Resets the engine, loads the scene, builds a 1080×1920 canvas and then that scene's objects.
    /// It runs the engine until idle before handing back the canvas. An unknown name throws only
    /// after the reset, load and canvas creation have already happened.
    /// </summary>
    public static GameObject Load(string pScene, string pStartUrl = null)
    {
        Engine.Reset();
        SceneManager.LoadScene(pScene);
        GameObject lCanvas = New("Canvas", null);
        ((RectTransform)lCanvas.transform).sizeDelta = new Vector2(1080, 1920);
        switch (pScene)
        {
            case "Login":
                Login(lCanvas.transform);
                break;
            case "Departemental":
                Departemental(lCanvas.transform, pStartUrl ?? "departement");
                break;
            case "Vertikal":
                Vertikal(lCanvas.transform, pStartUrl ?? "vertikal/hotel-des-alpes");
                break;
            default:
                throw new ArgumentException("Unknown scene " + pScene + " (Login, Departemental, Vertikal)");
        }
        Engine.RunUntilIdle();
        return lCanvas;
    }

    /// <summary>
    /// A null parent leaves the object at the root. Components are added in the order given.
    /// </summary>
    private static GameObject New(string pName, Transform pParent, params Type[] pComponents)
    {
        GameObject lGo = new GameObject(pName);
        lGo.transform.SetParent(pParent);
        foreach (Type lType in pComponents)
        {
            lGo.AddComponent(lType);
        }
        return lGo;
    }

    /// <summary>
    /// Anchors spanning 0 to 1 with a zero sizeDelta make the rect fill its parent exactly.
    /// </summary>
    private static RectTransform Stretch(GameObject pGo)
    {
        RectTransform lRect = (RectTransform)pGo.transform;
        lRect.anchorMin = Vector2.zero;
        lRect.anchorMax = Vector2.one;
        lRect.sizeDelta = Vector2.zero;
        return lRect;
    }

    /// <summary>
    /// Prefabs are stretched root objects registered with Resources under their own name. That name
    /// is what a node's menuTemplate passes to Utils.CreateObjectWithInterface.
    /// </summary>
    private static GameObject Prefab(string pName, params Type[] pComponents)
    {
        GameObject lPrefab = New(pName, null, pComponents);
        Stretch(lPrefab);
        Resources.Add(pName, lPrefab);
        return lPrefab;
    }

    /// <summary>
    /// The Application object carries both BaseApplication and the menu manager, because
    /// BaseApplication.Start finds the manager with GetComponent on its own object.
    /// </summary>
    private static T App<T>(Transform pCanvas, string pStartUrl, Vector2 pMenuSize) where T : MenuManager
    {
        GameObject lApp = New("Application", null);
        // StartUrl is set here so it is in place when BaseApplication.Start navigates to it.
        lApp.AddComponent<BaseApplication>().StartUrl = pStartUrl;
        T lMenus = lApp.AddComponent<T>();
        lMenus.MenuParent = New("Menus", pCanvas).transform;
        ((RectTransform)lMenus.MenuParent).sizeDelta = pMenuSize;
        // Trash is inactive, so items parked there by BaseListBehavior.RemoveItem are neither
        // rendered nor printed by the kiosk.
        lMenus.Trash = New("Trash", pCanvas).transform;
        lMenus.Trash.gameObject.SetActive(false);
        return lMenus;
    }

    private static T Add<T>(string pName, Transform pParent) where T : Component
    {
        return New(pName, pParent, typeof(T)).GetComponent<T>();
    }

    private static Text Label(Transform pParent, string pName, string pText = "")
    {
        Text lText = Add<Text>(pName, pParent);
        lText.text = pText;
        return lText;
    }

    /// <summary>
    /// The label sits in a child named "Text". Kiosk.Find matches buttons by that child's text.
    /// </summary>
    private static Button Button(Transform pParent, string pName, string pLabel)
    {
        Button lButton = New(pName, pParent, typeof(Image), typeof(Button)).GetComponent<Button>();
        Label(lButton.transform, "Text", pLabel);
        return lButton;
    }

    /// <summary>
    /// The icon Image is handed back through out, so callers can store it straight into a script
    /// field.
    /// </summary>
    private static GameObject Bloc(Transform pParent, string pName, out Image pIcon)
    {
        GameObject lBloc = New(pName, pParent);
        pIcon = Add<Image>("Icon", lBloc.transform);
        return lBloc;
    }

    /// <summary>
    /// "Project" gives a "ProjectLine" holding a "Label" text and a "ProjectDD" dropdown.
    /// "ProjectDD" is the name the kiosk's choose command uses.
    /// </summary>
    private static GameObject Line(Transform pParent, string pName, out Dropdown pDropdown)
    {
        GameObject lLine = New(pName + "Line", pParent);
        Label(lLine.transform, "Label", pName);
        pDropdown = Add<Dropdown>(pName + "DD", lLine.transform);
        return lLine;
    }

    /// <summary>
    /// Only the GetBoProject fields are filled. No application object or menu manager is created
    /// for this scene.
    /// </summary>
    private static void Login(Transform pCanvas)
    {
        GetBoProject lLogin = New("Login", pCanvas).AddComponent<GetBoProject>();
        lLogin.Mail = Add<InputField>("Mail", lLogin.transform);
        lLogin.Password = Add<InputField>("Password", lLogin.transform);
        lLogin.LogButton = Button(lLogin.transform, "LogButton", "Log");
        lLogin.ProjectLine = Line(lLogin.transform, "Project", out lLogin.ProjectDD);
        lLogin.ConfigLine = Line(lLogin.transform, "Config", out lLogin.ConfigDD);
        lLogin.InstallLine = Line(lLogin.transform, "Install", out lLogin.InstallDD);
        lLogin.StartButton = Button(lLogin.transform, "StartButton", "Start");
    }

    /// <summary>
    /// The menu area is 1000×1600, and each prefab below carries the script of the same name.
    /// </summary>
    private static void Departemental(Transform pCanvas, string pStartUrl)
    {
        App<DepartementalMenuManager>(pCanvas, pStartUrl, new Vector2(1000, 1600));

        // The home prefab holds Previous and Next buttons and a stretched "GridButton" container.
        GameObject lHome = Prefab("DptFirstMenuSelection", typeof(CanvasGroup), typeof(DptFirstMenuSelection));
        Button(lHome.transform, "Previous", "<");
        Button(lHome.transform, "Next", ">");
        Stretch(New("GridButton", lHome.transform));

        // DptFirstFicheItem.Init writes the node name into this "Text" child.
        Label(Prefab("DptFirstFicheItem", typeof(Image), typeof(Button), typeof(DptFirstFicheItem)).transform, "Text", "");

        // The viewport fills the list.
        GameObject lViewport = New("Viewport", Prefab("DptMenuList", typeof(CanvasGroup), typeof(DptMenuList)).transform);
        Stretch(lViewport);
        RectTransform lContent = (RectTransform)New("Content", lViewport.transform).transform;
        // Content is anchored and pivoted at the top left, matching the top-left origin that
        // GridUtils.GetPositionForItems assumes.
        lContent.anchorMin = lContent.anchorMax = lContent.pivot = new Vector2(0, 1);

        // MediaMask is 210×134 and holds the RawImage "Image", the image-and-mask pair that
        // Utils.FitRectTr sizes to cover.
        GameObject lItem = Prefab("DptFicheListItem", typeof(Button), typeof(DptFicheListItem));
        GameObject lWhite = New("WhiteBackground", lItem.transform, typeof(CanvasGroup), typeof(Image));
        GameObject lMask = New("MediaMask", lWhite.transform);
        ((RectTransform)lMask.transform).sizeDelta = new Vector2(210, 134);
        New("Image", lMask.transform, typeof(RawImage));
        New("PinSquare", lItem.transform, typeof(Image));
        Label(lItem.transform, "Text", "");
    }

    /// <summary>
    /// AvailablityModule sits on the Application object, where BaseApplication.GetModule looks for
    /// modules.
    /// </summary>
    private static void Vertikal(Transform pCanvas, string pStartUrl)
    {
        // The menu area starts at sizeWithMap, the same value as VertikalMenuManager.CurrentSize's
        // initial value. The first SwitchMapNavigation therefore toggles to sizeWithoutMap.
        App<VertikalMenuManager>(pCanvas, pStartUrl, VertikalMenuManager.sizeWithMap).gameObject.AddComponent<AvailablityModule>();
        // Fonts are registered under "Fonts/…" names so a text style naming them can be loaded by
        // Style.ApplyOnText.
        Resources.Add("Fonts/Roboto-Bold", new Font("Roboto-Bold"));
        Resources.Add("Fonts/Roboto-Light", new Font("Roboto-Light"));

        // The info cell is anchored top left with a stretched text inside.
        RectTransform lCell = (RectTransform)Prefab("VtkInfoItem", typeof(Image)).transform;
        lCell.anchorMin = lCell.anchorMax = lCell.pivot = new Vector2(0, 1);
        Stretch(Label(lCell, "Text").gameObject);

        // The popup's title, URL, description and QR image are separate children wired to its
        // fields.
        VtkQRPopup lPopup = Prefab("VtkQRPopup", typeof(Image), typeof(VtkQRPopup)).GetComponent<VtkQRPopup>();
        lPopup.Title = Label(lPopup.transform, "Title");
        lPopup.Url = Label(lPopup.transform, "Url");
        lPopup.Description = Label(lPopup.transform, "Description");
        lPopup.QRImage = Add<RawImage>("QR", lPopup.transform);

        // imageWithMainColor holds only the title line. The map switch button has an empty label
        // plus an "Icon" image.
        VtkFicheService lFiche = Prefab("VtkFicheService", typeof(CanvasGroup), typeof(VtkFicheService), typeof(ContentFitterRefresh)).GetComponent<VtkFicheService>();
        Transform lHeader = New("Header", lFiche.transform).transform;
        lFiche.imageWithMainColor = new[] { Add<Image>("TitleLine", lHeader) };
        lFiche.TitleTxt = Label(lHeader, "Title");
        lFiche.TypeBloc = New("TypeBloc", lHeader);
        lFiche.TypeTxt = Label(lFiche.TypeBloc.transform, "Type");
        lFiche.CityBloc = Bloc(lHeader, "CityBloc", out lFiche.AdressIcon);
        lFiche.CityTxt = Label(lFiche.CityBloc.transform, "City");
        lFiche.DispoBloc = Bloc(lHeader, "DispoBloc", out lFiche.DispoIcon);
        lFiche.DispoTxt = Label(lFiche.DispoBloc.transform, "Dispo");
        lFiche.SwitchMap = Button(lFiche.transform, "SwitchMap", "");
        Add<Image>("Icon", lFiche.SwitchMap.transform);

        lFiche.tabs = (RectTransform)New("Tabs", lFiche.transform).transform;
        // The tab buttons are labels with a Button added, created in the same order as
        // TabsContent: Infos, Services, Medias.
        lFiche.TabsButton = new[] { "Infos", "Services", "Médias" }.Select(t => Label(lFiche.tabs, t + "Tab", t).gameObject.AddComponent<Button>()).ToArray();
        lFiche.border_bottomLeft = Add<Image>("BorderBottomLeft", lFiche.tabs).rectTransform;
        lFiche.border_top = Add<Image>("BorderTop", lFiche.tabs).rectTransform;
        lFiche.border_bottomRight = Add<Image>("BorderBottomRight", lFiche.tabs).rectTransform;
        Transform lContent = New("TabsContent", lFiche.tabs).transform;
        // Index 0 is the Infos tab and index 1 the Services tab; the blocs below are built into
        // them.
        lFiche.TabsContent = new[] { New("Infos", lContent), New("Services", lContent), New("Medias", lContent) };

        Transform lInfos = lFiche.TabsContent[0].transform;
        lFiche.DescriptionTxt = Label(lInfos, "Description");
        lFiche.PhoneBloc = Bloc(lInfos, "PhoneBloc", out lFiche.PhoneIcon);
        Label(lFiche.PhoneBloc.transform, "PhoneTitle");
        lFiche.PhoneTxt = Label(lFiche.PhoneBloc.transform, "Phone");
        lFiche.WebBloc = Bloc(lInfos, "WebBloc", out lFiche.WebIcon);
        Label(lFiche.WebBloc.transform, "WebTitle");
        lFiche.WebButton = Button(lFiche.WebBloc.transform, "WebButton", "");
        lFiche.OpeningBloc = Bloc(lInfos, "OpeningBloc", out lFiche.OpeningIcon);
        // Some titles sit inside an extra "Title" or "Pricing" object, others directly in their
        // bloc.
        Label(New("Title", lFiche.OpeningBloc.transform).transform, "OpeningTitle");
        lFiche.OpeningTxt = Label(lFiche.OpeningBloc.transform, "Opening");
        lFiche.PricingBloc = Bloc(lInfos, "PricingBloc", out lFiche.PricingIcon);
        Label(New("Pricing", lFiche.PricingBloc.transform).transform, "PricingTitle");
        lFiche.PricingTxt = Label(lFiche.PricingBloc.transform, "Prices");
        lFiche.LanguagesBloc = Bloc(lInfos, "LanguagesBloc", out lFiche.LanguagesIcon);
        Label(New("Title", lFiche.LanguagesBloc.transform).transform, "LanguageTitle");
        lFiche.LanguagesTxt = Label(lFiche.LanguagesBloc.transform, "Languages");

        // The separator between the services and equipment blocs is also the only image in
        // imageWithSecondaryColor.
        Transform lServices = lFiche.TabsContent[1].transform;
        lFiche.ServicesBloc = New("ServicesBloc", lServices);
        Label(lFiche.ServicesBloc.transform, "Text");
        lFiche.servicesGrid = (RectTransform)New("Grid", lFiche.ServicesBloc.transform).transform;
        Image lSeparator = Add<Image>("Separator", lServices);
        lFiche.servicesEquipmentSeparator = lSeparator.rectTransform;
        lFiche.imageWithSecondaryColor = new[] { lSeparator };
        lFiche.EquipmentBloc = New("EquipmentBloc", lServices);
        Label(lFiche.EquipmentBloc.transform, "Text");
        lFiche.equipmentsGrid = (RectTransform)New("Grid", lFiche.EquipmentBloc.transform).transform;

        // VtkMediaViewer.Init fills the scroll view's "Content" child, and the "Paging" child
        // carries VtkPaging for the page dots.
        ScrollRect lViewer = New("MediaViewer", lFiche.transform, typeof(Image), typeof(ScrollRect), typeof(VtkMediaViewer)).GetComponent<ScrollRect>();
        lFiche.mediaView = (RectTransform)lViewer.transform;
        lViewer.content = (RectTransform)New("Content", lViewer.transform).transform;
        New("Paging", lViewer.transform, typeof(VtkPaging));
    }
}
