// The host's part: builds the scene objects and prefabs that the scripts look up or bind (Unity scenes and prefabs are not written).
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Scenes
{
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
            default:
                throw new ArgumentException("Unknown scene " + pScene + " (Login, Departemental, Vertikal)");
        }
        Engine.RunUntilIdle();
        return lCanvas;
    }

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

    private static RectTransform Stretch(GameObject pGo)
    {
        RectTransform lRect = (RectTransform)pGo.transform;
        lRect.anchorMin = Vector2.zero;
        lRect.anchorMax = Vector2.one;
        lRect.sizeDelta = Vector2.zero;
        return lRect;
    }

    private static GameObject Prefab(string pName, params Type[] pComponents)
    {
        GameObject lPrefab = New(pName, null, pComponents);
        Stretch(lPrefab);
        Resources.Add(pName, lPrefab);
        return lPrefab;
    }

    private static T App<T>(Transform pCanvas, string pStartUrl, Vector2 pMenuSize) where T : MenuManager
    {
        GameObject lApp = New("Application", null);
        lApp.AddComponent<BaseApplication>().StartUrl = pStartUrl;
        T lMenus = lApp.AddComponent<T>();
        lMenus.MenuParent = New("Menus", pCanvas).transform;
        ((RectTransform)lMenus.MenuParent).sizeDelta = pMenuSize;
        lMenus.Trash = New("Trash", pCanvas).transform;
        lMenus.Trash.gameObject.SetActive(false);
        return lMenus;
    }

    private static T Add<T>(string pName, Transform pParent) where T : Component
    {
        return New(pName, pParent, typeof(T)).GetComponent<T>();
    }

    private static Text Label(Transform pParent, string pName, string pText)
    {
        Text lText = Add<Text>(pName, pParent);
        lText.text = pText;
        return lText;
    }

    private static Button Button(Transform pParent, string pName, string pLabel)
    {
        Button lButton = New(pName, pParent, typeof(Image), typeof(Button)).GetComponent<Button>();
        Label(lButton.transform, "Text", pLabel);
        return lButton;
    }

    private static GameObject Line(Transform pParent, string pName, out Dropdown pDropdown)
    {
        GameObject lLine = New(pName + "Line", pParent);
        Label(lLine.transform, "Label", pName);
        pDropdown = Add<Dropdown>(pName + "DD", lLine.transform);
        return lLine;
    }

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

    private static void Departemental(Transform pCanvas, string pStartUrl)
    {
        App<DepartementalMenuManager>(pCanvas, pStartUrl, new Vector2(1000, 1600));

        GameObject lHome = Prefab("DptFirstMenuSelection", typeof(CanvasGroup), typeof(DptFirstMenuSelection));
        Button(lHome.transform, "Previous", "<");
        Button(lHome.transform, "Next", ">");
        Stretch(New("GridButton", lHome.transform));

        Label(Prefab("DptFirstFicheItem", typeof(Image), typeof(Button), typeof(DptFirstFicheItem)).transform, "Text", "");

        GameObject lViewport = New("Viewport", Prefab("DptMenuList", typeof(CanvasGroup), typeof(DptMenuList)).transform);
        Stretch(lViewport);
        RectTransform lContent = (RectTransform)New("Content", lViewport.transform).transform;
        lContent.anchorMin = lContent.anchorMax = lContent.pivot = new Vector2(0, 1);

        GameObject lItem = Prefab("DptFicheListItem", typeof(Button), typeof(DptFicheListItem));
        GameObject lWhite = New("WhiteBackground", lItem.transform, typeof(CanvasGroup), typeof(Image));
        GameObject lMask = New("MediaMask", lWhite.transform);
        ((RectTransform)lMask.transform).sizeDelta = new Vector2(210, 134);
        New("Image", lMask.transform, typeof(RawImage));
        New("PinSquare", lItem.transform, typeof(Image));
        Label(lItem.transform, "Text", "");
    }
}
