using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using Headless;
using iReports360.Server;
using SQLite;
using Syncfusion.ListView.XForms;
using Syncfusion.XForms.Buttons;
using Xamarin.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace iReports360.Tests
{
    // Each test: a fresh phone (its own HOME and documents folder, set to Arabic (Saudi Arabia): the Um al-Qura
    // calendar and the Arabic decimal separator) and a fresh company server on 127.0.0.1.
    public abstract class PhoneTest : IDisposable
    {
        /// <summary>
        /// Port 0 lets the system pick a free port. Address reports the one actually bound.
        /// </summary>
        protected readonly CompanyServer Server = CompanyServer.Start("http://127.0.0.1:0");
        protected readonly string Documents;
        /// <summary>
        /// Field initializers run before the constructor body, so this holds the culture from
        /// before the switch to ar-SA. Dispose restores it.
        /// </summary>
        readonly CultureInfo culture = CultureInfo.CurrentCulture;

        protected PhoneTest()
        {
            CultureInfo.CurrentCulture = new CultureInfo("ar-SA");
            // A new folder per test, so no database or file carries over from another test.
            Environment.SetEnvironmentVariable("HOME", Path.Combine(Path.GetTempPath(), "ireports-" + Guid.NewGuid().ToString("N")));
            Documents = Phone.Prepare();
            // Must be set before App is created, because starting the app fetches the sites from
            // this address.
            App.SitesAddress = Server.Address + "/api/sites";
        }

        /// <summary>
        /// Opens a new connection each time it is read. Keep one in a local for several queries.
        /// </summary>
        protected SQLiteConnection Db => new SQLiteConnection(Path.Combine(Documents, "iReports360.db3"));

        // The stored site's API moves away: every call to it answers 404 Not Found with an empty body.
        protected void SiteApiGone()
        {
            Db.Execute("update SiteInfoV set SiteCon = ?", Server.Address + "/gone");
        }

        protected Agent Sara => Server.Store.Agents.First(a => a.Login == "sara");

        protected static T Find<T>(Func<T, bool> predicate = null)
        {
            return Phone.Find(Phone.Shown, predicate);
        }

        protected static void Type(string text, int index = 0)
        {
            // The index counts the Entry elements of the page in tree order.
            Phone.FindAll<Entry>(Phone.Shown).ElementAt(index).Text = text;
        }

        protected static void Click(Func<SfButton, bool> predicate = null)
        {
            Phone.Run(() => Find(predicate).SendClicked());
        }

        // Starts the app and logs in on LoginPage as a user would.
        protected void LogIn(string user = "sara", string password = "sara123", string siteCode = "1001")
        {
            Phone.Run(() => new App());
            Type(user, 0);
            Type(password, 1);
            Type(siteCode, 2);
            // With no predicate this clicks the first SfButton on the page.
            Click();
        }

        protected static void Menu(string parameter)
        {
            var menu = ((MasterDetailPage)Application.Current.MainPage).Master;
            // The parameter is compared as a string, e.g. "81" and "8" are different items.
            Phone.Tap(Phone.Find<iReports360.Views.HomePage.NavigationItem>(menu, item => (string)item.CommandParameter == parameter));
        }

        protected static SfListView List => Find<SfListView>();

        // A named element of the page shown (its x:Name), as a UI test finds it by its automation id.
        protected static T Named<T>(string name)
        {
            // x:Name fields are non-public instance fields. An unknown name gives a null field, so
            // GetValue throws.
            return (T)Phone.Shown.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(Phone.Shown);
        }

        protected static void Focus(string entryName)
        {
            Phone.Run(() => Named<VisualElement>(entryName).Focus());
        }

        // Taps the first row of the list shown that matches.
        protected static void Pick<T>(Func<T, bool> predicate)
        {
            // Throws if no row of that type matches.
            Phone.TapItem(List, List.DataSource.DisplayItems.OfType<T>().First(predicate));
        }

        public void Dispose()
        {
            CultureInfo.CurrentCulture = culture;
            Server.Dispose();
        }
    }
}
