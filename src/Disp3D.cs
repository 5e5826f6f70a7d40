// Plain stand-in for the 3D map renderer: it keeps which nodes are shown, their label mode and the node the camera is centred on.
using System.Collections.Generic;

public class Disp3D
{
    public List<DataNode> ShownNodes = new List<DataNode>();
    public DataNode CenteredNode;

    public void ShowData(DataNode pNode)
    {
        if (!ShownNodes.Contains(pNode))
            ShownNodes.Add(pNode);
        if (pNode.MapObject == null)
            pNode.MapObject = new POI();
    }

    public void HideData(DataNode pNode)
    {
        ShownNodes.Remove(pNode);
    }
}

public class POI
{
    public enum LabelMode { unique, detail }

    public LabelMode Mode;

    public void SetMode(int pMode)
    {
        Mode = (LabelMode)pMode;
    }
}
