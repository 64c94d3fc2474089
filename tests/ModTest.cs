using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Bandits;
using GTA;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Bandits.Tests
{
    /// <summary>Each test starts from a fresh world and fresh script state, as a new game would.</summary>
    public abstract class ModTest
    {
        protected const string SettingsFile = "scripts\\Invasion-of-the-Angels-of-Death.ini";

        protected ModTest()
        {
            NewGame();
            File.Delete(SettingsFile);
        }

        /// <summary>A fresh world and script state; the settings file stays.</summary>
        protected static void NewGame()
        {
            ScriptHost.Reset();
            foreach (Type type in typeof(RealBands).Assembly.GetTypes())
                foreach (FieldInfo field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
                    if (!field.IsLiteral && !field.IsInitOnly)
                        field.SetValue(null, field.FieldType.IsValueType ? Activator.CreateInstance(field.FieldType) : null);
        }

        protected static Ped PlayerPed => ScriptHost.Player.Character;

        /// <summary>Creates the mod's scripts, as the host does.</summary>
        protected static void StartScripts()
        {
            foreach (Type type in typeof(RealBands).Assembly.GetTypes().Where(t => t.IsSubclassOf(typeof(Script))).OrderBy(t => t.Name))
                Activator.CreateInstance(type);
        }

        protected static void Press(Keys key, int ms = 100)
        {
            ScriptHost.Press(key);
            ScriptHost.Run(ms);
        }

        /// <summary>Runs frames until done() holds or ms of game time have passed.</summary>
        protected static void RunUntil(Func<bool> done, int ms)
        {
            for (long end = ScriptHost.Time + ms; !done() && ScriptHost.Time < end;) ScriptHost.Run(ScriptHost.FrameTime);
        }

        protected static bool Drawn(string text) => ScriptHost.LastFrame.Any(line => line.Contains(text));

        /// <summary>Starts the scripts, saves K as the start key through the setup menu and starts the war.</summary>
        protected static void StartWar(int ms = 15000)
        {
            StartScripts();
            Press(Keys.K);
            Press(Keys.NumPad5);
            Press(Keys.NumPad8, 500);
            Press(Keys.K, ms);
        }
    }
}
