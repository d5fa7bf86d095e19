/*
 * Points the login at a local TCP listener that accepts each connection and drops it, then checks
 * how the client retries. A retry banner shows with no alert, and after five attempts the
 * link-error alert appears. The loading overlay is then hidden, and LinkError is set and saved.
 * The harness runs without its own server so that requests reach this listener through
 * GAME_LOGIN_URL.
 */
using System.Net;
using System.Net.Sockets;
using Xunit;

namespace HotFix.Tests
{
    public class LinkTests
    {
        [Fact]
        public void AFailingCallIsTriedFiveTimesThenTheLinkErrorShows()
        {
            using var game = new Game(server: false);
            // A server that takes each connection and drops it.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int tries = 0;
            _ = Task.Run(async () =>
            {
                while (true)
                {
                    using var client = await listener.AcceptTcpClientAsync();
                    // The accept loop runs on the thread pool, so the count is raised with
                    // Interlocked. Disposing the client at once drops the connection.
                    Interlocked.Increment(ref tries);
                }
            });
            Environment.SetEnvironmentVariable("GAME_LOGIN_URL", "http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port + "/");
            try
            {
                game.ToLogin();
                game.Click("LoginScene/Canvas/frmLogin/loginBtn");
                Assert.True(game.RunUntil(() => game.Show().Contains("DontDestroyOnLoad/[Loading]ServerLink/Text \"Connection lost, retrying...\"")), game.Show());
                Assert.False(game.Loaded("AlertScene"));
                Assert.True(game.RunUntil(() => game.Show().Contains("AlertScene/Canvas/window/lblText \"Could not reach the server. Please check your network.\"")), game.Show());
                Assert.Equal(5, tries);
                Assert.False(HotFix_Common.LoadingManager.Instance.Show);
                // A short wait gives the banner time to close before the test checks that it is
                // gone.
                game.RunUntil(() => false, 0.2f);
                Assert.DoesNotContain("[Loading]ServerLink", game.Show());
                Assert.True(HotFix_Common.RemoteClient.Instance.LinkError);
                Assert.Contains("LinkError", HotFix_Common.JsonLocalManage.Instance.GetJsonToString());
            }
            finally
            {
                // Stopped in every case so the port is freed even when an assert fails.
                listener.Stop();
            }
        }
    }
}
