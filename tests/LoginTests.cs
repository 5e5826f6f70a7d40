/*
 * Tests the login scene against a local portal script. The Portal fixture starts the script once
 * for the whole test class and kills it on Dispose. It puts the URL the script prints into
 * UNITY_WEB_REDIRECT, paired with a fixed API address. Each test logs in on a freshly loaded
 * scene, capturing the console output, then checks the project, configuration and installation
 * dropdowns, how they refill, the config file written on start, and the behaviour for an account
 * with no installations and for a wrong password.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public sealed class Portal : IDisposable
{
    private Process mProcess;

    public Portal()
    {
        mProcess = Process.Start(new ProcessStartInfo("python3", "portal.py 0") { WorkingDirectory = AppContext.BaseDirectory, RedirectStandardOutput = true });
        // Blocks until the script prints its first line, then keeps the text from the first "http"
        // onward. A line without "http" makes IndexOf return -1, and Substring then throws.
        string lLine = mProcess.StandardOutput.ReadLine();
        Environment.SetEnvironmentVariable("UNITY_WEB_REDIRECT", "https://api.project-portal.example=" + lLine.Substring(lLine.IndexOf("http")));
    }

    public void Dispose()
    {
        mProcess.Kill();
    }
}

public class LoginTests : IClassFixture<Portal>
{
    private GameObject mCanvas;

    private T Get<T>(string pName)
    {
        return Kiosk.Find(mCanvas, pName).GetComponent<T>();
    }

    private string[] Options(string pName)
    {
        return Get<Dropdown>(pName).options.Select(o => o.text).ToArray();
    }

    private void Choose(string pName, int pIndex)
    {
        // Running frames afterwards lets any work set off by the change finish before the test
        // reads the dropdowns.
        Get<Dropdown>(pName).value = pIndex;
        Engine.RunUntilIdle();
    }

    private string LogIn(string pPassword, string pMail = "demo@kiosk.example")
    {
        mCanvas = Scenes.Load("Login");
        Get<InputField>("Mail").text = pMail;
        Get<InputField>("Password").text = pPassword;
        // Only the click and the frames it triggers are captured, since Debug writes to the
        // console.
        return Host.Logged(() =>
        {
            Get<Button>("LogButton").onClick.Invoke();
            Engine.RunUntilIdle();
        });
    }

    [Fact]
    public void LoginListsTheProjectsWithInstallations()
    {
        LogIn("kiosk");
        Assert.Equal(new[] { "Musee des Beaux-Arts", "Office de Tourisme" }, Options("ProjectDD"));
        // With the first project selected by default, its first configuration's installations fill
        // the last dropdown.
        Assert.Equal(new[] { "Hall", "Salle 2" }, Options("ConfigDD"));
        Assert.Equal(new[] { "Borne accueil", "Borne escalier" }, Options("InstallDD"));
        Assert.NotNull(Kiosk.Find(mCanvas, "StartButton"));
    }

    [Fact]
    public void ChangingProjectOrConfigurationRefillsTheDropdownsBelow()
    {
        LogIn("kiosk");
        Choose("ProjectDD", 1);
        Assert.Equal(new[] { "Vitrine", "Salon" }, Options("ConfigDD"));
        Assert.Equal(new[] { "Ecran vitrine" }, Options("InstallDD"));
        Choose("ConfigDD", 1);
        // A configuration with no installations leaves the last dropdown empty and hides the start
        // button.
        Assert.Empty(Options("InstallDD"));
        Assert.Null(Kiosk.Find(mCanvas, "StartButton"));
        Choose("ConfigDD", 0);
        Choose("ProjectDD", 0);
        // Switching back to the first project and then to its second configuration shows that list
        // rather than one left from the earlier project.
        Choose("ConfigDD", 1);
        Assert.Equal(new[] { "Table tactile" }, Options("InstallDD"));
    }

    [Fact]
    public void StartWritesTheInstallationConfigAndLoadsSelectTemplate()
    {
        string lPath = Path.Combine(Application.streamingAssetsPath, "config/config.json");
        string lShipped = File.ReadAllText(lPath);
        try
        {
            LogIn("kiosk");
            Choose("InstallDD", 1);
            Get<Button>("StartButton").onClick.Invoke();
            Engine.RunUntilIdle();
            Assert.Equal("SelectTemplate", SceneManager.GetActiveScene().name);
            // Starting overwrites config.json with the selected installation's settings, so the
            // finally block writes back the text read before the test.
            Assert.Equal("{\"name\":\"Escalier Beaux-Arts\",\"template\":\"Departemental\",\"terrainFormat\":\"NoTerrain\",\"language\":\"fr\"}", File.ReadAllText(lPath));
        }
        finally
        {
            File.WriteAllText(lPath, lShipped);
        }
    }

    [Fact]
    public void AUserWithoutInstallationsGetsAnEmptyProjectList()
    {
        string lLog = LogIn("kiosk", "vide@kiosk.example");
        // An account with no installations must not log an error; it gets an empty project list
        // and no configuration line.
        Assert.DoesNotContain("Error", lLog);
        Assert.Empty(Options("ProjectDD"));
        Assert.Null(Kiosk.Find(mCanvas, "ConfigLine"));
    }

    [Fact]
    public void AWrongPasswordLogsTheRefusalAndShowsNoProject()
    {
        string lLog = LogIn("wrong");
        // The server's refusal message is logged, and no project line is shown.
        Assert.Contains("fail : {\"message\": \"Invalid mail or password\"}", lLog);
        Assert.Null(Kiosk.Find(mCanvas, "ProjectLine"));
    }
}
