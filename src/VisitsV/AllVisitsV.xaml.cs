/*
 * Lists visits stored in the local SQLite database in a Syncfusion list and uploads them to a
 * server. The constructor loads the Visits table ordered by Id and wires a tap on the sync image
 * to Sync_imgClick. That method sends each visit, then its products, as GET requests with query
 * strings, deletes each accepted visit locally and rebinds the list. Swipe events record the
 * swiped row index, which the tap commands attached to the left (favorite) and right (delete)
 * swipe images read.
 */
using Acr.UserDialogs;
using Newtonsoft.Json;
using Rg.Plugins.Popup.Services;
using Syncfusion.ListView.XForms;
using SQLite;
using System;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.IO;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using iReports360.Helper;
using iReports360.Portable.Loading;
using iReports360.Portable.Data;
using iReports360.Sqlite;

using iReports360.Portable;

namespace iReports360.Views.VisitsV
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AllVisitsV : ContentPage
    {
        /// <summary>
        /// Row index of the current swipe: reset to -1 when a swipe starts and set when it ends;
        /// SetFavorites and Delete read it.
        /// </summary>
        private int itemIndex = -1;
        Visits tappedItem;
        /// <summary>
        /// Swipe-template images; the null checks in the binding-context handlers mean only the
        /// first bound instance gets a tap handler.
        /// </summary>
        Image leftImage;
        Image rightImage;
        public AllVisitsV()
        {
            InitializeComponent();

            // The same database path is built in Sync_imgClick and Delete; each opens its own
            // connection.
            string _dbPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "iReports360.db3");
            var db = new SQLiteConnection(_dbPath);
            var source = db.Table<Visits>().OrderBy(a => a.Id).ToList();
            db.Close();
            listView.ItemsSource = source.ToList();
            var syncTap = new TapGestureRecognizer();
            syncTap.Tapped += (s, e) => { Sync_imgClick(); };
            Sync_img.GestureRecognizers.Add(syncTap);
        }
        internal async void Sync_imgClick()
        {
            LoadingG loadingPage = new LoadingG();
            try
            {
                // The popup push is not awaited; the popup is removed on both the success and the
                // exception path.
                PopupNavigation.PushAsync(loadingPage);
                if (DBRepository.CheckInternetConnection())
                {
                    string _dbPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "iReports360.db3");
                    var db = new SQLiteConnection(_dbPath);
                    var visits = db.Table<Visits>();

                    DBRepository dbr3 = new DBRepository();

                    // The site code at position 0 is parsed to an int before lookup, so a
                    // non-numeric code throws FormatException and ends in the catch below.
                    string APIURL = dbr3.GetConName(int.Parse(dbr3.GetSiteCode(0)));
                    foreach (var item in visits)
                    {
                        #region

                        HttpClient client = new HttpClient();
                        // A fixed format with the invariant culture puts the day before the month
                        // whatever the device culture is.
                        string datetimetostr = item.VisitDate.ToString("dd/MM/yyyy HH:mm:ss", CultureInfo.InvariantCulture);
                        // Only Comment is URL-escaped; the other values are appended as they are.
                        // The user id is parsed and turned back into a string, so a non-numeric id
                        // throws.
                        string URL = APIURL.ToString() + "/Visits/AddVisit?id=" + item.Id.ToString() + "&VisitDate=" + datetimetostr + "&AgentID=" + int.Parse(dbr3.GetUsersID()).ToString() + "" + "&ContactID=" + item.ContactID.ToString() + "&Comment=" + Uri.EscapeDataString(item.Comment ?? "") + "&NextVisit=01/01/2019&VisitType=" + item.VisitType.ToString() + "&CallType=" + item.CallType.ToString() + "&DoubleID=" + item.DoubleID.ToString() + "&AMPM=" + item.AMPM;
                        var response2 = await client.GetAsync(URL);
                        // A non-success status throws and jumps to the catch; visits synced in
                        // earlier iterations stay deleted locally.
                        response2.EnsureSuccessStatusCode();
                        // The local row is removed as soon as the server accepts the visit, before
                        // its products are sent.
                        Visits visit = db.Get<Visits>(item.Id);
                        db.Delete(visit);

                        // Products are matched by VisitId on the same connection; they are posted
                        // but not deleted here.
                        var resProducts = db.Table<VisitsProducts>().Where(p => p.VisitId == item.Id);
                        foreach (var data in resProducts)
                        {


                            string URL1 = APIURL.ToString() + "/AddProducts/AddProducts?VisitId=" + data.VisitId.ToString() + "&ProductID=" + data.ProductID.ToString() + "&Samples=" + data.Samples.ToString() + "&Flg=0 &Comment=0&Stock=0&Rosheta=0&Visibility=0";
                            var response21 = await client.GetAsync(URL1);
                            response21.EnsureSuccessStatusCode();

                        }

                        #endregion
                        // The list is rebound after every visit, so it shrinks as the sync goes
                        // on, and the toast is shown once per visit.
                        var source = db.Table<Visits>().OrderBy(a => a.Id).ToList();
                        listView.ItemsSource = source.ToList();
                        ShowToast.ShowAsInfo("All calls synced successful");
                    }
                    db.Close();
                }
                else
                {
                    ShowToast.ShowAsError("No Internet Connection");
                }
                await PopupNavigation.RemovePageAsync(loadingPage);
            }
            catch (Exception)
            {
                await PopupNavigation.RemovePageAsync(loadingPage);
                ShowToast.ShowAsError("Something Wrong please try again");
            }

        }
        /// <summary>
        /// Toggles IsFavorite on the view-model item at the swiped index; with no recorded index it
        /// only closes the swipe.
        /// </summary>
        private void SetFavorites()
        {
            if (itemIndex >= 0)
            {
                var value = viewModel.InboxInfo[itemIndex];
                value.IsFavorite = !value.IsFavorite;
            }
            listView.ResetSwipe();
        }
        #region Remove Visit Item on right swiped
        /// <summary>
        /// Removes the swiped row from viewModel.InboxInfo, passes the same index to DBRepository,
        /// then rebinds the list from the database.
        /// </summary>
        void Delete()
        {
            SQLiteConnection db;
            string _dbPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "iReports360.db3");
            db = new SQLiteConnection(_dbPath);
            listView.SelectedItem = viewModel.InboxInfo[itemIndex];
            if (itemIndex >= 0)
            {
                viewModel.InboxInfo.RemoveAt(itemIndex);
            }
            DBRepository dbr = new DBRepository();
            // Receives the list position, not a visit Id.
            dbr.GetVisitIDX(itemIndex);
            ShowToast.ShowAsInfo("Visit Deleted Successfully");
            listView.ResetSwipe();
            // Rebinding from the table replaces the view-model-backed source, so the list shows
            // what the database holds.
            var source = db.Table<Visits>().OrderBy(a => a.Id).ToList();
            db.Close();
            listView.ItemsSource = source.ToList();

        }
        #endregion

        #region Swiping ListView
        private void leftImage_BindingContextChanged(object sender, EventArgs e)
        {
            if (leftImage == null)
            {
                this.leftImage = (sender as Image);
                (leftImage.Parent as View).GestureRecognizers.Add(new TapGestureRecognizer() { Command = new Command(this.SetFavorites) });
                leftImage.Source = ImageSource.FromResource("iReports360.Images.Favorites.png");
            }
        }

        void rightImage_BindingContextChanged(object sender, EventArgs e)
        {
            if (rightImage == null)
            {
                this.rightImage = (sender as Image);
                (this.rightImage.Parent as View).GestureRecognizers.Add(new TapGestureRecognizer() { Command = new Command(this.Delete) });
            }
        }
        #endregion

        async void ImageButton_Clicked(object sender, EventArgs e)
        {
            // The navigation is not awaited.
            Navigation.PushAsync(new AddVisit());
        }
        void listView_ItemTapped(object sender, Syncfusion.ListView.XForms.ItemTappedEventArgs e)
        {
            // Keeps the tapped Visits in a field.
            tappedItem = e.ItemData as Visits;
            ShowToast.ShowAsInfo("Visit Saved Successfully");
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
            // Replaces the application's root page with a new master-detail home page, dropping
            // this page's navigation stack.
            Application.Current.MainPage = new MasterDetailPage()
            {
                Master = new Views.HomePage.MasterDetails
                {
                    Title = "Main Page"
                },

                Detail = new NavigationPage(new Views.HomePage.Main())

            };


            return base.OnBackButtonPressed();
        }


    }
}
