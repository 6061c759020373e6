/*
 * Tests for entering a new visit and for the visits list: saving, validation, deleting by swipe,
 * and syncing pending visits to the server. Each test logs in, opens a screen with Menu, and then
 * works the named controls through the Focus, Pick, Named and Click helpers. AddPendingVisit
 * writes visits straight into Db without the UI, so the list, delete and sync tests start from
 * known local rows. Results are read from Db, List.DataSource, Server.Store and the toasts.
 */
using System;
using System.Linq;
using Headless;
using iReports360.Data;
using iReports360.Sqlite;
using iReports360.Views.HomePage;
using iReports360.Views.VisitsV;
using Syncfusion.XForms.Buttons;
using Syncfusion.XForms.ComboBox;
using Xamarin.Forms;
using Xunit;

namespace iReports360.Tests
{
    public class VisitTests : PhoneTest
    {
        /// <summary>
        /// Focusing the entry comes before Pick, as it does everywhere a picker value is chosen in
        /// these tests.
        /// </summary>
        void PickVisitType(string name)
        {
            Focus("VisitTypeEntry");
            Pick<VisitTypes>(t => t.VisitType1 == name);
        }

        /// <summary>
        /// Picks a product, types its sample count and presses the button inside ProductsGrid. A
        /// product with an empty count, or one already added, is refused with a toast.
        /// </summary>
        void AddProduct(string name, string samples)
        {
            Focus("ProductEntry");
            Pick<Products>(p => p.Product1 == name);
            Named<Entry>("SamplesEntry").Text = samples;
            Phone.Run(() => Phone.Find<ImageButton>(Named<Grid>("ProductsGrid")).SendClicked());
        }

        void Save()
        {
            Click(b => b.Text == "Save");
        }

        /// <summary>
        /// Each seeded visit uses contact 501 and gives every product 2 samples. The fixed
        /// VisitDate lets the sync test compare the exact date string that is sent.
        /// </summary>
        void AddPendingVisit(int id, params int[] productIds)
        {
            var db = Db;
            db.Insert(new Visits { Id = id, VisitDate = new DateTime(2026, 12, 1, 10, 30, 0), ContactID = 501, ContactName = "Dr. Mahmoud Salem", Comment = "Visit " + id, AMPM = "AM", CallType = 1 });
            foreach (var productId in productIds)
            {
                db.Insert(new VisitsProducts { VisitId = id, ProductID = productId, Samples = 2 });
            }
        }

        [Fact]
        public void New_Visit_stores_the_visit_with_its_products_and_lists_it()
        {
            LogIn();
            Menu("2");
            Assert.IsType<AddVisit>(Phone.Shown);

            Focus("VisitTypeEntry");
            // The filter "contact" leaves only "Contact visit", so the match ignores letter case.
            Named<SearchBar>("filterText").Text = "contact";
            Assert.Equal(new[] { "Contact visit" }, List.DataSource.DisplayItems.Cast<VisitTypes>().Select(t => t.VisitType1));
            Pick<VisitTypes>(t => t.VisitTypeID == 0);
            Focus("ContactNameEntry");
            Pick<Contacts>(c => c.ContactID == 501);
            // Index 1 is stored as CallType 2, as the tuple check below shows.
            Named<SfSegmentedControl>("CallType").SelectedIndex = 1;
            Focus("DoubleEntry");
            Pick<Doubles>(d => d.Id == 32);
            Named<SfComboBox>("AMPM").Text = "PM";
            Named<Entry>("CommentEntry").Text = "Discussed the new dosage";
            AddProduct("Cardiolin 10mg", "3");
            AddProduct("Amoxal 500mg", "5");
            AddProduct("Gastrofix syrup", "");
            AddProduct("Cardiolin 10mg", "4");
            // The two refusals are the empty count for Gastrofix and the second Cardiolin. The
            // stored rows below keep the first Cardiolin count of 3, not 4.
            Assert.Equal(2, Phone.Toasts.Count(t => t == "Product Not Added"));
            Save();

            var page = Assert.IsType<AllVisitsV>(Phone.Shown);
            var visit = Db.Table<Visits>().Single();
            Assert.Equal((501, "Dr. Mahmoud Salem", 0, 2, 32, "PM", "Discussed the new dosage"),
                (visit.ContactID, visit.ContactName, visit.VisitType, visit.CallType, visit.DoubleID, visit.AMPM, visit.Comment));
            var products = Db.Table<VisitsProducts>().OrderBy(p => p.ProductID).ToList();
            Assert.Equal(new[] { (visit.Id, 701, 3), (visit.Id, 703, 5) }, products.Select(p => (p.VisitId, p.ProductID, p.Samples)));
            Assert.Equal(visit.Id, Assert.IsType<Visits>(Assert.Single(List.DataSource.DisplayItems)).Id);
        }

