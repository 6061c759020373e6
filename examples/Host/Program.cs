// The phone's part: prepares the device, starts the company server stand-in on 127.0.0.1, loads App,
// runs the main loop until idle and prints the page shown (toasts are printed as they come).
using Headless;
using iReports360;
using iReports360.Server;

using var server = CompanyServer.Start("http://127.0.0.1:0");
App.SitesAddress = server.Address + "/api/sites";
Phone.Prepare();
Phone.Run(() => new App());
Console.WriteLine("Shown: " + Phone.Shown.GetType().FullName);
