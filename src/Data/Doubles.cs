/*
 * A name kept in SQLite under an Id the caller supplies.
 */
using SQLite;

namespace iReports360.Data
{
    public class Doubles
    {
        [PrimaryKey]
        public int Id { get; set; }
        public string RealName { get; set; }
    }
}
