/*
 * Holds the user name, password and key entered at login.
 */
namespace iReports360.ViewModels.Login
{
    public class LoginPageViewModel
    {
        public string Username { get; set; }
        public string Password { get; set; }
        public string Key { get; set; }
    }
}
