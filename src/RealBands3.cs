/*
 * Keeps police reinforcements coming while RealBands.war is set, running about once a second. Each
 * pass sends idle SWAT officers near the player into combat, then releases or extinguishes
 * mission-required peds outside the criminal group. When the tracked van is gone or fewer than
 * eight SWAT peds exist, it spawns an armoured van with four armed officers out of view and drives
 * it at the player. When the tracked van comes within 35 units with a driver aboard, it is slowed
 * and its crew is told to get out.
 */
using System;
using System.Windows.Forms;
using GTA;
using GTA.Native;

namespace Bandits
{
    public class RealBands3 : Script
    {
        /// <summary>
        /// Reused for each of the four officers in turn; after a full spawn it holds the right
        /// front passenger.
        /// </summary>
        public Ped NewCop;
        /// <summary>
        /// Static, and replaced on every spawn attempt, so once a new van is created an earlier van
        /// is no longer tracked by the unloading step.
        /// </summary>
        public static Vehicle SwatVan;
        public RealBands3()
        {
            Tick += First;
            // An interval of 1000 ms makes First run about once a second; a return inside it ends
            // only the current pass.
            Interval = 1000;
        }

        void First(object sender, EventArgs e)
        {
            if (RealBands.war)
            {
                if (Exists(Player.Character) && Player.Character != null)
                {
                    try
                    {
                        // SWAT peds within 70 units that are on foot, not fighting and not holding
                        // a rocket launcher get a sense range of 200 and a fight task with a 120
                        // radius; an exception here is discarded so that the later steps still
                        // run.
                        foreach (Ped cop in World.GetPeds(World.GetGroundPosition(Player.Character.Position), 70.0f))
                        {
                            if (Exists(cop) && cop.Model == "M_Y_Swat")
                            {
                                if (!cop.isInVehicle() && !cop.isInCombat && cop.Weapons.Current != Weapon.Heavy_RocketLauncher)
                                {
                                    cop.SenseRange = 200;
                                    cop.Task.FightAgainstHatedTargets(120.0f);
                                }
                            }
                        }
                    }
                    catch
                    {
                    }
                    try
                    {
                        foreach (Ped ped in World.GetAllPeds())
                        {
                            // Only mission-required peds outside the criminal group, other than
                            // the player, are handled, which includes the officers spawned here in
                            // the cop group.
                            if (Exists(ped) && ped != Player.Character && ped.RelationshipGroup != RelationshipGroup.Criminal && ped.isRequiredForMission)
                            {
                                // A living ped more than 70 units from the player is released to
                                // the game; the fire check below still runs for it in the same
                                // pass.
                                if (ped.isAliveAndWell && ped.Position.DistanceTo(Player.Character.Position) > 70.0f)
                                {
                                    ped.isRequiredForMission = false;
                                    ped.NoLongerNeeded();
                                }
                                if (ped.isOnFire || ped.HasBeenDamagedBy(Weapon.Thrown_Molotov))
                                {
                                    Function.Call("EXTINGUISH_CHAR_FIRE", ped);
                                }
                            }
                        }
                    }
                    catch
                    {
                    }
                    // The count covers every SWAT ped in the world, not only the ones spawned
                    // here: with five SWAT peds and the van still present, 5 < 8 starts another
                    // van, which brings the count to nine.
                    Ped[] cops = World.GetAllPeds("M_Y_Swat");
                    if (!Exists(Player.Character)) return;
                    if (!Exists(SwatVan) || cops.Length < 8)
                    {
                        // The street point is used only if it is more than 80 units away, a camera
                        // exists and the point is off screen; otherwise no van is spawned on this
                        // pass, and the next pass draws a new point.
                        Vector3 position = World.GetNextPositionOnStreet(Player.Character.Position.Around(120.0f));
                        if (position.DistanceTo2D(Player.Character.Position) > 80.0f && Exists(Game.CurrentCamera) && !Game.CurrentCamera.isSphereVisible(position, 2.0f))
                        {
                            // Next(2) returns 0 or 1, so each of the two van models has even odds.
                            switch (RealBands.random.Next(2))
                            {
                                case 0:
                                    SwatVan = World.CreateVehicle("pstockade", position);
                                    break;
                                case 1:
                                    SwatVan = World.CreateVehicle("nstockade", position);
                                    break;
                                default:
                                    SwatVan = World.CreateVehicle("pstockade", position);
                                    break;
                            }
                            // A null result ends the pass; otherwise the pass waits until the van
                            // exists.
                            while (SwatVan != null && !Exists(SwatVan))
                            {
                                Wait(10);
                            }
                            if (!Exists(SwatVan) || SwatVan == null) return;
                            // Health is raised by 50000 over its current value, the siren runs
                            // even without a driver, and the van is moved onto the street before
                            // the crew is seated.
                            SwatVan.Health += 50000;
                            SwatVan.MakeProofTo(false, false, true, false, false);
                            SwatVan.isRequiredForMission = true;
                            SwatVan.SirenActive = true; SwatVan.AllowSirenWithoutDriver = true;
                            SwatVan.PlaceOnNextStreetProperly();
                            NewCop = SwatVan.CreatePedOnSeat(VehicleSeat.Driver, "M_Y_Swat", RelationshipGroup.Cop);
                            while (NewCop != null && !Exists(NewCop))
                            {
                                Wait(10);
                            }
                            if (!Exists(SwatVan) || !Exists(NewCop) || NewCop == null) return;
                            // Each officer joins the cop group, hates criminals, is allied with
                            // the player, is kept for the mission and cannot be hurt by other
                            // cops, with 900 health, 1000 armor and full shoot rate and accuracy.
                            NewCop.RelationshipGroup = RelationshipGroup.Cop;
                            NewCop.ChangeRelationship(RelationshipGroup.Criminal, Relationship.Hate);
                            NewCop.ChangeRelationship(RelationshipGroup.Player, Relationship.Companion);
                            NewCop.isRequiredForMission = true;
                            NewCop.CantBeDamagedByRelationshipGroup(RelationshipGroup.Cop, true);
                            NewCop.Skin.SetPropIndex(PedProp.Hat, 0);
                            // make them tough
                            NewCop.Health = 900;
                            NewCop.Armor = 1000;
                            Function.Call("SET_CHAR_SHOOT_RATE", NewCop, 100);
                            NewCop.Accuracy = 100;
                            // One combat decision maker is loaded, applied to all four officers
                            // and disposed once, after the last or when the crew is cut short.
                            DecisionMaker Copmaker = DecisionMaker.LoadCombat(DecisionMaker.CombatTemplate.Cop);
                            Copmaker.ApplyTo(NewCop);
                            // The driver carries a Desert Eagle and a sniper rifle; each passenger
                            // gets a Glock plus a randomly chosen long gun.
                            NewCop.Weapons.RemoveAll();
                            NewCop.Weapons.DesertEagle.Ammo = 1500;
                            NewCop.Weapons.SniperRifle_M40A1.Ammo = 600;
                            NewCop.Task.AlwaysKeepTask = true;
                            // The remaining seats repeat the driver's setup; if any seat fails,
                            // the pass ends with the decision maker disposed and the officers
                            // already seated kept in the van.
                            NewCop = SwatVan.CreatePedOnSeat(VehicleSeat.LeftRear, "M_Y_Swat", RelationshipGroup.Cop);
                            while (NewCop != null && !Exists(NewCop))
                            {
                                Wait(10);
                            }
                            if (!Exists(SwatVan) || !Exists(NewCop) || NewCop == null) { Copmaker.Dispose(); return; }
                            NewCop.RelationshipGroup = RelationshipGroup.Cop;
                            NewCop.ChangeRelationship(RelationshipGroup.Criminal, Relationship.Hate);
                            NewCop.ChangeRelationship(RelationshipGroup.Player, Relationship.Companion);
                            NewCop.isRequiredForMission = true;
                            NewCop.CantBeDamagedByRelationshipGroup(RelationshipGroup.Cop, true);
                            NewCop.Skin.SetPropIndex(PedProp.Hat, 0);
                            // make them tough
                            NewCop.Health = 900;
                            NewCop.Armor = 1000;
                            Function.Call("SET_CHAR_SHOOT_RATE", NewCop, 100);
                            NewCop.Accuracy = 100;
                            Copmaker.ApplyTo(NewCop);
                            NewCop.Weapons.RemoveAll();
                            NewCop.Weapons.Glock.Ammo = 1500;
                            // Next(3) gives 0, 1 or 2, so two of three outcomes give the M4 and
                            // one gives the sniper rifle.
                            switch (RealBands.random.Next(3))
                            {
                                case 0:
                                    NewCop.Weapons.AssaultRifle_M4.Ammo = 600;
                                    break;
                                case 1:
                                    NewCop.Weapons.AssaultRifle_M4.Ammo = 600;
                                    break;
                                case 2:
                                    NewCop.Weapons.SniperRifle_M40A1.Ammo = 600;
                                    break;
                                default:
                                    NewCop.Weapons.AssaultRifle_M4.Ammo = 600;
                                    break;
                            }
                            NewCop.Task.AlwaysKeepTask = true;
                            NewCop = SwatVan.CreatePedOnSeat(VehicleSeat.RightRear, "M_Y_Swat", RelationshipGroup.Cop);
                            while (NewCop != null && !Exists(NewCop))
                            {
                                Wait(10);
                            }
                            if (!Exists(SwatVan) || !Exists(NewCop) || NewCop == null) { Copmaker.Dispose(); return; }
                            NewCop.RelationshipGroup = RelationshipGroup.Cop;
                            NewCop.ChangeRelationship(RelationshipGroup.Criminal, Relationship.Hate);
                            NewCop.ChangeRelationship(RelationshipGroup.Player, Relationship.Companion);
                            NewCop.isRequiredForMission = true;
                            NewCop.CantBeDamagedByRelationshipGroup(RelationshipGroup.Cop, true);
                            NewCop.Skin.SetPropIndex(PedProp.Hat, 0);
                            // make them tough
                            NewCop.Health = 900;
                            NewCop.Armor = 1000;
                            Function.Call("SET_CHAR_SHOOT_RATE", NewCop, 100);
                            NewCop.Accuracy = 100;
                            Copmaker.ApplyTo(NewCop);
                            NewCop.Weapons.RemoveAll();
                            NewCop.Weapons.Glock.Ammo = 1500;
                            switch (RealBands.random.Next(3))
                            {
                                case 0:
                                    NewCop.Weapons.AssaultRifle_M4.Ammo = 600;
                                    break;
                                case 1:
                                    NewCop.Weapons.AssaultRifle_M4.Ammo = 600;
                                    break;
                                case 2:
                                    NewCop.Weapons.SniperRifle_M40A1.Ammo = 600;
                                    break;
                                default:
                                    NewCop.Weapons.AssaultRifle_M4.Ammo = 600;
                                    break;
                            }
                            NewCop.Task.AlwaysKeepTask = true;
                            NewCop = SwatVan.CreatePedOnSeat(VehicleSeat.RightFront, "M_Y_Swat", RelationshipGroup.Cop);
                            while (NewCop != null && !Exists(NewCop))
                            {
                                Wait(10);
                            }
                            if (!Exists(SwatVan) || !Exists(NewCop) || NewCop == null) { Copmaker.Dispose(); return; }
                            NewCop.RelationshipGroup = RelationshipGroup.Cop;
                            NewCop.ChangeRelationship(RelationshipGroup.Criminal, Relationship.Hate);
                            NewCop.ChangeRelationship(RelationshipGroup.Player, Relationship.Companion);
                            NewCop.isRequiredForMission = true;
                            NewCop.CantBeDamagedByRelationshipGroup(RelationshipGroup.Cop, true);
                            NewCop.Skin.SetPropIndex(PedProp.Hat, 0);
                            // make them tough
                            NewCop.Health = 900;
                            NewCop.Armor = 1000;
                            Function.Call("SET_CHAR_SHOOT_RATE", NewCop, 100);
                            NewCop.Accuracy = 100;
                            Copmaker.ApplyTo(NewCop); Copmaker.Dispose();
                            NewCop.Weapons.RemoveAll();
                            NewCop.Weapons.Glock.Ammo = 1500;
                            // For the right front seat the odds are reversed: case 0 gives the M4
                            // and cases 1 and 2 give the sniper rifle.
                            switch (RealBands.random.Next(3))
                            {
                                case 0:
                                    NewCop.Weapons.AssaultRifle_M4.Ammo = 600;
                                    break;
                                case 1:
                                    NewCop.Weapons.SniperRifle_M40A1.Ammo = 600;
                                    break;
                                case 2:
                                    NewCop.Weapons.SniperRifle_M40A1.Ammo = 600;
                                    break;
                                default:
                                    NewCop.Weapons.AssaultRifle_M4.Ammo = 600;
                                    break;
                            }
                            NewCop.Task.AlwaysKeepTask = true;
                            // After three seconds, the driver, if still seated, is sent at speed
                            // 30 toward a point 20 units around the player.
                            Wait(3000);
                            if (!Exists(SwatVan)) return;
                            if (!Exists(Player.Character)) return;
                            if (Exists(SwatVan) && Exists(SwatVan.GetPedOnSeat(VehicleSeat.Driver)))
                            {
                                SwatVan.GetPedOnSeat(VehicleSeat.Driver).Task.DriveTo(Player.Character.Position.Around(20), 30, false);
                            }
                        }
                    }
                    // Runs on every pass, including passes that spawned nothing, against whichever
                    // van SwatVan holds; only a van with a driver is slowed, so once the driver is
                    // out this step stops acting.
                    if (Exists(Player.Character) && Exists(SwatVan) && (SwatVan.Position.DistanceTo(Player.Character.Position) < 35))
                    {
                        if (Exists(SwatVan.GetPedOnSeat(VehicleSeat.Driver)))
                        {
                            // Speed drops by 1 every 10 ms until it is 5 or less, so a van at 30
                            // takes 25 steps, about a quarter of a second.
                            while (Exists(SwatVan) && SwatVan.Speed > 5.0f)
                            {
                                SwatVan.Speed -= 1.0f;
                                Wait(10);
                            }
                            if (Exists(SwatVan) && Exists(SwatVan.GetPedOnSeat(VehicleSeat.Driver)))
                            {
                                // Occupants leave one at a time, driver first, then right front,
                                // right rear and left rear, with short pauses; empty seats are
                                // skipped.
                                SwatVan.GetPedOnSeat(VehicleSeat.Driver).Task.LeaveVehicle();
                                Wait(100);
                            }
                            if (Exists(SwatVan) && Exists(SwatVan.GetPedOnSeat(VehicleSeat.RightFront)))
                            {
                                SwatVan.GetPedOnSeat(VehicleSeat.RightFront).Task.LeaveVehicle();
                                Wait(50);
                            }
                            if (Exists(SwatVan) && Exists(SwatVan.GetPedOnSeat(VehicleSeat.RightRear)))
                            {
                                SwatVan.GetPedOnSeat(VehicleSeat.RightRear).Task.LeaveVehicle();
                                Wait(90);
                            }
                            if (Exists(SwatVan) && Exists(SwatVan.GetPedOnSeat(VehicleSeat.LeftRear)))
                            {
                                SwatVan.GetPedOnSeat(VehicleSeat.LeftRear).Task.LeaveVehicle();
                                Wait(90);
                            }
                        }
                    }
                }
            }
        }
    }
}
