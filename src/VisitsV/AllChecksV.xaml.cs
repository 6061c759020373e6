/*
 * Shows every check-in/out record from the local SQLite database in a list grouped by RealName,
 * and sends taps and an image button to the check-in entry or edit pages. The constructor reads
 * the whole table once, so the list shows the data as it was when the page was built. The swipe
 * handlers hold itemIndex at -1 while a swipe is under way and store the swiped row once it ends.
 * Pressing back rebuilds the app's root as a master-detail page showing Main.
 */
using iReports360.Sqlite;
using Rg.Plugins.Popup.Services;
using Syncfusion.SfPdfViewer.XForms;
using Syncfusion.ListView.XForms;
using SQLite;
using System;
using System.IO;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using iReports360.Views.HomePage;

namespace iReports360.Views.VisitsV
{
    [XamlCompilation(XamlCompilationOptions.Compile)]

    public partial class AllChecksV : ContentPage
    {
        Visits tappedItem;
        Image leftImage, rightImage;
        /// <summary>
        /// -1 stands for no swiped row.
        /// </summary>
        int itemIndex = -1;
        public AllChecksV()
        {
            InitializeComponent();
    
            // The database file lives in the documents folder, and the connection is opened and
            // closed inside the constructor.
            var db = new SQLiteConnection(System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyDocuments), "iReports360.db3"));

            var checks = db.Table<Data.CheckInOutV>();
            listView.ItemsSource = checks.ToList();
            db.Close();


            // Groups are keyed by casting each item to CheckInOutV and reading RealName, so rows
            // with the same RealName share one header.
            listView.DataSource.GroupDescriptors.Add(new Syncfusion.DataSource.GroupDescriptor()
            {
                PropertyName = "RealName",
                KeySelector = (obj1) =>
                {
                    var item1 = (obj1 as Data.CheckInOutV);
                    return item1.RealName;

                }
            });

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
            // Replacing MainPage drops this page's navigation stack instead of popping back
            // through it.
            Application.Current.MainPage = new MasterDetailPage
            {
                Master = new MasterDetails
                {
                    Title = "Main Page"
                },
                Detail = new NavigationPage(new Main()),
            };

            return base.OnBackButtonPressed();
        }

        async void ListView_ItemTapped(object sender, Syncfusion.ListView.XForms.ItemTappedEventArgs e)
        {

            var data = e.ItemData as Data.CheckInOutV;

            // Tapped items that are not a CheckInOutV, such as group headers, do nothing.
            if (data == null)
                return;

            Navigation.PushAsync(new CheckInOut.CheckIN_EDT(data.Id));

        }
    }
}
