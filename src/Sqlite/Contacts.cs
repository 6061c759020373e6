/*
 * A contact kept in SQLite. The given ContactID sits beside a local auto-increment Id, so the same
 * contact can be stored more than once. Its details, visit count, region, pharma and grade are
 * stored as given.
 */
using SQLite;

namespace iReports360.Sqlite
{
    public class Contacts
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }
        public int ContactID { get; set; }
        public string ContactName { get; set; }
        public string Speciality { get; set; }
        public string Address { get; set; }
        public string City { get; set; }
        public string Phone { get; set; }
        public string Place { get; set; }
        public string Typ { get; set; }
        public int VisitsCount { get; set; }
        public string Region { get; set; }
        public string Pharma { get; set; }
        public string Grade { get; set; }
    }
}
