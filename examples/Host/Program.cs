// The console host: does Unity's part for the game. It runs frames in real time, turns typed keys
// into key presses and prints each Debug.Log line and, when it changes, what the screen shows.
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Threading;
using Core;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Host
{
    public static class Program
    {
        private const float FrameLength = 1f / 30f;
        /// <summary>How long one typed key is held down.</summary>
        private const float Hold = 0.2f;

        public static void Main(string[] args)
        {
            Scenes.Setup();
            Scenes.Start(args.Length > 0 ? args[0] : SceneLoader.MainLevel);
            var typed = new ConcurrentQueue<string>();
            new Thread(() => Read(typed)) { IsBackground = true }.Start();
            string held = null, shown = null;
            Func<string> describe = null;
            var release = 0f;
            var clock = Stopwatch.StartNew();
            for (var frame = 1; ; frame++)
            {
                // A terminal repeats a key held down: that keeps it held rather than pressing it again.
                if (held != null && !Console.IsInputRedirected && typed.TryPeek(out var next) && next == held && typed.TryDequeue(out _))
                    release = Time.time + Hold;
                if (held != null && Time.time >= release)
                {
                    Engine.ReleaseKey(held);
                    held = null;
                }
                if (held == null && typed.TryDequeue(out var key))
                {
                    if (key == "q") return;
                    if (key == "enter") Scenes.Enter?.Invoke();
                    else
                    {
                        Engine.PressKey(held = key);
                        release = Time.time + Hold;
                    }
                }
                Engine.Frame(FrameLength);
                // A scene loaded at the end of this frame shows once its Start messages have run.
                var screen = $"[{SceneManager.GetActiveScene().name}] {Scenes.Screen()}";
                if (Scenes.Screen == describe && screen != shown) Console.WriteLine(shown = screen);
                describe = Scenes.Screen;
                var ahead = frame * FrameLength * 1000 - clock.ElapsedMilliseconds;
                if (ahead > 0) Thread.Sleep((int)ahead);
            }
        }

        private static void Read(ConcurrentQueue<string> typed)
        {
            while (true)
            {
                var c = Console.IsInputRedirected ? Console.In.Read() : Console.ReadKey(true).KeyChar;
                if (c < 0) return;
                if (c == ' ' || c == '\t') continue;
                typed.Enqueue(c == '\r' || c == '\n' ? "enter" : char.ToLowerInvariant((char)c).ToString());
            }
        }
    }
}
