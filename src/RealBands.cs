/*
 * Runs a GTA IV street-war mode through game events. Each tick, First holds the player's wanted
 * level at zero, turns nearby police and civilians into Cop-group defenders against Criminal-group
 * militants, counts losses and decides victory or defeat, while Second spawns armed militants out
 * of sight until enough have died. The shared static lists Bands and Bandsblip hold the live
 * militants and their map blips at matching indexes, and DeadBands and DeadCops hold the losses
 * shown by the HUD. The per-frame drawing handlers show a first-run key-setup menu until a
 * settings file exists, the loss counters during the war and a full-screen message when it ends.
 */
using System;
using System.Collections.Generic;
using GTA;
using GTA.Native;
using System.IO;
using System.Drawing;
using System.Windows.Forms;

namespace Bandits
{
    /// <summary>
    /// Most state lives in static fields, so the lists and flags are shared by every handler
    /// without an instance. Options creates them, and the constructor calls it before returning.
    /// </summary>
    public class RealBands : Script
    {
        /// <summary>
        /// True while the war runs. The war logic in First and Second does nothing without it, and
        /// both end-of-war branches clear it.
        /// </summary>
        public static bool war;
        /// <summary>
        /// When true, EndofWar draws the overrun message across the whole screen every frame.
        /// </summary>
        public static bool mess;
        /// <summary>
        /// Set on victory and never cleared here. While it is true, Second spawns no militants and
        /// EndofWar keeps drawing the victory message.
        /// </summary>
        public static bool Victory;
        /// <summary>
        /// Set after the defeat cleanup finishes, after which EndofWar keeps drawing the death
        /// message.
        /// </summary>
        public static bool PlayerIsDead;
        /// <summary>
        /// Live militants spawned by Second. The list is kept index-aligned with Bandsblip: entry i
        /// of each list belongs together, so every removal takes the same index out of both.
        /// </summary>
        public static List<Ped> Bands = null;
        /// <summary>
        /// Militants counted as killed. Reaching 314 stops spawning and, once no militant is left,
        /// triggers victory. Militants deleted for being too far away are never added.
        /// </summary>
        public static List<Ped> DeadBands = null;
        /// <summary>
        /// Taken-over Cop-group peds seen dead, whether police or recruited civilians. Only its
        /// count is used, for the HUD.
        /// </summary>
        public static List<Ped> DeadCops = null;
        /// <summary>
        /// Map blips of the militants, one per Bands entry at the same index.
        /// </summary>
        public static List<Blip> Bandsblip = null;
        public static Random random = null;
        /// <summary>
        /// Full-screen rectangle used to centre the end-of-war messages.
        /// </summary>
        public RectangleF general;
        /// <summary>
        /// Key chosen in the setup menu and written to settings; it defaults to J.
        /// </summary>
        public static Keys StartTheWar;
        /// <summary>
        /// True once the settings file exists. The setup menu is drawn and key presses are captured
        /// only while it is false.
        /// </summary>
        public static bool Setup;
        /// <summary>
        /// True while the save-and-exit dialog is open. NumPad5 sets it, and NumPad8 or NumPad2
        /// clears it.
        /// </summary>
        public static bool saveexit;
        /// <summary>
        /// Help text drawn in the setup menu; it is assigned only when the settings file is
        /// missing.
        /// </summary>
        public static string Youtube;
        public RectangleF SetupMenu;
        public RectangleF SetupMenuTitle;
        public GTA.Font titlefont;
        public RectangleF SetupMenuHelp;
        public RectangleF StartTheWarKey;
        public RectangleF SaveExit;
        public RectangleF SaveExitBorders;
        public GTA.Font generalfont;
        /// <summary>
        /// Stockade vans near which an explosion was seen on an earlier tick.
        /// </summary>
        public List<Vehicle> swatexpl = null;

        /// <summary>
        /// Model names from which each militant's model is picked at random.
        /// </summary>
        public static List<string> pedsband = null;

