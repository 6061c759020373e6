/*
 * A visit type. The local Id is separate from VisitTypeID, so duplicates can be stored.
 */
using SQLite;

namespace iReports360.Sqlite
{
    public class VisitTypes
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }
        public int VisitTypeID { get; set; }
        public string VisitType1 { get; set; }
    }
}
