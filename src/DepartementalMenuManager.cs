/// <summary>
/// Style keys for the Departemental home arrows; each Value is the key Style reads in a style's
/// JSON. DepartementalMenuManager only adds a static scale factor to MenuManager.
/// </summary>
public class DptMenuStyle : InfosEnum
{
    public override EnumerationType GetEnumType()
    {
        return EnumerationType.Style;
    }

    public override string GetRefClassName()
    {
        return "DepartementalMenu";
    }

    public override MenuType GetMenuType()
    {
        return MenuType.Main;
    }

    public DptMenuStyle(string name, InfosType type, string desc) : base(name, type, desc, Template.Departemental)
    { }

    static public DptMenuStyle homeDpt_ArrowIcon = new DptMenuStyle("homeDpt_ArrowIcon", InfosType.Image, "Icône des flèches de l'accueil");
    static public DptMenuStyle homeDpt_ArrowColor = new DptMenuStyle("homeDpt_ArrowColor", InfosType.Color, "Couleur des flèches de l'accueil");
}

public class DepartementalMenuManager : MenuManager
{
    /// <summary>
    /// Static, so one value is shared by every instance; it starts at 1.
    /// </summary>
    public static float ScreenScale = 1;
}
