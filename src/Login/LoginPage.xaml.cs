/*
 * Prepares the app's local data for a site and signs a user in. When the page is built, it checks
 * connectivity, creates the local SQLite database and tables, clears the stored sites and check-in
 * rows, then downloads the site list from App.SitesAddress and saves each site. When the button is
 * clicked, the numeric key typed by the user selects a stored site. That site's base URL is used
 * to post the credentials. If any agents come back, the user is stored, four lookup tables are
 * refreshed one after another from the same base URL, and the main page replaces this page. Each
 * helper reads the key entry again and empties its table before inserting.
 */
using iReports360.Portable.Data;
using Rg.Plugins.Popup.Services;
using SQLite;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using iReports360.Portable.Model;
using iReports360.Portable;
using iReports360.Portable.Loading;
using iReports360.Sqlite;
using iReports360.Data;

namespace iReports360.Views.Login
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [Xamarin.Forms.Internals.Preserve(AllMembers = true)]
    public partial class LoginPage : ContentPage
    {
        public string APIURL = "";
        public LoginPage()
        {
            

            InitializeComponent();
            // GetCon is async void, so the constructor returns before the site download completes
            // and nothing waits on it or sees its exceptions beyond its own catch.
            GetCon();

           
        }
        private async void GetCon()
        {
            try
            {
                // The check comes before any database work, so with no connection the stored sites
                // are left untouched.
                if (!DBRepository.CheckInternetConnection())
                {
                    ShowToast.ShowAsError("No internet connection");
                    return;
                }

                DBRepository DBCreateObj = new DBRepository();
                DBCreateObj.CreateDB();

                DBCreateObj.CreateTable();
                var db = DependencyService.Get<ISQLite>().GetConnection();

                // Both tables are emptied before the request, so a failed download leaves them
                // empty rather than stale.
                db.DeleteAll<SiteInfoV>();
                db.DeleteAll<CheckInOutV>();

                HttpClient client = new HttpClient();

                HttpResponseMessage response = await client.GetAsync(App.SitesAddress);


                var responseJsonString = await response.Content.ReadAsStringAsync();

                List<SiteInfoV> sites = JsonConvert.DeserializeObject<List<SiteInfoV>>(responseJsonString);
                // If the body deserializes to null, reading Count throws and the catch below shows
                // the generic error.
                if (sites.Count > 0)
                {
                    foreach (SiteInfoV Siteinfo in sites)
                    {
                        DBCreateObj.AddSites(Siteinfo.Id, Siteinfo.SiteCode, Siteinfo.SiteURL, Siteinfo.SiteCon, Siteinfo.SiteName, Siteinfo.DownloadURL);
                    }
                }
            }
            catch (Exception)
            {
                ShowToast.ShowAsError("Something Wrong please try again");
            }
        }

        /// <summary>
        /// Runs the whole sign-in behind a loading popup, and every failure path ends by removing
        /// that popup.
        /// </summary>
        private async void SfButton_Clicked(object sender, EventArgs e)
        {
            LoadingG loadingPage = new LoadingG();
            try
            {
                // The push is started without awaiting, so the work below begins while the popup
                // is still appearing.
                PopupNavigation.Instance.PushAsync(loadingPage);
                DBRepository dbr = new DBRepository();
                // A key that is not an integer makes int.Parse throw here, which the catch reports
                // as a wrong username or password.
                var conname = dbr.GetConName(int.Parse(KeyEntry.Text));
                var Company = dbr.GetCompany(int.Parse(KeyEntry.Text));




                HttpClient client = new HttpClient();



                // The body is only the JSON text of an empty string, because the credentials
                // travel in the query string.
                HttpContent content = new StringContent(JsonConvert.SerializeObject(""));
                content.Headers.ContentType = new MediaTypeHeaderValue("application/json");
                var pass = PasswordEntry.Text;
                // Both values are percent-encoded so characters such as & or = cannot break the
                // query, and a null password becomes an empty value. For example, "a&b" is sent as
                // "a%26b".
                var url = conname.ToString() + "/Login/post?Login=" + Uri.EscapeDataString(UsernameEntry.Text.ToString()) + "&" + "Password=" + Uri.EscapeDataString(pass ?? "");

                HttpResponseMessage response = await client.PostAsync(url, content);


                var responseJsonString = await response.Content.ReadAsStringAsync();

                List<Agents> agents = JsonConvert.DeserializeObject<List<Agents>>(responseJsonString);
                // This value is passed unchanged to InsertUser for every agent.
                var type = 1;
                // An empty agent list means the server accepted the request but matched no
                // account.
                if (agents.Count > 0)
                {
                    foreach (Agents agent in agents)
                    {
                        DBRepository DBCreateObj = new DBRepository();
                        DBCreateObj.CreateDB();
             
                        DBCreateObj.CreateTable();

                        var db = DependencyService.Get<ISQLite>().GetConnection();

                        // The users table is cleared on each pass, so after the loop it holds only
                        // the last agent returned.
                        db.DeleteAll<UsersM>();
                        DBCreateObj.InsertUser(agent.password, agent.Login, agent.id, type, int.Parse(KeyEntry.Text), Company.ToString());
                        // GetUsersID returns text that is parsed to an integer before being passed
                        // to each download.
                        var ids = DBCreateObj.GetUsersID();
                        // The four downloads run in sequence. If one throws, for example on a
                        // non-success status, the rest and the page switch are skipped and the
                        // catch shows the login error.
                        await GetDoubles(int.Parse(ids));
                        await GetVisitsTypes(int.Parse(ids));
                        await GetContacts(int.Parse(ids));
                        await GetProducts(int.Parse(ids));

                        ShowToast.ShowAsInfo("Account created successfully.");


                        // Replacing MainPage discards this login page. A later loop pass would
                        // build the main page again.
                        Application.Current.MainPage = new MasterDetailPage
                        {
                            Master = new Views.HomePage.MasterDetails
                            {
                                Title = "Main Page",
                            },
                            Detail = new NavigationPage(new Views.HomePage.Main())
                        };

                        
                        
                    }
                }else
                {
                    ShowToast.ShowAsError("Wrong Usename or Password");

                }
                // This removal is awaited so the popup is gone before the handler finishes on both
                // the success and the no-agent path.
                await PopupNavigation.Instance.RemovePageAsync(loadingPage);
            }
            catch (Exception)
            {
                await PopupNavigation.Instance.RemovePageAsync(loadingPage);
                ShowToast.ShowAsError("Wrong Usename or Password");

            }
        }
        /// <summary>
        /// Refreshes the local Doubles table for the given user id from the selected site's base
        /// URL.
        /// </summary>
        private async Task GetDoubles(int ID)
        {
            var db = DependencyService.Get<ISQLite>().GetConnection();
            // The table is emptied before the request, so a failed request leaves it empty.
            db.DeleteAll<Doubles>();
            DBRepository dbr = new DBRepository();
            var conname = dbr.GetConName(int.Parse(KeyEntry.Text));

            HttpClient client = new HttpClient();


            var url = conname.ToString() + "/Doubles?UserID=" + ID;
            HttpResponseMessage response = await client.GetAsync(url);
            // A non-success status throws here, which surfaces in the click handler's catch.
            response.EnsureSuccessStatusCode();


            var responseJsonString = await response.Content.ReadAsStringAsync();

            // A null body such as "null" becomes an empty list, so nothing is inserted and nothing
            // throws.
            List<Doubles> doubles = JsonConvert.DeserializeObject<List<Doubles>>(responseJsonString) ?? new List<Doubles>();
            if (doubles.Count > 0)
            {
                foreach (Doubles agent in doubles)
                {
                    dbr.AddDoubles(agent.RealName, agent.Id);

                }
            }
        }
        /// <summary>
        /// Same flow as GetDoubles, using the VisitsType endpoint and storing each type's name and
        /// id.
        /// </summary>
        private async Task GetVisitsTypes(int ID)
        {
            DBRepository dbr = new DBRepository();
            var conname = dbr.GetConName(int.Parse(KeyEntry.Text));
            var db = DependencyService.Get<ISQLite>().GetConnection();
            db.DeleteAll<VisitTypes>();
            HttpClient client = new HttpClient();


            var url = conname.ToString() + "/VisitsType?UserID=" + ID;
            HttpResponseMessage response = await client.GetAsync(url);
            response.EnsureSuccessStatusCode();


            var responseJsonString = await response.Content.ReadAsStringAsync();

            List<VisitTypes> visitTypes = JsonConvert.DeserializeObject<List<VisitTypes>>(responseJsonString) ?? new List<VisitTypes>();
            if (visitTypes.Count > 0)
            {
                foreach (VisitTypes visitType in visitTypes)
                {
                    dbr.AddVisitype(visitType.VisitType1, visitType.VisitTypeID);

                }
            }
        }
        /// <summary>
        /// Same flow for products, storing each product's id, name and line id from the Products
        /// endpoint.
        /// </summary>
        private async Task GetProducts(int ID)
        {
            DBRepository dbr = new DBRepository();
            var conname = dbr.GetConName(int.Parse(KeyEntry.Text));


            var db = DependencyService.Get<ISQLite>().GetConnection();
            db.DeleteAll<Products>();

            HttpClient client = new HttpClient();


            var url = conname.ToString() + "/Products?UserID=" + ID;
            HttpResponseMessage response = await client.GetAsync(url);
            response.EnsureSuccessStatusCode();


            var responseJsonString = await response.Content.ReadAsStringAsync();

            List<Products> products = JsonConvert.DeserializeObject<List<Products>>(responseJsonString) ?? new List<Products>();
            if (products.Count > 0)
            {
                foreach (Products product in products)
                {
                    dbr.AddProducts(product.Id, product.Product1, product.LineId);

                }
            }
        }
        /// <summary>
        /// Same flow for contacts from the ContactsList endpoint, copying each contact's fields
        /// into AddContact.
        /// </summary>
        private async Task GetContacts(int ID)
        {
            DBRepository dbr = new DBRepository();
            var conname = dbr.GetConName(int.Parse(KeyEntry.Text));


            var db = DependencyService.Get<ISQLite>().GetConnection();
            db.DeleteAll<Contacts>();

            HttpClient client = new HttpClient();


            var url = conname.ToString() + "/ContactsList?UserID=" + ID;
            HttpResponseMessage response = await client.GetAsync(url);
            response.EnsureSuccessStatusCode();


            var responseJsonString = await response.Content.ReadAsStringAsync();

            List<Contacts> contacts = JsonConvert.DeserializeObject<List<Contacts>>(responseJsonString) ?? new List<Contacts>();
            if (contacts.Count > 0)
            {
                foreach (Contacts contact in contacts)
                {
                    // The arguments are positional, so their order must match AddContact's
                    // parameters. The literal 0 sits between Typ and Region.
                    dbr.AddContact(contact.ContactID, contact.ContactName, contact.Speciality,contact.Address,contact.City,contact.Phone,contact.Place,contact.Typ,0,contact.Region,contact.Pharma, contact.Grade);

                }
            }
        }
    }
}
