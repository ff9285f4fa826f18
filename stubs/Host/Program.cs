// Starts the app on the phone stand-in and prints each page that shows, until the showing page
// has stayed the same for a few seconds.
//   dotnet run --project stubs/Host -- --server http://127.0.0.1:5080/api/ [--data folder]
using Host;
using System;
using System.IO;
using System.Threading;

string server = null;
string data = Path.Combine(Path.GetTempPath(), "EltaNia");
for (int i = 0; i + 1 < args.Length; i += 2)
{
    if (args[i] == "--server") server = args[i + 1];
    else if (args[i] == "--data") data = args[i + 1];
}
if (server == null)
{
    Console.Error.WriteLine("usage: Host --server http://127.0.0.1:PORT/api/ [--data folder]");
    return 2;
}

PhoneHost.Start(server, data);
string shown = null;
DateTime changed = DateTime.Now;
while (DateTime.Now - changed < TimeSpan.FromSeconds(5))
{
    string name = PhoneHost.MainThread.Run(() => PhoneHost.ShowingPage?.GetType().Name);
    if (name != shown)
    {
        Console.WriteLine($"Showing: {name}");
        shown = name;
        changed = DateTime.Now;
    }
    Thread.Sleep(100);
}
return 0;
