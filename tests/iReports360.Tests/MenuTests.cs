/*
 * Tests menu items "6" (refresh the lists), "8" (download brochures) and "9" (log out). The
 * server's data for sara is changed after login, so the local tables show whether each list was
 * fetched again.
 */
using System.Linq;
using Headless;
using Rg.Plugins.Popup.Services;
using iReports360.Data;
using iReports360.Portable.Model;
using iReports360.Sqlite;
using iReports360.Views.Login;
using Xunit;

namespace iReports360.Tests
{
    public class MenuTests : PhoneTest
    {
        [Fact]
        public void Refresh_List_fetches_the_four_lists_again()
        {
            LogIn();
            // After the first product is dropped, only products 702 and 703 should remain locally,
            // so stale rows must be removed, not just added to.
            Sara.Products.RemoveAt(0);
            Sara.Contacts.Add(new Server.Contact { ContactID = 509, ContactName = "Dr. Laila Amin", Address = "7 Qasr St" });
            // An empty Doubles answer must empty the local Doubles table.
            Sara.Doubles.Clear();
            Sara.VisitTypes.Add(new Server.VisitType { VisitTypeID = 7, VisitType1 = "Conference" });

            Menu("6");

            var db = Db;
            Assert.Equal(new[] { 702, 703 }, db.Table<Products>().OrderBy(p => p.Id).ToList().Select(p => p.Id));
            Assert.Equal(Sara.Contacts.Select(c => c.ContactID), db.Table<Contacts>().ToList().Select(c => c.ContactID));
            Assert.Empty(db.Table<Doubles>().ToList());
            Assert.Equal(Sara.VisitTypes.Select(v => v.VisitTypeID), db.Table<VisitTypes>().ToList().Select(v => v.VisitTypeID));
            Assert.Contains("Data refreshed successfully.", Phone.Toasts);
        }

        [Fact]
        public void Refresh_List_and_Download_Brochures_say_so_when_the_server_answers_an_error()
        {
            LogIn();
            // From here on, every call to the site's API answers 404 with an empty body.
            SiteApiGone();

            Menu("6");
            Menu("8");

            // Each of the two items must end with the same failure toast, so the last two toasts
            // are compared.
            Assert.Equal(new[] { "Something Wrong please try again", "Something Wrong please try again" }, Phone.Toasts.Skip(Phone.Toasts.Count - 2));
            Assert.DoesNotContain("Data refreshed successfully.", Phone.Toasts);
            // No popup may stay on the stack after either failure.
            Assert.Empty(PopupNavigation.Instance.PopupStack);
        }

        [Fact]
        public void Logout_clears_the_local_data_and_shows_LoginPage()
        {
            LogIn();

            // Logout must empty all six local tables checked below and return to LoginPage.
            Menu("9");

            Assert.IsType<LoginPage>(Phone.Shown);
            var db = Db;
            Assert.Empty(db.Table<UsersM>().ToList());
            Assert.Empty(db.Table<Doubles>().ToList());
            Assert.Empty(db.Table<VisitTypes>().ToList());
            Assert.Empty(db.Table<Contacts>().ToList());
            Assert.Empty(db.Table<Products>().ToList());
            Assert.Empty(db.Table<Visits>().ToList());
        }
    }
}
