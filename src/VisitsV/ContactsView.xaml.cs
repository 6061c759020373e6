/*
 * Lists the stored contacts in a popup, lets the user filter them by name, and on a tap copies the
 * chosen contact's name and ID into two labels before closing. Filtering depends on the search bar
 * saved at the last text change.
 */
using System;
using System.Linq;
using System.IO;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using iReports360.Sqlite;
using Syncfusion.ListView.XForms;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Net.Http;

using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Syncfusion.DataSource;
using SQLite;

namespace iReports360.Views.VisitsV
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ContactsView : PopupPage
    {

        SearchBar searchBar;

        public ContactsView()
        {
            InitializeComponent();

            BindingContext = new VisitsVM();

            // Loads every Contacts row from the app database in the documents folder, sorted by
            // Id.
            var contacts = new SQLiteConnection(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "iReports360.db3"))
                .Table<Contacts>()
                .OrderBy(a => a.Id)
                .ToList();

            listView.ItemsSource = contacts.ToList();
        }


        async void ListView_ItemTapped(object sender, Syncfusion.ListView.XForms.ItemTappedEventArgs e)
        {
            var detail = e.ItemData as Contacts;

            ContactNameV.Text = detail.ContactName;
            ContactIDV.Text = detail.ContactID.ToString();

            BindingContext = this;

            await PopupNavigation.RemovePageAsync(this);
        }

        //Filter
        private void filterText_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Saved because FilterLV receives only the item and must read the current text from
            // here.
            searchBar = (sender as SearchBar);
            if (listView.DataSource != null)
            {
                listView.DataSource.Filter = FilterLV;
                // Without RefreshFilter the list would keep its previous filtering.
                listView.DataSource.RefreshFilter();
            }
        }
        private bool FilterLV(object obj)
        {
            // With no search bar yet or no text, every contact stays visible.
            if ((searchBar == null) || (searchBar.Text == null))
                return true;

            var contact = obj as Contacts;

            // Matching ignores case, so typing "ann" keeps "Joanne".
            if ((contact.ContactName.ToLower().Contains(searchBar.Text.ToLower())) ||(contact.ContactName.ToString().ToLower().Contains(searchBar.Text.ToLower())))
                return true;
            else
                return false;
        }

        async void Filter_img_Clicked(System.Object sender, System.EventArgs e)
        {
            // Closes without changing the labels.
            await PopupNavigation.RemovePageAsync(this);
        }

    }
}
