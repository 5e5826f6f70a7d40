/*
 * Checks the shared utilities with small cases whose results can be worked by hand: a cluster
 * hierarchy built from a distance matrix, edits to that matrix, DDS header parsing, point sorting,
 * keyed coroutine counts, content-fitter layout and font installs that are refused. The matrix and
 * hierarchy cases vary only x, so every distance is a plain difference. Coroutine work is either
 * drained through its enumerator or stepped with the test Engine, so assertions run only after
 * that work ends.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class UtilityTests
{
    [Fact]
    public void ClusterHierarchyJoinsTheClosestPairsUpToOneRoot()
    {
        // Points sit at x = 0, 1 and 10, so a and b merge first (distance 1) and that pair then
        // merges with c.
        float[] lZeros = { 0, 0, 0 };
        string[] lData = { "a", "b", "c" };
        ClusterHierarchy<string> lHierarchy = new ClusterHierarchy<string>(lData);
        List<float> lProgress = new List<float>();
        // Draining the enumerator runs every merge synchronously; progress is reported after each
        // of the two merges, giving 1/2 then 2/2.
        IEnumerator lBuild = lHierarchy.BuildFromDistanceMatrixAndDataArray(new DistanceMatrix(new float[] { 0, 1, 10 }, lZeros, lZeros), lData, p => lProgress.Add(p));
        while (lBuild.MoveNext()) { }

        Cluster<string>[] lNodes = lHierarchy.nodes;
        Assert.True(lHierarchy.isDone);
        // Three leaves plus one node per merge gives 5. A merged node's x is the midpoint of its
        // children: (0 + 1) / 2 = 0.5, then (0.5 + 10) / 2 = 5.25.
        Assert.Equal(5, lHierarchy.currentNumberOfNodes);
        Assert.Equal(lData, lNodes.Take(3).Select(n => n.data));
        Assert.Equal(0.5f, lNodes[3].x);
        Assert.Equal(1f, lNodes[3].distanceBetweenChildren);
        Assert.Equal(5.25f, lNodes[4].x);
        Assert.Same(lNodes[0], lNodes[1].GetSibling());
        Assert.Same(lNodes[2], lNodes[3].GetSibling());
        Assert.True(lNodes[4].IsRoot());
        Assert.True(lNodes[0].IsLeaf());
        Assert.False(lNodes[3].IsLeaf());
        Assert.Equal(new[] { 0.5f, 1f }, lProgress);

        // Setting a counter on the root shows that the reset reaches inner nodes as well as
        // leaves.
        lNodes[4].activeDescendantLeavesCounter = 3;
        lHierarchy.ResetClustersStates();
        Assert.All(lNodes, n => Assert.Equal(0, n.activeDescendantLeavesCounter));
    }

    [Fact]
    public void DistanceMatrixFindsTheClosestPairAfterDeletesAndAdds()
    {
        float[] lZeros = { 0, 0, 0 };
        // x = 0, 5, 6 gives distances 5, 6 and 1, so items 1 and 2 are the closest pair, reported
        // as {2, 1}.
        DistanceMatrix lMatrix = new DistanceMatrix(new float[] { 0, 5, 6 }, lZeros, lZeros);
        Assert.Equal(1f, lMatrix.GetMatrixDist(1, 2));
        Assert.Equal(new[] { 2, 1 }, lMatrix.ComputeMinDistIndices());

        // After these edits, position 1 holds identifier 3, and GetDist(0, 1) reads by position.
        lMatrix.DeleteItem(2);
        lMatrix.DeleteItem(1);
        lMatrix.AddItem(3, 5.5f, 0, 0);
        Assert.Equal(2, lMatrix.count);
        Assert.Equal(new[] { 0, 3 }, lMatrix.identifiers.Take(2));
        Assert.Equal(5.5f, lMatrix.GetDist(0, 1));

        // The threaded recompute finishes later, so the test waits up to 5 s on setupDone. Points
        // (0,0,0) and (3,4,0) are 5 apart.
        lMatrix.ComputeAllThreaded(new float[] { 0, 3 }, new float[] { 0, 4 }, new float[] { 0, 0 });
        Assert.True(SpinWait.SpinUntil(() => lMatrix.setupDone, 5000));
        Assert.Equal(5f, lMatrix.GetMatrixDist(0, 1));

        // Coordinate arrays of lengths 2, 1 and 2 make the constructor log a size mismatch.
        string lLog = Host.Logged(() => new DistanceMatrix(new float[2], new float[1], new float[2]));
        Assert.Contains("don't have the same size", lLog);
    }

    [Fact]
    public void DDSHandlerReadsTheHeaderAndTheImageBytes()
    {
        // Header fields are little-endian: byte 13 = 2 sets the height at offset 12 to 2 × 256 =
        // 512, and byte 17 = 1 sets the width at offset 16 to 256. The format code sits at offset
        // 84, and the image bytes start at 128.
        byte[] lBytes = new byte[132];
        lBytes[13] = 2;
        lBytes[17] = 1;
        Encoding.ASCII.GetBytes("DXT5").CopyTo(lBytes, 84);
        new byte[] { 1, 2, 3, 4 }.CopyTo(lBytes, 128);

        DDSInfoAndData lInfo = DDSHandler.GetDDSInfoAndDataFromBytes(lBytes);
        Assert.Equal((256, 512, TextureFormat.DXT5), (lInfo.width, lInfo.height, lInfo.format));
        Assert.Equal(new byte[] { 1, 2, 3, 4 }, lInfo.imageDataBytes);

        // The file readers must parse the same layout as the byte reader.
        Encoding.ASCII.GetBytes("DXT1").CopyTo(lBytes, 84);
        string lPath = Path.GetTempFileName();
        File.WriteAllBytes(lPath, lBytes);
        Assert.Equal(TextureFormat.DXT1, DDSHandler.ReadDDSInfoFromFile(lPath).format);
        Assert.Equal(new byte[] { 1, 2, 3, 4 }, DDSHandler.ReadDDSImageData(lPath));
        Assert.Equal(256, DDSHandler.ReadDDSInfoAndDataFromFile(lPath).width);
        File.Delete(lPath);
    }

    [Fact]
    public void ComparersSortPointsByXAndByZ()
    {
        List<Vector3> lPoints = new List<Vector3> { new Vector3(2, 0, 1), new Vector3(1, 0, 3), new Vector3(3, 0, 2) };
        lPoints.Sort(new Vector3MinXComparer());
        Assert.Equal(new float[] { 1, 2, 3 }, lPoints.Select(p => p.x));
        lPoints.Sort(new Vector3MinZComparer());
        Assert.Equal(new float[] { 1, 2, 3 }, lPoints.Select(p => p.z));
    }

    /// <summary>
    /// Yields pCount times, which keeps a coroutine alive for that many steps.
    /// </summary>
    private IEnumerator WaitFrames(int pCount)
    {
        for (int i = 0; i < pCount; i++)
        {
            yield return null;
        }
    }

    [Fact]
    public void CoroutineObjectCountsTheParallelCoroutinesOfAKey()
    {
        Engine.Reset();
        // Clearing the static instance stops counts from earlier tests from carrying over.
        typeof(CoroutineObject).GetField("mInstance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        CoroutineObject.StartCoroutineInParallel("load", WaitFrames(1));
        CoroutineObject.StartCoroutineInParallel("load", WaitFrames(5));
        Assert.Equal(2, CoroutineObject.GetParallelCoroutine("load"));
        Assert.Equal(0, CoroutineObject.GetParallelCoroutine("other"));

        // After two frames the one-step coroutine has ended but the five-step one is still
        // running, so the count is 1.
        Engine.Frame();
        Engine.Frame();
        Assert.Equal(1, CoroutineObject.GetParallelCoroutine("load"));
        Engine.RunUntilIdle();
        Assert.Equal(0, CoroutineObject.GetParallelCoroutine("load"));
    }

    private static RectTransform Child(Transform pParent, string pName, float pHeight)
    {
        RectTransform lRect = (RectTransform)new GameObject(pName).transform;
        lRect.SetParent(pParent);
        lRect.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, pHeight);
        return lRect;
    }

    [Fact]
    public void ContentFitterRefreshLaysOutTheActiveBranches()
    {
        // List stacks A (50) and B (30) with spacing 10. Hidden is inactive, so its child C must
        // keep y = 7.
        GameObject lRoot = new GameObject("Root");
        RectTransform lList = Child(lRoot.transform, "List", 0);
        lList.gameObject.AddComponent<LayoutGroup>().spacing = 10;
        lList.gameObject.AddComponent<ContentSizeFitter>();
        Child(lList, "A", 50);
        RectTransform lB = Child(lList, "B", 30);
        RectTransform lHidden = Child(lRoot.transform, "Hidden", 0);
        lHidden.gameObject.AddComponent<LayoutGroup>();
        lHidden.gameObject.AddComponent<ContentSizeFitter>();
        Child(lHidden, "C", 40).anchoredPosition = new Vector2(0, 7);
        lHidden.gameObject.SetActive(false);

        // Adding the component lays out at once: B is placed at -(50 + 10) = -60, and the list
        // fits to 50 + 10 + 30 = 90.
        ContentFitterRefresh lRefresh = lRoot.AddComponent<ContentFitterRefresh>();
        Assert.Equal(-60f, lB.anchoredPosition.y);
        Assert.Equal(90f, lList.rect.height);
        Assert.Equal(7f, lHidden.Find("C").GetComponent<RectTransform>().anchoredPosition.y);
        Assert.Equal(0f, lHidden.rect.height);

        // A size change needs an explicit refresh, after which the list fits to 50 + 10 + 100 =
        // 160.
        lB.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, 100);
        lRefresh.RefreshContentFitters();
        Assert.Equal(160f, lList.rect.height);
    }

    [Fact]
    public void FontManagerStopsOnAMissingFileOrAnUnsafePath()
    {
        // A missing file stops the install with nothing logged.
        Assert.Equal("", Host.Logged(() => FontManager.InstallFont("/missing/font.ttf")));

        // A '%' in the file name makes InstallFont log a refusal, and the log holds no "/c "
        // command text.
        string lPath = Path.Combine(Path.GetTempPath(), "font%name.ttf");
        File.WriteAllText(lPath, "");
        string lLog = Host.Logged(() => FontManager.InstallFont(lPath));
        File.Delete(lPath);
        Assert.Contains("not allowed in a command line", lLog);
        Assert.DoesNotContain("/c ", lLog);
    }
}
