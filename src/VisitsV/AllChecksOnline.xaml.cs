/*
 * Shows the current user's check-ins for today, fetched from a server and grouped by RealName in a
 * Syncfusion list view. The constructor checks connectivity, formats today's date and starts
 * GetChecks without awaiting it. GetChecks empties the local ChecksOnline table, downloads the
 * rows, stores each one, then reads them back as the list source. Tapping a row opens its edit
 * page by Id, the image button opens the check-in page, and Back replaces the app's main page.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Net.Http;
using System.IO;
using Newtonsoft.Json;
using iReports360.Helper;

using Application = Xamarin.Forms.Application;
using Color = Xamarin.Forms.Color;
using iReports360.Data;
using iReports360.Sqlite;
using iReports360.Portable;
using SQLite;
using iReports360.Portable.Data;
using iReports360.Views.HomePage;
using Syncfusion.ListView.XForms;
using System.ComponentModel;
using System.Globalization;
using iReports360.Views.CheckInOut;

namespace iReports360.Views.VisitsV
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AllChecksOnline : ContentPage
    {
        iReports360.Sqlite.Visits tappedItem;
        Image leftImage;
        Image rightImage;
        /// <summary>
        /// Holds -1 while no swipe has finished; SwipeStarted resets it and SwipeEnded stores the
        /// swiped row's index.
        /// </summary>
        int itemIndex = -1;
        public AllChecksOnline()
        {
            InitializeComponent();

            // When offline, the constructor returns before any database or network work, so the
            // list stays empty.
            if (!(DBRepository.CheckInternetConnection()))
            {
                ShowToast.ShowAsError("No Internet Connection");
                return;
            }


            var conn = new SQLiteConnection(System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyDocuments), "iReports360.db3"), true);
            conn.Table<Data.CheckInOutV>();
            conn.Close();
            DBRepository dbr = new DBRepository();
            // Two-digit day, two-digit month and four-digit year with dashes; the invariant
            // culture keeps the digits and separators the same whatever the device locale.
            string dt = DateTime.Now.ToString("dd-MM-yyyy", CultureInfo.InvariantCulture);
            // The user ID is parsed here, outside GetChecks' try block, so a non-numeric ID throws
            // from the constructor itself.
            GetChecks(int.Parse(dbr.GetUsersID()), dt);




        }

        /// <summary>
        /// This is async void and is not awaited, so the page shows before the data arrives; every
        /// failure is handled by the catch inside.
        /// </summary>
        private async void GetChecks(int ID, string dt)
        {
            try
            {
                DBRepository dbr = new DBRepository();
                // Clearing first means the table holds only this response's rows; if a later step
                // throws, the table stays empty.
                DependencyService.Get<ISQLite>().GetConnection().DeleteAll<Data.ChecksOnline>();
                var con = dbr.GetConName(int.Parse(dbr.GetSiteCode(0)));
                HttpClient httpClient = new HttpClient();
                // For example, ID 7 gives the server address followed by "/CheckView?UserID=7&dt="
                // and the formatted date.
                String url = "" + con.ToString() + "/CheckView?UserID=" + ID + "&dt=" + dt;
                HttpResponseMessage httpResponse = await httpClient.GetAsync(url);
                // A non-success status throws here, which skips the rest and reaches the catch
                // below.
                httpResponse.EnsureSuccessStatusCode();
                var responseBody = await httpResponse.Content.ReadAsStringAsync();
                // A JSON body of null deserializes to null, so it is replaced by an empty list
                // before Count is read.
                List<Data.ChecksOnline> checks = JsonConvert.DeserializeObject<List<Data.ChecksOnline>>(responseBody) ?? new List<Data.ChecksOnline>();
                if (checks.Count > 0)
                {
                    foreach (Data.ChecksOnline check in checks)
                    {
                        dbr.AddCheckINOnline(check.ContactName, check.ContactID, check.CheckDate, check.CheckIN_Time, check.CheckIN_Lat, check.CheckIN_Lon, check.CheckIN_Address, check.RealName);
                    }
                }


                // The list is read back from the database file rather than taken from the
                // response, so it shows what was stored.
                var conn = new SQLiteConnection(System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyDocuments), "iReports360.db3"), true);

                var ch = conn.Table<Data.ChecksOnline>();

                listView.ItemsSource = ch.ToList();
                conn.Close();
                // Grouping is added after ItemsSource is set; the key selector returns each row's
                // RealName, so rows with equal names share a group.
                listView.DataSource.GroupDescriptors.Add(new Syncfusion.DataSource.GroupDescriptor()
                {
                    PropertyName = "RealName",
                    KeySelector = (object obj1) =>
                    {
                        var item = (obj1 as Data.ChecksOnline);
                        return item.RealName;
                    }
                });
            }
            catch (Exception)
            {
                // Network, status, parsing and database errors all end in this one generic
                // message.
                ShowToast.ShowAsError("Something Wrong please try again");
            }
        }
        /// <summary>
        /// Follows the same download-and-store steps as GetChecks, but with no try block, no status
        /// check, no null fallback and no grouping.
        /// </summary>
        private async void GetChecks2(int ID, string dt)
        {
            DBRepository dbr = new DBRepository();
            DependencyService.Get<ISQLite>().GetConnection().DeleteAll<Data.ChecksOnline>();
            var con = dbr.GetConName(int.Parse(dbr.GetSiteCode(0)));
            HttpClient httpClient = new HttpClient();
            String url = "" + con.ToString() + "/CheckView?UserID=" + ID + "&dt=" + dt;
            HttpResponseMessage httpResponse = await httpClient.GetAsync(url);
            var responseBody = await httpResponse.Content.ReadAsStringAsync();
            List<Data.ChecksOnline> checks = JsonConvert.DeserializeObject<List<Data.ChecksOnline>>(responseBody);
            if (checks.Count > 0)
            {
                foreach (Data.ChecksOnline check in checks)
                {
                    dbr.AddCheckINOnline(check.ContactName, check.ContactID, check.CheckDate, check.CheckIN_Time, check.CheckIN_Lat, check.CheckIN_Lon, check.CheckIN_Address, check.RealName);
                }
            }


            var conn = new SQLiteConnection(System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyDocuments), "iReports360.db3"), true);

            var ch = conn.Table<Data.ChecksOnline>();

            listView.ItemsSource = ch.ToList();
        }




        private async void ImageButton_Clicked(object sender, EventArgs e)
        {
            Navigation.PushAsync(new CheckInOut.CheckIN());
        }
        private void ListView_SwipeStarted(object sender, Syncfusion.ListView.XForms.SwipeStartedEventArgs e)
        {
            itemIndex = -1;
        }

        private void ListView_SwipeEnded(object sender, Syncfusion.ListView.XForms.SwipeEndedEventArgs e)
        {
            itemIndex = e.ItemIndex;
        }

        protected override bool OnBackButtonPressed()
        {
            // Back swaps the whole main page for a new master-detail page with Main as its detail,
            // which leaves this navigation stack behind.
            Application.Current.MainPage = new MasterDetailPage()
            {
                Master = new MasterDetails { Title = "Main Page" },
                Detail = new NavigationPage(new Main())
            };

            return base.OnBackButtonPressed();
        }

        void DatePicker1_PropertyChanged(System.Object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
        }

        private async void ListView_ItemTapped(object sender, Syncfusion.ListView.XForms.ItemTappedEventArgs e)
        {
            Data.ChecksOnline o = e.ItemData as Data.ChecksOnline;
            // Tapped data that is not a ChecksOnline row is ignored.
            if (o == null)
                return;

            // The edit page receives only the row's Id.
            Navigation.PushAsync(new CheckIN_EDT2(o.Id));

        }
    }
}
