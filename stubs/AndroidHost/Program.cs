// Starts the app on the stand-in phone and reads commands from standard input (one a line):
//   tap TEXT | type FIELD TEXT | back | wait SECONDS | quit
// The data folder (HOME, where the app keeps its files) comes from --data DIR or DALLENOR_HOME;
// --service URL sets the app's service address (the backend replacement).
using System;
using System.Threading;
using AndroidHost;
using StandIn;

var data = Environment.GetEnvironmentVariable("DALLENOR_HOME");
string service = null;
for (var i = 0; i < args.Length - 1; i++)
{
    if (args[i] == "--data") data = args[i + 1];
    if (args[i] == "--service") service = args[i + 1];
}

var host = Host.Start(data, service);
host.PrintIfChanged();
new Thread(() => { while (true) { Thread.Sleep(250); host.PrintIfChanged(); } }) { IsBackground = true }.Start();
string line;
while ((line = Console.ReadLine()) != null)
{
    Phone.Print("> " + line);
    try
    {
        if (!host.Run(line)) break;
    }
    catch (Exception e)
    {
        // A command the screen cannot take; anything else was thrown by the app itself.
        Phone.Print(e is ArgumentException || e is InvalidOperationException || e is FormatException ? "! " + e.Message : "[crash] " + e);
    }
    host.PrintIfChanged();
}
