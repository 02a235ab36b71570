/*
 * Starts a host scene, steps it with fixed time steps, taps keys and looks up components for
 * tests; the assembly attribute runs tests one at a time.
 */
using Host;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>Starts the host's scenes and steps them as the host's loop does.</summary>
    public static class Play
    {
        public static void Start(string scene)
        {
            Scenes.Setup();
            Scenes.Start(scene);
        }

        public static void Run(float seconds, float step = 0.05f)
        {
            // Frame count is seconds divided by step, rounded: 1 second at 0.05 gives 20 frames,
            // and under half a step gives none.
            for (var frames = (int)System.Math.Round(seconds / step); frames > 0; frames--) Engine.Frame(step);
        }

        public static void Tap(params string[] keys)
        {
            foreach (var key in keys)
            {
                Engine.PressKey(key);
                // Each key stays down for one 0.05-second frame before release.
                Engine.Frame(0.05f);
                Engine.ReleaseKey(key);
            }
        }

        /// <summary>
        /// Fails if no object has that name.
        /// </summary>
        public static T Get<T>(string name) => GameObject.Find(name).GetComponent<T>();
    }
}
