/*
 * Drives a login screen that signs in to a remote project service, then fills three dropdowns in
 * turn with projects, application configurations and installations. Login stores an access token
 * and chains to GetProjects, which lists the projects and loads the first one's configurations;
 * changing the project or config dropdown refreshes the lists below it. The Start button downloads
 * the first application config of the chosen installation, writes it into streaming assets and
 * loads the SelectTemplate scene. Dropdown positions are mapped back to ids through the key order
 * of the two dictionaries.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using SimpleJSON;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using UnityEngine.SceneManagement;


public class GetBoProject : MonoBehaviour
{
    //Project UI
    public GameObject ProjectLine;
    public GameObject ConfigLine;
    public GameObject InstallLine;
    public Dropdown ProjectDD;
    public Dropdown ConfigDD;
    public Dropdown InstallDD;

    public Button LogButton;
    public Button StartButton;
    
    public InputField Mail;
    public InputField Password;

    private void Start()
    {
        // Each selection line stays hidden until the data it lists has arrived.
        ProjectLine.SetActive(false);
        ConfigLine.SetActive(false);
        InstallLine.SetActive(false);
        
        StartButton.gameObject.SetActive(false);
        
        LogButton.onClick.AddListener(LogonClick);
        StartButton.onClick.AddListener(StartClick);

        ProjectDD.onValueChanged.AddListener(ProjectChange);
        ConfigDD.onValueChanged.AddListener(ConfigChange);
    }

    void LogonClick()
    {
        StartCoroutine(Login(Mail.text, Password.text));
    }

    void ProjectChange(int id)
    {
        // Stops every request still running on this component, including an earlier config fetch
        // that would otherwise clear and refill the lists later.
        StopAllCoroutines();
        // Resolves the dropdown index through the dictionary's key order, which matches the option
        // order because GetProjects built the options by enumerating the same keys.
        StartCoroutine(GetConfigsAndInstall(IdByProject[IdByProject.Keys.ToList()[id]]));
    }

    void ConfigChange(int id)
    {
        List<Dropdown.OptionData> options = new List<Dropdown.OptionData>();
        // Uses the same index-to-key mapping as ProjectChange, against the options built in
        // GetConfigsAndInstall.
        foreach (string key in IdByConfigsAndInstall[IdByConfigsAndInstall.Keys.ToList()[id]].Keys)
        {
            options.Add(new Dropdown.OptionData(key));
        }

        InstallLine.SetActive(true);
        InstallDD.options = options;
        StartButton.gameObject.SetActive(options.Count > 0);
    }

    void StartClick()
    {
        string config = ConfigDD.options[ConfigDD.value].text;
        string install = InstallDD.options[InstallDD.value].text;
        
        // The selected option texts are the dictionary keys, so this yields the installation's
        // "id/key" string.
        string key = IdByConfigsAndInstall[config][install];


        StartCoroutine(DownloadConfigAndLaunch(key));
    }

    IEnumerator DownloadConfigAndLaunch(string installKey)
    {
        Debug.Log("Download config");
        string appFile = @"https://api.project-portal.example/install/{0}/apps";
        string configFile = @"https://api.project-portal.example/install/{0}/app/{1}/config"; //{0} installKey  {1} id app
        // The installation key already holds "id/key", so it fills two path segments.
        string url = string.Format(appFile, installKey); 

        UnityWebRequest request = UnityWebRequest.Get(url);
        yield return request.SendWebRequest();
        if (request.result != UnityWebRequest.Result.Success)
        {
            Debug.Log("Fail to get apps from " + url + " : " + request.downloadHandler.text);
            request.Dispose();
            yield break;
        }
        
        string jsonString = request.downloadHandler.text;
        
        JSONNode json;

        try
        {
            // A parse failure ends the coroutine quietly, and the finally block still disposes the
            // request.
            json = JSON.Parse(jsonString)["data"];
        }
        catch
        {
            yield break;
        }
        finally
        {
            request.Dispose();
        }


        // If no application is listed, nothing more happens and no scene is loaded.
        if (json.Count >= 1)
        {
            string appId = json[0]["id"].Value; //on prend la premiere app
            string newUrl = string.Format(configFile, installKey, appId);
            request = UnityWebRequest.Get(newUrl);
            yield return request.SendWebRequest();
            if (request.result != UnityWebRequest.Result.Success)
            {
                request.Dispose();
                yield break;
            }

            // Any exception while parsing, writing or loading the scene is swallowed by the empty
            // catch below.
            try
            {
                jsonString = request.downloadHandler.text;
                JSONNode jsonConfig = JSON.Parse(jsonString);

                // Sets terrainFormat before saving, so the written config says NoTerrain whatever
                // the server sent.
                jsonConfig["terrainFormat"] = "NoTerrain";

                StringBuilder sb = new StringBuilder();
                jsonConfig.WriteToStringBuilder(sb, 0, 0, JSONTextMode.Compact);
                File.WriteAllText(Path.Combine(Application.streamingAssetsPath,"config/config.json"), sb.ToString());
                
                SceneManager.LoadScene("SelectTemplate");
            }
            catch
            {
                
            }
        }
    }


    private Dictionary<string, string> IdByProject = new Dictionary<string, string>();

    /// <summary>
    /// Maps each configuration name to a map from installation name to that installation's "id/key"
    /// string.
    /// </summary>
    private Dictionary<string, Dictionary<string, string>> IdByConfigsAndInstall =
        new Dictionary<string, Dictionary<string, string>>();


    /// <summary>
    /// Sent as the raw Authorization header value, with no scheme prefix.
    /// </summary>
    private string accessToken = "";

    public IEnumerator Login(string mail, string password)
    {
        Debug.Log("Login");
        WWWForm lForm = new WWWForm();
        lForm.AddField("mail", mail);
        lForm.AddField("password", password);
        UnityWebRequest lRequest = UnityWebRequest.Post("https://api.project-portal.example/login", lForm);
        yield return lRequest.SendWebRequest();

        if (lRequest.result == UnityWebRequest.Result.Success)
        {
            JSONNode json = JSON.Parse(lRequest.downloadHandler.text);
            accessToken = json["data"]["access_token"];
            Debug.Log("accesToken : received");
            // Projects are requested only after the token is set, because GetProjects sends it.
            StartCoroutine(GetProjects());
        }
        else
        {
            Debug.LogError("fail : " + lRequest.downloadHandler.text);
        }
    }

    public IEnumerator GetProjects()
    {
        Debug.Log("Projects");
        UnityWebRequest lRequest = UnityWebRequest.Get("https://api.project-portal.example/user/me/projects");
        lRequest.SetRequestHeader("Authorization", accessToken);
        yield return lRequest.SendWebRequest();

        // Cleared even when the request fails, which leaves the map empty.
        IdByProject.Clear();
        if (lRequest.result == UnityWebRequest.Result.Success)
        {
            JSONNode json = JSON.Parse(lRequest.downloadHandler.text);
            json = json["data"];
            for (int i = 0; i < json.Count; i++)
            {
                // Projects with no installations are left out of the dropdown.
                if (json[i]["installationCount"].AsInt > 0)
                {
                    // Dictionary.Add throws on a repeated project name.
                    IdByProject.Add(json[i]["name"], json[i]["id"]);
                }
            }
            
            ProjectLine.SetActive(true);
            List<Dropdown.OptionData> options = new List<Dropdown.OptionData>();
            foreach (string key in IdByProject.Keys)
            {
                options.Add(new Dropdown.OptionData(key));
            }

            ProjectDD.options = options;

            // Loads the first project's configurations directly, matching the dropdown's initial
            // selection at index 0.
            if (options.Count > 0)
                StartCoroutine(GetConfigsAndInstall(IdByProject[options[0].text]));
        }
        else
        {
            Debug.LogError("fail : " + lRequest.downloadHandler.text);
        }
    }

    private IEnumerator GetConfigsAndInstall(string projectID)
    {
        string url = @"https://api.project-portal.example/project/{0}/applicationconfigs";
        UnityWebRequest lRequest = UnityWebRequest.Get(string.Format(url, projectID));
        lRequest.SetRequestHeader("Authorization", accessToken);
        yield return lRequest.SendWebRequest();

        IdByConfigsAndInstall.Clear();
        if (lRequest.result == UnityWebRequest.Result.Success)
        {
            Debug.Log(lRequest.downloadHandler.text);
            JSONNode json = JSON.Parse(lRequest.downloadHandler.text);
            json = json["data"];
            for (int i = 0; i < json.Count; i++)
            {
                string config = json[i]["name"];
                IdByConfigsAndInstall.Add(config, new Dictionary<string, string>());
                for (int j = 0; j < json[i]["Installations"].Count; j++)
                {
                    // Joins the installation id and key with a slash; this string is later
                    // inserted into request paths.
                    string installKey = json[i]["Installations"][j]["id"] + "/" + json[i]["Installations"][j]["key"];
                    IdByConfigsAndInstall[config]
                        .Add(json[i]["Installations"][j]["name"], installKey);
                }
            }

            List<Dropdown.OptionData> options = new List<Dropdown.OptionData>();
            foreach (string config in IdByConfigsAndInstall.Keys)
            {
                options.Add(new Dropdown.OptionData(config));
            }

            ConfigLine.SetActive(true);
            ConfigDD.options = options;

            List<Dropdown.OptionData> optionsInstall = new List<Dropdown.OptionData>();
            if (options.Count > 0)
            {
                foreach (string installName in IdByConfigsAndInstall[options[0].text].Keys)
                {
                    optionsInstall.Add(new Dropdown.OptionData(installName));
                }
            }

            InstallLine.SetActive(true);
            InstallDD.options = optionsInstall;
            
            // Start is offered only when the first config has at least one installation.
            StartButton.gameObject.SetActive(optionsInstall.Count > 0);
        }
        else
        {
            Debug.LogError("fail : " + lRequest.downloadHandler.text);
        }
    }
}
