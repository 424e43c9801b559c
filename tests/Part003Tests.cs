using System;
using System.Collections;
using System.Configuration.Install;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Microsoft.Win32;
using Xunit;

public class Part003Tests
{
    const string Run = @"Software\Microsoft\Windows\CurrentVersion\Run";

    // Windows has this key; a new Mono registry does not.
    public Part003Tests() { Registry.LocalMachine.CreateSubKey(Run).Close(); }

    static object RunValue()
    {
        using (RegistryKey key = Registry.LocalMachine.CreateSubKey(Run))
            return key.GetValue("Zalleza Uploader");
    }

    // A process named like the uploader, as Uninstall looks it up by name.
    static Process StartFakeUploader()
    {
        string copy = Path.Combine(Path.GetTempPath(), "CyriZo");
        File.Copy("/bin/sleep", copy, true);
        Process fake = Process.Start(copy, "60");
        // Start returns before the copy runs under its own name.
        for (int i = 0; i < 100 && !Array.Exists(Process.GetProcessesByName("CyriZo"), p => p.Id == fake.Id); i++) Thread.Sleep(50);
        return fake;
    }

    [Fact]
    public void UploaderSetup_InstallWritesTheRunValue_UninstallStopsTheUploaderAndRemovesIt()
    {
        var setup = new ConfigUploader.UploaderSetup();
        setup.Context = new InstallContext(null, new[] { "source=/opt/zalleza/" });
        setup.Install(new Hashtable());
        Assert.Equal(@"/opt/zalleza/ProxyUploader\CyriZo.exe", RunValue());

        Process uploader = StartFakeUploader();
        setup.Uninstall(new Hashtable());
        bool stopped = uploader.WaitForExit(5000);
        // One left running would pass for the uploader in later tests.
        if (!stopped) uploader.Kill();
        Assert.True(stopped);
        Assert.Null(RunValue());
    }

    [Fact]
    public void UploaderSetup_IS_ReturnsItsStatusStrings()
    {
        var setup = new ConfigUploader.UploaderSetup_IS();
        Assert.Equal("", setup.Install("/opt/zalleza/"));
        Assert.Equal(@"/opt/zalleza/ProxyUploader\CyriZo.exe", RunValue());
        Assert.Equal("1._2._3._FIN_OK", setup.Uninstall());
        Assert.Null(RunValue());
        // Nothing left to remove: the second uninstall stops at the registry step.
        Assert.Equal("1._2._FIN_ERROR", setup.Uninstall());
    }
}
