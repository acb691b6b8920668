/*
 * Gives the Server test collection one running stub server. The fixture is created once before the
 * collection's first test and disposed after its last. Tests run one at a time because they share
 * the server and Settings.Default.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Threading;
using Xunit;

// MaxParallelThreads -1 leaves tests without a synchronization context, as the program's non-UI threads are.
[assembly: CollectionBehavior(DisableTestParallelization = true, MaxParallelThreads = -1)]

namespace WebApiDemoClient.Tests
{
    /// <summary>
    /// Starts the built stub server (stubs/ApiServer) on the settings' address, unless one answers
    /// there already, and ends it after the tests.
    /// </summary>
    public sealed class StubServer : IDisposable
    {
        private readonly Process _process;

        public StubServer()
        {
            // A server already listening on port 5000 is reused and left running, since _process
            // then stays null.
            if (Answers())
                return;
            var root = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            // Walks up from the test binaries to the folder holding the solution file. The stub
            // must already be built, and the newest ApiServer.dll under its bin folder is started.
            while (!File.Exists(Path.Combine(root.FullName, "WebApiDemoClient.sln")))
                root = root.Parent;
            var dll = Directory.GetFiles(Path.Combine(root.FullName, "stubs", "ApiServer", "bin"), "ApiServer.dll", SearchOption.AllDirectories)
                .OrderByDescending(File.GetLastWriteTimeUtc).First();
            _process = Process.Start(new ProcessStartInfo("dotnet", "\"" + dll + "\" --urls http://localhost:5000")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true
            });
            // Reading the redirected output keeps the pipe drained, so the server does not stall
            // on a full buffer.
            _process.BeginOutputReadLine();
            // Waits up to 100 tries of 300 ms, about 30 seconds, for the port to accept
            // connections. If it never does, the tests go on and fail on their own requests.
            for (var i = 0; i < 100 && !Answers(); i++)
                Thread.Sleep(300);
        }

        private static bool Answers()
        {
            try
            {
                // Only a TCP connect is tried, so any listener on port 5000 counts as the server.
                using (new TcpClient("localhost", 5000))
                    return true;
            }
            catch (SocketException)
            {
                return false;
            }
        }

        public void Dispose()
        {
            if (_process != null && !_process.HasExited)
                _process.Kill();
        }
    }

    [CollectionDefinition("Server")]
    public class ServerCollection : ICollectionFixture<StubServer>
    {
    }
}
