/*
 * Runs CompanyServer.exe from the test output folder as a child process on a loopback port, with a
 * new temporary data folder that tests fill through Write and Patient and check through Read. The
 * constructor picks the port, starts the process under mono when the Mono runtime is detected, and
 * returns only after the server's first output line starts with "listening". Dispose stops the
 * process and deletes the folder, ignoring failures in either step.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace cyleLio.Tests
{
    /// <summary>
    /// Starts the company server stand-in (stubs/CompanyServer) as a process on a free loopback port,
    /// with a temporary data folder that the tests fill.
    /// </summary>
    public sealed class CompanyServerFixture : IDisposable
    {
        private readonly Process process;

        public string DataDir { get; }
        public string BaseUrl { get; }
        /// <summary>The program's server setting: {BaseUrl}ifaces/</summary>
        public string Url => BaseUrl + "ifaces/";

        public CompanyServerFixture()
        {
            DataDir = Path.Combine(Path.GetTempPath(), "cserver_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(DataDir);
            // Binding to port 0 lets the operating system choose a free port; the listener is
            // stopped at once so the server can bind that port.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            BaseUrl = "http://127.0.0.1:" + port + "/";

            string exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "CompanyServer.exe");
            bool mono = Type.GetType("Mono.Runtime") != null;
            // Under mono the exe path becomes the first argument; the server then gets the port
            // and the quoted data folder.
            var info = new ProcessStartInfo(mono ? "mono" : exe, (mono ? "\"" + exe + "\" " : "") + port + " \"" + DataDir + "\"")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                CreateNoWindow = true,
            };
            process = Process.Start(info);
            // ReadLine blocks until the server writes a line, and gives null if the process ends
            // without output.
            string line = process.StandardOutput.ReadLine();
            if (line == null || !line.StartsWith("listening"))
                throw new InvalidOperationException("company server did not start: " + line);
        }

        public void Write(string relativePath, string text)
        {
            // Forward slashes become the platform separator, so callers can pass paths such as
            // "patients/21/patient.json" on any system.
            string file = Path.Combine(DataDir, relativePath.Replace('/', Path.DirectorySeparatorChar));
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            // UTF8Encoding(false) writes the text without a byte order mark.
            File.WriteAllText(file, text, new UTF8Encoding(false));
        }

        /// <summary>A patient of the doctor (account user_id); state 1 pending, 2 completed.</summary>
        public void Patient(int id, int doctor, string name = "Ann Lee", int state = 1) =>
            Write("patients/" + id + "/patient.json", "{\"id\":" + id + ",\"user_id\":" + doctor + ",\"state\":" + state + ",\"full_name\":\"" + name + "\",\"case_number\":\"K" + id + "\"}");

        public string Read(string relativePath) =>
            File.ReadAllText(Path.Combine(DataDir, relativePath.Replace('/', Path.DirectorySeparatorChar)));

        public void Dispose()
        {
            // The wait is capped at five seconds, and each step catches its own exceptions so that
            // folder cleanup still runs.
            try { if (!process.HasExited) process.Kill(); process.WaitForExit(5000); } catch (Exception) { }
            try { Directory.Delete(DataDir, true); } catch (Exception) { }
        }
    }
}
