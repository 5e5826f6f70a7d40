// The host's part: loads a scene, runs its frames, prints the screen and takes a user's commands from standard input.
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Kiosk
{
    /// <summary>
    /// Main takes the scene name from the first argument (default "Login") and an optional start
    /// URL from the second. It prints the tree, then reads one command per line until standard
    /// input ends. After each accepted command it runs the engine until idle and prints the tree
    /// again.
    /// </summary>
    public static void Main(string[] pArgs)
    {
        GameObject lCanvas;
        try
        {
            // Scenes.Load throws ArgumentException for an unknown scene name. Its message is
            // printed and Main returns without entering the read loop.
            lCanvas = Scenes.Load(pArgs.Length > 0 ? pArgs[0] : "Login", pArgs.Length > 1 ? pArgs[1] : null);
        }
        catch (ArgumentException lException)
        {
            Console.WriteLine(lException.Message);
            return;
        }
        Print(lCanvas);
        string lLine;
        while ((lLine = Console.ReadLine()) != null)
        {
            // Splitting into at most two parts keeps spaces in typed text: "type Mail a b" gives
            // lWords ["type", "Mail a b"] and lArgs ["Mail", "a b"].
            string[] lWords = lLine.Trim().Split(' ', 2);
            string[] lArgs = lWords.Length > 1 ? lWords[1].Split(' ', 2) : new string[] { "" };
            // For "click" the whole rest of the line is the target, so "click Previous" matches
            // the button named or labelled "Previous". A lone "click" looks up the word "click"
            // itself.
            GameObject lTarget = Find(lCanvas, lWords[0] == "click" ? lWords.Last() : lArgs[0]);
            // "show" always passes and only reprints, ignoring anything after it. Every other line
            // needs a verb among the three, a second word and a found target.
            if (lWords[0] != "show" && (lTarget == null || lWords.Length == 1 || !new[] { "click", "type", "choose" }.Contains(lWords[0])))
            {
                Console.WriteLine("Unknown command or object: " + lLine + " (commands: show, click NAME, type NAME TEXT, choose NAME INDEX)");
                continue;
            }
            // A missing component, a non-numeric index ("choose ProjectDD x") or a missing index
            // ("choose ProjectDD") throws here. The exception is logged and the loop still runs
            // the engine and reprints.
            try
            {
                if (lWords[0] == "click")
                    lTarget.GetComponent<Button>().onClick.Invoke();
                else if (lWords[0] == "type")
                    lTarget.GetComponent<InputField>().text = lArgs.Length > 1 ? lArgs[1] : "";
                else if (lWords[0] == "choose")
                    lTarget.GetComponent<Dropdown>().value = int.Parse(lArgs[1]);
            }
            catch (Exception lException)
            {
                Debug.LogException(lException);
            }
            // Called before printing so the tree reflects what the command set off.
            Engine.RunUntilIdle();
            Print(lCanvas);
        }
    }

    // The first active object named so, or holding a button whose text says so.
    public static GameObject Find(GameObject pRoot, string pName)
    {
        return pRoot.GetComponentsInChildren<Transform>().Select(t => t.gameObject)
                    .FirstOrDefault(g => g.name == pName || (g.GetComponent<Button>() != null && g.GetComponentsInChildren<Text>().Any(t => t.text == pName)));
    }

    public static void Print(GameObject pRoot)
    {
        Console.WriteLine("== scene " + SceneManager.GetActiveScene().name + " ==");
        Print(pRoot.transform, 0);
    }

    /// <summary>
    /// An inactive object returns before its children, so its whole subtree is hidden, including
    /// everything parked under the inactive Trash. Each depth level adds two spaces of indent.
    /// </summary>
    private static void Print(Transform pTr, int pDepth)
    {
        if (!pTr.gameObject.activeSelf)
            return;
        string lLine = new string(' ', pDepth * 2) + pTr.name;
        foreach (Component lComp in pTr.GetComponents<Component>())
        {
            // Each component adds at most one fragment: white "Log" text prints ` "Log"`, and a
            // dropdown with options A, B and value 1 prints " [A | >B]". A CanvasGroup adds only
            // when alpha is below 1.
            lLine += lComp switch
            {
                Text lText => " \"" + lText.text + "\"" + Hex(lText.color),
                Image lImage => (lImage.sprite != null ? " image:" + lImage.sprite.name : "") + Hex(lImage.color),
                RawImage lRaw => " raw:" + lRaw.texture?.name,
                InputField lInput => " input:\"" + lInput.text + "\"",
                Dropdown lDropdown => " [" + string.Join(" | ", lDropdown.options.Select((o, i) => (i == lDropdown.value ? ">" : "") + o.text)) + "]",
                Button => " (button)",
                CanvasGroup lGroup when lGroup.alpha < 1 => " alpha:" + lGroup.alpha.ToString("0.##"),
                _ => ""
            };
        }
        Console.WriteLine(lLine);
        foreach (Transform lChild in pTr)
        {
            Print(lChild, pDepth + 1);
        }
    }

    /// <summary>
    /// Pure white prints nothing. Other colours are truncated per channel, so r 0.5 gives 127,
    /// written "7F"; alpha is ignored.
    /// </summary>
    private static string Hex(Color pColor)
    {
        return pColor.r == 1 && pColor.g == 1 && pColor.b == 1 ? "" : string.Format(" #{0:X2}{1:X2}{2:X2}", (int)(pColor.r * 255), (int)(pColor.g * 255), (int)(pColor.b * 255));
    }
}
