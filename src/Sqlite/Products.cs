/*
 * A product kept under the Id it is given, with its LineId.
 */
using SQLite;

namespace iReports360.Sqlite
{
    public class Products
    {
        [PrimaryKey]
        public int Id { get; set; }
        public string Product1 { get; set; }
        public int LineId { get; set; }
    }
}