        /// <summary>
        /// Subscribes two tick handlers, two per-frame drawing handlers and the key handler, then
        /// builds the shared state that all of them read.
        /// </summary>
        public RealBands()
        {
            Tick += this.First;
            Tick += this.Second;
            PerFrameDrawing += this.EndofWar;
            PerFrameDrawing += this.MenuOfSetup;
            KeyDown += FirstOnKeyDown;
            Options();
        }
        /// <summary>
        /// Builds the screen layout from the current resolution and creates the shared lists.
        /// Example at 1920x1080: SetupMenu is 1728x972 at (96, 54), and the title band sits 12
        /// pixels lower at y 66 and is 50 high. The 800x340 help box therefore spans y 116 to 456
        /// starting at x 560, and the 40-high key row below it spans y 456 to 496.
        /// </summary>
        private void Options()
        {
            random = new Random();
            general = new RectangleF(1, 1, Game.Resolution.Width, Game.Resolution.Height);
            SetupMenu = new RectangleF(Game.Resolution.Width * 0.05f, Game.Resolution.Height * 0.05f, Game.Resolution.Width * 0.9f, Game.Resolution.Height * 0.9f);
            SetupMenuTitle = new RectangleF(Game.Resolution.Width * 0.05f, SetupMenu.Top + 12, Game.Resolution.Width * 0.9f, 50);
            titlefont = new GTA.Font(30f, FontScaling.Pixel);
            // The save dialog is 260x100 and centred, at (830, 490) for 1920x1080. The border
            // rectangle below it is 2 pixels larger on every side, so drawing the border first
            // leaves a visible frame.
            SaveExit = new RectangleF(Game.Resolution.Width * 0.5f - 130, Game.Resolution.Height * 0.5f - 50, 260, 100);
            SaveExitBorders = new RectangleF(Game.Resolution.Width * 0.5f - 132, Game.Resolution.Height * 0.5f - 52, 264, 104);
            SetupMenuHelp = new RectangleF(Game.Resolution.Width * 0.5f - 400, SetupMenuTitle.Bottom, 800, 340);
            StartTheWarKey = new RectangleF(Game.Resolution.Width * 0.5f - 400, SetupMenuHelp.Bottom, 800, 40);
            generalfont = new GTA.Font(20f, FontScaling.Pixel);
            pedsband = new List<string> { "M_Y_GBik_Lo_02", "M_Y_GBik_Lo_01", "M_Y_GBik_Hi_02", "M_Y_GBik_Hi_01", "M_M_GBik_Lo_03" };
            Bands = new List<Ped>();
            Bandsblip = new List<Blip>();
            DeadBands = new List<Ped>();
            DeadCops = new List<Ped>();
            swatexpl = new List<Vehicle>();
            Sets();
        }
        /// <summary>
        /// Chooses between normal play and first-run setup by whether the settings file exists.
        /// With the file, Setup becomes true, which hides the menu and stops key capture, and the
        /// key is read with J as fallback. Without the file, the key stays J and the help text is
        /// set. Sets also runs again after a save, so setup ends once the file is present.
        /// </summary>
        private void Sets()
        {
            if (System.IO.File.Exists("scripts\\Invasion-of-the-Angels-of-Death.ini"))
            {
                Setup = true;
                StartTheWar = Settings.GetValueKey("Start The War Key", Keys.J);
            }
            else
            {
                StartTheWar = Keys.J;
                Youtube = "You have installed the Angels of Death Invasion mod. \nNow you can select the key that will be used to start the invasion. \nYou can assign almost any key. Except keys: \nEsc, NumPad5, NumPad2, NumPad4, NumPad6, NumPad8.\n\nPress NumPad5 to save the settings and exit the menu.\nIf you want to change the key later, you can delete the \nsettings file (Invasion-of-the-Angels-of-Death.ini)\nfrom the scripts folder or edit this file.\n\nThe author of the mod allows the mod to be distributed.\nYou can visit the author's channels: \nvideos.example/@ExampleAuthor and videos.example/@ExampleMods";
            }
        }
        /// <summary>
        /// While setup is active, records the pressed key as the war key unless it is one of the
        /// keys reserved for the menu. Example: pressing K sets StartTheWar to K, while pressing
        /// NumPad5 keeps the previous key and opens the save dialog. Any other key still changes
        /// the choice while the dialog is open.
        /// </summary>
        private void FirstOnKeyDown(object sender, GTA.KeyEventArgs e)
        {
            if (!Setup)
            {
                // Scans every Keys value for the pressed one. The assigned value always equals
                // e.Key, and the loop only serves to skip the reserved keys.
                foreach (Keys key in Enum.GetValues(typeof(Keys)))
                {
                    if (e.Key == key)
                    {
                        switch (key)
                        {
                            case Keys.Escape:
                            case Keys.NumPad5:
                            case Keys.NumPad8:
                            case Keys.NumPad2:
                            case Keys.NumPad4:
                            case Keys.NumPad6:
                                // This continue applies to the foreach, so a reserved key never
                                // reaches the assignment below.
                                continue;
                        }
                        StartTheWar = key;
                    }
                }
                if (e.Key == Keys.NumPad5)
                    saveexit = true;
                if (saveexit)
                {
                    // Confirm writes the key, disposes and reloads the settings, then reruns Sets,
                    // which ends setup once the settings file exists. Short waits sit between the
                    // steps.
                    if (e.Key == Keys.NumPad8)
                    {
                        saveexit = false;
                        Settings.SetValue("Start The War Key", StartTheWar);
                        Wait(100); Settings.Dispose();
                        Wait(100); Settings.Load();
                        Wait(100); Sets();
                    }
                    // Cancel only closes the dialog and leaves the chosen key unchanged.
                    if (e.Key == Keys.NumPad2)
                    {
                        saveexit = false;
                    }
                }
            }
        }
        /// <summary>
        /// Draws the setup menu while Setup is false, its confirmation box while saveexit is true,
        /// and the two loss counters while the war runs.
        /// </summary>
        private void MenuOfSetup(object sender, GraphicsEventArgs e)
        {
            if (!Setup)
            {
                e.Graphics.DrawRectangle(SetupMenu, Color.FromArgb(0, 84, 218));
                e.Graphics.DrawRectangle(SetupMenuTitle, Color.Transparent);
                e.Graphics.DrawText("Example Mods - GTA IV Invasion of the Angels of Death 1.0", SetupMenuTitle, TextAlignment.Centre, Color.Gold, titlefont);
                e.Graphics.DrawRectangle(SetupMenuHelp, Color.Transparent);
                e.Graphics.DrawText(Youtube, SetupMenuHelp, TextAlignment.Centre, Color.FromArgb(255, 255, 255, 255), generalfont);
                e.Graphics.DrawRectangle(StartTheWarKey, Color.Transparent);
                e.Graphics.DrawText("Start The War Key: " + StartTheWar.ToString(), StartTheWarKey, TextAlignment.Centre, Color.FromArgb(255, 255, 255, 255), generalfont);
                if (saveexit)
                {
                    e.Graphics.DrawRectangle(SaveExitBorders, Color.FromArgb(37, 39, 50));
                    e.Graphics.DrawRectangle(SaveExit, Color.Silver);
                    // Both texts are drawn into the same box: the question is left-aligned and the
                    // key hints are centred over it.
                    e.Graphics.DrawText("Save and exit?", SaveExit, TextAlignment.Left, Color.FromArgb(0, 49, 209), generalfont);
                    e.Graphics.DrawText("Press NumPad8 to confirm.\nPress NumPad2 to cancel exit.", SaveExit, TextAlignment.Centre, Color.FromArgb(255, 196, 0), generalfont);
                }
            }
            // The counters sit 8 and 28 pixels from the top left. The defender count includes
            // recruited civilians because they join the Cop group.
            if (war)
            {
                e.Graphics.DrawText("Militant losses: " + DeadBands.Count.ToString(), 8f, 8f);
                e.Graphics.DrawText("Defender losses: " + DeadCops.Count.ToString(), 8f, 28f);
            }
        }
        /// <summary>
        /// Main war tick, run in this order: suppress the wanted level, recruit peds near the
        /// player, manage stockade vans, record dead defenders, prune the militant lists, then test
        /// for victory or the player's death. A ped or vehicle with isRequiredForMission set is one
        /// this mod has taken over. The flag also marks it as handled, so each ped is set up once
        /// and released by clearing the flag.
        /// </summary>
        private void First(object sender, EventArgs e)
        {
            if (Exists(Player.Character))
            {
                if (war)
                {
                    // Whenever the wanted level rises, it is reset and capped at 0. Both
                    // end-of-war branches restore multiplier 1 and cap 6.
                    if (Player.WantedLevel > 0)
                    {
                        Player.WantedLevel = 0;
                        Game.WantedMultiplier = 0f;
                        Function.Call("SET_MAX_WANTED_LEVEL", 0);
                    }
                    if (Exists(Player.Character) && Militant.on)
                    {
                        try
                        {
                            // Recruits only peds within 70 units of the street point nearest the
                            // player, so defenders gather as the player moves. Failures are
                            // swallowed by the surrounding try, so one bad ped ends this tick's
                            // pass and the next tick retries.
                            foreach (Ped ped in World.GetPeds(World.GetNextPositionOnStreet(Player.Character.Position), 70f))
                            {
                                if (Exists(ped))
                                {
                                    // Police are taken over once, because the isRequiredForMission
                                    // check stops a ped being reconfigured on every tick. SWAT
                                    // models keep their own weapons, health and armour, while
                                    // other officers get pistol, SMG and rifle ammo, 500 health
                                    // and 1000 armour.
                                    if (ped.PedType == PedType.Cop && !ped.isRequiredForMission && ped.isAliveAndWell)
                                    {
                                        ped.isRequiredForMission = true;
                                        if (ped.Model != "M_Y_Swat")
                                        {
                                            ped.Weapons.RemoveAll();
                                            ped.Weapons.Glock.Ammo = 700;
                                            ped.Weapons.Uzi.Ammo = 600;
                                            ped.Weapons.AssaultRifle_M4.Ammo = 100;
                                            ped.SenseRange = 200f;
                                            ped.Health = 500;
                                            ped.Armor = 1000;
                                        }
                                        Function.Call("SET_CHAR_SHOOT_RATE", ped, 100);
                                        ped.Accuracy = 100;
                                        ped.RelationshipGroup = RelationshipGroup.Cop;
                                        // Defenders hate the Criminal group that militants are
                                        // spawned in, treat the player as a companion, and cannot
                                        // be hurt by cops or the player.
                                        ped.ChangeRelationship(RelationshipGroup.Criminal, Relationship.Hate);
                                        ped.ChangeRelationship(RelationshipGroup.Player, Relationship.Companion);
                                        ped.CantBeDamagedByRelationshipGroup(RelationshipGroup.Cop, true);
                                        ped.CantBeDamagedByRelationshipGroup(RelationshipGroup.Player, true);
                                        // The decision maker is loaded, applied and disposed at
                                        // once, and the ped is then sent after hated targets
                                        // within 170 units.
                                        DecisionMaker combat = DecisionMaker.LoadCombat(DecisionMaker.CombatTemplate.Assault);
                                        combat.ApplyTo(ped);
                                        combat.Dispose();
                                        ped.Task.FightAgainstHatedTargets(170f, -1);
                                        if (ped.isInVehicle() && Exists(ped.CurrentVehicle))
                                        {
                                            ped.CurrentVehicle.SirenActive = true;
                                        }
                                    }
                                    // Civilians pass through the same once-only flag, so a cop
                                    // recruited just above is skipped here because its flag is now
                                    // set.
                                    if (Exists(ped) && !ped.isRequiredForMission && ped.isAliveAndWell)
                                    {
                                        // Civilians become armed defenders with 400 health, 500
                                        // armour, one random weapon and the Cop group, so they
                                        // count toward DeadCops when killed.
                                        if (ped.PedType == PedType.CivMale || ped.PedType == PedType.CivFemale)
                                        {
                                            ped.isRequiredForMission = true;
                                            ped.SenseRange = 120f;
                                            ped.Health = 400;
                                            ped.Armor = 500;
                                            // Cases 0 and 1 both give a shotgun, so that weapon
                                            // comes up twice as often. Case 5 gives a pool cue, and
                                            // default cannot be reached with Next(7).
                                            switch (random.Next(7))
                                            {
                                                case 0:
                                                    ped.Weapons.BarettaShotgun.Ammo = 500;
                                                    break;
                                                case 1:
                                                    ped.Weapons.BarettaShotgun.Ammo = 500;
                                                    break;
                                                case 2:
                                                    ped.Weapons.Glock.Ammo = 500;
                                                    break;
                                                case 3:
                                                    ped.Weapons.DesertEagle.Ammo = 500;
                                                    break;
                                                case 4:
                                                    ped.Weapons.BaseballBat.Ammo = 1;
                                                    break;
                                                case 5:
                                                    ped.Weapons[GTA.Weapon.Melee_PoolCue].Ammo = 1;
                                                    break;
                                                case 6:
                                                    ped.Weapons.Knife.Ammo = 1;
                                                    break;
                                                default:
                                                    ped.Weapons.Knife.Ammo = 1;
                                                    break;
                                            }
                                            DecisionMaker combat = DecisionMaker.LoadCombat(DecisionMaker.CombatTemplate.Standard);
                                            combat.ApplyTo(ped);
                                            combat.Dispose();
                                            ped.RelationshipGroup = RelationshipGroup.Cop;
                                            ped.ChangeRelationship(RelationshipGroup.Criminal, Relationship.Hate);
                                            ped.ChangeRelationship(RelationshipGroup.Player, Relationship.Companion);
                                            ped.CantBeDamagedByRelationshipGroup(RelationshipGroup.Cop, true);
                                            ped.CantBeDamagedByRelationshipGroup(RelationshipGroup.Player, true);
                                            Function.Call("SET_CHAR_SHOOT_RATE", ped, 100);
                                            ped.Accuracy = 100;
                                            ped.Task.FightAgainstHatedTargets(110f, -1);
                                        }

                                    }
                                }
                            }
                        }
                        catch { }
                        // Every vehicle in the world is checked, not only nearby ones. Taken-over
                        // stockade vans are released when wrecked or more than 100 units from the
                        // player.
                        foreach (Vehicle vehicle in World.GetAllVehicles())
                        {
                            if (Exists(vehicle))
                            {
                                if (vehicle.Model == "pstockade" || vehicle.Model == "nstockade")
                                {
                                    if (!vehicle.isAlive && vehicle.isRequiredForMission)
                                    {
                                        vehicle.isRequiredForMission = false;
                                        vehicle.NoLongerNeeded();
                                    }
                                    if (vehicle.Position.DistanceTo(Player.Character.Position) > 100f && vehicle.isRequiredForMission)
                                    {
                                        vehicle.isRequiredForMission = false;
                                        vehicle.NoLongerNeeded();
                                    }
                                    // If an explosion occurs within 5 units of a taken-over van,
                                    // the first tick that sees it stores the van in swatexpl. On
                                    // any later tick with an explosion nearby, all its proof flags
                                    // are switched off.
                                    if (vehicle.isRequiredForMission && Function.Call<bool>("IS_EXPLOSION_IN_SPHERE", -1, vehicle.Position.X, vehicle.Position.Y, vehicle.Position.Z, 5f))
                                    {
                                        if (!swatexpl.Contains(vehicle))
                                            swatexpl.Add(vehicle);
                                        else
                                            vehicle.MakeProofTo(false, false, false, false, false);
                                    }
                                }
                            }
                        }
                        try
                        {
                            // Records every taken-over Cop-group ped that is dead or fails
                            // isAliveAndWell, then releases it. Clearing the flag stops it
                            // matching again, and Contains keeps it from entering the list twice.
                            foreach (Ped ped in World.GetAllPeds())
                            {
                                if (Exists(Player.Character))
                                {
                                    if (Exists(ped))
                                    {
                                        if (ped != Player.Character)
                                        {
                                            if (ped.RelationshipGroup == RelationshipGroup.Cop && ped.isRequiredForMission)
                                            {
                                                if (!ped.isAliveAndWell || ped.isDead)
                                                {
                                                    if (!DeadCops.Contains(ped))
                                                        DeadCops.Add(ped);
                                                    ped.isRequiredForMission = false;
                                                    ped.NoLongerNeeded();
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        catch { }

                        // Prunes the militants. Each branch deletes the blip and removes both
                        // entries at index i, which keeps the lists aligned. A militant that no
                        // longer exists is dropped uncounted, one more than 100 units away is
                        // deleted uncounted, and one that is dead or fails isAliveAndWell is added
                        // to DeadBands and released.
                        if (Bands != null)
                        {
                            if (Bands.Count != 0)
                            {
                                for (int i = 0; i < Bands.Count; i++)
                                {
                                    if (!Exists(Bands[i]) && Bands.Contains(Bands[i]))
                                    {
                                        Bands.Remove(Bands[i]);
                                        Bandsblip[i].Delete();
                                        Bandsblip.Remove(Bandsblip[i]);
                                    }
                                    else if (Exists(Bands[i]) && Bands.Contains(Bands[i]))
                                    {
                                        if (Bands[i].Position.DistanceTo(Player.Character.Position) > 100f)
                                        {
                                            Bands[i].Delete();
                                            Bandsblip[i].Delete();
                                            Bandsblip.Remove(Bandsblip[i]);
                                            Bands.Remove(Bands[i]);
                                        }
                                        else if (!Bands[i].isAliveAndWell || Bands[i].isDead)
                                        {
                                            if (!DeadBands.Contains(Bands[i]))
                                                DeadBands.Add(Bands[i]);
                                            Bands[i].isRequiredForMission = false;
                                            Bands[i].NoLongerNeeded();
                                            Bandsblip[i].Delete();
                                            Bandsblip.Remove(Bandsblip[i]);
                                            Bands.Remove(Bands[i]);
                                        }
                                    }
                                }

                                // Victory needs 314 recorded kills, no militant left and the
                                // player alive. Example: after the 314th kill Second stops
                                // spawning, and the tick on which the remaining militants have all
                                // died or been dropped for distance fires this branch.
                                if (Exists(Player.Character) && DeadBands.Count >= 314 && Bands.Count == 0 && Player.Character.isAlive)
                                {
                                    // Switches the war off, clears the counters and restores the
                                    // wanted-level rules and the player's maximum armour. Victory
                                    // stays true, so the message remains and spawning stays off.
                                    Militant.on = false;
                                    Victory = true;
                                    war = false;
                                    DeadBands.Clear();
                                    DeadCops.Clear();
                                    Game.WantedMultiplier = 1f;
                                    Function.Call("SET_MAX_WANTED_LEVEL", 6);
                                    Player.MaxArmor = 100;

                                    // Releases every taken-over Cop-group ped. If enumeration
                                    // throws, the pass restarts from the beginning, and the break
                                    // is reached only after one full pass without an exception.
                                    while (true)
                                    {
                                        try
                                        {
                                            foreach (Ped ped in World.GetAllPeds())
                                            {
                                                if (Exists(ped))
                                                {
                                                    if (ped != Player.Character)
                                                    {
                                                        if (ped.RelationshipGroup == RelationshipGroup.Cop && ped.isRequiredForMission)
                                                        {
                                                            ped.isRequiredForMission = false;
                                                            ped.NoLongerNeeded();
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                        catch { continue; }
                                        break;
                                    }
                                    // Releases every remaining taken-over stockade van, wherever
                                    // it is.
                                    foreach (Vehicle vehicle in World.GetAllVehicles())
                                    {
                                        if (Exists(vehicle))
                                        {
                                            if (vehicle.Model == "pstockade" || vehicle.Model == "nstockade")
                                            {
                                                if (vehicle.isRequiredForMission)
                                                {
                                                    vehicle.isRequiredForMission = false;
                                                    vehicle.NoLongerNeeded();
                                                }
                                            }
                                        }
                                    }
                                }
                                // Defeat is checked only while at least one militant is tracked.
                                // It does the same reset as victory, then also empties the
                                // militant lists, leaves Victory false and sets PlayerIsDead for
                                // the message.
                                if (Bands.Count > 0 && Player.Character.isDead)
                                {
                                    Militant.on = false;
                                    war = false;
                                    DeadBands.Clear();
                                    DeadCops.Clear();
                                    Game.WantedMultiplier = 1f;
                                    Function.Call("SET_MAX_WANTED_LEVEL", 6);
                                    Player.MaxArmor = 100;

                                    while (true)
                                    {
                                        try
                                        {
                                            foreach (Ped ped in World.GetAllPeds())
                                            {
                                                if (Exists(ped))
                                                {
                                                    if (ped != Player.Character)
                                                    {
                                                        if (ped.RelationshipGroup == RelationshipGroup.Cop && ped.isRequiredForMission)
                                                        {
                                                            ped.isRequiredForMission = false;
                                                            ped.NoLongerNeeded();
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                        catch { continue; }
                                        break;
                                    }

                                    // Waits one frame per pass until the list is empty. Existing
                                    // peds are released first; every entry leaves the list with
                                    // its blip.
                                    for (; Bands.Count > 0; Wait(0))
                                    {
                                        for (int i = 0; i < Bands.Count; i++)
                                        {
                                            if (Exists(Bands[i]) && Bands.Contains(Bands[i]))
                                            {
                                                Bands[i].isRequiredForMission = false;
                                                Bands[i].NoLongerNeeded();
                                            }
                                            Bandsblip[i].Delete();
                                            Bandsblip.Remove(Bandsblip[i]);
                                            Bands.Remove(Bands[i]);
                                        }
                                    }
                                    foreach (Vehicle vehicle in World.GetAllVehicles())
                                    {
                                        if (Exists(vehicle))
                                        {
                                            if (vehicle.Model == "pstockade" || vehicle.Model == "nstockade")
                                            {
                                                if (vehicle.isRequiredForMission)
                                                {
                                                    vehicle.isRequiredForMission = false;
                                                    vehicle.NoLongerNeeded();
                                                }
                                            }
                                        }
                                    }
                                    // Set only once the cleanup above has finished, so the message
                                    // appears after the lists are empty.
                                    PlayerIsDead = true;
                                }
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Spawns at most one militant per tick while the war runs and victory has not been
        /// reached. It keeps at most 8 alive and stops once 314 are recorded dead. The blip is
        /// added to Bandsblip before the ped is added to Bands within the same call, so both lists
        /// grow at the same index.
        /// </summary>
        private void Second(object sender, EventArgs e)
        {
            if (Militant.on && Exists(Player.Character) && war && !Victory)
            {
                if (Bands != null)
                {
                    if (Bands.Count < 8 && DeadBands != null && DeadBands.Count < 314)
                    {
                        // The candidate is the street point nearest a point 90 units around the
                        // player. It is used only if it is more than 70 units away on the ground
                        // plane and outside the camera's view, and a rejected point just waits for
                        // the next tick.
                        Vector3 pos = World.GetNextPositionOnStreet(Player.Character.Position.Around(90f));
                        if (pos.DistanceTo2D(Player.Character.Position) > 70f && Exists(Game.CurrentCamera) && !Game.CurrentCamera.isSphereVisible(pos, 2f))
                        {
                            // The model is picked uniformly from pedsband, since Next's upper
                            // bound is exclusive.
                            Ped newped = World.CreatePed(pedsband[random.Next(pedsband.Count)], pos, RelationshipGroup.Criminal);
                            if (Exists(newped))
                            {
                                // Militants hate the player, police, civilians and medics, are
                                // companions to each other and cannot be hurt by their own group.
                                newped.RelationshipGroup = RelationshipGroup.Criminal;
                                newped.ChangeRelationship(RelationshipGroup.Player, Relationship.Hate);
                                newped.ChangeRelationship(RelationshipGroup.Cop, Relationship.Hate);
                                newped.ChangeRelationship(RelationshipGroup.Civillian_Male, Relationship.Hate);
                                newped.ChangeRelationship(RelationshipGroup.Civillian_Female, Relationship.Hate);
                                newped.ChangeRelationship(RelationshipGroup.Medic, Relationship.Hate);
                                newped.ChangeRelationship(RelationshipGroup.Criminal, Relationship.Companion);
                                // Marks the militant as taken over; First later clears this flag
                                // or deletes the ped when it leaves the list.
                                newped.isRequiredForMission = true;
                                newped.CantBeDamagedByRelationshipGroup(RelationshipGroup.Criminal, true);
                                newped.Health = 400;
                                newped.Armor = 400;
                                // Weapons are emptied first, so the ped carries only the pistol
                                // and the loadout chosen below.
                                newped.Weapons.RemoveAll();
                                Blip blip = newped.AttachBlip();
                                blip.Color = BlipColor.Green;
                                Bandsblip.Add(blip);
                                // Every case gives a pistol. Cases 0 and 1 both add an M4, which
                                // doubles that loadout's odds to 2 in 9, and default cannot be
                                // reached with Next(9). Rocket launchers come only with cases 4
                                // and 6.
                                switch (random.Next(9))
                                {
                                    case 0:
                                        newped.Weapons.Glock.Ammo = 500;
                                        newped.Weapons.AssaultRifle_M4.Ammo = 300;
                                        break;
                                    case 1:
                                        newped.Weapons.Glock.Ammo = 500;
                                        newped.Weapons.AssaultRifle_M4.Ammo = 300;
                                        break;
                                    case 2:
                                        newped.Weapons.Glock.Ammo = 500;
                                        newped.Weapons.AssaultRifle_AK47.Ammo = 400;
                                        break;
                                    case 3:
                                        newped.Weapons.Glock.Ammo = 500;
                                        newped.Weapons.Uzi.Ammo = 300;
                                        break;
                                    case 4:
                                        newped.Weapons.Glock.Ammo = 500;
                                        newped.Weapons.AssaultRifle_AK47.Ammo = 250;
                                        newped.Weapons.RocketLauncher.Ammo = 3;
                                        break;
                                    case 5:
                                        newped.Weapons.Glock.Ammo = 500;
                                        newped.Weapons.Grenades.Ammo = 10;
                                        break;
                                    case 6:
                                        newped.Weapons.Glock.Ammo = 500;
                                        newped.Weapons.MP5.Ammo = 300;
                                        newped.Weapons.RocketLauncher.Ammo = 3;
                                        break;
                                    case 7:
                                        newped.Weapons.Glock.Ammo = 500;
                                        newped.Weapons.BarettaShotgun.Ammo = 100;
                                        break;
                                    case 8:
                                        newped.Weapons.Glock.Ammo = 500;
                                        newped.Weapons.AnySniperRifle.Ammo = 100;
                                        break;
                                    default:
                                        newped.Weapons.Glock.Ammo = 500;
                                        newped.Weapons.MP5.Ammo = 500;
                                        break;
                                }
                                // The shoot rate falls between 50 and 89 because the upper bound
                                // is exclusive, and the money below likewise ranges from 50000 to
                                // 899999.
                                Function.Call("SET_CHAR_SHOOT_RATE", newped, random.Next(50, 90));
                                newped.SenseRange = 110f;
                                newped.Task.FightAgainstHatedTargets(90f, -1);
                                newped.Task.AlwaysKeepTask = true;
                                newped.Money = random.Next(50000, 900000);
                                newped.WillUseCarsInCombat = true;
                                newped.CanBeDraggedOutOfVehicle = true;
                                Bands.Add(newped);
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Draws a centred full-screen message for each flag that is set. If more than one is set,
        /// their texts are drawn over each other in the same rectangle.
        /// </summary>
        private void EndofWar(object sender, GraphicsEventArgs e)
        {
            if (mess)
            {
                e.Graphics.DrawRectangle(general, Color.Transparent);
                e.Graphics.DrawText("SOS! Liberty City is overrun by militants!", general, TextAlignment.Centre, Color.FromArgb(255, 255, 255, 255));
            }
            if (Victory)
            {
                e.Graphics.DrawRectangle(general, Color.Transparent);
                e.Graphics.DrawText("Victory! All militants have been eliminated!", general, TextAlignment.Centre, Color.FromArgb(255, 255, 255, 255));
            }
            if (PlayerIsDead)
            {
                e.Graphics.DrawRectangle(general, Color.Transparent);
                e.Graphics.DrawText("Niko died during the war.", general, TextAlignment.Centre, Color.FromArgb(255, 255, 255, 255));
            }
        }
    }
}
