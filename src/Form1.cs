/*
 * Runs as a small status window that is driven entirely by command-line switches. It connects to
 * the accounting service through the GoApi client and exports data to tab-separated text files.
 * The constructor parses the switches into fields, Form1_Load positions the window, and
 * Form1_Shown starts Importer once the window is visible. Importer writes one main file, holding
 * either monthly trial balances or reference lists plus account transactions depending on Modus.
 * It can then write a customer/supplier ledger file and a time-transaction file. After Importer
 * runs, Application.Exit closes the program whether the export succeeded or failed.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.IO;
using System.Net.Http;

using GoApi;
using GoApi.Core;
using GoApi.Dimension;
using GoApi.Party;
using GoApi.Products;
using GoApi.Projects;
using GoApi.Reporting.AccountTransactions;
using GoApi.Reporting.Ledger;
using GoApi.Reporting.TimeTransactions;
using GoApi.Reporting.TrialBalance;

namespace PowerOfficeImport
{
    public partial class Form1 : Form
    {
        private const string applicationKey = "YOUR_APPLICATION_KEY";

        /// <summary>
        /// Sent together with applicationKey when the GoApi client is created; set by /CLI:.
        /// </summary>
        private string clientKey = "";
        /// <summary>
        /// Main output file, deleted at start and then rewritten; an empty name makes the
        /// StreamWriter constructor throw, which ends in the error message box.
        /// </summary>
        private string Filnavn = "";
        /// <summary>
        /// File of account codes, one per line, read only in TRANS modes and merged with the
        /// accounts found in the trial balance.
        /// </summary>
        private string FilnavnKto = "";
        private string FilnavnAlder = "";
        private string FilnavnTimer = "";

        /// <summary>
        /// -1 means no position was passed; Form1_Load only moves the window when both coordinates
        /// are positive.
        /// </summary>
        private int XPos = -1;
        private int YPos = -1;

        /// <summary>
        /// Year and first/last month of the export; they stay 0 when absent, which makes any
        /// DateTime built from them throw inside Importer's try block.
        /// </summary>
        private int Aar;
        private int PerFra;
        private int PerTil;
        /// <summary>
        /// Counts every argument, recognized or not; Form1_Shown refuses to import with fewer than
        /// four.
        /// </summary>
        private int ParamCount;

        /// <summary>
        /// Set by bare /IMPALDER and /IMPTIMER switches; each extra file is written only when its
        /// flag and its file name are both set.
        /// </summary>
        private bool ImpAlder = false;
        private bool ImpTimer = false;

        /// <summary>
        /// "" or "TOT" writes trial balances; any value containing "TRANS" writes reference lists
        /// and transactions, and TRANSRES and TRANSIB also use MinRes as a text threshold on
        /// account codes.
        /// </summary>
        private string Modus = "";
        private string MinRes = "";

        public Form1(string[] args)
        {
            ParamCount = args.Length;

            // Each switch is matched by case-insensitive prefix, and its value is the rest of the
            // argument in its original case; a repeated switch keeps the last value. int.Parse
            // throws on a non-numeric value before the window exists.
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i].ToUpper().StartsWith("/CLI:"))
                {
                    clientKey = args[i].Substring(5);
                }

                if (args[i].ToUpper().StartsWith("/AAR:"))
                {
                    Aar = int.Parse(args[i].Substring(5));
                }

                if (args[i].ToUpper().StartsWith("/PERFRA:"))
                {
                    PerFra = int.Parse(args[i].Substring(8));
                }
                if (args[i].ToUpper().StartsWith("/PERTIL:"))
                {
                    PerTil = int.Parse(args[i].Substring(8));
                }

                // Does not also catch /FILKTO:, /FILALDER: or /FILTIMER:, since those have a
                // letter where this prefix needs the colon.
                if (args[i].ToUpper().StartsWith("/FIL:"))
                {
                    Filnavn = args[i].Substring(5);
                }

                if (args[i].ToUpper().StartsWith("/FILKTO:"))
                {
                    FilnavnKto = args[i].Substring(8);
                }

                if (args[i].ToUpper().StartsWith("/FILALDER:"))
                {
                    FilnavnAlder = args[i].Substring(10);
                }
                // No colon or value: any argument starting with this text sets the flag.
                if (args[i].ToUpper().StartsWith("/IMPALDER"))
                {
                    ImpAlder = true;
                }

                if (args[i].ToUpper().StartsWith("/FILTIMER:"))
                {
                    FilnavnTimer = args[i].Substring(10);
                }
                if (args[i].ToUpper().StartsWith("/IMPTIMER"))
                {
                    ImpTimer = true;
                }

                if (args[i].ToUpper().StartsWith("/MODUS:"))
                {
                    Modus = args[i].Substring(7);
                }

                if (args[i].ToUpper().StartsWith("/MINRES:"))
                {
                    MinRes = args[i].Substring(8);
                }

                if (args[i].ToUpper().StartsWith("/X:"))
                {
                    XPos = int.Parse(args[i].Substring(3));
                }

                if (args[i].ToUpper().StartsWith("/Y:"))
                {
                    YPos = int.Parse(args[i].Substring(3));
                }

            }

            InitializeComponent();
        }

        private void Form1_Load(object sender, EventArgs e)
        {
            // Shifts the window left 60 and up 30 from the given point; e.g. /X:300 /Y:200 puts
            // the top-left corner at (240, 170).
            if (XPos > 0 && YPos > 0)
            {
                Location = new Point(XPos - 60, YPos - 30);
            }
        }

        private async void Form1_Shown(object sender, EventArgs e)
        {
            // Most of the import runs synchronously on the UI thread, so the label only repaints
            // through explicit Refresh calls like this one.
            label1.Refresh();

            // With too few arguments the window just shows a notice and stays open; no export and
            // no exit happen.
            if (ParamCount < 4)
            {
                label1.Text = "Programmet benyttes av Lanvevio Controller " + Environment.NewLine + "og kan ikke startes separat";                
                return;
            }

            await Importer();
        }

        private async Task<bool> Importer()
        {
            Cursor.Current = Cursors.WaitCursor;

            // Clears any previous output first; a deletion error is swallowed.
            if (Filnavn != "")
            {
                try
                {
                    File.Delete(Filnavn);
                }
                catch { }
            }

            try
            {
                // One client, with tokens kept only in memory for this run, serves every query
                // below.
                var goApiClient = await GoApi.Go.CreateAsync(new AuthorizationSettings
                {
                    ApplicationKey = applicationKey,
                    ClientKey = clientKey,
                    TokenStore = new BasicInMemoryTokenStore(),
                    EndPointHost = GoApi.Core.Global.Settings.EndPointMode.Production
                });

                using StreamWriter filSaldo = new StreamWriter(Filnavn);

                // One block of rows per month; each row holds period, account code, name, balance
                // and budget.
                if (Modus == "" || Modus == "TOT")
                {
                    for (int iPer = PerFra; iPer <= PerTil; iPer++)
                    {
                        // Progress is only shown when more than one month is read.
                        if (PerFra != PerTil)
                        {
                            label1.Text = "PowerOffice: Leser:" + iPer.ToString();
                            label1.Refresh();
                        }

                        // The balance is taken as of the month's last day; e.g. Aar 2024, period 2
                        // gives 29 February 2024.
                        var datePeriode = new DateTime(Aar, iPer, DateTime.DaysInMonth(Aar, iPer));

                        foreach (var record in goApiClient.Reporting.TrialBalance.Get(datePeriode))
                        {
                            filSaldo.WriteLine(iPer.ToString() + "\t" + record.AccountCode.ToString() + "\t" + record.AccountName + "\t" + record.Balance.ToString() + "\t" + record.Budget.ToString());
                        }
                    }
                }
                else if (Modus.Contains("TRANS"))
                {
                    var dateFra = new DateTime(Aar, PerFra, 1);
                    var dateTil = new DateTime(Aar, PerTil, DateTime.DaysInMonth(Aar, PerTil));

                    // Each list is preceded by a #-header line so the sections in the file can be
                    // told apart.
                    filSaldo.WriteLine("#AVDELINGER");
                    foreach (var posterAv in goApiClient.Department.Get())
                        filSaldo.WriteLine(posterAv.Code + "\t" + posterAv.Name + "\t" + posterAv.IsActive.ToString());
                    
                    filSaldo.WriteLine("#PROSJEKT");
                    foreach (var posterProsj in goApiClient.Project.Get())
                        filSaldo.WriteLine(posterProsj.Code + "\t" + posterProsj.Name + "\t" + posterProsj.Status.ToString());

                    filSaldo.WriteLine("#PRODUKT");
                    foreach (var posterProd in goApiClient.Product.Get())
                        filSaldo.WriteLine(posterProd.Code + "\t" + posterProd.Name + "\t" + posterProd.IsActive.ToString());

                    filSaldo.WriteLine("#DIMNAVN");
                    foreach (var posterDNavn in goApiClient.CustomDimensionDefinitions.Get())
                        filSaldo.WriteLine(posterDNavn.Ordinal.ToString() + "\t" + posterDNavn.Name + "\t" + posterDNavn.IsActive.ToString());

                    filSaldo.WriteLine("#DIMVERDIER");
                    foreach (var posterDVerd in goApiClient.CustomDimensionValues.Get())
                        filSaldo.WriteLine(posterDVerd.Code + "\t" + posterDVerd.Name + "\t" + posterDVerd.IsActive.ToString());
                    
                    // Codes from the file come first; trial-balance accounts at dateTil are
                    // appended only when not already in the list.
                    List<String> kodeListe = new List<String>(File.ReadAllLines(FilnavnKto));

                    var trialBalanceQuery = goApiClient.Reporting.TrialBalance.Get(dateTil);

                    filSaldo.WriteLine("#KONTOER");
                    foreach (var posterKonto in trialBalanceQuery)
                    {
                        if(!kodeListe.Contains(posterKonto.AccountCode.ToString()))
                            kodeListe.Add(posterKonto.AccountCode.ToString());

                        filSaldo.WriteLine(posterKonto.AccountCode.ToString() + "\t" + posterKonto.AccountName);
                    }

                    // Default string sort, so codes order as text: "1920" comes before "300".
                    kodeListe.Sort();

                    filSaldo.WriteLine("#TRANSER");
                    foreach (var kodeKto in kodeListe)
                    {
                        int iKto;

                        // Lines that are not integers, such as blanks, are skipped; parsing also
                        // turns "0100" into 100 for the query and the output.
                        if(int.TryParse(kodeKto, out iKto))
                        {
                            label1.Text = "PowerOffice: Leser:" + iKto.ToString();
                            label1.Refresh();

                            // MinRes is compared as text, not as a number: with MinRes "3000",
                            // TRANSRES exports 4000 but skips 1500 and also 10000.
                            if (Modus != "TRANSRES" || string.Compare(iKto.ToString(), MinRes) >= 0)
                            {
                                // In TRANSIB, accounts below MinRes are read from
                                // DateTime.MinValue, so their rows cover all history up to
                                // dateTil; other accounts start at dateFra.
                                var dateFraKto = (Modus == "TRANSIB" && string.Compare(iKto.ToString(), MinRes) < 0) ? DateTime.MinValue : dateFra;
                                var txnQuery = goApiClient.Reporting.AccountTransactions.Get(iKto, dateFraKto, dateTil);

                                foreach (var record in txnQuery)
                                {
                                    // Row: account, year, month, day, amount, then department,
                                    // project, product and three dimension codes.
                                    filSaldo.WriteLine(iKto.ToString() + "\t" + record.Date.Year.ToString() + "\t" + record.Date.Month.ToString() + "\t" + record.Date.Day.ToString() + "\t" +
                                        record.Amount.ToString() + "\t" + record.DepartmentCode + "\t" + record.ProjectCode + "\t" + record.ProductCode + "\t" + record.Dim1Code + "\t" + record.Dim2Code + "\t" + record.Dim3Code);
                                }
                            }
                        }
                    }
                }

                // Closed before the optional files are written; disposal at the end of the try
                // block then has nothing left to flush.
                filSaldo.Close();

                if (ImpAlder && FilnavnAlder != "")
                {
                    using StreamWriter filAlder = new StreamWriter(FilnavnAlder);

                    filAlder.WriteLine("#KUNDER");
                    foreach (var record in goApiClient.Customer.Get())
                    {
                        filAlder.WriteLine(record.Code.ToString() + "\t" + record.Name);
                    }
                    
                    filAlder.WriteLine("#LEVERANDORER");
                    foreach (var record in goApiClient.Supplier.Get())
                    {
                        filAlder.WriteLine(record.Code.ToString() + "\t" + record.Name);
                    }

                    // Statements start from a fixed early date so open items from every earlier
                    // year are included, ending at the last day of PerTil.
                    var dateFra = new DateTime(1990, 1, 1);
                    var dateTil = new DateTime(Aar, PerTil, DateTime.DaysInMonth(Aar, PerTil));
                    var queryAlder = goApiClient.Reporting.CustomerLedger.GetStatement(dateFra, dateTil);

                    filAlder.WriteLine("#KUNDETRANS");
                    foreach (var record in queryAlder)
                    {
                        // Dates are written with ToString(), so their format follows the current
                        // culture.
                        filAlder.WriteLine(record.Customer.Code.ToString() + "\t" + record.Amount.ToString() + "\t" + record.DueDate.ToString() + "\t" + record.PostingDate.ToString() + "\t" + record.MatchId.ToString());
                    }

                    var queryLev = goApiClient.Reporting.SupplierLedger.GetStatement(dateFra, dateTil);

                    filAlder.WriteLine("#LEVTRANS");
                    foreach (var record in queryLev)
                    {
                        filAlder.WriteLine(record.Supplier.Code.ToString() + "\t" + record.Amount.ToString() + "\t" + record.DueDate.ToString() + "\t" + record.PostingDate.ToString() + "\t" + record.MatchId.ToString());
                    }
                    
                    filAlder.Close();
                }

                if (ImpTimer && FilnavnTimer != "")
                {
                    using StreamWriter filTimer = new StreamWriter(FilnavnTimer);

                    var dateFra = new DateTime(Aar, PerFra, 1);
                    var dateTil = new DateTime(Aar, PerTil, DateTime.DaysInMonth(Aar, PerTil));
                    var queryTimer = goApiClient.Reporting.TimeTransactions.Get(dateFra, dateTil);

                    foreach(var postTid in queryTimer)
                    {
                        // A missing date leaves the three date columns empty instead of throwing.
                        var year = postTid.Date.HasValue ? postTid.Date.Value.Year.ToString() : "";
                        var month = postTid.Date.HasValue ? postTid.Date.Value.Month.ToString() : "";
                        var day = postTid.Date.HasValue ? postTid.Date.Value.Day.ToString() : "";

                        filTimer.WriteLine(postTid.DepartmentCode + "\t" + postTid.EmployeeCode.ToString() + "\t" + postTid.EmployeeName + "\t" + postTid.ProjectCode + "\t" + 
                            postTid.ProjectName + "\t" + postTid.ActivityCode + "\t" + postTid.ActivityName + "\t" + year + "\t" + month + "\t" + day + "\t" + postTid.Hours.ToString() +
                            "\t" + postTid.SubProjectCode + "\t" + postTid.SubProjectName);
                    }

                    filTimer.Close();
                }
            }
            catch (Exception ex)
            {
                // The cursor is restored before the modal box, which shows the message and, if
                // present, the full inner exception text.
                Cursor.Current = Cursors.Default;
                MessageBox.Show(ex.Message + Environment.NewLine + Environment.NewLine + ex.InnerException?.ToString());
            }

            // Reached after success or after the error box is closed, so the program ends once an
            // import has been attempted; the result is always true.
            Application.Exit();
            return true;
        }
    }
}
