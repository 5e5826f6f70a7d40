/*
 * Declares the style and data enumerations for a menu choice button, both tied to the Vertikal
 * template and the main menu type; the style set holds a single background image entry.
 */
using UnityEngine.UI;
using UnityEngine;

public class VtkMenuChoiceStyle : InfosEnum
{
    public override EnumerationType GetEnumType()
    {
        return EnumerationType.Style;
    }
    public override string GetRefClassName()
    {
        return "VtkMenuChoice";
    }
    public override MenuType GetMenuType()
    {
        return MenuType.Main;
    }

    public VtkMenuChoiceStyle(string name, InfosType type, string desc) : base(name, type, desc, Template.Vertikal) { }
    static public VtkMenuChoiceStyle backgroundImage = new VtkMenuChoiceStyle("VtkMenuChoice_image", InfosType.Image, "Image en fond du bouton");
}


public class VtkMenuChoiceData : InfosEnum
{
    public override EnumerationType GetEnumType()
    {
        return EnumerationType.Data;
    }
    public override string GetRefClassName()
    {
        return "VtkMenuChoice";
    }
    public override MenuType GetMenuType()
    {
        return MenuType.Main;
    }

    /// <summary>
    /// Only the constructor is defined here; this class declares no data entries.
    /// </summary>
    public VtkMenuChoiceData(string name, InfosType type, string desc) : base(name, type, desc, Template.Vertikal) { }
}
