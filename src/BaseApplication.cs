/*
 * Application singleton. Awake records the instance; Start finds the menu manager on the same
 * object, parses config.json into the static Config, loads the data tree and navigates to
 * StartUrl.
 */
using System.IO;
using SimpleJSON;
using UnityEngine;

public class BaseApplication : MonoBehaviour
{
    private static BaseApplication mInstance;

    public string StartUrl;

    public static JSONNode Config { get; private set; }
    public MenuManager MenuMgr { get; private set; }
    public Disp3D Disp3D { get; } = new Disp3D();

    public static BaseApplication GetInstance()
    {
        return mInstance;
    }

    /// <summary>
    /// Requires Awake to have run. Returns false when the application object lacks the component.
    /// </summary>
    public static bool GetModule<T>(out T pModule)
    {
        pModule = mInstance.GetComponent<T>();
        return pModule != null;
    }

    void Awake()
    {
        mInstance = this;
    }

    void Start()
    {
        MenuMgr = GetComponent<MenuManager>();
        // Config must be parsed before DataManager.Load, because each node's MenuBehaviour builds
        // Styles from Config["styles"].
        Config = JSON.Parse(File.ReadAllText(Path.Combine(Application.streamingAssetsPath, "config/config.json")));
        DataManager.GetInstance().Load();
        MenuMgr.NavigateTo(StartUrl);
    }
}
