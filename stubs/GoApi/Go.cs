// Stand-in for the PowerOffice Go SDK and server: signs in to a client by reading its books,
// <client key>.json in the folder named by GOAPI_DATA, and answers from them.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Newtonsoft.Json;
using GoApi.Core;
using GoApi.Dimension;
using GoApi.Party;
using GoApi.Products;
using GoApi.Projects;
using GoApi.Reporting.AccountTransactions;
using GoApi.Reporting.Ledger;
using GoApi.Reporting.TimeTransactions;

namespace GoApi
{
    public class Go
    {
        private Go(Books books)
        {
            Reporting = new ReportingService(books);
            Department = new RecordService<Department>(books.Departments);
            Project = new RecordService<Project>(books.Projects);
            Product = new RecordService<Product>(books.Products);
            CustomDimensionDefinitions = new RecordService<CustomDimensionDefinition>(books.DimensionDefinitions);
            CustomDimensionValues = new RecordService<CustomDimensionValue>(books.DimensionValues);
            Customer = new RecordService<Customer>(books.Customers);
            Supplier = new RecordService<Supplier>(books.Suppliers);
        }

        public ReportingService Reporting { get; }
        public RecordService<Department> Department { get; }
        public RecordService<Project> Project { get; }
        public RecordService<Product> Product { get; }
        public RecordService<CustomDimensionDefinition> CustomDimensionDefinitions { get; }
        public RecordService<CustomDimensionValue> CustomDimensionValues { get; }
        public RecordService<Customer> Customer { get; }
        public RecordService<Supplier> Supplier { get; }

        /// <summary>
        /// Refuses a client key that has no books. The application key is not checked.
        /// </summary>
        public static Task<Go> CreateAsync(AuthorizationSettings settings)
        {
            return Task.Run(() =>
            {
                var path = Path.Combine(Environment.GetEnvironmentVariable("GOAPI_DATA") ?? "", settings.ClientKey + ".json");
                if (!File.Exists(path))
                    throw new InvalidOperationException("Sign-in refused: no client has the client key '" + settings.ClientKey + "'.");

                return new Go(JsonConvert.DeserializeObject<Books>(File.ReadAllText(path)));
            });
        }
    }

    public class RecordService<T>
    {
        private readonly List<T> records;

        internal RecordService(List<T> records)
        {
            this.records = records;
        }

        public IEnumerable<T> Get()
        {
            return records;
        }
    }

    /// <summary>One client's books, as its JSON file holds them.</summary>
    internal class Books
    {
        public List<Department> Departments { get; set; }
        public List<Project> Projects { get; set; }
        public List<Product> Products { get; set; }
        public List<CustomDimensionDefinition> DimensionDefinitions { get; set; }
        public List<CustomDimensionValue> DimensionValues { get; set; }
        public List<Customer> Customers { get; set; }
        public List<Supplier> Suppliers { get; set; }
        public List<Account> Accounts { get; set; }
        public List<CustomerLedgerEntry> CustomerLedger { get; set; }
        public List<SupplierLedgerEntry> SupplierLedger { get; set; }
        public List<TimeTransaction> TimeEntries { get; set; }

        /// <summary>Whether the day of date lies from..to, both days included.</summary>
        public static bool Within(DateTime date, DateTime from, DateTime to)
        {
            return date.Date >= from.Date && date.Date <= to.Date;
        }
    }

    /// <summary>An account of the chart, with its postings.</summary>
    internal class Account
    {
        public int Code { get; set; }
        public string Name { get; set; }
        public decimal Budget { get; set; }
        public List<AccountTransaction> Postings { get; set; } = new List<AccountTransaction>();
    }
}
