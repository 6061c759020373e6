/*
 * A company site kept in SQLite under an Id the caller gives. DBRepository looks sites up by
 * SiteCode, which is not unique.
 */
using SQLite;

namespace iReports360.Portable.Model
{
    public class SiteInfoV
    {
        [PrimaryKey]
        public int Id { get; set; }
        public int SiteCode { get; set; }
        public string SiteURL { get; set; }
        public string SiteCon { get; set; }
        public string SiteName { get; set; }
        public string DownloadURL { get; set; }
    }
}
