// Stand-in for the Unity engine (not Unity itself): the frame loop, coroutines, downloads and the
// application settings the project's scripts use. The loop is this stand-in's own: RunFrame runs one
// frame (Start of new behaviours, Update, coroutines, destroys, end-of-frame coroutines, destroys) and
// RunUntilQuit runs frames until Application.Quit.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;

[assembly: InternalsVisibleTo("CAD.Tests")]

namespace UnityEngine
{
    public static class FrameLoop
    {
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> waiting = new List<Coroutine>();
        internal static readonly List<Object> pendingDestroy = new List<Object>();

        /// <summary>Counts phases, so that a coroutine never resumes in the phase it yielded in.</summary>
        internal static int phase;

        public static void RunFrame()
        {
            phase++;
            foreach (var b in behaviours.Where(b => !b.started && Runs(b)).ToList())
            {
                b.started = true;
                if (b.Call("Start") is IEnumerator routine) b.StartCoroutine(routine);
            }

            phase++;
            foreach (var b in behaviours.Where(b => b.started && Runs(b)).ToList()) b.Call("Update");
            Resume(false);
            DestroyPending();
            Resume(true);
            DestroyPending();
        }

        public static void RunUntilQuit()
        {
            while (!Application.quitting) RunFrame();
            Application.quitting = false;
        }

        private static bool Runs(MonoBehaviour b) => b && b.enabled && b.gameObject.activeInHierarchy;

        private static void Resume(bool endOfFrame)
        {
            phase++;
            var ready = waiting.Where(c => c.Ready(endOfFrame)).ToList();
            waiting.RemoveAll(ready.Contains);
            foreach (var c in ready) c.Step();
        }

        private static void DestroyPending()
        {
            if (pendingDestroy.Count == 0) return;
            foreach (var o in pendingDestroy.ToList()) o.DestroyNow();
            pendingDestroy.Clear();
            GameObject.all.RemoveAll(g => g.destroyed);
            behaviours.RemoveAll(b => b.destroyed);
            Physics.colliders.RemoveAll(c => c.destroyed);
        }
    }

    public class Coroutine
    {
        private readonly MonoBehaviour owner;
        private readonly IEnumerator routine;
        private int yieldedIn;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            this.routine = routine;
        }

        /// <summary>Runs to the next yield; a destroyed owner stops its coroutines, as in Unity.</summary>
        internal void Step()
        {
            if (!owner || !routine.MoveNext()) return;
            yieldedIn = FrameLoop.phase;
            FrameLoop.waiting.Add(this);
        }

        internal bool Ready(bool endOfFrame) =>
            yieldedIn < FrameLoop.phase && (routine.Current is WaitForEndOfFrame) == endOfFrame &&
            !(routine.Current is WWW www && !www.isDone);
    }

    public class WaitForEndOfFrame
    {
    }

    /// <summary>Downloads an http(s) or file:// URL in the background; Dispose cancels a pending download.</summary>
    public class WWW : IDisposable
    {
        private static readonly HttpClient client = new HttpClient();
        private readonly CancellationTokenSource cancel = new CancellationTokenSource();
        private readonly Task<string> download;

        public WWW(string url)
        {
            download = Fetch(url, cancel.Token);
        }

        private static async Task<string> Fetch(string url, CancellationToken token)
        {
            var uri = new Uri(url);
            return uri.IsFile ? await File.ReadAllTextAsync(uri.LocalPath, token) : await client.GetStringAsync(uri, token);
        }

        internal bool isDone => download.IsCompleted;
        public string text => download.IsCompletedSuccessfully ? download.Result : "";
        public string error => download.IsFaulted ? download.Exception.InnerException.Message : null;

        public void Dispose()
        {
            cancel.Cancel();
            cancel.Dispose();
        }
    }

    public static class Application
    {
        internal static bool quitting;

        /// <summary>"Data" under the working directory, so CAD/ lands beside it.</summary>
        public static string dataPath => Path.Combine(Directory.GetCurrentDirectory(), "Data");

        public static int targetFrameRate { get; set; } = -1;

        /// <summary>Ends the frame loop after the current frame.</summary>
        public static void Quit() => quitting = true;
    }

    public static class QualitySettings
    {
        public static int vSyncCount { get; set; }
    }

    public static class Screen
    {
        public static int width => 1436;
        public static int height => 660;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogError(object message) => Console.Error.WriteLine(message);

        // No renderer is rebuilt: debug lines draw nothing.
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
    }

    public static class JsonUtility
    {
        public static string ToJson(object obj) => JsonConvert.SerializeObject(obj);
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class HideInInspector : Attribute
    {
    }
}
