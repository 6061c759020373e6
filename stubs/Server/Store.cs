// Stand-in for the company's server: its store, seeded from seed.json, and what the app has sent it.
using System.Text.Json;

namespace iReports360.Server;

public class Site
{
    public int Id { get; set; }
    public int SiteCode { get; set; }
    public string SiteURL { get; set; }
    public string SiteName { get; set; }
}

public class Double
{
    public int Id { get; set; }
    public string RealName { get; set; }
}

public class VisitType
{
    public int VisitTypeID { get; set; }
    public string VisitType1 { get; set; }
}

public class Product
{
    public int Id { get; set; }
    public string Product1 { get; set; }
    public int LineId { get; set; }
}

public class Contact
{
    public int ContactID { get; set; }
    public string ContactName { get; set; }
    public string Speciality { get; set; }
    public string Address { get; set; }
    public string City { get; set; }
    public string Phone { get; set; }
    public string Place { get; set; }
    public string Typ { get; set; }
    public string Region { get; set; }
    public string Pharma { get; set; }
    public string Grade { get; set; }
}

public class Brochure
{
    public string Product { get; set; }
    public int ProductID { get; set; }
    public string MatDesc { get; set; }
    public string MatURL { get; set; }
    public string MatSize { get; set; }
}

public class CheckIn
{
    public int AgentID { get; set; }
    public string RealName { get; set; }
    public int ContactID { get; set; }
    public string ContactName { get; set; }
    public DateTime CheckDate { get; set; }
    public DateTime CheckIN_Time { get; set; }
    public string CheckIN_Lat { get; set; }
    public string CheckIN_Lon { get; set; }
    public string CheckIN_Address { get; set; }
}

public class Agent
{
    public int id { get; set; }
    public string Login { get; set; }
    public string password { get; set; }
    public string RealName { get; set; }
    public int SiteCode { get; set; }
    public string Team { get; set; }
    public List<Double> Doubles { get; set; } = new();
    public List<VisitType> VisitTypes { get; set; } = new();
    public List<Product> Products { get; set; } = new();
    public List<Contact> Contacts { get; set; } = new();
    public List<Brochure> Brochures { get; set; } = new();
}

public class Store
{
    public List<Site> Sites { get; set; } = new();
    public List<Agent> Agents { get; set; } = new();
    public List<CheckIn> CheckIns { get; set; } = new();
    public List<Dictionary<string, string>> Visits { get; } = new();
    public List<Dictionary<string, string>> VisitProducts { get; } = new();

    // The seed's check-ins give a time of day: they are dated the day the server starts, and named after their agent.
    public static Store Load(string path)
    {
        var store = JsonSerializer.Deserialize<Store>(File.ReadAllText(path), new JsonSerializerOptions { PropertyNameCaseInsensitive = true, ReadCommentHandling = JsonCommentHandling.Skip });
        foreach (var check in store.CheckIns)
        {
            check.CheckDate = DateTime.Today;
            check.CheckIN_Time = DateTime.Today + check.CheckIN_Time.TimeOfDay;
            check.RealName = store.Agents.First(a => a.id == check.AgentID).RealName;
        }
        return store;
    }
}
