/*
 * Runs the built PowerOfficeImport.exe under mono inside xvfb-run and checks the tab-separated
 * files it writes. GOAPI_DATA points the stub sign-in at the sample books. Each test passes the
 * program's switches and does one of two things. Either it lets the program finish within a minute
 * and reads the named file, or it gives it ten seconds and takes a process still running, which is
 * then killed, as the program waiting at a dialog. Files go to a temporary directory made for each
 * test instance and deleted in Dispose.
 */
using System.Diagnostics;
using Xunit;

namespace PowerOfficeImport.Tests
{
    /// <summary>
    /// Starts the program as the controller does, on the sample books of client "demo" (year 2025),
    /// and reads the files it writes.
    /// </summary>
    public class ExportTests : IDisposable
    {
        /// <summary>
        /// Five levels up from the test output folder
        /// (tests/PowerOfficeImport.Tests/bin/Debug/&lt;framework&gt;/) is the repository root,
        /// which holds both the program's build output and the stub data folder.
        /// </summary>
        private static readonly string Root = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../../../.."));
        /// <summary>
        /// xUnit makes a new instance for each test, so each test gets its own empty directory.
        /// </summary>
        private readonly string dir = Directory.CreateTempSubdirectory().FullName;

        public void Dispose() => Directory.Delete(dir, true);

        private string F(string name) => Path.Combine(dir, name);

        private Process Start(params string[] args)
        {
            // The -a switch makes xvfb-run pick a free virtual display, so the program can open
            // its windows without a screen; ArgumentList passes each path as one argument even if
            // it contains spaces.
            var start = new ProcessStartInfo("xvfb-run");
            foreach (var arg in new[] { "-a", "mono", Path.Combine(Root, "src/bin/Debug/net48/PowerOfficeImport.exe") }.Concat(args))
                start.ArgumentList.Add(arg);
            start.Environment["GOAPI_DATA"] = Path.Combine(Root, "stubs/GoApi/data");
            return Process.Start(start)!;
        }

        /// <summary>Runs the program for at most the given time, ends it if it is still open, and tells whether it exited.</summary>
        private bool Run(int milliseconds, params string[] args)
        {
            using var program = Start(args);
            var exited = program.WaitForExit(milliseconds);
            // Kill(true) ends the whole process tree, since mono and the virtual X server run as
            // children of xvfb-run and would otherwise outlive it.
            if (!exited)
                program.Kill(true);
            return exited;
        }

        private string[] Export(string file, params string[] args)
        {
            Assert.True(Run(60000, args), "the program did not exit");
            return File.ReadAllLines(F(file));
        }

        /// <summary>
        /// Gives the rows after the exact header, up to the next line starting with '#'; for
        /// example, lines #A, x, #B, y with header #A give [x], and a missing header gives an empty
        /// array.
        /// </summary>
        private static string[] Section(string[] lines, string header) =>
            lines.SkipWhile(l => l != header).Skip(1).TakeWhile(l => !l.StartsWith("#")).ToArray();

        private static string[] Column(string[] rows, int index) => rows.Select(r => r.Split('\t')[index]).ToArray();

        [Fact]
        public void TrialBalanceHasARowPerAccountForEachMonth()
        {
            var rows = Export("saldo.txt", "/CLI:demo", "/AAR:2025", "/PERFRA:1", "/PERTIL:2", "/FIL:" + F("saldo.txt"));

            // Twelve rows are the demo chart's six accounts for each of the two months; each row
            // holds month, account, name, balance and budget.
            Assert.Equal(12, rows.Length);
            Assert.Contains("1\t1920\tBank\t75000\t0", rows);
            Assert.Contains("2\t1920\tBank\t63000\t0", rows);
            Assert.Contains("2\t3000\tSalgsinntekt\t-43750\t-300000", rows);

            // A month past 12 stops at the error box, with the months before it kept in the file.
            Assert.False(Run(10000, "/CLI:demo", "/AAR:2025", "/PERFRA:1", "/PERTIL:13", "/FIL:" + F("feil.txt")), "the program exited");
            Assert.Equal(72, File.ReadAllLines(F("feil.txt")).Length);
        }

        [Fact]
        public void TransactionExportWritesTheSectionsAndThePeriodsTransactions()
        {
            // The file holds a valid code, a blank line and a non-numeric line, and the export
            // must still finish.
            File.WriteAllLines(F("kto.txt"), new[] { "3000", "", "ikke et tall" });
            var lines = Export("trans.txt", "/CLI:demo", "/AAR:2025", "/PERFRA:2", "/PERTIL:3", "/FIL:" + F("trans.txt"), "/MODUS:TRANS", "/FILKTO:" + F("kto.txt"));

            Assert.Equal(new[] { "#AVDELINGER", "#PROSJEKT", "#PRODUKT", "#DIMNAVN", "#DIMVERDIER", "#KONTOER", "#TRANSER" }, lines.Where(l => l.StartsWith("#")));
            Assert.Equal(new[] { "P100\tNettbutikk\tActive", "P200\tLagerflytting\tClosed" }, Section(lines, "#PROSJEKT"));
            Assert.Equal(6, Section(lines, "#KONTOER").Length);
            var transer = Section(lines, "#TRANSER");
            // Eight postings fall in February and March, ordered by account; the account file
            // naming only 3000 does not limit these rows to it.
            Assert.Equal(new[] { "1500", "1920", "1920", "2400", "2400", "3000", "4000", "6300" }, Column(transer, 0));
            // After account, year, month, day and amount come six code fields; the last one is
            // empty here.
            Assert.Contains("3000\t2025\t2\t20\t-18750\t10\tP100\t1002\tS\tWEB\t", transer);
        }

