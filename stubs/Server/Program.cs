// Starts the back end's stand-in:
//   dotnet run --project stubs/Server -- --urls http://127.0.0.1:5080 [--data data.json]
using Microsoft.Extensions.Hosting;
using Server;
using System;
using System.IO;

string url = "http://127.0.0.1:5080";
string data = Path.Combine(AppContext.BaseDirectory, "data.json");
for (int i = 0; i + 1 < args.Length; i += 2)
{
    if (args[i] == "--urls") url = args[i + 1];
    else if (args[i] == "--data") data = args[i + 1];
}

BackEnd backEnd = BackEnd.Start(url, data);
Console.WriteLine($"Listening on {backEnd.ApiAddress}");
backEnd.App.WaitForShutdown();
