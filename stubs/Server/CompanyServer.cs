// Stand-in for the company's server API: answers each call the app makes from its store,
// for the asking UserID, and records the visits, visit products and check-ins the app sends.
using System.Globalization;

namespace iReports360.Server;

public sealed class CompanyServer : IDisposable
{
    readonly WebApplication app;

    CompanyServer(string url)
    {
        Store = Store.Load(Path.Combine(AppContext.BaseDirectory, "seed.json"));
        var builder = WebApplication.CreateSlimBuilder();
        builder.Logging.ClearProviders();
        builder.WebHost.UseUrls(url);
        app = builder.Build();

        app.MapGet("/api/sites", (HttpRequest request) => Store.Sites.Select(s => new
        {
            s.Id,
            s.SiteCode,
            s.SiteURL,
            SiteCon = Self(request) + "/sites/" + s.SiteCode + "/api",
            s.SiteName,
            DownloadURL = Self(request) + "/sites/" + s.SiteCode + "/files/"
        }));
        app.MapGet("/sites/{code:int}/files/{name}", (string name) =>
        {
            var path = Path.Combine(AppContext.BaseDirectory, "Brochures", name);
            return File.Exists(path) ? Results.File(path, "application/octet-stream") : Results.NotFound();
        });

        var api = app.MapGroup("/sites/{code:int}/api");
        api.MapPost("/Login/post", (int code, string Login, string Password) =>
            Store.Agents.Where(a => a.SiteCode == code && a.Login == Login && a.password == Password).Select(a => new { a.id, a.Login, a.password }));
        api.MapGet("/Doubles", (int code, int UserID) => Agent(code, UserID)?.Doubles);
        api.MapGet("/VisitsType", (int code, int UserID) => Agent(code, UserID)?.VisitTypes);
        api.MapGet("/Products", (int code, int UserID) => Agent(code, UserID)?.Products);
        api.MapGet("/ContactsList", (int code, int UserID) => Agent(code, UserID)?.Contacts);
        api.MapGet("/ProductsMaterial", (int code, int UserID) => Agent(code, UserID)?.Brochures);
        api.MapGet("/CheckView", (int code, int UserID, string dt) =>
        {
            var team = Agent(code, UserID)?.Team;
            var day = DateTime.ParseExact(dt, "dd-MM-yyyy", CultureInfo.InvariantCulture);
            lock (Store)
            {
                return Store.CheckIns.Where(c => c.CheckDate == day && Store.Agents.Any(a => a.id == c.AgentID && a.Team == team)).ToList();
            }
        });
        api.MapGet("/Visits/AddVisit", (HttpRequest request) => Record(Store.Visits, request));
        api.MapGet("/AddProducts/AddProducts", (HttpRequest request) => Record(Store.VisitProducts, request));
        api.MapGet("/CheckIN/AddCheckIN", (int code, int AgentID, int ContactID, string CheckIN_Time, string CheckIN_Lat, string CheckIN_Lon, string CheckIN_Address) =>
        {
            var agent = Agent(code, AgentID);
            if (agent == null)
            {
                return Results.NotFound();
            }
            var time = DateTime.ParseExact(CheckIN_Time, "dd/MM/yyyy HH:mm:ss", CultureInfo.InvariantCulture);
            lock (Store)
            {
                Store.CheckIns.Add(new CheckIn
                {
                    AgentID = AgentID,
                    RealName = agent.RealName,
                    ContactID = ContactID,
                    ContactName = agent.Contacts.FirstOrDefault(c => c.ContactID == ContactID)?.ContactName,
                    CheckDate = time.Date,
                    CheckIN_Time = time,
                    CheckIN_Lat = CheckIN_Lat,
                    CheckIN_Lon = CheckIN_Lon,
                    CheckIN_Address = CheckIN_Address
                });
            }
            return Results.Ok();
        });
        app.StartAsync().GetAwaiter().GetResult();
    }

    public Store Store { get; }

    public string Address => app.Urls.First();

    public static CompanyServer Start(string url)
    {
        return new CompanyServer(url);
    }

    public void WaitForShutdown()
    {
        app.WaitForShutdown();
    }

    public void Dispose()
    {
        app.StopAsync().GetAwaiter().GetResult();
    }

    static string Self(HttpRequest request)
    {
        return request.Scheme + "://" + request.Host;
    }

    Agent Agent(int siteCode, int userId)
    {
        return Store.Agents.FirstOrDefault(a => a.SiteCode == siteCode && a.id == userId);
    }

    static IResult Record(List<Dictionary<string, string>> into, HttpRequest request)
    {
        lock (into)
        {
            into.Add(request.Query.ToDictionary(q => q.Key, q => q.Value.ToString()));
        }
        return Results.Ok();
    }
}
