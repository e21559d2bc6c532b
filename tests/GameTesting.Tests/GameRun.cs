using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Threading;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace GameTesting.Tests
{
    /// <summary>
    /// Runs the real Game1 in its own loop, once for the whole test run (MonoGame can't start a
    /// second game in one process), and plays each test's script in it, a call before each
    /// frame's update. Input is sent as MonoGame's own keyboard list and through xdotool.
    /// </summary>
    public static class GameRun
    {
        private static readonly ConcurrentQueue<Script> _scripts = new ConcurrentQueue<Script>();
        private static readonly Lazy<Thread> _gameThread = new Lazy<Thread>(StartGame);

        private static Thread StartGame()
        {
            var thread = new Thread(() =>
            {
                var game = new Game1();
                game.Components.Add(new Runner(game));
                game.Run();
            });
            thread.IsBackground = true;
            thread.Start();
            return thread;
        }

        /// <summary>
        /// Plays the steps in the running game, before the game's own update: each step is
        /// called once a frame until it returns true, then the next one starts. The keys are let
        /// go at the end.
        /// </summary>
        public static void Play(params Func<bool>[] steps)
        {
            var script = new Script { Steps = steps };
            _scripts.Enqueue(script);
            if (!_gameThread.Value.IsAlive || !script.Done.Wait(TimeSpan.FromSeconds(60)))
                throw new TimeoutException("The game did not play the script");
            if (script.Error != null)
                throw new Exception("Step " + script.Step + " failed", script.Error);
        }

        public static Func<bool> Do(Action action)
        {
            return () => { action(); return true; };
        }

        public static Func<bool> Wait(int frames)
        {
            int frame = 0;
            return () => ++frame >= frames;
        }

        /// <summary>
        /// Waits for the condition while the pointer jiggles by a pixel: under Xvfb, SDL reads
        /// the buttons again only after some pointer motion.
        /// </summary>
        public static Func<bool> Until(Func<bool> condition)
        {
            int frame = 0;
            return () =>
            {
                if (condition())
                    return true;
                XDo(++frame % 2 == 0 ? "mousemove_relative 1 0" : "mousemove_relative -- -1 0");
                return false;
            };
        }

        /// <summary>
        /// Sets the keys that MonoGame's keyboard reports as held.
        /// </summary>
        public static void Hold(params Keys[] keys)
        {
            var list = (List<Keys>)typeof(Keyboard).GetField("_keys", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            list.Clear();
            list.AddRange(keys);
        }

        /// <summary>
        /// Sends input with xdotool, as a user would.
        /// </summary>
        public static void XDo(string arguments)
        {
            using (var process = Process.Start(new ProcessStartInfo("xdotool", arguments) { UseShellExecute = false }))
                process.WaitForExit();
        }

        private class Script
        {
            public Func<bool>[] Steps;
            public int Step;
            public int Frame;
            public Exception Error;
            public readonly ManualResetEventSlim Done = new ManualResetEventSlim();
        }

        /// <summary>
        /// Added before the game's own components, so it updates first in every frame.
        /// </summary>
        private class Runner : GameComponent
        {
            private Script _current;

            public Runner(Game game) : base(game)
            {
            }

            public override void Update(GameTime gameTime)
            {
                if (_current == null && !_scripts.TryDequeue(out _current))
                    return;
                try
                {
                    if (++_current.Frame > 1200)
                        throw new TimeoutException("The step took over 1200 frames");
                    if (_current.Steps[_current.Step]())
                        _current.Step++;
                    if (_current.Step < _current.Steps.Length)
                        return;
                }
                catch (Exception e)
                {
                    _current.Error = e;
                }
                Hold();
                _current.Done.Set();
                _current = null;
            }
        }
    }
}
