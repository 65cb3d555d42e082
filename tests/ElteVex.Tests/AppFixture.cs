using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ElteVex.Tests
{
    /// <summary>
    /// Runs the web service replacement on a free local port for the whole test run, and starts the
    /// app on the console phone for each test.
    /// </summary>
    public class AppFixture : IDisposable
    {
        Process service;
        int port;
        public readonly List<string> ServiceOutput = new List<string>();

        public AppFixture()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            Environment.SetEnvironmentVariable("FRINGE_SERVICE_URL", "http://127.0.0.1:" + port + "/FringeService2020.asmx");
            StartService();
        }

        /// <summary>A restart forgets every user and session, as a server that lost them would.</summary>
        public void StartService()
        {
            Dispose();
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            while (!Directory.Exists(Path.Combine(dir, "stubs", "FringeService")))
                dir = Path.GetDirectoryName(dir.TrimEnd(Path.DirectorySeparatorChar));
            string exe = Directory.GetFiles(Path.Combine(dir, "stubs", "FringeService", "bin"), "FringeService.exe", SearchOption.AllDirectories).First();
            service = Process.Start(new ProcessStartInfo("mono", "\"" + exe + "\" " + port) { UseShellExecute = false, RedirectStandardOutput = true });
            var ready = new System.Threading.ManualResetEvent(false);
            var output = service.StandardOutput;
            new System.Threading.Thread(() =>
            {
                string line;
                while ((line = output.ReadLine()) != null)
                {
                    lock (ServiceOutput) ServiceOutput.Add(line);
                    if (line.StartsWith("listening")) ready.Set();
                }
            }) { IsBackground = true }.Start();
            ready.WaitOne(30000);
        }

        public void Dispose()
        {
            if (service != null && !service.HasExited)
            {
                service.Kill();
                service.WaitForExit();
            }
        }
    }

    [CollectionDefinition("app")]
    public class AppCollection : ICollectionFixture<AppFixture> { }

    /// <summary>A fresh start of the app on a phone, with its own storage unless one is given.</summary>
    public class App : IDisposable
    {
        public readonly Phone.ConsolePhone Phone;
        public readonly string Storage;
        public string Screen;

        public App(string storage = null)
        {
            Storage = storage ?? Path.Combine(Path.GetTempPath(), "syvatec-" + Guid.NewGuid().ToString("N"));
            Phone = new Phone.ConsolePhone(typeof(MainActivity).Assembly, Storage);
            Phone.Start();
            Screen = Phone.Screen();
        }

        /// <summary>An e-mail address that no account has yet.</summary>
        public static string NewEmail()
        {
            return "u" + Guid.NewGuid().ToString("N").Substring(0, 10) + "@example.com";
        }

        /// <summary>A new account, signed in, back on the main menu.</summary>
        public static App SignedIn()
        {
            var app = new App();
            app.Register(NewEmail());
            app.Do("tap cmdSave");
            return app;
        }

        /// <summary>Runs each command in turn and returns the last screen.</summary>
        public string Do(params string[] commands)
        {
            foreach (string c in commands)
                Screen = Phone.Do(c);
            return Screen;
        }

        /// <summary>The row number of the first row of the list whose text holds the given text.</summary>
        public int Row(string list, string text)
        {
            var lines = Screen.Split('\n');
            int at = Array.FindIndex(lines, l => l.StartsWith(list + ":"));
            var row = lines.Skip(at + 1).TakeWhile(l => l.StartsWith("  [")).First(l => l.Contains(text));
            return int.Parse(row.Substring(3, row.IndexOf(']') - 3));
        }

        /// <summary>Taps the first row of the list holding the given text.</summary>
        public string Pick(string list, string text)
        {
            return Do("item " + list + " " + Row(list, text));
        }

        /// <summary>Registers a new account through the Register screen and saves My Details as they are.</summary>
        public string Register(string email, string name = "Robin Reid")
        {
            Pick("tableMenu", "Logon / Register");
            Do("tap cmdRegister", "type txtEmail " + email, "type txtName " + name, "type txtPassword1 secret1", "type txtPassword2 secret1", "tap chkAgree", "tap cmdRegister");
            return Screen;
        }

        public string Logon(string email, string password, bool automatic = false)
        {
            Pick("tableMenu", "Logon / Register");
            Do("type txtUserId " + email, "type txtPassword " + password);
            if (automatic) Do("tap chkAutoLogin");
            return Do("tap cmdLogon");
        }

        /// <summary>Opens a show from the main menu's search box.</summary>
        public string OpenShow(string title)
        {
            Do("submit barSearch " + title);
            return Pick("lstSearch", title);
        }

        public void Dispose()
        {
            Phone.Stop();
        }
    }
}
