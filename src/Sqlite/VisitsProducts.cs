/*
 * A product given during a visit, tied to the visit by VisitId, with counts for Samples, Rosheta
 * and Visibility.
 */
using SQLite;

namespace iReports360.Sqlite
{
    public class VisitsProducts
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }
        public int VisitId { get; set; }
        public int ProductID { get; set; }
        public string Product { get; set; }
        public int Samples { get; set; }
        public int Rosheta { get; set; }
        public int Visibility { get; set; }
    }
}
