// Stand-in of the game's script host: the natives that the mod calls by name, each acting on the
// stand-in's world. Any other name throws.
using System;

namespace GTA.Native
{
    public class Parameter
    {
        internal readonly object Value;

        Parameter(object value) { Value = value; }

        public static implicit operator Parameter(int value) => new Parameter(value);
        public static implicit operator Parameter(float value) => new Parameter(value);
        public static implicit operator Parameter(bool value) => new Parameter(value);
        public static implicit operator Parameter(string value) => new Parameter(value);
        public static implicit operator Parameter(HandleObject value) => new Parameter(value);
    }

    public static class Function
    {
        public static void Call(string name, params Parameter[] arguments) => Call<object>(name, arguments);

        public static T Call<T>(string name, params Parameter[] arguments)
        {
            object[] a = Array.ConvertAll(arguments, p => p.Value);
            object result = null;
            switch (name)
            {
                case "SET_MAX_WANTED_LEVEL":
                    Game.MaxWantedLevel = (int)a[0];
                    break;
                case "SET_CHAR_SHOOT_RATE":
                    ((Ped)a[0]).ShootRate = (int)a[1];
                    break;
                case "SET_CHAR_CAN_BE_SHOT_IN_VEHICLE":
                    ((Ped)a[0]).CanBeShotInVehicle = (bool)a[1];
                    break;
                case "IS_CHAR_STOPPED":
                    result = !((Ped)a[0]).moveTarget.HasValue;
                    break;
                case "EXTINGUISH_CHAR_FIRE":
                    ((Ped)a[0]).isOnFire = false;
                    break;
                case "SAY_AMBIENT_SPEECH":
                    // In this stub the speech is only written out as a line of text with the game
                    // time, unlike the game, which plays it as audio.
                    ScriptHost.Show(((Ped)a[0]).Model + " says " + a[1]);
                    break;
                case "SET_OBJECT_RECORDS_COLLISIONS":
                    ((GTA.Object)a[0]).recordsCollisions = Convert.ToInt32(a[1]) != 0;
                    break;
                case "HAS_OBJECT_COLLIDED_WITH_ANYTHING":
                    result = ((GTA.Object)a[0]).collided;
                    break;
                case "ADD_EXPLOSION":
                    // In this stub the explosion is only recorded and printed and hurts no ped or
                    // vehicle, unlike the game, where explosions do damage.
                    World.Explode(new Vector3(Convert.ToSingle(a[0]), Convert.ToSingle(a[1]), Convert.ToSingle(a[2])), (int)a[3], Convert.ToSingle(a[4]));
                    break;
                case "IS_EXPLOSION_IN_SPHERE":
                    var center = new Vector3(Convert.ToSingle(a[1]), Convert.ToSingle(a[2]), Convert.ToSingle(a[3]));
                    result = World.burning.Exists(e => ((int)a[0] == -1 || e.Type == (int)a[0]) && e.Position.DistanceTo(center) <= Convert.ToSingle(a[4]));
                    break;
                default:
                    throw new NotSupportedException("native " + name);
            }
            return (T)result;
        }
    }
}
