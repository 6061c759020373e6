/*
 * Holds an agent's id, login and password.
 */
namespace iReports360.Portable.Model
{
    public class Agents
    {
        public int id { get; set; }
        public string Login { get; set; }
        public string password { get; set; }
    }
}
