/*
 * Starts KNmComcaServer.exe from the test's base directory under mono, on a loopback port found
 * once by binding a listener to port 0 and releasing it. Start can be called again after Dispose
 * to bring the server back on that same port. The server's output lines are collected in Lines.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace KNmComcaBD.Tests
{
    // Runs the stand-in application server of stubs/ under mono on a loopback port.
    public sealed class StandIn : IDisposable
    {
        public readonly string Port;
        public readonly ConcurrentQueue<string> Lines = new ConcurrentQueue<string>();
        private Process process;

        public StandIn()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            Port = ((IPEndPoint)listener.LocalEndpoint).Port.ToString();
            listener.Stop();
            Start();
        }

        public void Start()
        {
            string exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "KNmComcaServer.exe");
            ProcessStartInfo info = new ProcessStartInfo("mono", "\"" + exe + "\" " + Port)
            {
                UseShellExecute = false,
                RedirectStandardOutput = true
            };
            process = Process.Start(info);
            StreamReader output = process.StandardOutput;
            // Reading the first line blocks until the server prints its listening message, which
            // comes after host.Open, so clients can connect once Start returns.
            Lines.Enqueue(output.ReadLine());
            // A background thread keeps queuing the rest of the output without keeping the test
            // process alive.
            new Thread(() => { string line; while ((line = output.ReadLine()) != null) Lines.Enqueue(line); }) { IsBackground = true }.Start();
        }

        public void Dispose()
        {
            process.Kill();
            // Waiting for exit ensures the process has ended before Start is called again on the
            // same port.
            process.WaitForExit();
        }
    }
}
