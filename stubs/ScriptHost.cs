// Stand-in of the game's script host: the game clock and its frames. Host-side only; the example
// and the tests drive the game through it.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace GTA
{
    public static class ScriptHost
    {
        public const int FrameTime = 10;
        internal static readonly List<Script> scripts = new List<Script>();
        static Keys pressed, held;

        public static long Time { get; private set; }
        public static Player Player { get; private set; }
        /// <summary>The text that the last frame drew.</summary>
        public static List<string> LastFrame { get; private set; }

        static ScriptHost() { Reset(); }

        /// <summary>A fresh world with no scripts: the clock at 0 and the player's ped at the origin.</summary>
        public static void Reset()
        {
            Time = 0;
            scripts.Clear();
            pressed = held = Keys.None;
            LastFrame = new List<string>();
            World.Reset();
            Game.Reset();
            Player = new Player(World.CreatePed("player", new Vector3(0f, 0f, 0f), RelationshipGroup.Player));
        }

        internal static bool IsHeld(Keys key) => held == key;

        /// <summary>Raises KeyDown on each script; the key is held for the next frame's ticks.</summary>
        public static void Press(Keys key)
        {
            pressed = key;
            foreach (Script script in scripts) script.keys.Enqueue(key);
        }

        /// <summary>Runs frames until ms milliseconds of game time have passed.</summary>
        public static void Run(int ms)
        {
            for (long end = Time + ms; Time < end;) Frame();
        }

        static void Frame()
        {
            Time += FrameTime;
            held = pressed;
            pressed = Keys.None;
            foreach (Script script in scripts.ToArray()) RunScript(script);
            World.Step();
            var graphics = new Graphics();
            foreach (Script script in scripts.ToArray()) script.Draw(graphics);
            if (!graphics.text.SequenceEqual(LastFrame))
                Show("screen: " + (graphics.text.Count == 0 ? "(nothing)" : string.Join(" | ", graphics.text).Replace("\n", " ")));
            LastFrame = graphics.text;
        }

        /// <summary>Wakes a waiting script when its time has come, then starts its key events and its tick.</summary>
        static void RunScript(Script script)
        {
            bool ticked = false;
            while (true)
            {
                if (script.busy)
                {
                    if (script.wakeAt > Time) return;
                    script.Resume();
                }
                else if (script.keys.Count > 0)
                {
                    Keys key = script.keys.Dequeue();
                    script.Start(() => script.RaiseKeyDown(key));
                }
                else if (!ticked && Time >= script.nextTick)
                {
                    ticked = true;
                    script.nextTick = Time + script.Interval;
                    script.Start(script.RaiseTick);
                }
                else return;
            }
        }

        /// <summary>Writes what the game would show, with the game time.</summary>
        internal static void Show(string text) => Console.WriteLine("[{0,8:0.00}s] {1}", Time / 1000.0, text);

        /// <summary>The player's gunfire: kills every living Criminal-group ped within 100 units.</summary>
        public static void Shoot()
        {
            foreach (Ped ped in World.GetPeds(Player.Character.Position, 100f))
                if (ped.RelationshipGroup == RelationshipGroup.Criminal && ped.isAlive)
                    ped.Damage(ped.Health, Weapon.Rifle_AK47);
        }

        /// <summary>Seats the nearest living Criminal-group ped on foot in the nearest empty car, as the game's AI does.</summary>
        public static bool Board()
        {
            Vector3 at = Player.Character.Position;
            Ped ped = World.peds.Where(p => p.RelationshipGroup == RelationshipGroup.Criminal && p.isAlive && !p.isInVehicle())
                .OrderBy(p => p.Position.DistanceTo(at)).FirstOrDefault();
            if (ped == null) return false;
            Vehicle car = World.vehicles.Where(v => v.seats.Count == 0).OrderBy(v => v.Position.DistanceTo(ped.Position)).FirstOrDefault();
            if (car == null) return false;
            ped.WarpIntoVehicle(car, VehicleSeat.Driver);
            return true;
        }
    }
}
