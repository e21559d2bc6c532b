/*
 * Tests keyboard events, key-to-character mapping, action key sequences, mouse events, cursor
 * hiding and the mouse camera. Most tests play steps in the shared game through Play, one step per
 * frame: keys are faked with Hold, which sets MonoGame's held-key list, while mouse buttons,
 * pointer motion and the wheel go through xdotool, with Until waiting, pointer jiggling, until the
 * game has seen them. The exit test instead starts the game as a separate process and presses real
 * keys in its window.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Threading;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using GFramework.Base;
using GFramework.Camera;
using GFramework.Input;
using Xunit;
using static GameTesting.Tests.GameRun;

namespace GameTesting.Tests
{
    public class InputTests
    {
        private static void AssertNear(Vector3 expected, Vector3 actual)
        {
            Assert.True(Vector3.Distance(expected, actual) < 0.01f, $"expected {expected}, got {actual}");
        }

        [Fact]
        public void ExitKeysEndTheProgram()
        {
            // Each combination, Escape alone and left Alt with x, gets a fresh process, since a
            // passing run ends the program.
            foreach (var keys in new[] { new[] { "Escape" }, new[] { "Alt_L", "x" } })
            {
                var start = new ProcessStartInfo("dotnet", "GameTesting.dll") { WorkingDirectory = AppContext.BaseDirectory };
                using (var program = Process.Start(start))
                {
                    // search --sync blocks until a visible window of that process exists; the
                    // following sleep leaves the game time to start reading input.
                    XDo("search --sync --onlyvisible --pid " + program.Id);
                    Thread.Sleep(1000);
                    foreach (var key in keys)
                    {
                        // Keys go down one by one with a pause, so the game sees them in order and
                        // held together; they are released in reverse order.
                        XDo("keydown " + key);
                        Thread.Sleep(300);
                    }
                    XDo("keyup " + string.Join(" ", keys.Reverse()));
                    // After 10 seconds a still running program is killed so it does not outlive
                    // the test, and the assertion then fails.
                    bool exited = program.WaitForExit(10000);
                    if (!exited)
                        program.Kill();
                    Assert.True(exited, string.Join("+", keys) + " did not end the program");
                }
            }
        }

        [Fact]
        public void ActionMapperFollowsItsSequenceRules()
        {
            var mapper = new ActionKeyMapper();
            int fired = 0;
            // Each Do takes one frame, so holding Control in one step and Control with B in the
            // next presses the combo in order; each count is checked a step later, once the game
            // has seen those keys.
            Play(
                Do(() =>
                {
                    // AddAction refuses a sequence that repeats one key and accepts two different
                    // keys.
                    Assert.False(mapper.AddAction("TWICE", Keys.B, Keys.B));
                    Assert.True(mapper.AddAction("COMBO", Keys.LeftControl, Keys.B));
                    mapper.Initialize();
                    mapper.ActionFired += (s, e) => fired++;
                    // Control stays held at the end of this frame so that B joins it in the next.
                    Hold(Keys.LeftControl);
                }),
                Do(() => Hold(Keys.LeftControl, Keys.B)),
                Do(() => { Assert.Equal(1, fired); Hold(Keys.LeftControl); }),
                // The final key again, with the first still held, fires again.
                Do(() => Hold(Keys.LeftControl, Keys.B)),
                Do(() => { Assert.Equal(2, fired); Hold(Keys.LeftControl); }),
                // Releasing the first key drops the progress, before the final key is pressed too.
                Do(() => Hold()),
                Do(() => Hold(Keys.LeftControl)),
                Do(() => Hold()),
                Do(() => Hold(Keys.B)),
                Do(() => { Assert.Equal(2, fired); Hold(); }),
                Do(() => Hold(Keys.LeftControl)),
                // Disabling drops the progress too.
                Do(() => { mapper.Enabled = false; mapper.Enabled = true; }),
                Do(() => Hold(Keys.LeftControl, Keys.B)),
                Do(() => { Assert.Equal(2, fired); Hold(); }),
                Do(() => { Assert.True(mapper.RemoveAction("COMBO")); Hold(Keys.LeftControl); }),
                Do(() => Hold(Keys.LeftControl, Keys.B)),
                Do(() => Assert.Equal(2, fired)));
        }

        [Fact]
        public void KeyboardReportsChangedKeysAndHeldCharacters()
        {
            var down = new List<Keys[]>();
            var up = new List<Keys[]>();
            var typed = new List<KeyboardCharEventArgs>();
            Play(
                Do(() =>
                {
                    // The game's own keyboard is updated every frame, so the handlers see the keys
                    // set by Hold.
                    var keyboard = GameManager.Instance.Keyboard;
                    keyboard.KeysDown += (s, e) => down.Add(e.Keys);
                    keyboard.KeysUp += (s, e) => up.Add(e.Keys);
                    keyboard.KeyPressed += (s, e) => typed.Add(e);
                    // K stays held across the Wait(12) frames: KeysDown and KeysUp must each fire
                    // once over that span, while KeyPressed may fire any number of times, each
                    // reporting 'k' with only K held.
                    Hold(Keys.K);
                }),
                Wait(12),
                Do(() => Hold()),
                Do(() =>
                {
                    Assert.Equal(new[] { Keys.K }, down.Single());
                    Assert.Equal(new[] { Keys.K }, up.Single());
                    Assert.NotEmpty(typed);
                    Assert.All(typed, e => { Assert.Equal('k', e.Char); Assert.Equal(new[] { Keys.K }, e.Keys); });
                }));
        }

        [Fact]
        public void KeyToCharFollowsShiftDigitsPunctuationAndLanguage()
        {
            Play(Do(() =>
            {
                // A separate Keyboard outside the game, updated by hand right after Hold, so it
                // reads just the keys set there.
                var keyboard = new GFramework.Input.Keyboard();
                Hold(Keys.LeftShift);
                keyboard.Update(new GameTime());
                // With Shift held, letters turn upper case and digits and punctuation give their
                // shifted signs; F1 has no character and maps to null.
                Assert.Equal(new char?[] { 'A', '!', '<', null }, new[] { Keys.A, Keys.D1, Keys.OemComma, Keys.F1 }.Select(k => keyboard.KeyToChar(k)));
                Hold();
                keyboard.Update(new GameTime());
                Assert.Equal(new char?[] { 'a', '1', ',', null }, new[] { Keys.A, Keys.D1, Keys.OemComma, Keys.F1 }.Select(k => keyboard.KeyToChar(k)));
                var culture = Thread.CurrentThread.CurrentUICulture;
                // KeyToChar follows the thread's UI culture: under ru-RU the Q key gives 'й'. The
                // old culture is put back in finally, since this runs on the game thread that
                // plays every later script.
                Thread.CurrentThread.CurrentUICulture = new CultureInfo("ru-RU");
                try
                {
                    Assert.Equal('й', keyboard.KeyToChar(Keys.Q));
                }
                finally
                {
                    Thread.CurrentThread.CurrentUICulture = culture;
                }
            }));
        }

        [Fact]
        public void MouseReportsButtonsWheelMovesAndDrags()
        {
            var pressed = new List<MouseButtons>();
            var released = new List<MouseButtons>();
            var wheel = new List<int>();
            var moves = new List<MouseMovedEventArgs>();
            var drags = new List<string>();
            var mouse = (MouseIO)null;
            Play(
                Do(() =>
                {
                    mouse = GameManager.Instance.MouseManager;
                    mouse.MouseButtonsPressed += (s, e) => pressed.Add(e.Buttons);
                    mouse.MouseButtonsReleased += (s, e) => released.Add(e.Buttons);
                    mouse.MouseWheelScrolled += (s, e) => wheel.Add(e.Delta);
                    mouse.MouseMoved += (s, e) => moves.Add(e);
                    mouse.DragStarted += (s, e) => drags.Add("started");
                    mouse.DragContinued += (s, e) => drags.Add("continued");
                    mouse.DragEnded += (s, e) => drags.Add("ended");
                }),
                Until(() => moves.Count > 0),
                Do(() =>
                {
                    var move = moves.Last();
                    Assert.NotEqual(Vector2.Zero, move.MovedDelta);
                    // The delta must equal current minus previous position, and the mouse's own
                    // position and last-move properties must agree with the event.
                    Assert.Equal(new Vector2(move.CurrentPosition.X - move.PrevPosition.X, move.CurrentPosition.Y - move.PrevPosition.Y), move.MovedDelta);
                    Assert.Equal(move.CurrentPosition, mouse.PointPosition);
                    Assert.Equal(new Vector2(move.CurrentPosition.X, move.CurrentPosition.Y), mouse.VectorPosition);
                    Assert.Equal(move.MovedDelta, mouse.LastMove);
                    // Both buttons go down in one xdotool call; the test expects them reported
                    // together in a single pressed event, and holding them must start a drag that
                    // continues.
                    XDo("mousedown 1 mousedown 3");
                }),
                Until(() => drags.Contains("continued")),
                Do(() => XDo("mouseup 1 mouseup 3")),
                Until(() => released.Count > 0),
                Do(() => XDo("click 5")),
                Until(() => wheel.Count > 0),
                Do(() =>
                {
                    // One pressed and one released event, each with both Left and Right set.
                    Assert.Equal(new[] { MouseButtons.Left | MouseButtons.Right }, pressed);
                    Assert.Equal(new[] { MouseButtons.Left | MouseButtons.Right }, released);
                    Assert.Equal("started", drags.First());
                    Assert.Equal("ended", drags.Last());
                    // The drag events start with started and end with ended, and all between are
                    // continued.
                    Assert.Equal(drags.Count - 2, drags.Count(d => d == "continued"));
                    // One click of button 5 gives a single wheel event with a delta of -120.
                    Assert.Equal(new[] { -120 }, wheel);
                }));
        }

        [Fact]
        public void MiddleButtonHidesTheCursorAndPutsThePointerBack()
        {
            var mouse = (MouseIO)null;
            var pressedAt = Point.Zero;
            Play(
                Do(() =>
                {
                    mouse = GameManager.Instance.MouseManager;
                    // Holding the middle button must hide the cursor, seen as DrawMouse turning
                    // false.
                    XDo("mousedown 2");
                }),
                Until(() => !mouse.DrawMouse),
                Do(() =>
                {
                    // The pointer is moved 20 pixels while the button is held; after release it
                    // must return to where the button went down.
                    pressedAt = mouse.PointPosition;
                    XDo("mousemove_relative 20 20");
                }),
                Wait(3),
                Do(() => XDo("mouseup 2")),
                Until(() => mouse.DrawMouse),
                Wait(2),
                Do(() =>
                {
                    // X may be off by one pixel because Until jiggles the pointer left and right
                    // by one pixel each frame while waiting; Y is never jiggled and must match
                    // exactly.
                    Assert.True(Math.Abs(mouse.PointPosition.X - pressedAt.X) <= 1, $"pointer at {mouse.PointPosition}, pressed at {pressedAt}");
                    Assert.Equal(pressedAt.Y, mouse.PointPosition.Y);
                }));
        }

        [Fact]
        public void MouseCameraTurnsWithTheRightButtonAndMovesWithArrowsAndWheel()
        {
            var camera = (MouseCamera)null;
            var start = Vector3.Zero;
            var direction = Vector3.Zero;
            bool rightReleased = false;
            var steps = new List<Func<bool>>
            {
                Do(() =>
                {
                    camera = (MouseCamera)GameManager.Instance.CameraManager.Current;
                    camera.Position = new Vector3(0, 500, 0);
                    // A known start, 500 units up and looking forward and down, so the moves below
                    // are measured from a set position and direction.
                    camera.Direction = Vector3.Normalize(new Vector3(0, -0.5f, -1));
                })
            };
            foreach (var key in new[] { Keys.Up, Keys.Down, Keys.Left, Keys.Right })
            {
                // The direction each arrow key should move in: Up and Down along the view
                // direction, Right and Left along the camera's right vector.
                Func<Vector3> towards = () => key == Keys.Up ? camera.Direction : key == Keys.Down ? -camera.Direction : key == Keys.Right ? camera.Right : -camera.Right;
                steps.Add(Do(() => { start = camera.Position; Hold(key); }));
                // A key going down moves the camera its small step at once.
                steps.Add(Do(() => AssertNear(start + 0.25f * towards(), camera.Position)));
                steps.Add(Wait(12));
                steps.Add(Do(() =>
                {
                    // After 12 frames of holding, the camera is over 25 units away, so a held key
                    // keeps moving it beyond the first 0.25 step.
                    Assert.True(Vector3.Distance(start, camera.Position) > 25);
                    AssertNear(towards(), Vector3.Normalize(camera.Position - start));
                    Hold();
                }));
            }
            steps.AddRange(new[]
            {
                Do(() =>
                {
                    direction = camera.Direction;
                    // Records when the right button's release is seen, so the next steps start
                    // only after the turn has ended.
                    GameManager.Instance.MouseManager.MouseButtonsReleased += (s, e) => rightReleased |= (e.Buttons & MouseButtons.Right) != 0;
                    XDo("mousedown 3");
                }),
                Until(() => Vector3.Distance(direction, camera.Direction) > 0.001f),
                Do(() => XDo("mouseup 3")),
                Until(() => rightReleased),
                Do(() =>
                {
                    // With the right button up, moving the pointer must leave the direction
                    // unchanged, as checked after five frames.
                    direction = camera.Direction;
                    XDo("mousemove_relative 10 10");
                }),
                Wait(5),
                Do(() =>
                {
                    AssertNear(direction, camera.Direction);
                    start = camera.Position;
                    // A wheel click up with button 4 moves the camera 2 units forward along its
                    // direction; button 5 below moves it 2 units back.
                    XDo("click 4");
                }),
                Until(() => camera.Position != start),
                Do(() =>
                {
                    AssertNear(start + 2 * camera.Direction, camera.Position);
                    start = camera.Position;
                    XDo("click 5");
                }),
                Until(() => camera.Position != start),
                Do(() => AssertNear(start - 2 * camera.Direction, camera.Position))
            });
            // The list was built step by step because the four arrow keys repeat the same steps;
            // Play takes them as one array.
            Play(steps.ToArray());
        }
    }
}