        [Fact]
        public void New_Visit_refuses_each_missing_field_and_stores_nothing()
        {
            LogIn();
            Menu("2");

            // Fields are filled one at a time, and each Save reports the next missing one. The
            // last toast comes from the products button pressed with no product chosen.
            Save();
            PickVisitType("Contact visit");
            Save();
            Focus("ContactNameEntry");
            Pick<Contacts>(c => c.ContactID == 503);
            Save();
            Named<SfSegmentedControl>("CallType").SelectedIndex = 1;
            Save();
            Focus("DoubleEntry");
            Pick<Doubles>(d => d.Id == 31);
            Save();
            Phone.Run(() => Phone.Find<ImageButton>(Named<Grid>("ProductsGrid")).SendClicked());

            Assert.Equal(new[] { "Visit type is required ", "Contact name is required ", "AM/PM is required ", "Double name is required ", "Commment is required ", "Product is required " },
                Phone.Toasts.Where(t => t.EndsWith("required ")));
            Assert.IsType<AddVisit>(Phone.Shown);
            Assert.Empty(Db.Table<Visits>().ToList());
            // The refused product add stages nothing in the temporary products table.
            Assert.Empty(Db.Table<VisitsProductsTMP>().ToList());
        }

        [Fact]
        public void A_visit_type_other_than_a_contact_visit_hides_the_contact_and_products()
        {
            LogIn();
            Menu("2");

            PickVisitType("Office meeting");

            Assert.False(Named<View>("ContactNameEntryBOr").IsVisible);
            Assert.False(Named<View>("ProductsGrid").IsVisible);
            // The hidden contact field is set to "0" rather than left empty.
            Assert.Equal("0", Named<Entry>("ContactNameEntryID").Text);
        }

        [Fact]
        public void Visits_List_deletes_the_swiped_visit_also_the_last_and_only_one()
        {
            LogIn();
            AddPendingVisit(100, 701);
            AddPendingVisit(200, 702, 703);
            Menu("3");

            // Deleting index 1 and then index 0 takes the list from 2 to 1 and then to 0, so the
            // second pass deletes the last remaining visit. The tap goes to the first view in the
            // swiped item that has a gesture recognizer.
            foreach (var index in new[] { 1, 0 })
            {
                var swipeView = Phone.SwipeItem(List, index);
                Phone.Tap(Phone.FindAll<View>(swipeView).First(v => v.GestureRecognizers.Count > 0));
                Assert.Equal(index, List.DataSource.DisplayItems.Count);
            }

            Assert.Empty(Db.Table<Visits>().ToList());
            // The products of each deleted visit are removed along with it.
            Assert.Empty(Db.Table<VisitsProducts>().ToList());
            Assert.Equal(2, Phone.Toasts.Count(t => t == "Visit Deleted Successfully"));
        }

        [Fact]
        public void The_list_sync_icon_sends_each_visit_with_its_own_products()
        {
            LogIn();
            AddPendingVisit(100, 701);
            AddPendingVisit(200, 702, 703);
            Menu("3");

            Phone.Tap(Named<Image>("Sync_img"));

            // The server receives every field as a string. AgentID is the logged-in user's id 11,
            // and the date is sent day first with 24-hour time.
            Assert.Equal(new[] { "100", "200" }, Server.Store.Visits.Select(v => v["id"]));
            Assert.Equal(("11", "01/12/2026 10:30:00"), (Server.Store.Visits[0]["AgentID"], Server.Store.Visits[0]["VisitDate"]));
            // Products are sorted before the comparison, so only their pairing with the right
            // visit id is checked, not the order they were sent in.
            Assert.Equal(new[] { ("100", "701"), ("200", "702"), ("200", "703") },
                Server.Store.VisitProducts.Select(p => (p["VisitId"], p["ProductID"])).OrderBy(p => p));
            Assert.Empty(Db.Table<Visits>().ToList());
            Assert.Empty(List.DataSource.DisplayItems);
        }

        [Fact]
        public void The_Sync_Visits_menu_syncs_the_pending_visits_once_the_network_is_up()
        {
            LogIn();
            AddPendingVisit(100, 701);

            // With the network off, menu item 5 only shows a toast and keeps the visit. With it
            // back on, the same item uploads the visit and empties the local table.
            Phone.NetworkUp = false;
            Menu("5");
            Assert.Contains("No Internet Connection", Phone.Toasts);
            Assert.Single(Db.Table<Visits>().ToList());

            Phone.NetworkUp = true;
            Menu("5");
            Assert.IsType<AllVisitsV>(Phone.Shown);
            Assert.Equal("100", Assert.Single(Server.Store.Visits)["id"]);
            Assert.Empty(Db.Table<Visits>().ToList());
        }

        [Fact]
        public void Sync_keeps_the_visits_when_the_server_answers_an_error()
        {
            LogIn();
            AddPendingVisit(100, 701);
            // After SiteApiGone the sync shows an error toast and keeps the pending visit.
            SiteApiGone();

            Menu("5");

            Assert.Contains("Something Wrong please try again", Phone.Toasts);
            Assert.Single(Db.Table<Visits>().ToList());
        }

        [Fact]
        public void Back_from_a_list_page_rebuilds_the_master_detail_page()
        {
            LogIn();
            Menu("3");
            var before = Application.Current.MainPage;

            Phone.Run(() => Application.Current.MainPage.SendBackButtonPressed());

            // NotSame shows that going back builds a new MasterDetailPage instead of returning to
            // the earlier one.
            Assert.NotSame(before, Application.Current.MainPage);
            Assert.IsType<MasterDetailPage>(Application.Current.MainPage);
            Assert.IsType<Main>(Phone.Shown);
        }
    }
}
