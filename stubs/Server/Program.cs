// Stand-in for the company's server: runs it alone, on the address given (default http://127.0.0.1:5080).
using iReports360.Server;

using var server = CompanyServer.Start(args.Length > 0 ? args[0] : "http://127.0.0.1:5080");
Console.WriteLine("Company server stand-in listening on " + server.Address);
server.WaitForShutdown();
