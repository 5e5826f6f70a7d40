/// <summary>
/// Named style and data keys; each InfosEnum stores only its name as Value, the key Style looks up
/// in its JSON.
/// </summary>
public enum EnumerationType { Style, Data }
public enum MenuType { Main, MenuItem }
public enum InfosType { Image, Color, String, StringArray, ImageArray, NodeArray, Integer }
public enum Template { Vertikal, Departemental }

public abstract class InfosEnum
{
    public string Value { get; private set; }

    protected InfosEnum(string pName, InfosType pType, string pDesc, Template pTemplate, InfosEnum pParent = null)
    {
        Value = pName;
    }

    public abstract EnumerationType GetEnumType();
    public abstract string GetRefClassName();
    public abstract MenuType GetMenuType();
}
