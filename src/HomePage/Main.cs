/*
 * A home page that sets only its title.
 */
using Xamarin.Forms;

namespace iReports360.Views.HomePage
{
    public class Main : ContentPage
    {
        public Main()
        {
            Title = "iReports360";
        }
    }
}
