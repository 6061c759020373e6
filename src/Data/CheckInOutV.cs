/*
 * A check-in kept in the local SQLite database: who was visited, when, and where the phone was,
 * with the coordinates stored as text.
 */
using System;
using SQLite;

namespace iReports360.Data
{
    public class CheckInOutV
    {
        /// <summary>
        /// SQLite assigns Id on insert, so new rows leave it at zero.
        /// </summary>
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }
        public int ContactID { get; set; }
        public string ContactName { get; set; }
        public DateTime CheckDate { get; set; }
        public DateTime CheckIN_Time { get; set; }
        public string CheckIN_Lat { get; set; }
        public string CheckIN_Lon { get; set; }
        public string CheckIN_Address { get; set; }
        public string RealName { get; set; }
    }
}
