/*
 * Runs the game through GameRun and, after GameRun.Wait(5), checks what startup put in place: the
 * manager, one environment and one interface among the components, a MouseCamera, both fonts, a
 * cursor and the counter's TrianglesCount.
 */
using System.Linq;
using System.Reflection;
using GFramework.Base;
using GFramework.Camera;
using GFramework.UI;
using Xunit;

namespace GameTesting.Tests
{
    public class StartTests
    {
        [Fact]
        public void StartJoinsManagerEnvironmentAndInterface()
        {
            GameRun.Play(GameRun.Wait(5), GameRun.Do(() =>
            {
                var game = GameManager.Instance.Game;
                Assert.Contains(GameManager.Instance, game.Components.Cast<object>());
                Assert.Single(game.Components.OfType<GFramework.Environment.Environment>());
                Assert.Single(game.Components.OfType<UserInterface>());
                Assert.IsType<MouseCamera>(GameManager.Instance.CameraManager.Current);
                Assert.NotNull(Fonts.Arial);
                Assert.NotNull(Fonts.TimesNewRoman);
                Assert.NotNull(GameManager.Instance.MouseManager.CurrentCursor);
                var counter = typeof(UserInterface).GetField("_counter", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(UserInterface.UI);
                // The counter comes from UserInterface.UI's private _counter; a null count makes
                // the comparison false and fails the test.
                Assert.True((int?)typeof(FPSCounter).GetProperty("TrianglesCount").GetValue(counter) >= 2);
            }));
        }
    }
}
