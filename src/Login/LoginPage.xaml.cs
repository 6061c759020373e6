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
            GetCon();

           
        }
        private async void GetCon()
        {
            try
            {
                DBRepository.CheckInternetConnection();
                if (!DBRepository.CheckInternetConnection())
                {
                    ShowToast.ShowAsError("No internet connection");
                    return;
                }

                DBRepository DBCreateObj = new DBRepository();
                DBCreateObj.CreateDB();

                DBRepository rep = new DBRepository();
                DBCreateObj.CreateTable();
                var db = DependencyService.Get<ISQLite>().GetConnection();

                db.DeleteAll<SiteInfoV>();
                db.DeleteAll<CheckInOutV>();

                HttpClient client = new HttpClient();


                var content = new StringContent(JsonConvert.SerializeObject(""));

                content.Headers.ContentType = new MediaTypeHeaderValue("application/json");
                HttpResponseMessage response = await client.GetAsync(App.SitesAddress);
                var heade = response.Headers;


                var responseJsonString = await response.Content.ReadAsStringAsync();

                List<SiteInfoV> cn = new List<SiteInfoV>();
                cn = JsonConvert.DeserializeObject<List<SiteInfoV>>(responseJsonString);
                if (cn.Count > 0)
                {
                    foreach (SiteInfoV Siteinfo in cn)
                    {
                        DBRepository DBCreateT = new DBRepository();
                        DBCreateT.AddSites(Siteinfo.Id, Siteinfo.SiteCode, Siteinfo.SiteURL, Siteinfo.SiteCon, Siteinfo.SiteName, Siteinfo.DownloadURL);
                    }
                }
            }
            catch (Exception)
            {
                ShowToast.ShowAsError("Something Wrong please try again");
            }
        }

        private async void SfButton_Clicked(object sender, EventArgs e)
        {
            LoadingG loadingPage = new LoadingG();
            try
            {
                PopupNavigation.Instance.PushAsync(loadingPage);
                DBRepository update = new DBRepository();
                var conname = update.GetConName(int.Parse(KeyEntry.Text));
                var Company = update.GetCompany(int.Parse(KeyEntry.Text));




                HttpClient client = new HttpClient();



                HttpContent content = new StringContent(JsonConvert.SerializeObject(""));
                content.Headers.ContentType = new MediaTypeHeaderValue("application/json");
                var pass = PasswordEntry.Text;
                var url = conname.ToString() + "/Login/post?Login=" + Uri.EscapeDataString(UsernameEntry.Text.ToString()) + "&" + "Password=" + Uri.EscapeDataString(pass ?? "");

                HttpResponseMessage response = await client.PostAsync(url, content);
                var heade = response.Headers;


                var responseJsonString = await response.Content.ReadAsStringAsync();

                List<Agents> cn = new List<Agents>();
                cn = JsonConvert.DeserializeObject<List<Agents>>(responseJsonString);
                var type = 0;
                type = 1;
                if (cn.Count > 0)
                {
                    foreach (Agents agent in cn)
                    {
                        DBRepository DBCreateObj = new DBRepository();
                        DBCreateObj.CreateDB();
             
                        DBRepository rep = new DBRepository();
                        DBCreateObj.CreateTable();

                        var db = DependencyService.Get<ISQLite>().GetConnection();

                        db.DeleteAll<UsersM>();
                        DBCreateObj.InsertUser(agent.password, agent.Login, agent.id, type, int.Parse(KeyEntry.Text), Company.ToString());
                        var ids = DBCreateObj.GetUsersID();
                        await GetDoubles(int.Parse(ids.ToString()));
                        await GetVisitsTypes(int.Parse(ids.ToString()));
                        await GetContacts(int.Parse(ids.ToString()));
                        await GetProducts(int.Parse(ids.ToString()));

                        ShowToast.ShowAsInfo("Account created successfully.");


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
                await PopupNavigation.Instance.RemovePageAsync(loadingPage);
            }
            catch (Exception)
            {
                await PopupNavigation.Instance.RemovePageAsync(loadingPage);
                ShowToast.ShowAsError("Wrong Usename or Password");

            }
        }
        private async Task GetDoubles(int ID)
        {
            var db = DependencyService.Get<ISQLite>().GetConnection();
            db.DeleteAll<Doubles>();
            DBRepository update = new DBRepository();
            var conname = update.GetConName(int.Parse(KeyEntry.Text));

            HttpClient client = new HttpClient();


            var content = new StringContent(JsonConvert.SerializeObject(""));

            content.Headers.ContentType = new MediaTypeHeaderValue("application/json");
            var pass = PasswordEntry.Text;

            var url = conname.ToString() + "/Doubles?UserID=" + ID;
            HttpResponseMessage response = await client.GetAsync(url);
            response.EnsureSuccessStatusCode();
            var heade = response.Headers;


            var responseJsonString = await response.Content.ReadAsStringAsync();

            List<Doubles> cn = new List<Doubles>();
            cn = JsonConvert.DeserializeObject<List<Doubles>>(responseJsonString) ?? new List<Doubles>();
            if (cn.Count > 0)
            {
                foreach (Doubles agent in cn)
                {
                    DBRepository eftd = new DBRepository();
                    eftd.AddDoubles(agent.RealName, agent.Id);

                }
            }
        }
        private async Task GetVisitsTypes(int ID)
        {
            DBRepository update = new DBRepository();
            var conname = update.GetConName(int.Parse(KeyEntry.Text));
            var db = DependencyService.Get<ISQLite>().GetConnection();
            db.DeleteAll<VisitTypes>();
            HttpClient client = new HttpClient();


            var content = new StringContent(JsonConvert.SerializeObject(""));

            content.Headers.ContentType = new MediaTypeHeaderValue("application/json");
            var pass = PasswordEntry.Text;

            var url = conname.ToString() + "/VisitsType?UserID=" + ID;
            HttpResponseMessage response = await client.GetAsync(url);
            response.EnsureSuccessStatusCode();
            var heade = response.Headers;


            var responseJsonString = await response.Content.ReadAsStringAsync();

            List<VisitTypes> cn = new List<VisitTypes>();
            cn = JsonConvert.DeserializeObject<List<VisitTypes>>(responseJsonString) ?? new List<VisitTypes>();
            if (cn.Count > 0)
            {
                foreach (VisitTypes agent in cn)
                {
                    DBRepository eftd = new DBRepository();
                    var dbn = DependencyService.Get<ISQLite>().GetConnection();
                    eftd.AddVisitype(agent.VisitType1, agent.VisitTypeID);

                }
            }
        }
        private async Task GetProducts(int ID)
        {
            DBRepository update = new DBRepository();
            var conname = update.GetConName(int.Parse(KeyEntry.Text));


            var db = DependencyService.Get<ISQLite>().GetConnection();
            db.DeleteAll<Products>();

            HttpClient client = new HttpClient();


            var content = new StringContent(JsonConvert.SerializeObject(""));

            content.Headers.ContentType = new MediaTypeHeaderValue("application/json");
            var pass = PasswordEntry.Text;

            var url = conname.ToString() + "/Products?UserID=" + ID;
            HttpResponseMessage response = await client.GetAsync(url);
            response.EnsureSuccessStatusCode();
            var heade = response.Headers;


            var responseJsonString = await response.Content.ReadAsStringAsync();

            List<Products> cn = new List<Products>();
            cn = JsonConvert.DeserializeObject<List<Products>>(responseJsonString) ?? new List<Products>();
            if (cn.Count > 0)
            {
                foreach (Products agent in cn)
                {
                    DBRepository eftd = new DBRepository();
                    eftd.AddProducts(agent.Id, agent.Product1, agent.LineId);

                }
            }
        }
        private async Task GetContacts(int ID)
        {
            DBRepository update = new DBRepository();
            var conname = update.GetConName(int.Parse(KeyEntry.Text));


            var db = DependencyService.Get<ISQLite>().GetConnection();
            db.DeleteAll<Contacts>();

            HttpClient client = new HttpClient();


            var content = new StringContent(JsonConvert.SerializeObject(""));

            content.Headers.ContentType = new MediaTypeHeaderValue("application/json");
            var pass = PasswordEntry.Text;

            var url = conname.ToString() + "/ContactsList?UserID=" + ID;
            HttpResponseMessage response = await client.GetAsync(url);
            response.EnsureSuccessStatusCode();
            var heade = response.Headers;


            var responseJsonString = await response.Content.ReadAsStringAsync();

            List<Contacts> cn = new List<Contacts>();
            cn = JsonConvert.DeserializeObject<List<Contacts>>(responseJsonString) ?? new List<Contacts>();
            if (cn.Count > 0)
            {
                foreach (Contacts agent in cn)
                {
                    DBRepository eftd = new DBRepository();
                    var dbn = DependencyService.Get<ISQLite>().GetConnection();
                    eftd.AddContact(agent.ContactID, agent.ContactName, agent.Speciality,agent.Address,agent.City,agent.Phone,agent.Place,agent.Typ,0,agent.Region,agent.Pharma, agent.Grade);

                }
            }
        }
    }
}
