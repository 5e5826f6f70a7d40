/// <summary>
/// Returns the config's "texts" entry for a key; needs Config loaded.
/// </summary>
public static class LanguageManager
{
    public static string GetValue(string pKey)
    {
        return BaseApplication.Config["texts"][pKey];
    }
}
