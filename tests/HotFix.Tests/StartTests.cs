/*
 * Checks the start screen's progress label up to full and its hand-over to the login form, both
 * without a server. Also checks that an enum sent through AOTProblemExample's generic message path
 * reaches an IReceiver.
 */
using Xunit;

namespace HotFix.Tests
{
    public class StartTests
    {
        [Fact]
        public void TheStartScreenClimbsToFullAndHandsOverToTheLoginForm()
        {
            using var game = new Game(server: false);
            Assert.True(game.RunUntil(() => game.Loaded("StartAppScene")));
            var seen = new List<string>();
            // Each distinct progress line is collected on every step until the login scene loads.
            Assert.True(game.RunUntil(() =>
            {
                var shown = game.Show();
                var line = shown.Split('\n').FirstOrDefault(l => l.StartsWith("StartAppScene/Canvas/Scrollbar/lblVal"));
                if (line != null && !seen.Contains(line)) seen.Add(line);
                return game.Loaded("LoginScene");
            }));
            // At least three distinct values show the bar climbed rather than jumping straight to
            // full.
            Assert.True(seen.Count >= 3, string.Join(", ", seen));
            Assert.Contains("StartAppScene/Canvas/Scrollbar/lblVal \"100%\"", seen);

            game.RunUntil(() => !game.Loaded("StartAppScene"), 1);
            var login = game.Show();
            Assert.DoesNotContain("StartAppScene", login);
            Assert.Contains("LoginScene/Canvas/frmLogin/UserName [input]", login);
            Assert.Contains("LoginScene/Canvas/frmLogin/Password [input]", login);
            Assert.Contains("LoginScene/Canvas/frmLogin/loginBtn [click]", login);
            Assert.Contains("LoginScene/Canvas/frmLogin/registerBtn [click]", login);
            Assert.DoesNotContain("pnlTencent", login);
            // No log line may start with Exception or Error.
            Assert.DoesNotContain(game.Log, l => l.StartsWith("Exception") || l.StartsWith("Error"));
        }

        [Fact]
        public void TheManagerDeliversAnEnumToTheReceiverThroughTheGenericPath()
        {
            using var game = new Game(boot: false, server: false);
            var example = new UnityEngine.GameObject("example").AddComponent<Receiver>();
            // One frame is enough for the message to reach the receiver.
            UnityEngine.Engine.Frame();
            Assert.Equal(AOTProblemExample.AnyEnum.Zero, example.Received);
        }

        /// <summary>
        /// Received is an object, so the test compares the enum boxed as it was passed.
        /// </summary>
        class Receiver : AOTProblemExample, IReceiver
        {
            public object Received;

            void IReceiver.OnMessage<T>(T value) => Received = value;
        }
    }
}
