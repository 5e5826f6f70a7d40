/// <summary>
/// Style key for the Vertikal list's map/details switch icon; Style reads its Value,
/// "VtkFicheList_switchMapIcon", from the style JSON.
/// </summary>
public class VtkFicheListStyle : InfosEnum
{
    public override EnumerationType GetEnumType()
    {
        return EnumerationType.Style;
    }
    public override string GetRefClassName()
    {
        return "VtkFicheList";
    }
    public override MenuType GetMenuType()
    {
        return MenuType.Main;
    }

    public VtkFicheListStyle(string name, InfosType type, string desc) : base(name, type, desc, Template.Vertikal) { }
    static public VtkFicheListStyle switchMapIcon = new VtkFicheListStyle("VtkFicheList_switchMapIcon", InfosType.Image, "Icône du bouton carte / détails");
}
