/*
 * Drives the plug-in through the host's command line and checks what it writes, the PDF it plots
 * and the ticket it hands to the print app. The static initializer runs Start once for the class.
 * Start writes a shell script as the print app, marks it executable, names it in the registry and
 * loads the plug-in into plan.dwg. Type then feeds each test's commands and captures the console
 * output. Plot tests read the PDF path from that output through PdfOf, and the ticket path from
 * the script's .arg file through Launched.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using GalbeZo.Model;
using Microsoft.Win32;
using SolvoDex.ACAD.Model;
using UglyToad.PdfPig;
using Xunit;

/// <summary>
/// The AutoCAD plug-in (GalbeZo) in the stand-in host: one drawing (plan.dwg) is opened and the
/// plug-in loaded once; each test types commands at the host's command line. The print app that
/// the registry names is a script that writes the argument it got beside itself.
/// </summary>
public class Part006Tests
{
    static readonly string PrintApp = Path.Combine(Path.GetTempPath(), "printapp.sh");
    /// <summary>
    /// Set by the static initializer, so the script, the registry entry and the plug-in load are in
    /// place before any test runs, once for the class. The value is the host's output from loading.
    /// </summary>
    static readonly string Loaded = Start();

    static string Start()
    {
        // The script writes its first argument exactly as given, with no newline, to its own path
        // plus .arg.
        File.WriteAllText(PrintApp, "#!/bin/sh\nprintf '%s' \"$1\" > \"$0.arg\"\n");
        Process.Start("chmod", "+x " + PrintApp).WaitForExit();
        PrintAppInRegistry();
        return Type("NETLOAD " + typeof(SolvoDex.ACAD.PlugInMain).Assembly.Location + "\n", Path.Combine(Path.GetTempPath(), "plan.dwg"));
    }

    static void PrintAppInRegistry()
    {
        // HeleniApp names the program the plug-in starts. The test that removes this key calls
        // this method again in a finally so the other tests still find it.
        using (RegistryKey key = Registry.LocalMachine.CreateSubKey(@"Software\MellaDor\Heleni"))
        {
            key.SetValue("HeleniPath", Path.GetTempPath());
            key.SetValue("HeleniApp", PrintApp);
        }
    }

    /// <summary>Types the input at the host's command line and gives back all it wrote.</summary>
    static string Type(string input, string drawing = null)
    {
        // Console output is swapped for a StringWriter and restored in the finally, even if the
        // host throws, so later output goes to the real console again.
        TextWriter console = Console.Out;
        StringWriter output = new StringWriter();
        Console.SetOut(output);
        try
        {
            // Only the first call opens a drawing; later calls run against the drawing already
            // open.
            if (drawing != null)
                AutoCADHost.Program.Open(drawing);
            AutoCADHost.Program.Run(new StringReader(input));
        }
        finally { Console.SetOut(console); }
        return output.ToString();
    }

    /// <summary>The argument the print app was started with.</summary>
    static string Launched()
    {
        // Polls up to 100 times at 100 ms, about 10 seconds, because the print app can still be
        // running after the command returns. The shell creates the file before printf fills it, so
        // the extra pause lets the write complete after the file appears. The file is deleted
        // afterwards so the next test waits for its own launch.
        string arg = PrintApp + ".arg";
        for (int i = 0; i < 100 && !File.Exists(arg); i++)
            Thread.Sleep(100);
        Thread.Sleep(100);
        string ticket = File.ReadAllText(arg);
        File.Delete(arg);
        return ticket;
    }

    static string[] PdfOf(string output, out double width, out double height)
    {
        // The PDF path is the first run of non-space characters ending in .pdf after
        // "requisitions. " in the output.
        string pdf = Regex.Match(output, @"requisitions\. (\S+\.pdf)").Groups[1].Value;
        using (PdfDocument doc = PdfDocument.Open(pdf))
        {
            var page = doc.GetPage(1);
            // PdfPig gives sizes in points, and × 25.4 / 72 turns them into millimetres: 595.28
            // points gives 209.9989, which rounds to 210.0.
            width = Math.Round(page.Width * 25.4 / 72, 2);
            height = Math.Round(page.Height * 25.4 / 72, 2);
            return new[] { pdf, string.Join(" ", page.GetWords().Select(w => w.Text)) };
        }
    }

    [Fact]
    public void Load_BothMenusListPresetsAndPageSetups_AndFollowTheirChanges()
    {
        Assert.Contains("TALREVIA plug-in loaded", Loaded);
        Interface.Instance.PresetRepository.AddNewPreset(new Preset { Name = "Menu preset", PlotStyle = "acad.ctb", PaperSpaceUnit = 1, PaperUnit = 1 });
        // Adds the page setup, opens the FILE menu and then the right-click menu; each empty line
        // is the answer to the menu just shown.
        string added = Type("PSETUP \"Menu setup\"\nFILE\n\nRCLICK\n\n");
        // Everything before the first "Command: RCLICK" is the FILE menu and everything after it
        // is the right-click menu. Both must list the page setups, the preset and Configuration.
        string[] menus = Regex.Split(added, "Command: RCLICK");
        foreach (string menu in menus)
        {
            Assert.Contains("Draft A4", menu);
            Assert.Contains("Menu setup", menu);
            Assert.Contains("Menu preset", menu);
            Assert.Contains("Configuration", menu);
        }
        // In the FILE menu the new page setup is numbered under 7, with a dotted sub-number.
        Assert.Matches(@"7\.\d+ +Menu setup", menus[0]);

        Interface.Instance.PresetRepository.DeletePreset(Interface.Instance.GetPreset("Menu preset"));
        string erased = Type("PSETUPDEL \"Menu setup\"\nFILE\n\nRCLICK\n\n");
        Assert.Contains("Plan A3", erased);
        // Only the output after "erased." is checked, because the command line before it names the
        // setup.
        Assert.DoesNotContain("Menu setup", erased.Substring(erased.IndexOf("erased.")));
        Assert.DoesNotContain("Menu preset", erased);
    }

    [Fact]
    public void HPIPPS_PlotsTheLayoutWithThePageSetup_WritesTheTicketAndStartsThePrintApp()
    {
        string output = Type("CTAB Layout1\nHPIPPS \"Draft A4\"\n");
        double width, height;
        string[] pdf = PdfOf(output, out width, out height);
        string ticket = Launched();

        Assert.Contains("The job will be processed in background.", output);
        // An A4 page setup plots a page of 210 by 297 mm.
        Assert.Equal(new[] { 210.0, 297.0 }, new[] { width, height });
        Assert.Contains("plan.dwg - Layout1 Paper: ISO_A4_(210.00_x_297.00_MM)", pdf[1]);
        Assert.Contains("Plot style: monochrome.ctb", pdf[1]);
        Assert.EndsWith("hpip2input.tmp", ticket);
        XmlDocument xml = new XmlDocument();
        xml.Load(ticket);
        // The ticket is an XML file whose files/file entry is the plotted PDF's path.
        Assert.Equal(pdf[0], xml.SelectSingleNode("argums/files/file").InnerText);
        Assert.Equal("DWG To PDF.pc3", xml.SelectSingleNode("argums/print/printer").InnerText);
        Assert.NotNull(xml.SelectSingleNode("argums/invoker/AutoCAD"));
    }

    [Fact]
    public void HPIPPRESET_PlotsWithThePresetsScaleAndStyle_OnANewCustomPaper()
    {
        Interface.Instance.PresetRepository.AddNewPreset(new Preset
        {
            Name = "Quarter", PlotStyle = "Grayscale.ctb", PaperSpaceUnit = 1, PaperUnit = 4,
            Units = Preset.PaperUnits.MM, ScaleLineWeights = true,
        });
        string output = Type("CTAB Layout1\nHPIPPRESET Quarter\n");
        double width, height;
        string[] pdf = PdfOf(output, out width, out height);
        string ticket = Launched();

        // The preset's scale of 1:4 comes from PaperSpaceUnit 1 to PaperUnit 4. The paper is a
        // user-defined metric size rather than one from the setup list.
        Assert.Equal(new[] { 105.0, 74.25 }, new[] { width, height });
        Assert.Contains("Paper: UserDefinedMetric_(105.00_x_74.25_MM) (Millimeters) Plot style: Grayscale.ctb Scale: 1:4 Scale lineweights: yes", pdf[1]);
        // Backslashes are turned into slashes so that GetFileName takes the last name on this
        // platform too.
        Assert.Contains(Path.GetFileName(pdf[0].Replace('\\', '/')), File.ReadAllText(ticket));
    }

    [Fact]
    public void RightClickPreset_SendsTheCommandThatPlotsIt()
    {
        Interface.Instance.PresetRepository.AddNewPreset(new Preset { Name = "Clicked", PlotStyle = "None", PaperSpaceUnit = 1, PaperUnit = 1 });
        string menu = Type("RCLICK\n\n");
        // The right-click menu numbers its entries; the number in front of Clicked is then typed
        // as the choice.
        string number = Regex.Match(menu, @"(\d+) +Clicked").Groups[1].Value;
        string output = Type("CTAB Layout2\nRCLICK\n" + number + "\n");
        double width, height;
        PdfOf(output, out width, out height);
        Launched();

        // Choosing a preset from the menu runs HPIPPRESET and answers its name prompt with that
        // preset.
        Assert.Contains("Command: _.HPIPPRESET", output);
        Assert.Contains("Preset name ('cancel' to exit): Clicked", output);
        Assert.Equal(new[] { 210.0, 297.0 }, new[] { width, height });
    }

    [Fact]
    public void Refusals_PlotNothingAndStartNothing()
    {
        Registry.LocalMachine.DeleteSubKeyTree(@"Software\MellaDor\Heleni");
        string noApp;
        try { noApp = Type("HPIPPS \"Draft A4\"\n"); }
        finally { PrintAppInRegistry(); }
        // Model space, a preset that does not exist and a page setup the drawing lacks are each
        // refused in turn.
        string output = Type("CTAB Model\nHPIPPS \"Draft A4\"\nCTAB Layout1\nHPIPPRESET Nothing\nHPIPPS Nothing\n");

        Assert.Contains("Neither HP IPlot not HPGL PCP2 tools could be invoked.", noApp);
        Assert.Contains("can only be invoked from paper space", output);
        Assert.Contains("This preset is invalid. Please modify it.", output);
        Assert.Contains("page setup not available in the drawing.: Nothing", output);
        Assert.DoesNotContain("requisitions", noApp + output);
        Assert.DoesNotContain("background", noApp + output);
        // No .arg file means none of these commands started the print app.
        Assert.False(File.Exists(PrintApp + ".arg"));
    }

    [Fact]
    public void HPIPConfig_DialogSavesDeletesExportsAndImportsPresets()
    {
        string presets = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "MellaDor", "GalbeZo", "presets.xml");
        string exported = Path.Combine(Path.GetTempPath(), "exported.xml");
        List<string> saved = new List<string>();
        int step = 0;
        bool inFileDialog = false;
        // Runs whenever the host's message loop goes idle and plays the user, treating the last
        // open form as the one on top.
        EventHandler user = (s, e) =>
        {
            Form top = Application.OpenForms.Cast<Form>().Last();
            if (!(top is SolvoDex.ACAD.UI.PresetConfDlg))
            {
                // A file dialog gets the file name, a question gets Yes.
                foreach (ComboBox box in All(top).OfType<ComboBox>().Where(c => c.Text == "presets.xml"))
                    box.Text = exported;
                // A file dialog shows presets.xml as its default name, which is replaced by the
                // export path, so export and import both use exported.xml. The '&' is removed so
                // captions with a mnemonic still match Save, Open or Yes.
                All(top).OfType<Button>().First(b => new[] { "Save", "Open", "Yes" }.Contains(b.Text.Replace("&", ""))).PerformClick();
                return;
            }
            // While an export or import click is running its dialogs, idle events that find the
            // preset dialog on top must not advance the steps.
            if (inFileDialog)
                return;
            switch (step++)
            {
                case 0:
                    ComboBox name = (ComboBox)All(top).First(c => c.Name == "presetNameComboBox");
                    name.Text = "Dialog preset";
                    // OnKeyUp is protected, so it is invoked by reflection to run the dialog's
                    // key-up handling as if the name had been typed.
                    typeof(Control).GetMethod("OnKeyUp", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                        .Invoke(name, new object[] { new KeyEventArgs(Keys.T) });
                    ((ComboBox)All(top).First(c => c.Name == "scaleComboBox")).SelectedItem = "1:8";
                    ((ComboBox)All(top).First(c => c.Name == "plotStylesComboBox")).SelectedItem = "acad.ctb";
                    // Saving writes presets.xml at once, so its text is captured right after the
                    // click.
                    Click(top, "saveButton");
                    saved.Add(File.ReadAllText(presets));
                    break;
                case 1: inFileDialog = true; Click(top, "exportButton"); inFileDialog = false; break;
                case 2: Click(top, "deleteButton"); saved.Add(File.ReadAllText(presets)); break;
                case 3: inFileDialog = true; Click(top, "importButton"); inFileDialog = false; saved.Add(File.ReadAllText(presets)); break;
                // Every step after import clicks OK, which closes the dialog and ends the
                // HPIPConfig command.
                default: Click(top, "OKButton"); break;
            }
        };
        Application.Idle += user;
        string output;
        try { output = Type("HPIPConfig\n"); }
        finally { Application.Idle -= user; }

        Assert.DoesNotContain("exception", output);
        Assert.Equal(3, saved.Count);
        // The 1:8 scale is stored as a paperspaceunit of 1 and a paperunit of 8.
        Assert.Contains("<name>Dialog preset</name><plotstyle>acad.ctb</plotstyle><paperspaceunit>1</paperspaceunit><paperunit>8</paperunit>", saved[0]);
        Assert.Contains("<name>Dialog preset</name>", File.ReadAllText(exported));
        Assert.DoesNotContain("Dialog preset", saved[1]);
        Assert.Contains("<name>Dialog preset</name><plotstyle>acad.ctb</plotstyle>", saved[2]);
        PresetRepository readBack = new PresetRepository();
        Assert.True(readBack.Load(presets));
        // FindPreset matches the name regardless of case.
        Assert.Equal(8, readBack.FindPreset("dialog PRESET").PaperUnit);
    }

    /// <summary>
    /// Yields every control below parent depth-first, each parent before its children, so controls
    /// nested inside other containers are found too.
    /// </summary>
    static IEnumerable<Control> All(Control parent)
    {
        foreach (Control c in parent.Controls)
        {
            yield return c;
            foreach (Control inner in All(c))
                yield return inner;
        }
    }

    /// <summary>
    /// Finds a button anywhere in the form by its Name, not its caption, and clicks it.
    /// </summary>
    static void Click(Form form, string button)
    {
        ((Button)All(form).First(c => c.Name == button)).PerformClick();
    }
}
