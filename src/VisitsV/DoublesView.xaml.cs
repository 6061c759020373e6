/*
 * Shows the stored Doubles records in a list on a popup page, lets the user narrow them by typing,
 * and closes the popup once an item is picked or the filter image is tapped. The constructor loads
 * every row from the local SQLite file one time. Each keystroke saves the search bar in a field,
 * and FilterLV reads that field whenever the list refreshes its filter.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using iReports360.Controls;
using iReports360.Data;
using Rg.Plugins.Popup.Services;
using SQLite;
using Syncfusion.ListView.XForms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace iReports360.Views.VisitsV
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DoublesView
    {
        public DoublesView()
        {
            InitializeComponent();
            BindingContext = new VisitsVM();
            string _dbPath;
            _dbPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "iReports360.db3");
            var db = new SQLiteConnection(_dbPath, storeDateTimeAsTicks: true);
            // Rows are sorted by Id in ascending order and then the connection is closed, so the
            // list only holds the copy made here.
            List<Doubles> ldata = db.Table<Doubles>().OrderBy(a => a.Id).ToList();
            db.Close();
            listView.ItemsSource = ldata.ToList();
        }

        private async void ListView_ItemTapped(object sender, Syncfusion.ListView.XForms.ItemTappedEventArgs e)
        {
            var x = e.ItemData as Doubles;
            // The tapped item's name and Id are written into the fields before the popup is
            // removed.
            DoubleNameV.Text = x.RealName;
            DoubleIDV.Text = x.Id.ToString();
            BindingContext = this;
            await PopupNavigation.RemovePageAsync(this);
        }

        SearchBar searchBar;
        private void filterText_TextChanged(object sender, TextChangedEventArgs e)
        {
            searchBar = sender as SearchBar;
            if (listView.DataSource != null)
            {
                // Setting the filter and then refreshing it runs FilterLV again on every item with
                // the current text. Nothing is filtered if DataSource is null.
                listView.DataSource.Filter = FilterLV;
                listView.DataSource.RefreshFilter();
            }
        }
        private bool FilterLV(object obj)
        {
            // Every item passes while no text has been typed.
            if (searchBar == null || searchBar.Text == null)
            {
                return true;
            }
            else
            {
                var x = obj as Doubles;

                // This is a case-insensitive substring match, so "ann" matches "Anna".
                if (x.RealName.ToLower().Contains(searchBar.Text.ToLower()) || x.RealName.ToString().ToLower().Contains(searchBar.Text.ToLower()) )
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }

        private async void Filter_img_Clicked(object sender, EventArgs e)
        {
            // This closes the popup without picking an item.
            await PopupNavigation.RemovePageAsync(this);
        }
    }
}