        [Fact]
        public void MinResRulesPickTheAccountsAndTheirStartDates()
        {
            File.WriteAllLines(F("kto.txt"), new[] { "3000" });
            var res = Section(Export("res.txt", "/CLI:demo", "/AAR:2025", "/PERFRA:2", "/PERTIL:3", "/FIL:" + F("res.txt"), "/MODUS:TRANSRES", "/MINRES:3000", "/FILKTO:" + F("kto.txt")), "#TRANSER");
            // With MINRES 3000, only accounts from 3000 up appear, so 1500, 1920 and 2400 are left
            // out.
            Assert.Equal(new[] { "3000", "4000", "6300" }, Column(res, 0));

            var ib = Section(Export("ib.txt", "/CLI:demo", "/AAR:2025", "/PERFRA:2", "/PERTIL:3", "/FIL:" + F("ib.txt"), "/MODUS:TRANSIB", "/MINRES:3000", "/FILKTO:" + F("kto.txt")), "#TRANSER");
            // In TRANSIB mode, accounts below 3000 reach back before PERFRA: 1920 has a row dated
            // the last day of 2024 and 1500 keeps its January posting, while 3000 gets no January
            // rows.
            Assert.Contains("1920\t2024\t12\t31\t50000\t\t\t\t\t\t", ib);
            Assert.Contains("1500\t2025\t1\t10\t25000\t\t\t\t\t\t", ib);
            Assert.DoesNotContain(ib, r => r.StartsWith("3000\t2025\t1\t"));
        }

        [Fact]
        public void LedgerExportWritesPartiesAndStatementsUpToPerTil()
        {
            // /FIL names saldo.txt, but the ledger export goes to the /FILALDER file, and that
            // file is the one read.
            var lines = Export("alder.txt", "/CLI:demo", "/AAR:2025", "/PERFRA:2", "/PERTIL:2", "/FIL:" + F("saldo.txt"), "/IMPALDER", "/FILALDER:" + F("alder.txt"));

            Assert.Equal(new[] { "#KUNDER", "#LEVERANDORER", "#KUNDETRANS", "#LEVTRANS" }, lines.Where(l => l.StartsWith("#")));
            // The å in the second name only matches if the file reads back as UTF-8, which
            // ReadAllLines assumes when there is no byte order mark.
            Assert.Equal(new[] { "20001\tKontorrekvisita AS", "20002\tGårdeier Berg AS" }, Section(lines, "#LEVERANDORER"));
            Assert.Equal(new[] { "10001", "10001", "10002" }, Column(Section(lines, "#KUNDETRANS"), 0));
            Assert.Equal(new[] { "20001", "20002" }, Column(Section(lines, "#LEVTRANS"), 0));
        }

        [Fact]
        public void HoursExportWritesThirteenColumnsAndEmptyDatesForUndatedEntries()
        {
            var rows = Export("timer.txt", "/CLI:demo", "/AAR:2025", "/PERFRA:1", "/PERTIL:2", "/FIL:" + F("saldo.txt"), "/IMPTIMER", "/FILTIMER:" + F("timer.txt"))
                .Select(r => r.Split('\t')).ToArray();

            // Three rows: the last one is the undated entry, which the time report returns
            // whatever the period.
            Assert.Equal(3, rows.Length);
            Assert.All(rows, r => Assert.Equal(13, r.Length));
            Assert.Equal(new[] { "10", "101", "Kari Nordmann", "P100", "Nettbutikk", "UTV", "Utvikling", "2025", "1", "13" }, rows[0].Take(10));
            // Fields 7 to 9 (year, month, day) are empty for the undated entry, yet the row still
            // has all 13 fields.
            Assert.Equal(new[] { "", "", "" }, rows[2][7..10]);
        }

        [Fact]
        public void FewerThanFourArgumentsLeaveTheNoticeOpenAndWriteNothing()
        {
            // Without /PERFRA and /PERTIL, the program shows a notice and stays open until Run
            // kills it after ten seconds.
            Assert.False(Run(10000, "/CLI:demo", "/AAR:2025", "/FIL:" + F("saldo.txt")), "the program exited");
            Assert.False(File.Exists(F("saldo.txt")));
        }

        [Fact]
        public void UnknownClientKeyRemovesTheOldFileAndWaitsAtTheErrorBox()
        {
            File.WriteAllText(F("saldo.txt"), "old export");
            // The stub refuses 'ukjent' because no ukjent.json exists, and the program must
            // already have deleted the stale export when it stops at its error box.
            Assert.False(Run(10000, "/CLI:ukjent", "/AAR:2025", "/PERFRA:1", "/PERTIL:1", "/FIL:" + F("saldo.txt")), "the program exited");
            Assert.False(File.Exists(F("saldo.txt")));
        }
    }
}
