// Does the game's script host's part: creates every Script of the mod's assembly and runs the
// stand-in's frames, driven by lines from standard input (see README.md).
using System;
using System.Linq;
using System.Windows.Forms;
using Bandits;
using GTA;

static class Program
{
    static void Main()
    {
        // Each Script subclass in the mod's assembly is built in name order, and its constructor
        // adds it to ScriptHost's list, so every frame runs the scripts in that order.
        foreach (Type type in typeof(RealBands).Assembly.GetTypes().Where(t => t.IsSubclassOf(typeof(Script))).OrderBy(t => t.Name))
            Activator.CreateInstance(type);
        // One frame runs before any input is read, so every script gets its first tick.
        ScriptHost.Run(ScriptHost.FrameTime);
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            // A null separator array splits on any white space, so extra spaces between words are
            // ignored.
            string[] words = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0) continue;
            // The word after ped is used as both the model and the relationship group, so "ped
            // Criminal 10 20" makes a Criminal-group ped with model Criminal at (10, 20, 0); "wait
            // 1.5" runs 1500 ms, which is 150 frames of 10 ms.
            try
            {
                Keys key;
                // Enum.TryParse also accepts digits that name no key; IsDefined turns those away,
                // so only one word that names a key counts as a press.
                if (words.Length == 1 && Enum.TryParse(words[0], out key) && Enum.IsDefined(typeof(Keys), key))
                {
                    // A key press takes half a second, as a player's would.
                    ScriptHost.Press(key);
                    ScriptHost.Run(500);
                }
                else if (words[0] == "wait" && words.Length == 2) ScriptHost.Run((int)(double.Parse(words[1]) * 1000));
                else if (words[0] == "ped" && words.Length == 4)
                    World.CreatePed(words[1], Point(words), (RelationshipGroup)Enum.Parse(typeof(RelationshipGroup), words[1]));
                else if (words[0] == "car" && words.Length == 4) World.CreateVehicle(words[1], Point(words));
                else if (line.Trim() == "shoot") ScriptHost.Shoot();
                else if (line.Trim() == "die") ScriptHost.Player.Character.Damage(ScriptHost.Player.Character.Health, Weapon.Misc_AnyWeapon);
                else if (line.Trim() == "board")
                {
                    if (!ScriptHost.Board()) Console.WriteLine("no militant on foot or no empty car to board");
                }
                else throw new FormatException();
                // Each accepted command is followed by one more frame, so the scripts react before
                // the next line is read.
                ScriptHost.Run(ScriptHost.FrameTime);
            }
            catch (Exception e) when (e is FormatException || e is ArgumentException || e is OverflowException)
            {
                // Bad numbers, unknown group names and unknown commands end up here; exceptions of
                // other types are not caught.
                Console.WriteLine("can't read: " + line);
            }
        }
    }

    /// <summary>
    /// The third and fourth words give X and Y, and Z is always 0.
    /// </summary>
    static Vector3 Point(string[] words) => new Vector3(float.Parse(words[2]), float.Parse(words[3]), 0f);
}
