/*
 * Wraps the app's local SQLite database. It creates the tables, stores the sites, users, contacts,
 * products and check-ins it is given, and reads back site and user details. Every access goes
 * through Db, so each call opens its own connection to the same file. CreateTable must run before
 * any insert or read. Site lookups give null for an unknown code, while user lookups throw when
 * too few users are stored.
 */
using System;
using System.Linq;
using iReports360.Data;
using iReports360.Portable.Model;
using iReports360.Sqlite;
using SQLite;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace iReports360.Portable.Data
{
    public class DBRepository
    {
        /// <summary>
        /// This is a property, not a field: each read gets a fresh connection from the dependency
        /// service. Methods that run several statements copy it to a local so they share one
        /// connection.
        /// </summary>
        SQLiteConnection Db => DependencyService.Get<ISQLite>().GetConnection();

        /// <summary>
        /// True only for full internet access; ConstrainedInternet, Local, None and Unknown all
        /// give false.
        /// </summary>
        public static bool CheckInternetConnection()
        {
            return Connectivity.NetworkAccess == NetworkAccess.Internet;
        }

        // Opening the connection creates the database file.
        public void CreateDB()
        {
            // Closing at once leaves only the file behind; no table exists until CreateTable runs.
            Db.Close();
        }

        public void CreateTable()
        {
            // One connection serves all twelve tables. sqlite-net creates a table only if it is
            // missing and adds any new columns, so calling this again at startup keeps stored
            // rows.
            var db = Db;
            db.CreateTable<SiteInfoV>();
            db.CreateTable<UsersM>();
            db.CreateTable<Doubles>();
            db.CreateTable<VisitTypes>();
            db.CreateTable<Contacts>();
            db.CreateTable<Products>();
            db.CreateTable<Visits>();
            db.CreateTable<VisitsProducts>();
            db.CreateTable<VisitsProductsTMP>();
            db.CreateTable<CheckInOutV>();
            db.CreateTable<ChecksOnline>();
            db.CreateTable<ProductsMaterial>();
        }

        public void AddSites(int id, int siteCode, string siteURL, string siteCon, string siteName, string downloadURL)
        {
            // InsertOrReplace keys on Id, so a site with an Id already stored overwrites that row
            // instead of failing.
            Db.InsertOrReplace(new SiteInfoV { Id = id, SiteCode = siteCode, SiteURL = siteURL, SiteCon = siteCon, SiteName = siteName, DownloadURL = downloadURL });
        }

        SiteInfoV Site(int siteCode)
        {
            // Returns the first site with that code, or null. SiteCode is not the key, so two
            // sites may share it, and only one of them is returned.
            return Db.Table<SiteInfoV>().FirstOrDefault(s => s.SiteCode == siteCode);
        }

        /// <summary>
        /// GetConName, GetCompany and DownloadURL all give null when no site has the code.
        /// </summary>
        public string GetConName(int siteCode)
        {
            return Site(siteCode)?.SiteCon;
        }

        public string GetCompany(int siteCode)
        {
            return Site(siteCode)?.SiteName;
        }

        public string DownloadURL(int siteCode)
        {
            return Site(siteCode)?.DownloadURL;
        }

        public void InsertUser(string password, string login, int id, int type, int siteCode, string company)
        {
            // This is a plain Insert with a primary key the caller gives, so a second user with an
            // id already stored fails with a constraint error.
            Db.Insert(new UsersM { password = password, Login = login, id = id, type = type, SiteCode = siteCode, Company = company });
        }

        UsersM User(int index = 0)
        {
            // ElementAt throws when the table has fewer than index + 1 rows, so the user getters
            // need at least one stored user. No ordering is applied.
            return Db.Table<UsersM>().ElementAt(index);
        }

        public string GetUsersID()
        {
            // Returns the first user's id as text; for example, id 42 gives "42".
            return User().id.ToString();
        }

        public string GetUsername()
        {
            return User().Login;
        }

        public string GetLocalCompany()
        {
            return User().Company;
        }

        /// <summary>
        /// Returns the site code of the user at that position, as text.
        /// </summary>
        public string GetSiteCode(int index)
        {
            return User(index).SiteCode.ToString();
        }

        public void AddDoubles(string realName, int id)
        {
            // Keyed by Id, so adding the same Id again replaces the stored name.
            Db.InsertOrReplace(new Doubles { RealName = realName, Id = id });
        }

        public void AddVisitype(string visitType1, int visitTypeID)
        {
            // VisitTypes gets its own auto-increment Id, so adding the same VisitTypeID twice
            // stores two rows.
            Db.Insert(new VisitTypes { VisitType1 = visitType1, VisitTypeID = visitTypeID });
        }

        public void AddProducts(int id, string product1, int lineId)
        {
            // Keyed by Id, so a product with an Id already stored replaces that row.
            Db.InsertOrReplace(new Products { Id = id, Product1 = product1, LineId = lineId });
        }

        public void AddContact(int contactID, string contactName, string speciality, string address, string city, string phone,
            string place, string typ, int visitsCount, string region, string pharma, string grade)
        {
            // Contacts has its own auto-increment key, so inserting the same ContactID twice gives
            // two rows.
            Db.Insert(new Contacts
            {
                ContactID = contactID,
                ContactName = contactName,
                Speciality = speciality,
                Address = address,
                City = city,
                Phone = phone,
                Place = place,
                Typ = typ,
                VisitsCount = visitsCount,
                Region = region,
                Pharma = pharma,
                Grade = grade
            });
        }

        public void AddProductsMaterial(string product, int productID, string matDesc, string matURL, string matSize, string fileLocation)
        {
            // Rows get an auto-increment Id, so repeated material for a product accumulates rather
            // than replacing.
            Db.Insert(new ProductsMaterial { Product = product, ProductID = productID, MatDesc = matDesc, MatURL = matURL, MatSize = matSize, FileLocation = fileLocation });
        }

        public void AddCheckINOnline(string contactName, int contactID, DateTime checkDate, DateTime checkINTime, string lat, string lon, string address, string realName)
        {
            Db.Insert(new ChecksOnline
            {
                ContactName = contactName,
                ContactID = contactID,
                CheckDate = checkDate,
                CheckIN_Time = checkINTime,
                CheckIN_Lat = lat,
                CheckIN_Lon = lon,
                CheckIN_Address = address,
                RealName = realName
            });
        }

        // Removes the visit at that position of the pending list (ordered by Id) and its products.
        public int GetVisitIDX(int index)
        {
            var db = Db;
            // Pending visits are taken in ascending Id order. With Ids 3, 7 and 9, index 1 picks
            // visit 7, and an index of 3 or more throws.
            var visit = db.Table<Visits>().OrderBy(v => v.Id).ElementAt(index);
            // The visit's products go first, matched by VisitId, and then the visit itself, both
            // on the same connection.
            db.Table<VisitsProducts>().Delete(p => p.VisitId == visit.Id);
            db.Delete(visit);
            // In the example above this returns 7, the Id of the visit just removed.
            return visit.Id;
        }
    }
}
