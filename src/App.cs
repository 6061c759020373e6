using iReports360.Views.Login;
using Xamarin.Forms;

namespace iReports360
{
    public class App : Application
    {
        // Where LoginPage fetches the company sites from.
        public static string SitesAddress { get; set; } = "http://sites-host.example/api/sites";

        public App()
        {
            MainPage = new LoginPage();
        }
    }
}
