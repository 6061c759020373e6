/*
 * Records a visit check-in. Focusing the contact entry opens ContactsView as a popup that works on
 * this page's VisitsVM. The check-in button reads the phone's location, looks up the contact's
 * address in the local SQLite database and inserts a CheckInOutV row. When online, it then sends
 * the same values to the site's server as a GET query. After an online send or an offline notice
 * it opens AllChecksV; if any step throws, one failure toast is shown and the page stays.
 */
using System;
using System.Globalization;
using System.Net.Http;
using iReports360.Data;
using iReports360.Portable;
using iReports360.Portable.Data;
using iReports360.Sqlite;
using iReports360.Views.VisitsV;
using Rg.Plugins.Popup.Services;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace iReports360.Views.CheckInOut
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CheckIN : ContentPage
    {
        public CheckIN()
        {
            InitializeComponent();
            BindingContext = new VisitsVM();
        }

        private void ContactNameEntry_Focused(object sender, FocusEventArgs e)
        {
            // The push is not awaited. The popup gets this page's binding context, so both work on
            // the same VisitsVM instance.
            PopupNavigation.PushAsync(new ContactsView { BindingContext = this.BindingContext });
        }

        private async void CheckIn_Clicked(object sender, EventArgs e)
        {
            // A whitespace-only name passes this check. An empty ContactIDEntry still fails later
            // at int.Parse and ends in the failure toast.
            if (string.IsNullOrEmpty(ContactNameEntry.Text))
            {
                ShowToast.ShowAsError("Contact is required ");
                return;
            }
            try
            {
                // A null location makes the Latitude read below throw, which ends in the failure
                // toast.
                var location = await Geolocation.GetLocationAsync();
                var db = DependencyService.Get<ISQLite>().GetConnection();
                var contactID = int.Parse(ContactIDEntry.Text);
                // A contact missing from the local table leaves the address null. The row is still
                // stored, and an empty address is sent.
                var contact = db.Table<Contacts>().FirstOrDefault(c => c.ContactID == contactID);
                var dbr = new DBRepository();
                var check = new CheckInOutV
                {
                    ContactID = contactID,
                    ContactName = ContactNameEntry.Text,
                    CheckDate = DateTime.Today,
                    CheckIN_Time = DateTime.Now,
                    CheckIN_Lat = location.Latitude.ToString(CultureInfo.InvariantCulture),
                    CheckIN_Lon = location.Longitude.ToString(CultureInfo.InvariantCulture),
                    CheckIN_Address = contact?.Address,
                    RealName = dbr.GetUsername()
                };
                // The local row is inserted before any network call. A send that fails afterwards
                // still leaves it stored.
                db.Insert(check);

                if (DBRepository.CheckInternetConnection())
                {
                    // The time is formatted with the invariant culture, so it uses the Gregorian
                    // calendar even when the current culture uses another.
                    string URL = dbr.GetConName(int.Parse(dbr.GetSiteCode(0))) + "/CheckIN/AddCheckIN?AgentID=" + dbr.GetUsersID() + "&ContactID=" + check.ContactID
                        + "&CheckIN_Time=" + Uri.EscapeDataString(check.CheckIN_Time.ToString("dd/MM/yyyy HH:mm:ss", CultureInfo.InvariantCulture)) + "&CheckIN_Lat=" + check.CheckIN_Lat
                        + "&CheckIN_Lon=" + check.CheckIN_Lon + "&CheckIN_Address=" + Uri.EscapeDataString(check.CheckIN_Address ?? "");
                    var response = await new HttpClient().GetAsync(URL);
                    // A non-success status throws here. This skips the success toast and the
                    // navigation.
                    response.EnsureSuccessStatusCode();
                    ShowToast.ShowAsInfo("Checked in successfully");
                }
                else
                {
                    // Offline, the check-in stays only in the local row, and the page still moves
                    // on to the list.
                    ShowToast.ShowAsError("No Internet Connection");
                }
                await Navigation.PushAsync(new AllChecksV());
            }
            catch (Exception)
            {
                ShowToast.ShowAsError("Check in failed, please try again");
            }
        }
    }
}
