// Stand-in for the Unity engine (not the engine): only the members that the project calls, plus the host's
// frame loop (FrameLoop.Run) that calls Start once, steps coroutines and calls OnGUI every frame, with typed
// input: a line equal to a button's caption presses it once; "X,Y=TEXT" types TEXT into the text field at X,Y.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class Object
    {
        // There are no scenes here, so nothing is unloaded and there is nothing to keep.
        public static void DontDestroyOnLoad(Object target) { }
    }

    public class MonoBehaviour : Object
    {
        public void StartCoroutine(IEnumerator routine)
        {
            FrameLoop.Step(routine);
        }
    }

    public class GameObject : Object
    {
        static readonly List<GameObject> all = new List<GameObject>();
        readonly string name;
        readonly List<MonoBehaviour> components = new List<MonoBehaviour>();

        public GameObject(string name)
        {
            this.name = name;
            all.Add(this);
        }

        public T AddComponent<T>() where T : MonoBehaviour, new()
        {
            T component = new T();
            components.Add(component);
            FrameLoop.Add(component);
            return component;
        }

        /// <summary>
        /// This searches every GameObject ever made, while Unity's Find returns only active
        /// objects.
        /// </summary>
        public static GameObject Find(string name)
        {
            return all.Find(o => o.name == name);
        }

        /// <summary>
        /// A method the components lack is skipped silently here, while Unity's SendMessage logs an
        /// error when no receiver is found.
        /// </summary>
        public void SendMessage(string methodName, object value)
        {
            foreach (MonoBehaviour component in components)
                FrameLoop.Call(component, methodName, value);
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public class WWWForm
    {
        internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();

        public void AddField(string fieldName, string value)
        {
            fields.Add(new KeyValuePair<string, string>(fieldName, value));
        }
    }

    // A real HTTP POST of the form's fields, started at once; Dispose stops it if it still runs.
    public class WWW : IDisposable
    {
        readonly Task request;
        readonly CancellationTokenSource cancel = new CancellationTokenSource();

        public WWW(string url, WWWForm form)
        {
            request = Post(url, form);
        }

        async Task Post(string url, WWWForm form)
        {
            try
            {
                using HttpClient client = new HttpClient();
                HttpResponseMessage response = await client.PostAsync(url, new FormUrlEncodedContent(form.fields), cancel.Token);
                text = await response.Content.ReadAsStringAsync();
                if (!response.IsSuccessStatusCode)
                    error = (int)response.StatusCode + " " + response.ReasonPhrase;
            }
            catch (Exception e)
            {
                error = e.Message;
            }
        }

        public void Dispose() => cancel.Cancel();

        public bool isDone => request.IsCompleted;
        public string error { get; private set; }
        public string text { get; private set; } = "";
    }

    public struct Rect
    {
        public float x, y, width, height;

        public Rect(float x, float y, float width, float height)
        {
            this.x = x;
            this.y = y;
            this.width = width;
            this.height = height;
        }

        internal bool Contains(float px, float py) => px >= x && px < x + width && py >= y && py < y + height;
    }

    public static class GUI
    {
        internal static string pressed;
        internal static (float x, float y, string text)? typed;

        public static bool Button(Rect position, string text)
        {
            if (pressed != text)
                return false;
            pressed = null;
            return true;
        }

        public static string TextField(Rect position, string text)
        {
            if (typed is { } t && position.Contains(t.x, t.y))
            {
                typed = null;
                return t.text;
            }
            return text;
        }
    }

    // The host's part: what the engine's player loop does for the project's behaviours.
    public static class FrameLoop
    {
        static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly Queue<MonoBehaviour> notStarted = new Queue<MonoBehaviour>();
        static readonly List<(IEnumerator routine, DateTime resume)> coroutines = new List<(IEnumerator, DateTime)>();

        internal static void Add(MonoBehaviour behaviour)
        {
            behaviours.Add(behaviour);
            notStarted.Enqueue(behaviour);
        }

        // Runs frames until input has ended and no coroutine runs; a line is taken only when no coroutine runs.
        public static void Run(TextReader input)
        {
            bool ended = false;
            while (!ended || coroutines.Count > 0)
            {
                while (notStarted.Count > 0)
                    Call(notStarted.Dequeue(), "Start");
                if (!ended && coroutines.Count == 0)
                {
                    string line = input.ReadLine();
                    ended = line == null;
                    Type(line);
                }
                foreach (var (routine, resume) in coroutines.ToArray())
                {
                    if (DateTime.Now < resume)
                        continue;
                    coroutines.Remove((routine, resume));
                    Step(routine);
                }
                foreach (MonoBehaviour behaviour in behaviours.ToArray())
                    Call(behaviour, "OnGUI");
                GUI.pressed = null;
                GUI.typed = null;
                Thread.Sleep(10);
            }
        }

        static void Type(string line)
        {
            int equals = line == null ? -1 : line.IndexOf('=');
            string[] point = equals < 0 ? null : line.Substring(0, equals).Split(',');
            if (point != null && point.Length == 2 && float.TryParse(point[0], out float x) && float.TryParse(point[1], out float y))
                GUI.typed = (x, y, line.Substring(equals + 1));
            else
                GUI.pressed = line;
        }

        internal static void Step(IEnumerator routine)
        {
            try
            {
                if (!routine.MoveNext())
                    return;
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
                return;
            }
            // Only WaitForSeconds delays, and by wall-clock time; any other yielded value resumes
            // next frame, while Unity waits on a yielded WWW until it is done.
            float wait = routine.Current is WaitForSeconds w ? w.seconds : 0;
            coroutines.Add((routine, DateTime.Now.AddSeconds(wait)));
        }

        internal static void Call(MonoBehaviour behaviour, string methodName, params object[] args)
        {
            MethodInfo method = behaviour.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            try
            {
                method?.Invoke(behaviour, args);
            }
            catch (TargetInvocationException e)
            {
                Console.WriteLine(e.InnerException);
            }
        }
    }
}
