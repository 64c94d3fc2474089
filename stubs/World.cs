// Stand-in of the game's script host: the world as plain lists of peds, vehicles, objects, blips
// and explosions. Every point lies on a street, on the ground (Z = 0); the camera sees what is
// within ViewDistance of the player.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace GTA
{
    public enum RelationshipGroup { Player, Cop, Criminal, Civillian_Male, Civillian_Female, Medic }
    public enum Relationship { Companion, Hate }
    public enum PedType { Player, Cop, Criminal, CivMale, CivFemale, Medic }
    public enum ExplosionType { Molotov }

    /// <summary>A thing of the game world; only Delete ends its existence.</summary>
    public abstract class HandleObject
    {
        internal bool deleted;
        public bool Exists() => !deleted;
    }

    public class Explosion
    {
        public Vector3 Position;
        public int Type;
        public float Radius;
    }

    public static class World
    {
        internal static readonly List<Ped> peds = new List<Ped>();
        internal static readonly List<Vehicle> vehicles = new List<Vehicle>();
        internal static readonly List<Object> objects = new List<Object>();
        internal static readonly List<Blip> blips = new List<Blip>();
        /// <summary>Explosions of the current frame, which IS_EXPLOSION_IN_SPHERE finds.</summary>
        internal static readonly List<Explosion> burning = new List<Explosion>();
        /// <summary>Every explosion since the world was made.</summary>
        public static readonly List<Explosion> Explosions = new List<Explosion>();
        /// <summary>Host-side: models that can't be loaded; creating a ped, vehicle or object of one gives null.</summary>
        public static readonly HashSet<Model> MissingModels = new HashSet<Model>();

        internal static void Reset()
        {
            peds.Clear(); vehicles.Clear(); objects.Clear(); blips.Clear(); burning.Clear(); Explosions.Clear(); MissingModels.Clear();
        }

        /// <summary>
        /// In this stub the point keeps its X and Y and only Z is set to 0, unlike the game, which
        /// looks for the nearest street node.
        /// </summary>
        public static Vector3 GetNextPositionOnStreet(Vector3 position) => new Vector3(position.X, position.Y, 0f);
        public static Vector3 GetGroundPosition(Vector3 position) => new Vector3(position.X, position.Y, 0f);

        public static Ped CreatePed(Model model, Vector3 position, RelationshipGroup group)
        {
            if (MissingModels.Contains(model)) return null;
            var ped = new Ped(model, GetGroundPosition(position), group);
            peds.Add(ped);
            ScriptHost.Show("ped " + model + " (" + group + ") created at " + ped.Position);
            return ped;
        }

        public static Vehicle CreateVehicle(Model model, Vector3 position)
        {
            if (MissingModels.Contains(model)) return null;
            var vehicle = new Vehicle(model, GetGroundPosition(position));
            vehicles.Add(vehicle);
            ScriptHost.Show("vehicle " + model + " created at " + vehicle.Position);
            return vehicle;
        }

        public static Object CreateObject(Model model, Vector3 position)
        {
            if (MissingModels.Contains(model)) return null;
            var thing = new Object(model, position);
            objects.Add(thing);
            return thing;
        }

        public static void AddExplosion(Vector3 position, ExplosionType type, float radius, bool playSound, bool isInvisible, float cameraShake)
            => Explode(position, (int)type, radius);

        /// <summary>
        /// In this stub no ped, vehicle or object near the explosion is damaged or pushed, unlike
        /// the game.
        /// </summary>
        internal static void Explode(Vector3 position, int type, float radius)
        {
            var explosion = new Explosion { Position = position, Type = type, Radius = radius };
            burning.Add(explosion);
            Explosions.Add(explosion);
            ScriptHost.Show("explosion type " + type + " radius " + radius + " at " + position);
        }

        public static Ped[] GetPeds(Vector3 position, float radius) => peds.Where(p => p.Position.DistanceTo(position) <= radius).ToArray();
        public static Ped[] GetAllPeds() => peds.ToArray();
        public static Ped[] GetAllPeds(Model model) => peds.Where(p => p.Model == model).ToArray();
        public static Vehicle[] GetAllVehicles() => vehicles.ToArray();

        /// <summary>The nearest ped on foot within radius.</summary>
        public static Ped GetClosestPed(Vector3 position, float radius)
            => peds.Where(p => !p.isInVehicle() && p.Position.DistanceTo(position) <= radius).OrderBy(p => p.Position.DistanceTo(position)).FirstOrDefault();

        public static Vehicle GetClosestVehicle(Vector3 position, float radius)
            => vehicles.Where(v => v.Position.DistanceTo(position) <= radius).OrderBy(v => v.Position.DistanceTo(position)).FirstOrDefault();

        /// <summary>Moves what has a move task or a push to its target, and ends this frame's explosions.</summary>
        internal static void Step()
        {
            foreach (Ped ped in peds.Where(p => p.moveTarget.HasValue))
            {
                ped.position = ped.moveTarget.Value;
                ped.moveTarget = null;
            }
            foreach (Vehicle vehicle in vehicles.Where(v => v.driveTarget.HasValue))
            {
                vehicle.Position = vehicle.driveTarget.Value;
                vehicle.driveTarget = null;
            }
            foreach (Object thing in objects.Where(o => o.push.HasValue))
            {
                thing.position = GetGroundPosition(thing.position + thing.push.Value);
                thing.push = null;
                thing.collided = thing.recordsCollisions;
            }
            burning.Clear();
        }
    }

    public static class Game
    {
        /// <summary>The camera sees a sphere that comes within this distance of the player.</summary>
        internal const float ViewDistance = 50f;
        /// <summary>
        /// In this stub the size is always 1920 by 1080, unlike the game, which reports the actual
        /// screen resolution.
        /// </summary>
        public static Size Resolution => new Size(1920, 1080);
        /// <summary>
        /// In this stub the value is only stored and changes nothing, unlike the game, where it
        /// scales how fast the wanted level rises.
        /// </summary>
        public static float WantedMultiplier { get; set; }
        /// <summary>Set by SET_MAX_WANTED_LEVEL.</summary>
        public static int MaxWantedLevel { get; internal set; }
        /// <summary>
        /// In this stub the value is only stored and no path node is loaded, unlike the game.
        /// </summary>
        public static bool LoadAllPathNodes { get; set; }
        public static Camera CurrentCamera { get; } = new Camera();

        internal static void Reset()
        {
            WantedMultiplier = 1f;
            MaxWantedLevel = 6;
            LoadAllPathNodes = false;
        }

        /// <summary>
        /// In this stub this is true only for the single key pressed through ScriptHost.Press, and
        /// only during the frame after the press, unlike the game, which reads the keyboard state.
        /// </summary>
        public static bool isKeyPressed(Keys key) => ScriptHost.IsHeld(key);
    }

    public class Camera : HandleObject
    {
        /// <summary>
        /// In this stub only the distance to the player counts, not the camera's direction or
        /// anything in the way, unlike the game; for example a sphere of radius 5 centred 54 units
        /// from the player counts as visible, because 54 - 5 = 49 is within 50.
        /// </summary>
        public bool isSphereVisible(Vector3 center, float radius)
            => center.DistanceTo(ScriptHost.Player.Character.Position) - radius <= Game.ViewDistance;
    }

    public class Player
    {
        int wantedLevel;

        internal Player(Ped character) { Character = character; }
        public Ped Character { get; }
        public Skin Skin => Character.Skin;
        public int MaxArmor { get; set; } = 100;
        public int WantedLevel
        {
            get { return wantedLevel; }
            set { wantedLevel = Math.Min(value, Game.MaxWantedLevel); }
        }
    }

    public struct Vector3
    {
        static readonly Random random = new Random();
        public float X, Y, Z;

        public Vector3(float x, float y, float z) { X = x; Y = y; Z = z; }

        public float DistanceTo(Vector3 other) => (float)Math.Sqrt((X - other.X) * (X - other.X) + (Y - other.Y) * (Y - other.Y) + (Z - other.Z) * (Z - other.Z));
        public float DistanceTo2D(Vector3 other) => (float)Math.Sqrt((X - other.X) * (X - other.X) + (Y - other.Y) * (Y - other.Y));

        /// <summary>A random point at this distance on the level around this one.</summary>
        public Vector3 Around(float distance)
        {
            double angle = random.NextDouble() * 2 * Math.PI;
            return new Vector3(X + distance * (float)Math.Cos(angle), Y + distance * (float)Math.Sin(angle), Z);
        }

        /// <summary>A random direction of length 1.</summary>
        public static Vector3 RandomXYZ()
        {
            double angle = random.NextDouble() * 2 * Math.PI, z = random.NextDouble() * 2 - 1, flat = Math.Sqrt(1 - z * z);
            return new Vector3((float)(flat * Math.Cos(angle)), (float)(flat * Math.Sin(angle)), (float)z);
        }

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.X + b.X, a.Y + b.Y, a.Z + b.Z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
        public static Vector3 operator *(Vector3 a, float scale) => new Vector3(a.X * scale, a.Y * scale, a.Z * scale);
        public override string ToString() => string.Format("({0:0.0}, {1:0.0}, {2:0.0})", X, Y, Z);
    }

    /// <summary>A model, known by its name; names compare without regard to case.</summary>
    public class Model
    {
        readonly string name;

        Model(string name) { this.name = name; }
        public static implicit operator Model(string name) => new Model(name);
        public static bool operator ==(Model a, Model b) => string.Equals(a?.name, b?.name, StringComparison.OrdinalIgnoreCase);
        public static bool operator !=(Model a, Model b) => !(a == b);
        public override bool Equals(object other) => other is Model && this == (Model)other;
        public override int GetHashCode() => name.ToUpperInvariant().GetHashCode();
        public override string ToString() => name;
    }
}
