// Stand-in for the PowerOffice Go SDK and server: the reports that PowerOfficeImport reads,
// computed from the client's books.
using System;
using System.Collections.Generic;
using System.Linq;
using GoApi.Party;
using GoApi.Reporting.AccountTransactions;
using GoApi.Reporting.Ledger;
using GoApi.Reporting.TimeTransactions;
using GoApi.Reporting.TrialBalance;

namespace GoApi
{
    public class ReportingService
    {
        internal ReportingService(Books books)
        {
            TrialBalance = new TrialBalanceService(books.Accounts);
            AccountTransactions = new AccountTransactionsService(books.Accounts);
            CustomerLedger = new LedgerService<CustomerLedgerEntry>(books.CustomerLedger);
            SupplierLedger = new LedgerService<SupplierLedgerEntry>(books.SupplierLedger);
            TimeTransactions = new TimeTransactionsService(books.TimeEntries);
        }

        public TrialBalanceService TrialBalance { get; }
        public AccountTransactionsService AccountTransactions { get; }
        public LedgerService<CustomerLedgerEntry> CustomerLedger { get; }
        public LedgerService<SupplierLedgerEntry> SupplierLedger { get; }
        public TimeTransactionsService TimeTransactions { get; }
    }
}

namespace GoApi.Reporting.TrialBalance
{
    public class TrialBalanceLine
    {
        public int AccountCode { get; set; }
        public string AccountName { get; set; }
        public decimal Balance { get; set; }
        public decimal Budget { get; set; }
    }

    public class TrialBalanceService
    {
        private readonly List<Account> accounts;

        internal TrialBalanceService(List<Account> accounts)
        {
            this.accounts = accounts;
        }

        /// <summary>A row per account of the chart, its balance the sum of its postings dated on or before date.</summary>
        public IEnumerable<TrialBalanceLine> Get(DateTime date)
        {
            return accounts.Select(a => new TrialBalanceLine
            {
                AccountCode = a.Code,
                AccountName = a.Name,
                Balance = a.Postings.Where(p => p.Date.Date <= date.Date).Sum(p => p.Amount),
                Budget = a.Budget
            }).ToList();
        }
    }
}

namespace GoApi.Reporting.AccountTransactions
{
    public class AccountTransaction
    {
        public DateTime Date { get; set; }
        public decimal Amount { get; set; }
        public string DepartmentCode { get; set; }
        public string ProjectCode { get; set; }
        public string ProductCode { get; set; }
        public string Dim1Code { get; set; }
        public string Dim2Code { get; set; }
        public string Dim3Code { get; set; }
    }

    public class AccountTransactionsService
    {
        private readonly List<Account> accounts;

        internal AccountTransactionsService(List<Account> accounts)
        {
            this.accounts = accounts;
        }

        /// <summary>The account's postings dated from..to, both days included.</summary>
        public IEnumerable<AccountTransaction> Get(int account, DateTime from, DateTime to)
        {
            return accounts.Where(a => a.Code == account)
                .SelectMany(a => a.Postings)
                .Where(p => Books.Within(p.Date, from, to))
                .ToList();
        }
    }
}

namespace GoApi.Reporting.Ledger
{
    public abstract class LedgerEntry
    {
        public decimal Amount { get; set; }
        public DateTime DueDate { get; set; }
        public DateTime PostingDate { get; set; }
        public long MatchId { get; set; }
    }

    public class CustomerLedgerEntry : LedgerEntry
    {
        public Customer Customer { get; set; }
    }

    public class SupplierLedgerEntry : LedgerEntry
    {
        public Supplier Supplier { get; set; }
    }

    public class LedgerService<T> where T : LedgerEntry
    {
        private readonly List<T> entries;

        internal LedgerService(List<T> entries)
        {
            this.entries = entries;
        }

        /// <summary>The ledger entries whose posting date lies from..to.</summary>
        public IEnumerable<T> GetStatement(DateTime from, DateTime to)
        {
            return entries.Where(e => Books.Within(e.PostingDate, from, to)).ToList();
        }
    }
}

namespace GoApi.Reporting.TimeTransactions
{
    public class TimeTransaction
    {
        public DateTime? Date { get; set; }
        public string DepartmentCode { get; set; }
        public long EmployeeCode { get; set; }
        public string EmployeeName { get; set; }
        public string ProjectCode { get; set; }
        public string ProjectName { get; set; }
        public string ActivityCode { get; set; }
        public string ActivityName { get; set; }
        public decimal Hours { get; set; }
        public string SubProjectCode { get; set; }
        public string SubProjectName { get; set; }
    }

    public class TimeTransactionsService
    {
        private readonly List<TimeTransaction> entries;

        internal TimeTransactionsService(List<TimeTransaction> entries)
        {
            this.entries = entries;
        }

        /// <summary>The time entries dated from..to, and those with no date.</summary>
        public IEnumerable<TimeTransaction> Get(DateTime from, DateTime to)
        {
            return entries.Where(t => !t.Date.HasValue || Books.Within(t.Date.Value, from, to)).ToList();
        }
    }
}
