/*
 * While RealBands.war is on, every two seconds handles band members riding in vehicles and hands
 * them back to foot combat once they leave. The first pass makes in-car members shootable there
 * and, the first time they are seen in a car, arms them and sets them cruising. On each pass they
 * shoot at the nearest non-criminal ped and get out when the player comes within 5 units. The
 * BandsinCar list records who has been set up, and the second pass uses it to release only those
 * members.
 */
using System;
using GTA;
using GTA.Native;
using System.Collections.Generic;

namespace Bandits
{
    public class RealBands5 : Script
    {
       
        /// <summary>
        /// Band members that have had the in-car setup; it is created on the first active tick and
        /// shared statically. A member is removed when found out of its vehicle, so getting into a
        /// car again repeats the setup.
        /// </summary>
        public static List<Ped> BandsinCar;

        public RealBands5()
        {
            Tick += First;
            Interval = 2000;
        }

        void First(object sender, EventArgs e)
        {
            if(RealBands.war == true)
            {
                if (Exists(Player.Character) && Player.Character != null)
                {
                    if (BandsinCar == null)
                    {
                        BandsinCar = new List<Ped>();
                    }

                    if (RealBands.Bands != null && RealBands.Bands.Count != 0)
                    {
                        for (int i = 0; i < RealBands.Bands.Count; i++)
                        {

                            // Members not in a vehicle are skipped here and handled by the second
                            // pass.
                            if (Exists(RealBands.Bands[i]) && RealBands.Bands.Contains(RealBands.Bands[i]) && RealBands.Bands[i].isInVehicle())
                            {
                                // Set on every pass while in the car, so ambient events do not
                                // replace the cruise and shoot tasks given below.
                                RealBands.Bands[i].BlockPermanentEvents = true;

                                //bands can be shot by cops while in car
                                Function.Call("SET_CHAR_CAN_BE_SHOT_IN_VEHICLE", RealBands.Bands[i], true);

                                if (!BandsinCar.Contains(RealBands.Bands[i])) //if the Bands is not in the list
                                {
                                    RealBands.Bands[i].Weapons.DesertEagle.Ammo = 500;

                                    // Setup runs once per car stint: 500 Desert Eagle rounds, then
                                    // a cruise task at a speed from RealBands.random.Next(60,
                                    // 150), given only when the vehicle still exists.
                                    if (Exists(RealBands.Bands[i].CurrentVehicle))
                                    {
                                        RealBands.Bands[i].Task.CruiseWithVehicle(RealBands.Bands[i].CurrentVehicle, RealBands.random.Next(60, 150), false);
                                    }
                                    BandsinCar.Add(RealBands.Bands[i]); //add
                                }

                                // A new shooting task is given only when the member is not already
                                // firing, so an ongoing burst is not restarted each tick. The
                                // closest ped within 40 units is shot at only if it is outside the
                                // Criminal group.
                                if (RealBands.Bands[i].isShooting == false)
                                {
                                    Ped EnemyNearby = World.GetClosestPed(RealBands.Bands[i].Position, 40f);
                                    if (Exists(EnemyNearby))
                                    {
                                        if (EnemyNearby.RelationshipGroup != RelationshipGroup.Criminal)
                                        {
                                            //bandits shout out in car
                                            Function.Call("SAY_AMBIENT_SPEECH", RealBands.Bands[i], "FIGHT", 1, 0, 0);

                                            //attack players/cops near the car
                                            RealBands.Bands[i].Task.ShootAt(EnemyNearby, ShootMode.BurstFire, -1);
                                        }
                                    }

                                }
                                // Within 5 units of the player the member is told to leave the
                                // vehicle, which lets the second pass switch it to foot combat
                                // once it is out.
                                if (RealBands.Bands[i].Position.DistanceTo(Player.Character.Position) < 5f && Exists(RealBands.Bands[i].CurrentVehicle))
                                {
                                    RealBands.Bands[i].Task.LeaveVehicle(RealBands.Bands[i].CurrentVehicle, false);
                                }
                            }
                        }
                    }

                    // bandits that got out of their car fight on foot again
                    if (RealBands.Bands != null && RealBands.Bands.Count != 0)
                    {
                        for (int i = 0; i < RealBands.Bands.Count; i++)
                        {

                            // Requires the member to be fully out, not climbing into a vehicle,
                            // and listed in BandsinCar, so members that never had the in-car setup
                            // are left alone.
                            if (Exists(RealBands.Bands[i]) && RealBands.Bands.Contains(RealBands.Bands[i]) && !RealBands.Bands[i].isInVehicle()
                                && !RealBands.Bands[i].isGettingIntoAVehicle && BandsinCar.Contains(RealBands.Bands[i]))
                            {
                                RealBands.Bands[i].BlockPermanentEvents = false;
                                BandsinCar.Remove(RealBands.Bands[i]);
                                // Fights hated targets within 90 units with no time limit.
                                RealBands.Bands[i].Task.FightAgainstHatedTargets(90f, -1);
                            }
                        }
                    }

                }
            }
        }

    }
}
