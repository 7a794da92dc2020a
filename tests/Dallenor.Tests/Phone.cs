using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace Dallenor.Tests
{
    /// <summary>
    /// Runs the program as the README starts it: the phone (stubs/AndroidHost) as its own process, so
    /// each run is a fresh start of the app, fed a script of commands; and the backend replacement.
    /// </summary>
    public static class Phone
    {
        static readonly string root = FindRoot();

        static string FindRoot()
        {
            var dir = AppContext.BaseDirectory;
            while (!File.Exists(Path.Combine(dir, "Dallenor.sln"))) dir = Path.GetDirectoryName(dir);
            return dir;
        }

        /// <summary>The environment that makes the sign-in stand-in sign in this account.</summary>
        public static Dictionary<string, string> As(string account, bool forgotPassword = false) => new Dictionary<string, string>
            { ["DALLENOR_ACCOUNT"] = account, ["DALLENOR_FORGOT_PASSWORD"] = forgotPassword ? "1" : "" };

        /// <summary>The last screen the phone printed.</summary>
        public static string LastScreen(string output) => output.Substring(output.LastIndexOf("== "));

        /// <summary>A token as the sign-in stand-in issues it, for the user, expiring at exp (unix seconds).</summary>
        public static string Token(string user, long exp) =>
            B64("{}") + "." + B64("{\"sub\":\"" + user + "\",\"exp\":" + exp + "}") + ".";

        static string B64(string s) => Convert.ToBase64String(Encoding.UTF8.GetBytes(s)).TrimEnd('=').Replace('+', '-').Replace('/', '_');

        public static string NewDataFolder() => Path.Combine(Path.GetTempPath(), "dallenor-test-" + Guid.NewGuid().ToString("N"));

        /// <summary>Starts the app with HOME at dataDir, runs the commands (one a line, as typed at
        /// the host), quits and returns everything it printed.</summary>
        public static string Run(string dataDir, string serviceUrl, IDictionary<string, string> env, params string[] commands)
        {
            var start = Start(Path.Combine(AppContext.BaseDirectory, "AndroidHost.dll"), "--data " + dataDir + (serviceUrl == null ? "" : " --service " + serviceUrl), env);
            foreach (var command in commands) start.StandardInput.WriteLine(command);
            start.StandardInput.WriteLine("quit");
            var output = start.StandardOutput.ReadToEndAsync();
            if (!start.WaitForExit(120000)) start.Kill(true);
            return output.Result;
        }

        /// <summary>The backend replacement on a free port of 127.0.0.1; Dispose stops it.</summary>
        public sealed class Backend : IDisposable
        {
            readonly Process process;
            public readonly string Url;
            public readonly string DataFolder = NewDataFolder();

            public Backend()
            {
                var listener = new TcpListener(IPAddress.Loopback, 0);
                listener.Start();
                var port = ((IPEndPoint)listener.LocalEndpoint).Port;
                listener.Stop();
                Url = "http://127.0.0.1:" + port + "/";
                var dll = Path.Combine(root, "stubs", "Backend", "bin", new DirectoryInfo(AppContext.BaseDirectory).Parent.Name, "net10.0", "Backend.dll");
                process = Start(dll, "--port " + port + " --data " + DataFolder, null);
                using var client = new System.Net.Http.HttpClient();
                for (var i = 0; i < 100; i++)
                {
                    try { client.GetAsync(Url + "api/version").Wait(); return; }
                    catch (AggregateException) { Thread.Sleep(100); }
                }
            }

            /// <summary>Reads (json null) or writes a table of the user's, as another phone of theirs would.</summary>
            public string Table(string user, string table, string json = null)
            {
                using var client = new System.Net.Http.HttpClient();
                client.DefaultRequestHeaders.Add("Authorization", "bearer " + Token(user, 4102444800));
                var response = json == null ? client.GetAsync(Url + "tables/" + table).Result
                    : client.PostAsync(Url + "tables/" + table, new System.Net.Http.StringContent(json, Encoding.UTF8, "application/json")).Result;
                return response.EnsureSuccessStatusCode().Content.ReadAsStringAsync().Result;
            }

            public void Dispose() => process.Kill(true);
        }

        static Process Start(string dll, string args, IDictionary<string, string> env)
        {
            var info = new ProcessStartInfo("dotnet", "\"" + dll + "\" " + args)
            {
                RedirectStandardInput = true, RedirectStandardOutput = true, UseShellExecute = false
            };
            if (env != null) foreach (var pair in env) info.Environment[pair.Key] = pair.Value;
            return Process.Start(info);
        }
    }
}
