/*
 * While RealBands.war is on, once a second finds living SWAT-model peds within 50 units of the
 * player and makes them fire a single rocket at band members more than 30 units away. For each
 * such cop and band member it samples the peds around the band member to decide whether to attack.
 * It then runs a long scripted sequence: hold the cop, swap its weapon for a one-round rocket
 * launcher, turn, fight for seven seconds, restore the saved weapon and release the cop. The
 * static swatrocketlauncher flag gates the tick, and every Wait pauses this script, so one tick
 * can last many seconds; RealBands.war and the peds are checked again after each wait.
 */
using System;
using GTA;
using GTA.Native;

namespace Bandits
{
    public class RealBands4 : Script
    {
       
        /// <summary>
        /// Holds the weapon the current SWAT cop carried before the rocket launcher replaced it, so
        /// it can be handed back after the fight; it is overwritten by each cop that enters the
        /// sequence.
        /// </summary>
        public Weapon copweap;
        /// <summary>
        /// A tick only starts its search when this is false, and it is reset to false at the end of
        /// every tick that ran the search.
        /// </summary>
        public static bool swatrocketlauncher = false;
        public RealBands4()
        {
            Tick += First;
            // The check runs once per second, but the waits inside a sequence stretch a single
            // tick well past this.
            Interval = 1000;
       }



        void First(object sender ,EventArgs e) 
        {
            if(RealBands.war == true)
            {
            if (Exists(Player.Character) && Player.Character != null)
            {
                if (swatrocketlauncher == false)
                {
                    try
                    {
                        // Scans every ped within 50 units of the player; the model name comparison
                        // picks out SWAT officers only.
                        foreach (Ped swatcop in World.GetPeds(Player.Character.Position, 50f))
                        {
                            if (Exists(swatcop) && swatcop.isAliveAndWell && swatcop.Model == "M_Y_Swat")
                            {
                                if (RealBands.Bands != null && RealBands.Bands.Count != 0)
                                {
                                    // The loop goes on after a sequence finishes, so one cop can
                                    // run the sequence against several band members in a single
                                    // tick, getting a fresh rocket each time.
                                    for (int i = 0; i < RealBands.Bands.Count; i++)
                                    {
                                        if (Exists(RealBands.Bands[i]) && RealBands.Bands[i].isAliveAndWell == true)
                                        {
                                            // Band members within 30 units (2D) of this cop are
                                            // skipped.
                                            if (Exists(swatcop) && RealBands.Bands[i].Position.DistanceTo2D(swatcop.Position) > 30)
                                            {
                                               // The flag is rewritten for each ped found within 20
                                               // units of the band member, so only the last ped in
                                               // the returned order decides. A Criminal-group ped
                                               // sets it true, any other group sets it false, and a
                                               // ped that no longer exists sets it true. If the
                                               // search returns no peds, the flag keeps whatever
                                               // value it already had.
                                               foreach (Ped ped in World.GetPeds(RealBands.Bands[i].Position, 20f))
                                                {
                                                    if (Exists(ped))
                                                    {
                                                        if (ped.RelationshipGroup == RelationshipGroup.Criminal)
                                                        {
                                                            swatrocketlauncher = true;
                                                        }
                                                        if (ped.RelationshipGroup != RelationshipGroup.Criminal)
                                                        {
                                                            swatrocketlauncher = false;
                                                        }
                                                    }
                                                    if (!Exists(ped))
                                                    {
                                                        swatrocketlauncher = true;
                                                    }
                                                }
                                                if (swatrocketlauncher == true)
                                                {
                                                    if (Exists(swatcop) && swatcop.isAliveAndWell)
                                                    {
                                                        // Blocking permanent events keeps the cop from
                                                        // reacting on its own while its weapons are swapped
                                                        // and tasks assigned. After the 2-second wait the
                                                        // war and the cop are checked again, since either
                                                        // may have changed.
                                                        swatcop.BlockPermanentEvents = true;
                                                        Wait(2000);
                                                        if (RealBands.war == true)
                                                        {
                                                            if (Exists(swatcop) && swatcop.isAliveAndWell)
                                                            {
                                                             // The current weapon is saved before RemoveAll, then
                                                             // the cop gets a rocket launcher with exactly one
                                                             // round, so the fight below fires at most one
                                                             // rocket.
                                                             copweap = (Weapon)swatcop.Weapons.Current;
                                                             swatcop.Weapons.RemoveAll();
                                                             swatcop.Weapons.RocketLauncher.Ammo = 1;
                                                             Wait(1300);

                                                             if (RealBands.war == true)
                                                             {
                                                              if (Exists(swatcop) && swatcop.isAliveAndWell && Exists(RealBands.Bands[i]))
                                                              {
                                                               // The band member is checked again because it may be
                                                               // gone after the wait; RealBands.Bands[i] is read
                                                               // again by index after each wait.
                                                               swatcop.Task.TurnTo(RealBands.Bands[i]);
                                                               Wait(2000);
                                                               if (RealBands.war == true)
                                                               {
                                                                if (Exists(swatcop) && swatcop.isAliveAndWell && Exists(RealBands.Bands[i]))
                                                                {
                                                                 if (RealBands.Bands[i].isAliveAndWell == true)
                                                                 {

                                                                  // The fight lasts 7000 ms and the script waits the
                                                                  // same time. If the band member is no longer alive,
                                                                  // the fight is skipped but the weapon is still
                                                                  // restored.
                                                                  swatcop.Task.FightAgainst(RealBands.Bands[i], 7000);
                                                                  Wait(7000);
                                                                 }
                                                                 if (RealBands.war == true)
                                                                 {
                                                                  if (Exists(swatcop) && swatcop.isAliveAndWell)
                                                                  {
                                                                   swatcop.Weapons.RemoveAll();
                                                                   // The saved weapon is given back with 600 rounds,
                                                                   // whatever it had before, and selected.
                                                                   swatcop.Weapons[copweap].Ammo = 600;
                                                                   swatcop.Weapons.Select(copweap);
                                                                   Wait(1300);
                                                                  }
                                                                 }
                                                                 if (RealBands.war == true)
                                                                 {
                                                                  if (Exists(swatcop) && swatcop.isAliveAndWell)
                                                                  {
                                                                   // Hands the cop back to normal behaviour and waits 5
                                                                   // seconds before releasing the flag, which spaces
                                                                   // out rocket shots. If the war ends or the cop dies
                                                                   // first, the flag is released when the tick ends.
                                                                   swatcop.BlockPermanentEvents = false;
                                                                   Wait(5000);
                                                                   swatrocketlauncher = false;
                                                                  }
                                                                 }
                                                                }
                                                               }
                                                              }
                                                             }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                    catch { }
                    // Reached after the loops finish or after any exception, which the empty catch
                    // swallows, so the flag is always cleared and the next tick can search again.
                    swatrocketlauncher = false;
                }
            }
          }
        }

    }
}
