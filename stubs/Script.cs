// Stand-in of the game's script host: the Script base class, its settings file and the drawing
// surface. Each script runs its handlers on a thread of its own, one thread at a time, so Wait
// hands the game back to the host until the script's wake time.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Windows.Forms;

namespace GTA
{
    public abstract class Script
    {
        public event EventHandler Tick;
        public event EventHandler<KeyEventArgs> KeyDown;
        public event EventHandler<GraphicsEventArgs> PerFrameDrawing;
        public int Interval { get; set; }
        public ScriptSettings Settings { get; }
        public Player Player => ScriptHost.Player;

        internal readonly Queue<Keys> keys = new Queue<Keys>();
        internal bool busy;
        internal long wakeAt, nextTick;
        readonly SemaphoreSlim run = new SemaphoreSlim(0), yielded = new SemaphoreSlim(0);
        Thread thread;
        Action job;

        protected Script()
        {
            Settings = new ScriptSettings("scripts\\" + Path.GetFileNameWithoutExtension(GetType().Assembly.Location) + ".ini");
            ScriptHost.scripts.Add(this);
        }

        public static bool Exists(HandleObject thing) => thing != null && thing.Exists();

        /// <summary>Lets the game run on for ms milliseconds (at least one frame) before the script goes on.</summary>
        public void Wait(int ms)
        {
            wakeAt = ScriptHost.Time + Math.Max(ms, 1);
            yielded.Release();
            run.Wait();
        }

        internal void RaiseTick() => Tick?.Invoke(this, EventArgs.Empty);
        internal void RaiseKeyDown(Keys key) => KeyDown?.Invoke(this, new KeyEventArgs(key));
        internal void Draw(Graphics graphics) => PerFrameDrawing?.Invoke(this, new GraphicsEventArgs(graphics));

        /// <summary>Runs job on the script's thread until it ends or waits.</summary>
        internal void Start(Action job)
        {
            this.job = job;
            busy = true;
            if (thread == null)
            {
                thread = new Thread(Loop) { IsBackground = true };
                thread.Start();
            }
            Resume();
        }

        /// <summary>Hands the game to the script and takes it back when the script waits or ends.</summary>
        internal void Resume()
        {
            run.Release();
            yielded.Wait();
        }

        void Loop()
        {
            while (true)
            {
                run.Wait();
                try { job(); }
                catch (Exception e) when (!(e is ThreadAbortException)) { Console.Error.WriteLine(GetType().Name + ": " + e); }
                busy = false;
                yielded.Release();
            }
        }
    }

    /// <summary>A script's settings file: name=value lines.</summary>
    public class ScriptSettings
    {
        readonly string path;
        readonly Dictionary<string, string> values = new Dictionary<string, string>();

        internal ScriptSettings(string path)
        {
            this.path = path;
            Load();
        }

        public void Load()
        {
            values.Clear();
            if (!File.Exists(path)) return;
            foreach (string line in File.ReadAllLines(path))
            {
                int at = line.IndexOf('=');
                if (at > 0) values[line.Substring(0, at).Trim()] = line.Substring(at + 1).Trim();
            }
        }

        public void SetValue(string name, object value) => values[name] = value.ToString();

        public Keys GetValueKey(string name, Keys defaultValue)
        {
            string value;
            return values.TryGetValue(name, out value) ? (Keys)Enum.Parse(typeof(Keys), value, true) : defaultValue;
        }

        /// <summary>Writes the file.</summary>
        public void Dispose()
        {
            var lines = new List<string>();
            foreach (var pair in values) lines.Add(pair.Key + "=" + pair.Value);
            File.WriteAllLines(path, lines);
        }
    }

    public class KeyEventArgs : EventArgs
    {
        public KeyEventArgs(Keys key) { Key = key; }
        public Keys Key { get; }
    }

    public class GraphicsEventArgs : EventArgs
    {
        public GraphicsEventArgs(Graphics graphics) { Graphics = graphics; }
        public Graphics Graphics { get; }
    }

    public enum FontScaling { Pixel }
    public enum TextAlignment { Left, Centre }

    public class Font
    {
        public Font(float height, FontScaling scaling) { }
    }

    /// <summary>One frame's screen; only its text is kept.</summary>
    public class Graphics
    {
        internal readonly List<string> text = new List<string>();

        public void DrawRectangle(System.Drawing.RectangleF rectangle, System.Drawing.Color color) { }
        public void DrawText(string text, float x, float y) => this.text.Add(text);
        public void DrawText(string text, System.Drawing.RectangleF box, TextAlignment alignment, System.Drawing.Color color) => this.text.Add(text);
        public void DrawText(string text, System.Drawing.RectangleF box, TextAlignment alignment, System.Drawing.Color color, Font font) => this.text.Add(text);
    }
}
