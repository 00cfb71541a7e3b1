/*
 * Starts PlatformServer.dll from the test's output folder as a child process on a free loopback
 * port. It signs in through ServerConnector and AuthClient, then follows the connector's state
 * changes to LoggedIn and, after Disconnect, to LoggedOut. The process is killed however the test
 * ends.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using BRARIVIA.Core.Server;
using BRARIVIA.Core.Server.Auth;
using Utils.Common.Queue;
using Xunit;

namespace Program.Tests.Core
{
    public class SignInTests
    {
        [Fact]
        public void A_login_signs_in_through_the_platform_connector_to_the_loopback_server_which_grants_no_licence_and_signs_out()
        {
            // Binding port 0 lets the system pick a free port, which is released again for the
            // server process to use.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            // DOTNET_HOST_PATH names the dotnet host running the tests when it is set; otherwise
            // "dotnet" is looked up on the path.
            var start = new ProcessStartInfo(Environment.GetEnvironmentVariable("DOTNET_HOST_PATH") ?? "dotnet") { RedirectStandardOutput = true, UseShellExecute = false };
            start.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "PlatformServer.dll"));
            start.ArgumentList.Add(port.ToString());
            using var server = Process.Start(start);
            try
            {
                // Reading the server's first output line makes the test wait until the server is
                // listening before connecting.
                Assert.StartsWith("platform server stand-in listening", server.StandardOutput.ReadLine());

                var states = new BlockingCollection<ServerConnectorStates>();
                var client = new AuthClient(new SingleThreadQueue());
                // the platform's sign-in: the connector makes the user key and connects its client
                var connector = new ServerConnector(client) { EndPoint = new IPEndPoint(IPAddress.Loopback, port), Login = "trader", Password = "secret" };
                connector.StateChanged += (state, _) => states.Add(state);

                connector.Connect(false);
                // The connector may pass through other states before LoggedIn. Each wait gets 20
                // s, and the loop ends on LoggedIn or on a timeout, which the assert after it
                // catches.
                Assert.True(states.TryTake(out var state, TimeSpan.FromSeconds(20)));
                while (state != ServerConnectorStates.LoggedIn && states.TryTake(out state, TimeSpan.FromSeconds(20)))
                {
                }

                Assert.Equal(ServerConnectorStates.LoggedIn, state);
                Assert.NotNull(client.SessionToken);
                // Signed in with a session token, but the account has no licence, so requests are
                // not allowed.
                Assert.False(client.IsRequestAllowed);

                connector.Disconnect();
                // The first state after Disconnect must be LoggedOut.
                Assert.True(states.TryTake(out state, TimeSpan.FromSeconds(20)));
                Assert.Equal(ServerConnectorStates.LoggedOut, state);
            }
            finally
            {
                server.Kill();
            }
        }
    }
}
