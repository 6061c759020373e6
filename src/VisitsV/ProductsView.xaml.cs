/*
 * A popup page that reads all products from a local SQLite file, sorted by name, into a list view
 * and filters them as the user types. Each text change remembers the search bar and reapplies a
 * name filter. Tapping a product copies its name and id into two text elements on the page,
 * rebinds the page to itself and closes the popup.
 */
using Rg.Plugins.Popup.Services;

using Syncfusion.ListView.XForms;

using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace iReports360.Views.VisitsV
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProductsView : Rg.Plugins.Popup.Pages.PopupPage
    {
        SearchBar searchBar;
        public ProductsView()
        {
            InitializeComponent();
            // This view model is in place only until an item is tapped.
            BindingContext = new VisitsVM();

            // The database file sits in the user's documents folder.
            var filePath = System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyDocuments), "iReports360.db3");
            SQLite.SQLiteConnection db = new SQLite.SQLiteConnection(filePath);
            var data = db.Table<Sqlite.Products>().OrderBy(a=>a.Product1).ToList();
            // ToList has already read every row, so the list no longer needs the connection.
            db.Close();

            listView.ItemsSource = data.ToList();
            filterText.Focus();

        }

        private List<Sqlite.VisitTypes> GetData()
        {
            return new List<Sqlite.VisitTypes>()
            {
                new Sqlite.VisitTypes(){VisitTypeID=1,VisitType1="test"},
                new Sqlite.VisitTypes(){VisitTypeID=2,VisitType1="test2"}
            };
        }

        private async void ListView_ItemTapped(object sender, Syncfusion.ListView.XForms.ItemTappedEventArgs e)
        {
            
            var selected = e.ItemData as Sqlite.Products ;
            Product2.Text = selected.Product1;
            ProductID2.Text = selected.Id.ToString();

            // Binding now goes to the page itself instead of the VisitsVM set in the constructor.
            this.BindingContext = this;

           await PopupNavigation.RemovePageAsync(this, true);
        }

        private void filterText_TextChanged(object sender, TextChangedEventArgs e)
        {
            searchBar = sender as SearchBar;
            if (listView.DataSource != null)
            {
                // The filter reads the stored search bar, so it must be set before refreshing.
                listView.DataSource.Filter = FilterLV;
                listView.DataSource.RefreshFilter();
            }
        }

        private bool FilterLV(object obj)
        {
            // With no text yet, every product is shown.
            if (searchBar == null || searchBar.Text == null)
            {
                return true;
            }
            else
            {
                var product = obj as Sqlite.Products;

                // The check ignores case, so "tab" matches "Tablet".
                if (product.Product1.ToLower().Contains(this.searchBar.Text.ToLower()) ||
                        product.Product1.ToLower().Contains(this.searchBar.Text.ToLower()))
                    return true;
                else
                    return false;
            }
        }

        private async void Filter_img_Clicked(object sender, EventArgs e)
        {
            await PopupNavigation.RemovePageAsync(this, true);
        }
    }
}
