/*
 * Drives the app headlessly through startup and login, then checks what is shown, which toasts
 * appeared and which rows were saved in the local database. Each test either constructs App inside
 * Phone.Run or calls the shared LogIn helper, and then asserts on Phone.Shown, Phone.Toasts and
 * tables read back through Db. The user data is the Sara fixture from the server side, so a test
 * can change a list on it before logging in.
 */
using System.Linq;
using Headless;
using iReports360.Data;
using iReports360.Portable.Model;
using iReports360.Sqlite;
using iReports360.Views.HomePage;
using iReports360.Views.Login;
using Xamarin.Forms;
using Xunit;

namespace iReports360.Tests
{
    public class StartAndLoginTests : PhoneTest
    {
        [Fact]
        public void Start_shows_LoginPage_from_its_xaml_and_stores_the_sites()
        {
            Phone.Run(() => new App());

            var page = Assert.IsType<LoginPage>(Phone.Shown);
            // The three BorderlessEntry fields match the three values LogIn takes: user, password
            // and site code.
            Assert.Equal(3, Phone.FindAll<Controls.BorderlessEntry>(page).Count());
            // Sorting by SiteCode makes sites[0] the 1001 row, whose SiteCon must be the server
            // address followed by that site's API path.
            var sites = Db.Table<SiteInfoV>().OrderBy(s => s.SiteCode).ToList();
            Assert.Equal(new[] { 1001, 2002 }, sites.Select(s => s.SiteCode));
            Assert.Equal(Server.Address + "/sites/1001/api", sites[0].SiteCon);
        }

        [Fact]
        public void Start_without_network_says_so()
        {
            // The network is switched off before App is built, so the warning must come from
            // startup itself.
            Phone.NetworkUp = false;

            Phone.Run(() => new App());

            Assert.IsType<LoginPage>(Phone.Shown);
            Assert.Contains("No internet connection", Phone.Toasts);
        }

        [Fact]
        public void Log_in_stores_the_user_and_lists_and_shows_the_menu()
        {
            LogIn();

            // After login the root page is a MasterDetailPage, the shown page is its Main detail,
            // and the user and company labels are read from the master menu.
            var main = Assert.IsType<MasterDetailPage>(Application.Current.MainPage);
            Assert.IsType<Main>(Phone.Shown);
            var labels = Phone.FindAll<Label>(main.Master).Select(l => l.Text).ToList();
            Assert.Contains("sara", labels);
            Assert.Contains("Nile Pharma", labels);
            var db = Db;
            // Single() also asserts that exactly one user row was stored.
            Assert.Equal(11, db.Table<UsersM>().Single().id);
            Assert.Equal(Sara.Doubles.Select(d => d.RealName), db.Table<Doubles>().OrderBy(d => d.Id).ToList().Select(d => d.RealName));
            Assert.Equal(Sara.VisitTypes.Select(v => v.VisitType1), db.Table<VisitTypes>().ToList().Select(v => v.VisitType1));
            Assert.Equal(Sara.Contacts.Select(c => c.Address), db.Table<Contacts>().ToList().Select(c => c.Address));
            Assert.Equal(Sara.Products.Select(p => p.Product1), db.Table<Products>().OrderBy(p => p.Id).ToList().Select(p => p.Product1));
        }

        [Fact]
        public void Log_in_takes_a_list_the_server_answers_with_null_as_empty_and_loads_the_others_before_the_menu()
        {
            // The server then answers the Doubles list as null. The checks below expect an empty
            // Doubles table and a full Products table, so a null list neither fails the login nor
            // stops the other lists from loading.
            Sara.Doubles = null;

            LogIn();

            Assert.IsType<Main>(Phone.Shown);
            Assert.Empty(Db.Table<Doubles>().ToList());
            Assert.Equal(Sara.Products.Count, Db.Table<Products>().Count());
        }

        /// <summary>
        /// The cases cover a wrong password with a valid site code, and a correct password with an
        /// empty site code. Both give the same toast and leave UsersM empty.
        /// </summary>
        [Theory]
        [InlineData("sara", "wrong", "1001")]
        [InlineData("sara", "sara123", "")]
        public void Log_in_refuses_a_wrong_password_or_site_code(string user, string password, string siteCode)
        {
            LogIn(user, password, siteCode);

            Assert.IsType<LoginPage>(Phone.Shown);
            Assert.Contains("Wrong Usename or Password", Phone.Toasts);
            Assert.Empty(Db.Table<UsersM>().ToList());
        }
    }
}
