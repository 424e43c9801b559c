/*
 * Exercises the printer manager, the status library, the discoverer, the paper repository and the
 * render and print queue against the engine's XML data. Engine() resets the engine, writes
 * EngineXml to its file and initializes a fresh PrinterMgr. Every test therefore starts from the
 * same two installed printers, one discoverable device and three paper entries. Rendering and
 * printing run off the test thread and report through events, so the queue tests wait on
 * onQueueDepletedEventHandler or UploaderHost.WaitFor.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using AppDataWrapperNS;
using Xunit;

public class Part002Tests
{
    // The engine stand-in's data: two installed printers, one network device, paper sources.
    const string EngineXml = @"<engine>
  <printer name='Plotter' driver='DJ T1300 PS' model='T1300' id='printerid:1' connection='2' sn='SN-1' fw='FW-1' url='http://127.0.0.1/plotter'
           alive='true' maxWidth='1118' outputBin='true' stacker='4' address='127.0.0.2'>
    <resolution quality='3' dpi='1200' />
    <margins sheet='true' units='3' left='5' top='5' right='5' bottom='17' />
    <source id='roll1' roll='true' units='3' minWidth='279' minLength='420' maxWidth='1118' maxLength='91000' marginIdx='2' left='5' top='5' right='5' bottom='5' />
    <medium number='1' type='Bond' width='36' loaded='true' ready='true' />
    <medium number='2' type='Photo' width='24' loaded='true' ready='false' />
  </printer>
  <printer name='Office' driver='Office PCL' model='Office' id='printerid:2' smallFormat='true' />
  <device name='DesignJet Z' address='127.0.0.9' host='dj-z.example' sn='SN-9' fw='FW-9' id='printerid:9' connection='3' upd='true'
          url='http://127.0.0.9/' alive='true' stacker='1' />
  <paper model='' type='ROLL' standard='ISO' size='A1 roll' number='0' width='594' units='3' />
  <paper model='' type='ROLL' standard='ANSI' size='36 inch roll' number='0' width='914.4' units='3' />
  <paper model='T1300' type='SHEET' standard='ISO' size='A4' paperType='Bond' number='3' width='210' height='297' units='3' />
</engine>";

    /// <summary>
    /// Reset comes before the file is written, so printers or state from an earlier test do not
    /// carry over into this one.
    /// </summary>
    static PrinterMgr Engine()
    {
        HPIP.Engine.Reset();
        Directory.CreateDirectory(HPIP.Engine.Folder);
        File.WriteAllText(HPIP.Engine.FileName, EngineXml);
        PrinterMgr mgr = new PrinterMgr();
        Assert.True(mgr.Init());
        return mgr;
    }

    [Fact]
    public void PrinterList_RefreshAddEraseAndSaveTheUsersList()
    {
        PrinterMgr mgr = Engine();
        List<string> added = new List<string>();
        // Collects the names passed to the added event; the refused duplicate below must not add a
        // second entry.
        mgr.onNewPrinterAddedEventHandler += added.Add;
        Assert.True(mgr.RefreshPrinterList());
        Assert.Equal(2, mgr.GetNumAvailablePrinters());
        Assert.Equal("Office", mgr.GetPrinterFromPos(1));
        Assert.Equal("DJ T1300 PS", mgr.GetPrinterDriverNameFromPos(0));

        // The first add succeeds. The same name again is refused, because the engine's addPrinter
        // returns false for a name it already lists.
        Assert.True(mgr.AddNewPrinter("Mine", "DesignJet Z", "printerid:7", 3, "SN-7", "127.0.0.7", true));
        Assert.False(mgr.AddNewPrinter("Mine", "DesignJet Z", "printerid:7", 3, "SN-7", "127.0.0.7", true));
        Assert.Equal(new[] { "Mine" }, added);
        // Refresh reloads only the installed printers and puts them first, so the user's printer
        // keeps its place after them at position 2.
        Assert.True(mgr.RefreshPrinterList());
        Assert.Equal("Mine", mgr.GetPrinterFromPos(2));
        mgr.SaveListOfUserPrinters();

        // A new engine reads the saved list back; only an erasable printer can be erased.
        PrinterMgr again = new PrinterMgr();
        HPIPEngineLibW_CSharp_Wrapper.HPIPEngineLibW_initWithLog();
        again.Init();
        // The two installed printers plus the one user printer read back from the saved file give
        // 3.
        Assert.Equal(3, again.GetNumAvailablePrinters());
        // Plotter has no erasable flag, so it stays. Mine was added with erasable true and goes,
        // leaving 2.
        again.ErasePrinter("Plotter");
        again.ErasePrinter("Mine");
        Assert.Equal(2, again.GetNumAvailablePrinters());
    }

    [Fact]
    public void PrinterStatusAndCapabilities_ComeFromTheEngine()
    {
        PrinterMgr mgr = Engine();
        // Firmware and serial number are looked up by printer name, but the URL and alive state
        // are looked up by printer id.
        PompeiusWrapper pompeius = mgr.GetPompeius();
        Assert.Equal("FW-1", pompeius.GetPrinterFWVersion("Plotter"));
        Assert.Equal("SN-1", pompeius.GetPrinterSerialNumber("Plotter"));
        Assert.Equal("http://127.0.0.1/plotter", pompeius.GetPrinterURL("printerid:1"));
        Assert.True(pompeius.QueryAliveStatus("printerid:1"));
        // Office has no alive attribute, so it reads as not alive.
        Assert.False(pompeius.QueryAliveStatus("printerid:2"));

        List<MediumProperties> mediums = new List<MediumProperties>();
        // The count is the number of medium entries, which is two for Plotter, and -1 for a
        // printer the engine does not know.
        Assert.Equal(2, pompeius.QueryMedium("Plotter", mediums));
        Assert.Equal("Photo", mediums[1].PaperType);
        Assert.False(mediums[1].IsReady);
        Assert.Equal(0, pompeius.QueryMediumSheets("Plotter", new List<MediumProperties>()));
        Assert.Equal(-1, pompeius.QueryMedium("Nobody", new List<MediumProperties>()));

        // The state is passed by ref: a printer without stacker leaves the caller's value.
        Enum state = OutputBinStateW.OutputBinEmpty;
        // Plotter has a stacker attribute, so the call returns 0 and writes the state. Office has
        // none, so it returns -1 and the value passed in comes back unchanged.
        Assert.Equal(0, pompeius.GetStackerState("Plotter", ref state));
        Assert.Equal(OutputBinStateW.Full, state);
        state = OutputBinStateW.OutputBinEmpty;
        Assert.Equal(-1, pompeius.GetStackerState("Office", ref state));
        Assert.Equal(OutputBinStateW.OutputBinEmpty, state);

        Printer printer = new PrinterImpl("Plotter", mgr);
        Assert.Equal("T1300", printer.GetModelName());
        Assert.Equal("printerid:1", printer.GetPrinterID());
        Assert.True(printer.IsPrinterAlive());
        Assert.True(printer.IsNetworkPrinter());
        Assert.False(printer.IsSmallFormatPrinter());
        // Small format comes from the smallFormat attribute, which only Office has.
        Assert.True(new PrinterImpl("Office", mgr).IsSmallFormatPrinter());
        Assert.Equal(1118, printer.GetMaxWidth());
        // Only a quality with a resolution entry yields its dpi. FAST has none, so the result is
        // 0.
        Assert.Equal(1200u, printer.GetResolutionForQuality(EQualityW.BEST_EXTRA));
        Assert.Equal(0u, printer.GetResolutionForQuality(EQualityW.FAST));
        // The sheet margins give a bottom of 17. Plotter has no roll margins, so every side of
        // those reads 0.
        Assert.Equal(17, printer.GetWPrinterMargins(true).bottom);
        Assert.Equal(0, printer.GetWPrinterMargins(false).bottom);
        WMediaSource roll = printer.GetWMediaSources()[0];
        Assert.True(roll.isRoll);
        // The source's maxLength becomes the height of its maxExtent.
        Assert.Equal(91000, roll.maxExtent.height);
        Assert.Equal(WPaperLengthUnits.MM, roll.margins.units);
        Assert.True(printer.GetOutputBinSupport());

        // A printer from a manager without engine knows only its name.
        Assert.Null(new PrinterImpl("Plotter", new EmptyPrinterMgr()).GetModelName());
    }

    [Fact]
    public void Discovery_FindsByAddressHostAndAllThenCommits()
    {
        PrinterMgr mgr = Engine();
        PrinterDiscovererWrapper discoverer = new PrinterDiscovererWrapper(mgr);
        List<uint> progress = new List<uint>();
        discoverer.onProgressEventHandler += (cur, range) => progress.Add(cur);
        Assert.True(discoverer.IsAvailable());

        Assert.False(discoverer.SearchByIP("127.0.0.3"));
        Assert.Empty(discoverer.GetList());
        // The host name matches even though its case differs from the data's dj-z.example.
        Assert.True(discoverer.SearchByHostName("DJ-Z.example"));
        Assert.True(discoverer.GeneralSearch());
        Assert.True(discoverer.SearchByIP("127.0.0.9"));
        // Each of the four searches, the failed one included, reports progress once with a current
        // value of 1.
        Assert.Equal(new uint[] { 1, 1, 1, 1 }, progress);
        DriverlessPrinter found = discoverer.GetList()[0];
        Assert.Equal("dj-z.example", found.HostName);
        Assert.True(found.IsUPDPCL6Printer);

        // Commit puts it in the printer list and has the status library watch it.
        Assert.True(discoverer.Commit(found));
        // Position 2 is the first place after the two installed printers.
        Assert.Equal("DesignJet Z", mgr.GetPrinterFromPos(2));
        Assert.Equal("FW-9", mgr.GetPompeius().GetPrinterFWVersion("DesignJet Z"));
        Assert.True(mgr.GetPompeius().QueryAliveStatus("printerid:9"));
        // A second commit of the same device fails, because the printer list already has that
        // name.
        Assert.False(discoverer.Commit(found));
    }

    [Fact]
    public void PaperSources_OfAModelAndTheStandardRolls()
    {
        PompeiusWrapper pompeius = Engine().GetPompeius();
        // An empty model selects the entries whose model attribute is empty, which are both rolls,
        // in the order the data lists them. T1300 selects its one sheet entry.
        List<WPaperSource> rolls = new PaperSourceRepositoryWrapper("").GetPaperSourceList();
        Assert.Equal(new[] { "A1 roll", "36 inch roll" }, rolls.ConvertAll(r => r.SizeName));
        Assert.Equal("ROLL", rolls[0].MediaSourceType);
        Assert.Equal(WPaperLengthUnits.MM, rolls[0].Units);
        WPaperSource sheet = new PaperSourceRepositoryWrapper("T1300").GetPaperSourceList()[0];
        Assert.Equal("SHEET", sheet.MediaSourceType);
        Assert.Equal(297, sheet.Height);
        Assert.Equal(3, sheet.MediaSourceNumber);

        MediumProperties medium = new MediumProperties();
        // A request of 35.9 inches is taken as the 914.4 mm roll, and the medium gets that roll's
        // width: 914.4 / 25.4 = 36 inches. No roll width matches 30 inches (the A1 roll is about
        // 23.4), so that call fails.
        Assert.True(pompeius.IsRollStandard(35.9f, medium));
        Assert.Equal(36, medium.WidthInch, 3);
        Assert.False(pompeius.IsRollStandard(30f, new MediumProperties()));
    }

    /// <summary>
    /// Writes a minimal PDF to job&lt;pages&gt;.pdf in the temp folder, so Pdf(2) gives job2.pdf.
    /// The file holds one Pages object and the given number of Page objects. Its MediaBox of 595.28
    /// by 841.89 points is A4: 595.28 × 25.4 / 72 = 210 mm, the page width asserted after
    /// rendering.
    /// </summary>
    static string Pdf(int pages)
    {
        string path = Path.Combine(Path.GetTempPath(), "job" + pages + ".pdf");
        string text = "%PDF-1.4\n1 0 obj << /Type /Pages /Count " + pages + " /MediaBox [0 0 595.28 841.89] >> endobj\n";
        for (int i = 0; i < pages; i++)
            text += (i + 2) + " 0 obj << /Type /Page /Parent 1 0 R >> endobj\n";
        File.WriteAllText(path, text + "%%EOF\n");
        return path;
    }

    [Fact]
    public void RenderThenPrint_RaisesTheEventsAndSpoolsTheJob()
    {
        Engine();
        string file = Pdf(2);
        List<string> events = new List<string>();
        WrapperJob rendered = null;
        bool? printed = null;
        // The queue sets depleted when it runs empty, which is how the test knows a render or
        // print has finished; 20 seconds is the limit for each wait.
        using (ManualResetEvent depleted = new ManualResetEvent(false))
        using (AppDataWrapper appData = new AppDataWrapper())
        {
            IAppDataEvents appEvents = appData;
            appEvents.onStartRenderEventHandler += (id, name, cur, range, queue) => events.Add("render " + id + " " + Path.GetFileName(name));
            appEvents.onProgressEventHandler += (id, name, cur, range, queue) => events.Add("progress " + cur + "/" + range);
            appEvents.endRenderEventHandler += job => rendered = job;
            appEvents.onStartPrintEventHandler += (id, name, cur, range, queue) => events.Add("print " + id);
            appEvents.endPrintingEventHandler += (job, ok) => printed = ok;
            appEvents.onQueueDepletedEventHandler += () => depleted.Set();

            Assert.True(appData.IsReady());
            Assert.True(appData.SendRenderJob(file, 41));
            Assert.True(depleted.WaitOne(20000));
            // The job gives one start event, then one progress event per page, counting up to the
            // page count.
            Assert.Equal(new[] { "render 41 job2.pdf", "progress 1/2", "progress 2/2" }, events);
            Assert.Equal(41, rendered.JobID);
            Assert.Equal(WrapperJob.JobType.Client_Job_Type_PDF, rendered.Type);
            Assert.Equal(2, rendered.PageList.Count);
            Assert.Equal(210, rendered.PageList[1].Size.cx, 0);
            Assert.Equal("Page 2", rendered.PageList[1].Title);
            Assert.True(File.Exists(rendered.PageList[0].ThumbPath));

            events.Clear();
            // Reset so the wait below is for the print job, not for the render that already set
            // the event.
            depleted.Reset();
            rendered.PageList[1].Copies = 3;
            rendered.PageList[1].Quality = EQualityW.BEST;
            // The two empty paper types leave the two empty slots in the ticket's paper line,
            // which therefore reads Sheet/portrait///A4.
            PaperOptions paper = new PaperOptions { Source = "Sheet", Portrait = true, PaperType = "", PaperTypeRasterLib = "", Size = "A4" };
            Assert.True(appData.SendPrintJob(rendered, "Plotter", true, rendered.PageList, paper, RollSelectionW.Roll1, false));
            Assert.True(depleted.WaitOne(20000));
            paper.Dispose();
            Assert.True(printed);
            Assert.Equal(new[] { "print 41", "progress 1/2", "progress 2/2" }, events);
            string spool = Path.Combine(HPIP.Engine.Folder, "spool", "Plotter", "41_job2.pdf");
            Assert.Equal(File.ReadAllBytes(file), File.ReadAllBytes(spool));
            string ticket = File.ReadAllText(spool + ".ticket");
            Assert.Contains("paper=Sheet/portrait///A4", ticket);
            // Page 2 was set to BEST with 3 copies, and the ticket records that quality as the
            // value of eq_good.
            Assert.Contains("page=2 copies=3 quality=" + (int)EQualityW.eq_good, ticket);
        }
    }

    [Fact]
    public void PrintErrors_AndCancelledTasks()
    {
        Engine();
        List<string> events = new List<string>();
        List<WrapperJob> rendered = new List<WrapperJob>();
        using (ManualResetEvent depleted = new ManualResetEvent(false))
        using (AppDataWrapper appData = new AppDataWrapper())
        {
            // endRender fires only for jobs that rendered, so rendered counts successes while
            // events collects errors and print results.
            appData.endRenderEventHandler += job => rendered.Add(job);
            appData.onJobErrorEventHandler += (job, isItPrintingError) => events.Add("error " + job.JobID + " " + isItPrintingError);
            appData.endPrintingEventHandler += (job, ok) => events.Add("printed " + ok);
            appData.onQueueDepletedEventHandler += () => depleted.Set();

            // A missing file is a render error; an unknown printer a printing error.
            // The queue may run dry between the two, so the test waits for the jobs themselves.
            appData.SendRenderJob(Path.Combine(Path.GetTempPath(), "none.pdf"), 1);
            appData.SendRenderJob(Pdf(1), 2);
            // Waits until job 2 has rendered and job 1 has reported its render error.
            UploaderHost.WaitFor(() => rendered.Count == 1 && events.Count == 1);
            // Printing to a printer the engine does not know gives a printing error and then an
            // end-of-print event with false.
            appData.SendPrintJob(rendered[0], "Nobody", false, rendered[0].PageList, null, RollSelectionW.UnspecifiedRoll, false);
            UploaderHost.WaitFor(() => events.Count == 3);
            Assert.Equal(new[] { "error 1 False", "error 2 True", "printed False" }, events);
            Thread.Sleep(500);

            // A job the engine did not render cannot be printed.
            Assert.False(appData.SendPrintJob(null, "Plotter", false, new List<PageWrapper>(), null, RollSelectionW.UnspecifiedRoll, false));

            // Cancelling drops what is queued behind the running task.
            depleted.Reset();
            // Ten 40-page renders queue up with IDs 10 to 19. Cancelling right after sending drops
            // those not yet started, so fewer than ten finish.
            rendered.Clear();
            string big = Pdf(40);
            for (int i = 10; i < 20; i++)
                appData.SendRenderJob(big, i);
            appData.CancelPendingTasks();
            Assert.True(depleted.WaitOne(20000));
            Assert.True(rendered.Count < 10);
        }
    }
}
