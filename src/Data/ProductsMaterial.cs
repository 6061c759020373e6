/*
 * Material for a product, kept in SQLite: its description, address, size as text and where the
 * file lies on the phone.
 */
using SQLite;

namespace iReports360.Data
{
    public class ProductsMaterial
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }
        public string Product { get; set; }
        public int ProductID { get; set; }
        public string MatDesc { get; set; }
        public string MatURL { get; set; }
        public string MatSize { get; set; }
        public string FileLocation { get; set; }
    }
}
