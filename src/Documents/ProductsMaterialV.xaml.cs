/*
 * Shows product material records from a local SQLite file in a Syncfusion list, ordered by Id, and
 * lets the user search and open them. Tapping a record copies its product name and ID into two
 * labels and asks the platform to open the file at its stored location, with an error toast if
 * that throws. Each search text change stores the search bar and reapplies a case-insensitive
 * product-name filter over the list.
 */
using Acr.UserDialogs;
using iReports360.Controls;
using iReports360.Data;
using iReports360.Sqlite;
using System;
using System.Linq;
using Xamarin.Essentials;
using Syncfusion.ListView.XForms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace iReports360.Views.Documents
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProductsMaterialV : ContentPage
    {
        /// <summary>
        /// Set on the first text change; until then FilterLV lets every item through.
        /// </summary>
        SearchBar searchBar;
        /// <summary>
        /// Initialization and getting data from the SQLite database
        /// </summary>
        public ProductsMaterialV()
        {
            InitializeComponent();

            BindingContext = new MaterialVM();
            // The connection is used only for this one read and is closed straight after, so the
            // page holds no open database.
            var db = new SQLite.SQLiteConnection(System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyDocuments), "iReports360.db3"), storeDateTimeAsTicks: true);

            var pt = db.Table<ProductsMaterial>().OrderBy(a => a.Id).ToList();
            db.Close();

            listView.ItemsSource = pt.ToList();
        }

        private async void ListView_ItemTapped(object sender, Syncfusion.ListView.XForms.ItemTappedEventArgs e)
        {
            var tappedItem = e.ItemData as ProductsMaterial;
            ContactNameV.Text = tappedItem.Product;
            ContactIDV.Text = tappedItem.ProductID.ToString();

            try
            {
                // The platform picks the app that opens the file; ConfigureAwait(true) resumes on
                // the captured context.
                await Launcher.OpenAsync(new OpenFileRequest
                {
                    File = new ReadOnlyFile(tappedItem.FileLocation)
                }).ConfigureAwait(true);
            }
            catch (Exception)
            {
                Portable.ShowToast.ShowAsError("Something Wrong please try again");
            }
        }

        private void filterText_TextChanged(object sender, TextChangedEventArgs e)
        {
            searchBar = sender as SearchBar;

            // Without a data source there is nothing to filter, so the change is ignored;
            // otherwise RefreshFilter reruns FilterLV over every item.
            if (listView.DataSource != null)
            {
                listView.DataSource.Filter = FilterLV;
                listView.DataSource.RefreshFilter();
            }
        }
        /// <summary>
        /// SearchBar function on the ListView UI
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        private bool FilterLV(object obj)
        {
            if (searchBar == null || searchBar.Text == null)
                return true;

            var material = obj as ProductsMaterial;
            // Both sides are lowercased, so searching "PIPE" matches a product named "Steel pipe".
            if (material.Product.ToLower().Contains(searchBar.Text.ToLower()) || material.Product.ToString().ToLower().Contains(searchBar.Text.ToLower()))
            {
                return true;
            }
            return false;
        }

        private async void Filter_img_Clicked(object sender, EventArgs e)
        {
           
        }
    }
}
