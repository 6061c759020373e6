/*
 * Shows the current user's check-ins for today on a Google map. The constructor checks
 * connectivity, formats today's date and starts GetChecks without awaiting it. GetChecks clears
 * the local ChecksOnline table, fetches the check-ins as JSON from the site's server, stores each
 * one through DBRepository, adds one dark-red pin per check-in, applies the embedded map style and
 * centers the map on the last pin. The swipe handlers track the swiped row, and the back button
 * replaces the whole root page with the home master-detail page.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using iReports360.Data;
using iReports360.Portable.Data;
using iReports360.Sqlite;
using Syncfusion.XForms.Buttons;
using Xamarin.Forms;
using Xamarin.Forms.GoogleMaps;
using Xamarin.Forms.Xaml;
using Position = Xamarin.Forms.GoogleMaps.Position;
using iReports360.Portable;
using SQLite;
using System.IO;
using System.Net.Http.Headers;
using System.Net.Http;
using Newtonsoft.Json;
using Xamarin.Essentials;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace iReports360.Views.VisitsV
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AllChecksMap : ContentPage
    {
        Sqlite.Visits tappedItem ;
        /// <summary>
        /// -1 means no row is swiped. SwipeStarted resets it and SwipeEnded sets it to the swiped
        /// row's index.
        /// </summary>
        int itemIndex =-1;
        Image leftImage;
        Image rightImage;

        public AllChecksMap()
        {
            InitializeComponent();



            // Returning here skips the fetch, so the map stays empty.
            if (!DBRepository.CheckInternetConnection())
            {
                ShowToast.ShowAsError("No Internet Connection");
                return;
            }
        

            var dbPath = System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyDocuments), "iReports360.db3");
            var conn = new SQLiteConnection(dbPath, storeDateTimeAsTicks: true);

            conn.Close();

            DBRepository dbr = new DBRepository();

            // Sent as the dt query value, with a two-digit day, then month, then four-digit year,
            // separated by hyphens.
            var dt = DateTime.Now.ToString("dd-MM-yyyy", CultureInfo.InvariantCulture);

            // This int.Parse runs outside GetChecks' try block, so a user id that is not a number
            // throws here in the constructor.
            GetChecks(int.Parse(dbr.GetUsersID()), dt);


        }

        /// <summary>
        /// Any exception in here, from the database, HTTP, JSON or the map, ends in the catch below
        /// and shows one generic error toast.
        /// </summary>
        async void GetChecks(int ID, string dt)
        {
            try
            {

                DBRepository dbr3 = new DBRepository();
                var sqlconn = DependencyService.Get<ISQLite>().GetConnection();


                // The table is emptied before the request, so it is already cleared even if the
                // fetch below fails.
                sqlconn.DeleteAll<ChecksOnline>();

                // The connection name for site code 0 is used as the base URL of the service.
                var Surl =  dbr3.GetConName(int.Parse(dbr3.GetSiteCode(0)));

       

                var client = new HttpClient();

                // For example, user 7 gives base + "/CheckView?UserID=7&dt=" followed by the date
                // string.
                string url = Surl.ToString() + "/CheckView?UserID=" + ID.ToString() + "&dt=" + dt;
                var response = await client.GetAsync(url);
                // A non-success status throws here, so nothing is stored and no pins are added.
                response.EnsureSuccessStatusCode();

                var responseString = await response.Content.ReadAsStringAsync();


                List<iReports360.Data.ChecksOnline> myitems = new List<ChecksOnline>();

                // A JSON body of null deserializes to null and is replaced by an empty list, so
                // the loops below simply do not run.
                myitems = JsonConvert.DeserializeObject<List<iReports360.Data.ChecksOnline>>(responseString) ?? new List<ChecksOnline>();

                if (myitems.Count > 0)
                {

                    foreach (var check in myitems)
                    {

                        dbr3.AddCheckINOnline(check.ContactName, check.ContactID, check.CheckDate, check.CheckIN_Time, check.CheckIN_Lat, check.CheckIN_Lon, check.CheckIN_Address, check.RealName);

                    }
                }




                var dbPath = System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyDocuments), "iReports360.db3");
                var conn = new SQLiteConnection(dbPath, storeDateTimeAsTicks: true);
                conn.Close();

                // These keep the last pin's coordinates for centering. With no check-ins, the map
                // centers on 0,0.
                double la = 0;
                double lo = 0;


                foreach (var check in myitems)
                {
                

                    // The invariant culture makes "." the decimal separator whatever the device
                    // locale is.
                    la = Convert.ToDouble(check.CheckIN_Lat, CultureInfo.InvariantCulture);
                    lo = Convert.ToDouble(check.CheckIN_Lon, CultureInfo.InvariantCulture);

                    // Produces "Name ,HH:mm:ss ,Address" as the pin's secondary text.
                    var snippet = check.ContactName + " ," + check.CheckIN_Time.ToString("HH:mm:ss") + " ," + check.CheckIN_Address;

                    Position pos = new Position(la, lo);
                    var pin = new Pin
                    {
                        Type = PinType.Generic,
                        Position = pos,
                        Label = check.RealName,

                        Address = snippet,
                        Icon = BitmapDescriptorFactory.DefaultMarker(Color.DarkRed)

                    };
                    map.Pins.Add(pin);


                }



                AddMapStyle();

                int degree = 11;
                // 360 / 2^11 = 360 / 2048 ≈ 0.176 degrees, used for both the latitude and
                // longitude span.
                var resolution = 360f / Math.Pow(2, degree);


                map.VerticalOptions = LayoutOptions.FillAndExpand;
                map.MoveToRegion(new MapSpan(new Position(la, lo), resolution, resolution));


            }
            catch (Exception)
            {
                ShowToast.ShowAsError("Something Wrong please try again");
            }
        }





        async void ImageButton_Clicked(object sender, EventArgs e)
        {
            Navigation.PushAsync(new CheckInOut.CheckIN());

        }

        void ListView_SwipeStarted(object sender, Syncfusion.ListView.XForms.SwipeStartedEventArgs e)
        {
            itemIndex = -1;

        }

        void ListView_SwipeEnded(object sender, Syncfusion.ListView.XForms.SwipeEndedEventArgs e)
        {
            itemIndex = e.ItemIndex;
        }




        protected override bool OnBackButtonPressed()
        {

            // Replaces the root page instead of popping the navigation stack.
            Application.Current.MainPage = new MasterDetailPage
            {
                Master = new HomePage.MasterDetails
                {
                    Title = "Main Page"
                },

                Detail = new NavigationPage(new HomePage.Main())

            };

            return base.OnBackButtonPressed();
        }

        async void ListView_ItemTapped(object sender, Syncfusion.ListView.XForms.ItemTappedEventArgs e)
        {
            var check = e.ItemData as ChecksOnline;

            Navigation.PushAsync(new CheckInOut.CheckIN_EDT2(check.Id));

        }


        void DatePicker1_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {


        }

        private void AddMapStyle()
        {
            string styleJson = null;

            // If the resource name is not embedded, the stream is null and StreamReader throws,
            // which GetChecks' catch turns into the error toast.
            using (var reader = new StreamReader(typeof(AllChecksMap).GetTypeInfo().Assembly.GetManifestResourceStream("iReports360.MapStyle.json")))
            {
                styleJson = reader.ReadToEnd();
            }
            map.MapStyle = MapStyle.FromJson(styleJson);
        }


       
    }
}
