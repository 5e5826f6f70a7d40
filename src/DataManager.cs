/*
 * Builds a tree from streamingAssets/data.json and indexes every node by its slash-joined path so
 * menus can be reached by URL. Each top-level key is a root, and a child key "hotel-des-alpes"
 * under root "vertikal" gets URL "vertikal/hotel-des-alpes". Each node carries its raw JSON and
 * its menu template and style names.
 */
using System.Collections.Generic;
using System.IO;
using SimpleJSON;
using UnityEngine;

public class MenuBehaviour
{
    public string MenuTemplate;
    public Style MenuStyle;
    public string MenuItemTemplate;
    public Style MenuItemStyle;

    /// <summary>
    /// Style.GetStyle reads BaseApplication.Config, so Config must be loaded before any node is
    /// built.
    /// </summary>
    public MenuBehaviour(JSONNode pNode)
    {
        MenuTemplate = pNode["menuTemplate"];
        MenuStyle = Style.GetStyle(pNode["menuStyle"]);
        MenuItemTemplate = pNode["menuItemTemplate"];
        MenuItemStyle = Style.GetStyle(pNode["menuItemStyle"]);
    }
}

public class DataNode
{
    public string Name;
    public string Url;
    public JSONNode ContentNode;
    public List<DataNode> Children = new List<DataNode>();
    public MenuBehaviour Behaviour;
    /// <summary>
    /// Filled on first display by Disp3D.ShowData.
    /// </summary>
    public POI MapObject;
}

public class DataManager
{
    private static DataManager mInstance;
    private Dictionary<string, DataNode> mNodes = new Dictionary<string, DataNode>();

    public static DataManager GetInstance()
    {
        if (mInstance == null)
        {
            mInstance = new DataManager();
        }
        return mInstance;
    }

    /// <summary>
    /// The index is cleared first, so a reload replaces every node rather than merging.
    /// </summary>
    public void Load()
    {
        mNodes.Clear();
        JSONNode lRoot = JSON.Parse(File.ReadAllText(Path.Combine(Application.streamingAssetsPath, "data.json")));
        foreach (string lKey in lRoot.Keys)
        {
            AddNode(lKey, lKey, lRoot[lKey]);
        }
    }

    private DataNode AddNode(string pUrl, string pKey, JSONNode pContent)
    {
        // Name falls back to the JSON key when "name" is absent.
        DataNode lNode = new DataNode { Name = (string)pContent["name"] ?? pKey, Url = pUrl, ContentNode = pContent, Behaviour = new MenuBehaviour(pContent["behaviour"]) };
        foreach (string lKey in pContent["children"].Keys)
        {
            lNode.Children.Add(AddNode(pUrl + "/" + lKey, lKey, pContent["children"][lKey]));
        }
        // Children are indexed before their parent. A later node with the same URL replaces the
        // earlier entry.
        mNodes[pUrl] = lNode;
        return lNode;
    }

    /// <summary>
    /// Unknown URLs give null, which MenuManager.NavigateTo logs as a warning.
    /// </summary>
    public DataNode GetNode(string pUrl)
    {
        return mNodes.TryGetValue(pUrl, out DataNode lNode) ? lNode : null;
    }
}
