/*
 * Turns menu selections from a master-detail shell into actions: each string key either pushes a
 * page onto the detail navigation stack or runs a data job. The refresh job clears four cached
 * SQLite tables and refills them by calling, one after another, fetch helpers that share one
 * pattern: resolve the API base address through DBRepository from site code 0, GET an endpoint
 * with the user ID, fail on a non-success status, deserialize a JSON list, and insert each item.
 * The materials job records each product material locally and downloads its file into the
 * "ProductsMterials" documents folder. Both long jobs show a loading popup and report the outcome
 * with a toast.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows.Input;
using iReports360.Data;
using iReports360.Portable;
using iReports360.Portable.Data;
using iReports360.Portable.Loading;
using iReports360.Portable.Model;
using iReports360.Sqlite;
using iReports360.Views.Documents;
using iReports360.Views.Login;
using iReports360.Views.VisitsV;
using Newtonsoft.Json;
using Rg.Plugins.Popup.Services;
using SQLite;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace iReports360.Views.HomePage
{
    public class MasterViewModel
    {
        public MasterViewModel()
        {
        }


        /// <summary>
        /// The command reads the application's main page as a MasterDetailPage whose Detail is a
        /// NavigationPage; any other layout gives null and throws. A non-string parameter, or an
        /// unmatched key, only closes the menu.
        /// </summary>
        public ICommand NavigationCommand => new Command(value =>
        {
            MasterDetailPage masterDetailPage = Application.Current.MainPage as MasterDetailPage;
            NavigationPage navigationPage = masterDetailPage.Detail as NavigationPage;
            // The menu drawer is closed before acting, so the pushed page appears on a visible
            // detail area.
            masterDetailPage.IsPresented = false;

            switch (value as string)
            {
                case "1":
                {
                    navigationPage.PushAsync(new Main());
                    break;
                }
                case "2":
                {
                    navigationPage.PushAsync(new AddVisit());
                    break;
                }
                case "3":
                {
                    navigationPage.PushAsync(new AllVisitsV());
                    break;
                }
                case "4":
                {
                    navigationPage.PushAsync(new AllChecksV());
                    break;
                }
                case "5":
                {
                    // The push is not awaited, so the sync handler on this same page instance
                    // starts right after the push begins.
                    var visitsList = new AllVisitsV();
                    navigationPage.PushAsync(visitsList);
                    visitsList.Sync_imgClick();
                    break;
                }
                case "6":
                {
                    // Keys "6" and "8" do not navigate; they start async void jobs that report
                    // their own result by toast.
                    RefreshLists();
                    break;
                }
                case "7":
                {
                    navigationPage.PushAsync(new AllChecksOnline());
                    break;
                }
                case "8":
                {
                    GetFiles();
                    break;
                }
                case "81":
                {
                    navigationPage.PushAsync(new ProductsMaterialV());
                    break;
                }
                case "10":
                {
                    navigationPage.PushAsync(new AllChecksMap());
                    break;
                }
                case "9":
                {                
                    // Clears every listed cached table, including users and visits, then replaces
                    // the main page with the login page, which discards the whole navigation
                    // stack.
                    var conn1 = DependencyService.Get<ISQLite>().GetConnection();

                    conn1.DeleteAll<UsersM>();
                    conn1.DeleteAll<Doubles>();
                    conn1.DeleteAll<VisitTypes>();
                    conn1.DeleteAll<Contacts>();
                    conn1.DeleteAll<Visits>();
                    conn1.DeleteAll<Products>();
                    conn1.DeleteAll<VisitsProducts>();
                    conn1.DeleteAll<VisitsProductsTMP>();
                    Application.Current.MainPage = new LoginPage();
                    break;
                }
            }
        }
        );
        /// <summary>
        /// Exceptions from any step are caught here, so this async void method never throws to the
        /// command.
        /// </summary>
        private async void RefreshLists()
        {
            var loadingPage = new LoadingG();
            PopupNavigation.PushAsync(loadingPage);
            try
            {
                var conn = DependencyService.Get<ISQLite>().GetConnection();

                // Each Get method clears its table again before inserting. If a later call fails,
                // the tables already cleared stay empty. For example, a failure in GetContacts
                // leaves Contacts and Products empty, while Doubles and VisitTypes hold new data.
                conn.DeleteAll<Doubles>();
                conn.DeleteAll<VisitTypes>();
                conn.DeleteAll<Contacts>();
                conn.DeleteAll<Products>();

                var dbr3 = new DBRepository();
                // The user ID string is parsed for each call, and a non-numeric value throws
                // FormatException into the catch below. The awaits fix the order: Doubles,
                // VisitTypes, Contacts, Products.
                await GetDoubles(int.Parse(dbr3.GetUsersID()));
                await GetVisitsTypes(int.Parse(dbr3.GetUsersID()));
                await GetContacts(int.Parse(dbr3.GetUsersID()));
                await GetProducts(int.Parse(dbr3.GetUsersID()));

                ShowToast.ShowAsInfo("Data refreshed successfully.");
            }
            catch (Exception)
            {
                ShowToast.ShowAsError("Something Wrong please try again");
            }
            // Removal sits after the try/catch, so the popup is closed on both success and
            // failure.
            await PopupNavigation.RemovePageAsync(loadingPage);
        }

        private async void GetFiles()
        {
            var loadingPage = new LoadingG();
            PopupNavigation.PushAsync(loadingPage);
            try
            {
                var conn = DependencyService.Get<ISQLite>().GetConnection();
                conn.DeleteAll<ProductsMaterial>();

                var dbr3 = new DBRepository();
                // Site code 0 is parsed to an int to look up the API base, and the endpoint
                // becomes base + "/ProductsMaterial?UserID=" + user ID.
                var getConName = dbr3.GetConName(int.Parse(dbr3.GetSiteCode(0)));

                var httpClient = new HttpClient();
                var uri = getConName.ToString() + "/ProductsMaterial?UserID=" + dbr3.GetUsersID();
                var response = await httpClient.GetAsync(uri);
                // A non-success status throws into the catch. The material table was already
                // cleared above, so it then stays empty.
                response.EnsureSuccessStatusCode();
                string responseBody = await response.Content.ReadAsStringAsync();

                List<ProductsMaterial> downloadList = new List<ProductsMaterial>();
                // A null result, such as a body of "null", becomes an empty list, so no files are
                // fetched and the success toast still shows.
                downloadList = JsonConvert.DeserializeObject<List<ProductsMaterial>>(responseBody) ?? new List<ProductsMaterial>();
                if (downloadList.Count > 0)
                {
                    // The file host base comes from a separate lookup and is joined to MatURL by
                    // plain concatenation: base "B/" and MatURL "a.pdf" give "B/a.pdf".
                    var downloadURL = dbr3.DownloadURL(int.Parse(dbr3.GetSiteCode(0)));
                    foreach (var product in downloadList)
                    {
                        var path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "ProductsMterials");
                        // The record is stored before its download. Its local path uses the same
                        // folder + "/" + MatURL form that DownloadFile resolves as the target.
                        dbr3.AddProductsMaterial(product.Product, product.ProductID, product.MatDesc, product.MatURL,
                            product.MatSize, path + "/" + product.MatURL);
                        FileUrl = downloadURL + product.MatURL;
                        // Downloads run one at a time. A download that throws ends the loop, so
                        // later items are neither recorded nor fetched, while earlier ones are
                        // kept.
                        await DownloadFile(FileUrl, product.MatURL);
                    }
                }
                ShowToast.ShowAsInfo("All materials downloaded successfully.");
            }
            catch (Exception)
            {
                ShowToast.ShowAsError("Something Wrong please try again");
            }
            await PopupNavigation.RemovePageAsync(loadingPage);
        }

        /// <summary>
        /// Holds the URL of the last file requested by GetFiles and is only passed on to
        /// DownloadFile.
        /// </summary>
        private string FileUrl = "";
        /// <summary>
        /// Takes an absolute file URL and a file name relative to the materials folder, creating
        /// that folder if needed.
        /// </summary>
        public async Task DownloadFile(string file, string fileName)
        {
            try
            {
                var path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "ProductsMterials");
                Directory.CreateDirectory(path);
                // The root ends with exactly one separator, so the prefix test rejects a sibling
                // such as "ProductsMterials2" that shares the folder's name as a prefix.
                var root = Path.GetFullPath(path).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
                // GetFullPath resolves ".." segments. A name like "../x.pdf" lands outside root,
                // and the method logs and returns without throwing. GetFiles then moves on,
                // although the record for that item was already added.
                var target = Path.GetFullPath(path + "/" + fileName);
                if (!target.StartsWith(root, StringComparison.Ordinal))
                {
                    Console.WriteLine("ERROR: invalid file name " + fileName);
                    return;
                }
                WebClient client = new WebClient();

                ShowToast.ShowAsInfo("Downloading " + file);
                // A relative or malformed URL makes the Uri constructor throw, which is handled by
                // the catch below.
                await client.DownloadFileTaskAsync(new Uri(file), target);
            }
            catch (Exception ex)
            {
                Console.WriteLine("ERROR:" + ex.Message);
                // The rethrow keeps the original stack, so the caller's catch shows the error
                // toast.
                throw;
            }
        }

        /// <summary>
        /// This helper clears its table before resolving the base address, while the other three
        /// resolve the base first. In every helper the clear happens before the request, so a
        /// failed request leaves the table empty.
        /// </summary>
        private async Task GetDoubles(int ID)
        {
            var conn = DependencyService.Get<ISQLite>().GetConnection();
            conn.DeleteAll<Doubles>();

            var dbr3 = new DBRepository();
            string getConName = dbr3.GetConName(int.Parse(dbr3.GetSiteCode(0)));
            var httpClient = new HttpClient();
            var uri = getConName.ToString() + "/Doubles?UserID=" + ID.ToString();
            var response = await httpClient.GetAsync(uri);
            response.EnsureSuccessStatusCode();
            string responseBody = await response.Content.ReadAsStringAsync();

            List<Doubles> myDoubles = new List<Doubles>();
            myDoubles = JsonConvert.DeserializeObject<List<Doubles>>(responseBody) ?? new List<Doubles>();
            if (myDoubles.Count > 0)
            {
                foreach (var dt in myDoubles)
                {
                    dbr3.AddDoubles(dt.RealName, dt.Id);
                }
            }
        }

        /// <summary>
        /// Fills VisitTypes from "/VisitsType", storing each item's name and ID.
        /// </summary>
        private async Task GetVisitsTypes(int ID)
        {
            var dbr3 = new DBRepository();
            string getConName = dbr3.GetConName(int.Parse(dbr3.GetSiteCode(0)));
            var conn = DependencyService.Get<ISQLite>().GetConnection();
            conn.DeleteAll<VisitTypes>();
            var httpClient = new HttpClient();
            var uri = getConName.ToString() + "/VisitsType?UserID=" + ID.ToString();
            var response = await httpClient.GetAsync(uri);
            response.EnsureSuccessStatusCode();
            string responseBody = await response.Content.ReadAsStringAsync();

            List<VisitTypes> myVisitTypes = new List<VisitTypes>();
            myVisitTypes = JsonConvert.DeserializeObject<List<VisitTypes>>(responseBody) ?? new List<VisitTypes>();
            if (myVisitTypes.Count > 0)
            {
                foreach (var dt in myVisitTypes)
                {
                    dbr3.AddVisitype(dt.VisitType1, dt.VisitTypeID);
                }
            }
        }

        /// <summary>
        /// Fills Products from "/Products", storing each item's ID, name and line ID.
        /// </summary>
        private async Task GetProducts(int ID)
        {
            var dbr3 = new DBRepository();
            string getConName = dbr3.GetConName(int.Parse(dbr3.GetSiteCode(0)));
            var conn = DependencyService.Get<ISQLite>().GetConnection();
            conn.DeleteAll<Products>();
            var httpClient = new HttpClient();
            var uri = getConName.ToString() + "/Products?UserID=" + ID.ToString();
            var response = await httpClient.GetAsync(uri);
            response.EnsureSuccessStatusCode();
            string responseBody = await response.Content.ReadAsStringAsync();

            List<Products> myProducts = new List<Products>();
            myProducts = JsonConvert.DeserializeObject<List<Products>>(responseBody) ?? new List<Products>();
            if (myProducts.Count > 0)
            {
                foreach (var dt in myProducts)
                {
                    dbr3.AddProducts(dt.Id, dt.Product1, dt.LineId);
                }
            }
        }

        /// <summary>
        /// Fills Contacts from "/ContactsList", one row per contact.
        /// </summary>
        private async Task GetContacts(int ID)
        {
            var dbr3 = new DBRepository();
            string getConName = dbr3.GetConName(int.Parse(dbr3.GetSiteCode(0)));
            var conn = DependencyService.Get<ISQLite>().GetConnection();
            conn.DeleteAll<Contacts>();
            var httpClient = new HttpClient();
            var uri = getConName.ToString() + "/ContactsList?UserID=" + ID.ToString();
            var response = await httpClient.GetAsync(uri);
            response.EnsureSuccessStatusCode();
            string responseBody = await response.Content.ReadAsStringAsync();

            List<Contacts> myContacts = new List<Contacts>();
            myContacts = JsonConvert.DeserializeObject<List<Contacts>>(responseBody) ?? new List<Contacts>();
            if (myContacts.Count > 0)
            {
                foreach (var dt in myContacts)
                {
                    // The ninth argument is a fixed 0 rather than a value from the response.
                    dbr3.AddContact(dt.ContactID, dt.ContactName, dt.Speciality, dt.Address, dt.City, dt.Phone,
                        dt.Place, dt.Typ, 0, dt.Region, dt.Pharma, dt.Grade);
                }
            }
        }
    }
}
