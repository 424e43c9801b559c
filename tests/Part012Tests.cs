/*
 * Checks an Office add-in loaded into OfficeHost's Host: its button on the attachment menu saves
 * the shown attachments, writes an XML ticket listing them and starts the first print app the
 * registry names. PrintApp makes shell scripts that record their working folder and argument, Seed
 * writes the registry names under the machine hive, Started waits for a script's record, and Click
 * presses the button while an idle handler reads and closes any message box. Attachments clears
 * earlier outputs first so each test sees only its own.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Office.Core;
using Microsoft.Win32;
using OfficeHost;
using Xunit;

public class Part012Tests
{
    const string MellaDor = @"Software\MellaDor\";

    static readonly string Temp = Path.GetTempPath();

    // Connects the add-in in the Outlook stand-in as Outlook does, by its ProgId.
    static Host Outlook()
    {
        Host host = new Host();
        host.Connect(typeof(MisaVik.Connect).Assembly.Location, "MisaVik.Connect");
        return host;
    }

    static string[] Attachments(params string[] names)
    {
        // The saved-attachment folder and the ticket of earlier tests are removed first;
        // File.Delete of a missing file does nothing.
        string mail = Directory.CreateDirectory(Temp + "mail").FullName;
        if (Directory.Exists(Temp + "outlook")) Directory.Delete(Temp + "outlook", true);
        File.Delete(Temp + "hpip2input.tmp");
        return Array.ConvertAll(names, n => { string f = Path.Combine(mail, n); File.WriteAllText(f, "content of " + n); return f; });
    }

    // A print app on this machine: it writes where it runs and what it was given beside itself.
    static string PrintApp(string name)
    {
        string dir = Directory.CreateDirectory(Temp + "apps/" + Guid.NewGuid().ToString("N")).FullName;
        // The script writes its working folder and first argument to started.txt in its own
        // folder; chmod makes it executable under its .exe name.
        File.WriteAllText(Path.Combine(dir, name), "#!/bin/sh\necho \"$(pwd) $1\" > \"$(dirname \"$0\")/started.txt\"\n");
        System.Diagnostics.Process.Start("chmod", "+x " + Path.Combine(dir, name)).WaitForExit();
        return dir;
    }

    static void Seed(string product, params string[] values)
    {
        using (RegistryKey key = Registry.LocalMachine.CreateSubKey(MellaDor + product))
            for (int i = 0; i < values.Length; i += 2) key.SetValue(values[i], values[i + 1]);
    }

    static string Started(string dir)
    {
        string file = Path.Combine(dir, "started.txt");
        // Waits up to 100 × 100 ms, then 100 ms more so the write can finish; null means the app
        // never started.
        for (int i = 0; i < 100 && !File.Exists(file); i++) Thread.Sleep(100);
        Thread.Sleep(100);
        return File.Exists(file) ? File.ReadAllText(file).Trim() : null;
    }

    // Clicks the add-in's button; returns the text of the message box it shows (closed), or null.
    static string Click(Host host)
    {
        string text = null;
        // Application.Idle fires while the message box's modal loop waits, so the handler can read
        // its private text field and close it, which lets the click return.
        EventHandler dismiss = (s, e) =>
        {
            foreach (Form f in Application.OpenForms.Cast<Form>().Where(f => f.GetType().Name == "MessageBoxForm"))
            {
                text = (string)f.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(f);
                f.Close();
                break;
            }
        };
        Application.Idle += dismiss;
        // Removed even if the click throws, so it cannot close boxes of a later test.
        try { host.Click(1); }
        finally { Application.Idle -= dismiss; }
        return text;
    }

    [Fact]
    public void Connect_AddsThePrintButtonToTheAttachmentMenu_DisconnectRemovesIt()
    {
        Host host = Outlook();
        CommandBar menu = host.ShowAttachmentContextMenu(Attachments("a.pdf"));
        Assert.Equal(new[] { "Print attachments" }, menu.Controls.Select(c => c.Caption));

        host.Disconnect();
        // Disconnect empties the menu already shown, and menus shown afterward get no button.
        Assert.Equal(0, menu.Controls.Count);
        Assert.Equal(0, host.ShowAttachmentContextMenu(Attachments("a.pdf")).Controls.Count);
    }

    [Fact]
    public void PrintButton_SavesTheAttachmentsWritesTheTicketAndStartsThePrintAppTheRegistryNames()
    {
        string app = PrintApp("HPIP.exe");
        Seed("HPIPPro", "AppPath", app);
        try
        {
            Host host = Outlook();
            host.ShowAttachmentContextMenu(Attachments("a.pdf", "b.txt"));
            Assert.Null(Click(host));

            // The record is the app's folder then the ticket path: the app runs in its own folder
            // with the ticket as argument.
            Assert.Equal(app + " " + Temp + "hpip2input.tmp", Started(app));
            Assert.Equal("content of b.txt", File.ReadAllText(Temp + "outlook/b.txt"));
            System.Xml.XmlDocument ticket = new System.Xml.XmlDocument();
            ticket.Load(Temp + "hpip2input.tmp");
            // Files are listed in attachment order with backslash paths under the saved folder.
            Assert.Equal("<argums><files><file>" + Temp + "outlook\\a.pdf</file><file>" + Temp + "outlook\\b.txt</file></files>"
                + "<print><delete-after-printing /></print><invoker><Outlook /></invoker></argums>",
                ticket.DocumentElement.OuterXml);
        }
        finally { Registry.LocalMachine.DeleteSubKeyTree(MellaDor + "HPIPPro"); }
    }

    [Fact]
    public void PrintButton_GoesOnToHeleniWhenHPIPProDoesNotStart_AndStopsThere()
    {
        string heleni = PrintApp("heleni"), hpip = PrintApp("HPIP.exe");
        // The first app's path names a missing folder, so the second registered app is started and
        // the third never is.
        Seed("HPIPPro", "AppPath", Temp + "apps/none");
        Seed("Heleni", "HeleniPath", heleni, "HeleniApp", Path.Combine(heleni, "heleni"));
        Seed("HPIP", "AppPath", hpip);
        try
        {
            Host host = Outlook();
            host.ShowAttachmentContextMenu(Attachments("a.pdf"));
            Assert.Null(Click(host));
            Assert.Equal(heleni + " " + Temp + "hpip2input.tmp", Started(heleni));
            Assert.False(File.Exists(Path.Combine(hpip, "started.txt")));
        }
        finally { foreach (string k in new[] { "HPIPPro", "Heleni", "HPIP" }) Registry.LocalMachine.DeleteSubKeyTree(MellaDor + k); }
    }

    [Fact]
    public void PrintButton_WarnsInTheOfficeUILanguageWhenNoPrintAppIsInstalled()
    {
        CultureInfo culture = Thread.CurrentThread.CurrentUICulture;
        Host host;
        // The UI culture is switched only around Connect, so the message language is fixed when
        // the add-in connects, not when the button is clicked.
        Thread.CurrentThread.CurrentUICulture = new CultureInfo("de-DE");
        try { host = Outlook(); }
        finally { Thread.CurrentThread.CurrentUICulture = culture; }

        host.ShowAttachmentContextMenu(Attachments("a.pdf"));
        string text = Click(host);
        Assert.Equal("IXVEVO ePrint and Share ist nicht installiert. Installieren Sie es, um Anlagen aus Outlook zu drucken.", text);
        // The ticket is written even though no app can be started.
        Assert.True(File.Exists(Temp + "hpip2input.tmp"));
    }
}
