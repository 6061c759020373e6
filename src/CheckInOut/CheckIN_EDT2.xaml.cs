/*
 * Opens one online check-in for editing: the page binds to the ChecksOnline row whose key is the
 * given id.
 */
using iReports360.Data;
using iReports360.Sqlite;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace iReports360.Views.CheckInOut
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CheckIN_EDT2 : ContentPage
    {
        public CheckIN_EDT2(int id)
        {
            InitializeComponent();
            // sqlite-net's Get throws when no row has that key.
            BindingContext = DependencyService.Get<ISQLite>().GetConnection().Get<ChecksOnline>(id);
        }
    }
}
