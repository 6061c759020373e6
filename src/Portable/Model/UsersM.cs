/*
 * A user kept in SQLite under the given id, with password, login, type, site code and company.
 */
using SQLite;

namespace iReports360.Portable.Model
{
    public class UsersM
    {
        [PrimaryKey]
        public int id { get; set; }
        public string password { get; set; }
        public string Login { get; set; }
        public int type { get; set; }
        public int SiteCode { get; set; }
        public string Company { get; set; }
    }
}
