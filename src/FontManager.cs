/*
 * Installs a font file system-wide on Windows by launching elevated command-line processes that
 * copy the file into the Fonts folder and register it in the machine registry. It returns early
 * when the source file is missing or when a file with the same name is already in the Fonts
 * folder.
 */
using System;
using UnityEngine;
using System.IO;

internal class FontManager
{
    internal static void InstallFont(string fontFile)
    {
        if (File.Exists(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Fonts), Path.GetFileName(fontFile))) || !File.Exists(fontFile))
        {
            return;
        }

        // Either character would end the quoted argument or expand a variable inside the cmd.exe
        // command line.
        if (fontFile.IndexOfAny(new[] { '"', '%' }) >= 0)
        {
            Debug.LogError("Font path contains characters not allowed in a command line");
            return;
        }
        
        LaunchCmd(string.Format("copy /Y \"{0}\" \"%WINDIR%\\Fonts\" ", fontFile));

        FileInfo fileInfo = new FileInfo(fontFile);

        LaunchCmd(string.Format("reg add \"HKEY_LOCAL_MACHINE\\SOFTWARE\\Microsoft\\Windows NT\\CurrentVersion\\Fonts\" /v \"{0}\" /t REG_SZ /d \"{1}\" /f",
            Path.GetFileNameWithoutExtension(fontFile), fileInfo.Name));

        Debug.LogWarning("Font installed but not visible before a computer or session restart");
    }

    public static void LaunchCmd(string pCmd)
    {
        var proc = new System.Diagnostics.ProcessStartInfo("cmd.exe")
        {
            Arguments = string.Format("/c {0}", pCmd)
        };

        Debug.Log(proc.Arguments);

        proc.UseShellExecute = true;
        proc.Verb = "runas";
        System.Diagnostics.Process.Start(proc);
    }
}
