/*
 * Checks how the custom-action assembly handles an earlier install recorded under the machine-wide
 * Uninstall registry key. Each test seeds Uninstall entries through Seed, calls into the assembly
 * and then deletes the keys it made. The first test runs the nonpublic Program.Main by reflection
 * and reads the log it writes. The second calls GetUninstallationHPIPType and ExistOldHPIP
 * directly.
 */
using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.Win32;
using Xunit;

public class Part001Tests
{
    const string Uninstall = @"Software\Microsoft\Windows\CurrentVersion\Uninstall\";

    static string Log()
    {
        // The log is emptied first so the assertions see only what this run of Main writes to it.
        string log = Path.GetTempPath() + "Zalleza_Install.log";
        File.WriteAllText(log, "");
        return log;
    }

    static void Seed(string guid, string name, string uninstall)
    {
        using (RegistryKey key = Registry.LocalMachine.CreateSubKey(Uninstall + guid))
        {
            key.SetValue("DisplayName", name);
            key.SetValue("UninstallString", uninstall);
        }
    }

    [Fact]
    public void Main_FindsTheOldInstallAndHandsItsGuidOnToTheUninstallType()
    {
        Seed("{a11-old}", "IXVEVO Instant Printing Utility 1.0", "MsiExec.exe /X{a11-old}");
        string log = Log();
        int boxes = 0;
        // Each time the message loop goes idle, the first open form is counted and closed, so any
        // box Main shows is dismissed with no user present. The break stops after one form because
        // closing it changes Application.OpenForms while the loop is running.
        EventHandler dismiss = (s, e) => { foreach (Form f in Application.OpenForms) { boxes++; f.Close(); break; } };
        Application.Idle += dismiss;
        try
        {
            typeof(ACADCustomActions.UnInstallHPIP).Assembly.GetType("ACADCustomActions.Program")
                .GetMethod("Main", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, new object[] { new string[0] });
        }
        finally { Application.Idle -= dismiss; Registry.LocalMachine.DeleteSubKeyTree(Uninstall + "{a11-old}"); }
        string text = File.ReadAllText(log);
        // On this path Main is expected to show exactly two boxes, which the idle handler
        // dismisses.
        Assert.Equal(2, boxes);
        Assert.Contains("GUID-->[{a11-old}]", text);
        Assert.Contains("get OLD HPIP UnInstallation type-->[2]", text);
        Assert.Contains("BYE NEW INstall_ACAD_IS", text);
    }

    [Fact]
    public void UninstallType_TellsRemoveFromRepairAndOthers()
    {
        Seed("{a11-x}", "IXVEVO Instant Printing Utility", "MsiExec.exe /X{a11-x}");
        Seed("{a11-i}", "Other", "MsiExec.exe /I{a11-i}");
        Seed("{a11-e}", "Other", "\"C:\\setup.exe\" /remove");
        // An uninstall string with /X gives 2 and one with /I gives 1. Any other command, a GUID
        // with no key and a null GUID all give 0.
        UnInstallHPIPType(2, "{a11-x}");
        UnInstallHPIPType(1, "{a11-i}");
        UnInstallHPIPType(0, "{a11-e}");
        UnInstallHPIPType(0, "{a11-missing}");
        UnInstallHPIPType(0, null);
        foreach (string g in new[] { "{a11-x}", "{a11-i}", "{a11-e}" }) Registry.LocalMachine.DeleteSubKeyTree(Uninstall + g);
        // All seeded keys are deleted by this point, so the lookup is expected to find no earlier
        // install and give an empty string.
        Assert.Equal("", new ACADCustomActions.UnInstallHPIP().ExistOldHPIP(32));
    }

    static void UnInstallHPIPType(int expected, string guid)
    {
        Assert.Equal(expected, new ACADCustomActions.UnInstallHPIP().GetUninstallationHPIPType(32, guid));
    }
}
