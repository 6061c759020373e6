/*
 * Shows a popup list of visit types read from the local SQLite database and narrows it as the user
 * types. Tapping an item copies its name and ID into two named controls and closes the popup. The
 * text-changed handler keeps the sending search bar in a field and installs FilterLV on the list's
 * data source, which reads that field on every refresh.
 */
using System;
using System.IO;
using System.Linq;
using Syncfusion.ListView.XForms;
using iReports360.Sqlite;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using SQLite;
using System.Collections.Generic;
namespace iReports360.Views.VisitsV
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class VistTypesView: PopupPage
    {
        /// <summary>
        /// Stays null until the first text change, so every item passes FilterLV before then.
        /// </summary>
        private SearchBar searchBar;
        public VistTypesView()
        {
            InitializeComponent();
            BindingContext = new VisitsVM();
            // The connection is opened on the database file in the documents folder, used for one
            // ordered query and closed before binding.
            var db = new SQLiteConnection(System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "iReports360.db3"), true);
            List<VisitTypes> details = db.Table<VisitTypes>().OrderBy(a => a.Id).ToList();
            db.Close();

            listView.ItemsSource = details.ToList();
            filterText.Focus();
        }
        private List<VisitTypes> GetData()
        {
            return new List<VisitTypes>()
            {
            new VisitTypes() { VisitTypeID = 1, VisitType1 = "test"},
                new VisitTypes() { VisitTypeID = 2, VisitType1 = "test2"},
            }

            ;
        }
        private async void ListView_ItemTapped(object sender, Syncfusion.ListView.XForms.ItemTappedEventArgs e)
        {
            var obj = e.ItemData as VisitTypes;
            VisitTypeEntry2.Text = obj.VisitType1;
            VisitTypeEntryID2.Text = obj.VisitTypeID.ToString();
            // Replaces the VisitsVM set in the constructor, so bindings resolve against the page
            // itself.
            BindingContext = this;

            await PopupNavigation.RemovePageAsync(this);

        }

        private void filterText_TextChanged(object sender, TextChangedEventArgs e)
        {
            searchBar = sender as SearchBar;

            if (listView.DataSource != null)
            {
                // Reassigned on each keystroke; RefreshFilter re-runs FilterLV so the items shown
                // track the current text.
                listView.DataSource.Filter = FilterLV;
                listView.DataSource.RefreshFilter();
            }
        }
        private bool FilterLV(object obj)
        {
            if (searchBar == null || searchBar.Text == null)
            {
                return true;
            }
            else
            {
                var visitType = obj as VisitTypes;
                // Case-insensitive substring match, e.g. text "TES" keeps both "test" and "test2".
                if (visitType.VisitType1.ToLower().Contains(searchBar.Text.ToLower()) || visitType.VisitType1.ToLower().Contains(searchBar.Text.ToLower()))
                {
                    return true;
                }
                else
                {
                    return false;
                }

            }
        }
        /// <summary>
        /// Closes the popup without changing either entry.
        /// </summary>
        private async void Filter_img_Clicked(object sender, EventArgs e)
        {
            await PopupNavigation.RemovePageAsync(this);
        }


    }
}
