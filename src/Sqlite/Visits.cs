/*
 * A visit stored in the local SQLite table, with its contact, comment, type codes, AMPM and
 * DoubleID. ListViewSwipingViewModel reads these rows ordered by Id.
 */
using System;
using SQLite;

namespace iReports360.Sqlite
{
    public class Visits
    {
        // Set by AddVisit and shared with the visit's products.
        [PrimaryKey]
        public int Id { get; set; }
        public DateTime VisitDate { get; set; }
        public int ContactID { get; set; }
        public string ContactName { get; set; }
        public string Comment { get; set; }
        public int VisitType { get; set; }
        public string AMPM { get; set; }
        public int CallType { get; set; }
        public int DoubleID { get; set; }

        /// <summary>
        /// Ignore keeps IsFavorite out of the table, so its value is never saved or read back.
        /// </summary>
        [Ignore]
        public bool IsFavorite { get; set; }
    }
}
