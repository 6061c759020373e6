using System;
using System.IO;
using System.Linq;
using Headless;
using iReports360.Data;
using iReports360.Sqlite;
using iReports360.Views.CheckInOut;
using iReports360.Views.VisitsV;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.GoogleMaps;
using Xunit;

namespace iReports360.Tests
{
    public class CheckInTests : PhoneTest
    {
        /// <summary>
        /// Adds a check-in by Sara at 11:00 today, so it appears beside the seeded one in today's
        /// report and on the map.
        /// </summary>
        void CheckInAtSarasClinic()
        {
            Server.Store.CheckIns.Add(new Server.CheckIn
            {
                AgentID = 11, RealName = "Sara Adel", ContactID = 501, ContactName = "Dr. Mahmoud Salem", CheckDate = DateTime.Today,
                CheckIN_Time = DateTime.Today.AddHours(11), CheckIN_Lat = "30.0444", CheckIN_Lon = "31.2357", CheckIN_Address = "12 Tahrir St"
            });
        }

        /// <summary>
        /// Label texts in tree order, joined by "|".
        /// </summary>
        static string Texts(Element view)
        {
            return string.Join("|", Phone.FindAll<Label>(view).Select(l => l.Text));
        }

        [Fact]
        public void Check_In_stores_and_sends_the_check_in_and_lists_it()
        {
            LogIn();
            Menu("4");
            // The page's ImageButton opens CheckIN.
            Phone.Run(() => Find<ImageButton>().SendClicked());
            Assert.IsType<CheckIN>(Phone.Shown);
            Focus("ContactNameEntry");
            Pick<Contacts>(c => c.ContactID == 502);
            // Set before the click, because the location is read when Check In is tapped.
            Phone.Location = new Location(30.0444, 31.2357);

            Click(b => b.Text == "Check In");

            var check = Db.Table<CheckInOutV>().Single();
            // Locally RealName is the login "sara". The server instead fills "Sara Adel" from its
            // agent record.
            Assert.Equal((502, "El Ezaby Pharmacy", "30.0444", "31.2357", "4 Nile Corniche", "sara"),
                (check.ContactID, check.ContactName, check.CheckIN_Lat, check.CheckIN_Lon, check.CheckIN_Address, check.RealName));
            var sent = Server.Store.CheckIns.Last();
            Assert.Equal((11, "Sara Adel", 502, "El Ezaby Pharmacy", "4 Nile Corniche", DateTime.Today), (sent.AgentID, sent.RealName, sent.ContactID, sent.ContactName, sent.CheckIN_Address, sent.CheckDate));
            Assert.IsType<AllChecksV>(Phone.Shown);
            var group = Assert.Single(List.DataSource.Groups);
            Assert.Equal("sara", group.Key);

            Phone.TapItem(List, Assert.Single(group.Items));

            Assert.IsType<CheckIN_EDT>(Phone.Shown);
            // Both the label and the expected text format the time in the test culture, ar-SA.
            Assert.Equal("El Ezaby Pharmacy|" + check.CheckIN_Time + "|4 Nile Corniche", Texts(Phone.Shown));
        }

        [Fact]
        public void Check_In_refuses_an_empty_contact_and_keeps_one_made_offline()
        {
            LogIn();
            Menu("4");
            Phone.Run(() => Find<ImageButton>().SendClicked());

            Click(b => b.Text == "Check In");
            Assert.Contains("Contact is required ", Phone.Toasts);
            Assert.Empty(Db.Table<CheckInOutV>().ToList());

            Focus("ContactNameEntry");
            Pick<Contacts>(c => c.ContactID == 501);
            Phone.Location = new Location(30.0444, 31.2357);
            Phone.NetworkUp = false;
            Click(b => b.Text == "Check In");
            Assert.Contains("No Internet Connection", Phone.Toasts);
            Assert.Equal(501, Db.Table<CheckInOutV>().Single().ContactID);
            // Still the seed's two check-ins: the offline one was never sent.
            Assert.Equal(2, Server.Store.CheckIns.Count);
        }

        [Fact]
        public void Check_In_Report_lists_todays_team_check_ins_by_agent()
        {
            LogIn();
            CheckInAtSarasClinic();

            Menu("7");

            Assert.Equal(new object[] { "Karim Hassan", "Sara Adel" }, List.DataSource.Groups.Select(g => g.Key));
            var sara = (ChecksOnline)List.DataSource.Groups[1].Items.Single();
            Phone.TapItem(List, sara);
            Assert.IsType<CheckIN_EDT2>(Phone.Shown);
            Assert.Equal("Sara Adel|Dr. Mahmoud Salem|" + sara.CheckIN_Time + "|12 Tahrir St", Texts(Phone.Shown));
        }

        [Fact]
        public void Check_In_Report_and_Tracking_without_network_or_with_a_server_error_say_so()
        {
            LogIn();
            Phone.NetworkUp = false;

            Menu("7");

            // Offline, the report gives this toast and an empty list, not the error toast.
            Assert.Contains("No Internet Connection", Phone.Toasts);
            Assert.Empty(List.DataSource.DisplayItems);

            Phone.NetworkUp = true;
            SiteApiGone();
            Menu("7");
            Assert.Empty(List.DataSource.DisplayItems);
            Menu("10");
            Assert.Empty(Find<Map>().Pins);
            // One error toast from the report and one from tracking. The offline call gave a
            // different message.
            Assert.Equal(2, Phone.Toasts.Count(t => t == "Something Wrong please try again"));
        }

        [Fact]
        public void CheckIn_Tracking_pins_todays_check_ins_on_the_styled_map()
        {
            LogIn();
            CheckInAtSarasClinic();

            Menu("10");

            var map = Find<Map>();
            Assert.Equal(new[] { "Karim Hassan", "Sara Adel" }, map.Pins.Select(p => p.Label));
            // Pin address is "contact ,time ,address", with the 11:00 time as 11:00:00.
            Assert.Equal("Dr. Mahmoud Salem ,11:00:00 ,12 Tahrir St", map.Pins[1].Address);
            // Centred on the coordinates of Sara's check-in, the second pin.
            Assert.Equal((30.0444, 31.2357), (map.VisibleRegion.Center.Latitude, map.VisibleRegion.Center.Longitude));
            // Relative to the test output folder. Five levels up is the folder that holds src.
            Assert.Equal(File.ReadAllText("../../../../../src/MapStyle.json"), map.MapStyle.JsonStyle);
        }
    }
}
