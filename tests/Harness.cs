/*
 * Provides the base class for the game tests. Each instance points the prefs, data and cloud
 * folder variables at a new temporary folder, clears the engine's and InControl's static state and
 * the cached prefs, and records logged messages. Dispose deletes that folder again. Start builds a
 * Host and feeds it text commands, and Make builds one awake component outside any scene. Because
 * this state is static, the assembly attribute turns off parallel test runs.
 */
using System;
using System.IO;
using System.Text;
using Example;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>Each test starts on a fresh save (its own folders) with the engine's state forgotten.</summary>
    public abstract class GameTest : IDisposable
    {
        protected readonly string Dir;
        protected readonly StringBuilder Log = new StringBuilder();
        protected Host Host;

        protected GameTest()
        {
            Dir = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
            Environment.SetEnvironmentVariable("PLAYER_PREFS_DIR", Path.Combine(Dir, "prefs"));
            Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", Path.Combine(Dir, "data"));
            Environment.SetEnvironmentVariable("STEAM_CLOUD_DIR", Path.Combine(Dir, "cloud"));
            Engine.Reset();
            InControl.InputManager.Reset();
            // The cached prefs must be dropped after the folder variable changes, or values read
            // from an earlier test's file would stay in memory.
            UnityEngine.PlayerPrefs.Reload();
            Application.logMessageReceived += Capture;
        }

        private void Capture(string message, string stackTrace, LogType type) { Log.AppendLine(message); }

        public virtual void Dispose()
        {
            Engine.Shutdown();
            Application.logMessageReceived -= Capture;
            // A folder that can't be deleted is left behind, so cleanup never fails the test.
            try { Directory.Delete(Dir, true); } catch (IOException) { }
        }

        /// <summary>Starts the game as the README does and runs the commands.</summary>
        protected Host Start(params string[] commands)
        {
            Host = new Host();
            Host.Start();
            Do(commands);
            return Host;
        }

        protected void Do(params string[] commands)
        {
            foreach (string c in commands) Host.Execute(c);
        }

        protected string Screen() { return Host.Show(); }

        /// <summary>A scene-less object with one component, awake as a scene would leave it.</summary>
        protected static T Make<T>(Action<T> set = null) where T : Component
        {
            GameObject go = new GameObject(typeof(T).Name);
            // The object is inactive while the component is added, so set can fill the component's
            // fields before activation wakes it.
            go.SetActive(false);
            T c = go.AddComponent<T>();
            if (set != null) set(c);
            go.SetActive(true);
            return c;
        }
    }
}
