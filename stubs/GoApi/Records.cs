// Stand-in for the PowerOffice Go SDK: the register records that PowerOfficeImport reads.
namespace GoApi.Dimension
{
    public class Department
    {
        public string Code { get; set; }
        public string Name { get; set; }
        public bool IsActive { get; set; }
    }

    public class CustomDimensionDefinition
    {
        public int Ordinal { get; set; }
        public string Name { get; set; }
        public bool IsActive { get; set; }
    }

    public class CustomDimensionValue
    {
        public string Code { get; set; }
        public string Name { get; set; }
        public bool IsActive { get; set; }
    }
}

namespace GoApi.Party
{
    public class Customer
    {
        public long Code { get; set; }
        public string Name { get; set; }
    }

    public class Supplier
    {
        public long Code { get; set; }
        public string Name { get; set; }
    }
}

namespace GoApi.Products
{
    public class Product
    {
        public string Code { get; set; }
        public string Name { get; set; }
        public bool IsActive { get; set; }
    }
}

namespace GoApi.Projects
{
    public enum ProjectStatus { Active, Closed }

    public class Project
    {
        public string Code { get; set; }
        public string Name { get; set; }
        public ProjectStatus Status { get; set; }
    }
}
