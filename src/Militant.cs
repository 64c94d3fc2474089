/*
 * Starts the war on one key press: while RealBands.Setup holds and neither RealBands.war nor
 * RealBands.Victory is set, pressing RealBands.StartTheWar sets war and mess, turns off wanted
 * levels, dresses and arms the player, then stages an opening scene inside the same tick handler.
 * One hostile ped from RealBands.pedsband is spawned on a nearby street, runs at the player with a
 * gas can, throws it and then fights. After that, the static on flag is raised and a burst of
 * explosions hits a nearby street point and up to two stationary vehicles. Wait calls hold this
 * handler through the whole sequence, so every step runs in order.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using GTA;
using GTA.Native;

namespace Bandits
{
    /// <summary>
    /// Deriving from Script registers it as a script, and the constructor hooks First to Tick, so
    /// the check below runs on every tick.
    /// </summary>
    public class Militant : Script
    {
        /// <summary>
        /// Set true after the bandit stage has finished or been skipped, just before the street
        /// explosions; it is public and static, and nothing here sets it back to false.
        /// </summary>
        public static bool on;
        public Militant()
        {
            Tick += First;
        }
        /// <summary>
        /// Each tick checks, in order, that the player exists, that RealBands.Setup is true and
        /// that the start key is down; only then is the one-shot sequence entered.
        /// </summary>
        void First(object sender, EventArgs e)
        {
            if (Exists(Player.Character) && RealBands.Setup)
            {
                if (Game.isKeyPressed(RealBands.StartTheWar))
                {
                    // The sequence is one-shot: war is set on the next line, so later key presses
                    // do nothing while it stays true, and the sequence cannot start while Victory
                    // is still set.
                    if (!RealBands.war && !RealBands.Victory)
                    {
                        RealBands.war = true;
                        RealBands.mess = true;
                        // Both the multiplier and the native cap are zeroed, so the player gains
                        // no wanted level during the war.
                        Game.WantedMultiplier = 0f;
                        Function.Call("SET_MAX_WANTED_LEVEL", 0);
                        // ChangeIfValid may not apply on the first try, so each clothing slot is
                        // retried every 10 ms until the model and texture both match, for at most a
                        // second: a player model without that variant keeps its own.
                        for (int tries = 0; tries < 100 && (Player.Skin.Component.UpperBody.ModelIndex != 12 || Player.Skin.Component.UpperBody.TextureIndex != 0); tries++)
                        {
                            Player.Skin.Component.UpperBody.ChangeIfValid(12, 0);
                            Wait(10);
                        }
                        for (int tries = 0; tries < 100 && (Player.Skin.Component.LowerBody.ModelIndex != 7 || Player.Skin.Component.LowerBody.TextureIndex != 1); tries++)
                        {
                            Player.Skin.Component.LowerBody.ChangeIfValid(7, 1);
                            Wait(10);
                        }
                        for (int tries = 0; tries < 100 && (Player.Skin.Component.Hand.ModelIndex != 1 || Player.Skin.Component.Hand.TextureIndex != 0); tries++)
                        {
                            Player.Skin.Component.Hand.ChangeIfValid(1, 0); Wait(10);
                        }
                        for (int tries = 0; tries < 100 && (Player.Skin.Component.Bags.ModelIndex != 2 || Player.Skin.Component.Bags.TextureIndex != 0); tries++)
                        {
                            Player.Skin.Component.Bags.ChangeIfValid(2, 0); Wait(10);
                        }

                        // Ammo, health and armor are assigned, not added, so earlier amounts are
                        // replaced.
                        Player.Character.Weapons.AssaultRifle_AK47.Ammo = 600;
                        Player.Character.Weapons.SniperRifle_M40A1.Ammo = 500;
                        Player.Character.Weapons.MolotovCocktails.Ammo = 25;
                        Player.Character.Health = 200;
                        Player.MaxArmor = 1000;
                        Player.Character.Armor = 1000;
                        // If the player is gone after the three-second pause, the handler returns
                        // with war and mess already set, so the sequence cannot start again.
                        Wait(3000);
                        if (!Exists(Player.Character)) return;
                        Vector3 nextPosition;
                        Game.LoadAllPathNodes = true;
                        // A new street point is drawn only while the candidate is both closer than
                        // 40 units and inside the camera's view, so a point 30 units away off
                        // screen, or one 50 units away on screen, is accepted at once. If no
                        // camera exists, the first point is used.
                        do
                        {
                            nextPosition = World.GetNextPositionOnStreet(Player.Character.Position.Around(60.0f));
                        }
                        while (Exists(Player.Character) && nextPosition.DistanceTo2D(Player.Character.Position) < 40 && Exists(Game.CurrentCamera) &&
                            Game.CurrentCamera.isSphereVisible(nextPosition, 2.0f));
                        // Next(Count) gives an index from 0 to Count - 1, so any model in
                        // RealBands.pedsband can be chosen.
                        Ped bandit = World.CreatePed(RealBands.pedsband[RealBands.random.Next(RealBands.pedsband.Count)], nextPosition, RelationshipGroup.Criminal);
                        // Creation can be asynchronous; the wait is repeated until the ped exists.
                        // A failed creation gives null, which is not waited for.
                        while (bandit != null && !Exists(bandit))
                        {
                            Wait(10);
                        }
                        // If creation failed, everything about the bandit is skipped, including
                        // the can and the throw; the street explosions after this block still run.
                        if (Exists(bandit))
                        {
                            // The bandit hates the player and cops, treats other criminals as
                            // companions and cannot be hurt by them, so spawned gang members do
                            // not fight each other.
                            bandit.RelationshipGroup = RelationshipGroup.Criminal;
                            bandit.ChangeRelationship(RelationshipGroup.Player, Relationship.Hate);
                            bandit.ChangeRelationship(RelationshipGroup.Cop, Relationship.Hate);
                            bandit.ChangeRelationship(RelationshipGroup.Criminal, Relationship.Companion);

                            bandit.isRequiredForMission = true;
                            bandit.CantBeDamagedByRelationshipGroup(RelationshipGroup.Criminal, true);
                            // Health 400 and Armor 100 double as an untouched marker: the approach
                            // and the throw go on only while both keep these exact values, so any
                            // hit that lowers either one aborts the scripted attack.
                            bandit.Health = 400;
                            bandit.Armor = 100;
                            bandit.Weapons.RemoveAll();
                            Blip banblip = bandit.AttachBlip();
                            banblip.Color = BlipColor.Yellow;
                            RealBands.Bandsblip.Add(banblip);
                            RealBands.Bands.Add(bandit);
                            bandit.Weapons.Knife.Ammo = 1;
                            bandit.Weapons.Uzi.Ammo = 30;
                            bandit.Weapons.MolotovCocktails.Ammo = 3;
                            Function.Call("SET_CHAR_SHOOT_RATE", bandit, RealBands.random.Next(80, 95));
                            bandit.SenseRange = 100;
                            bandit.Task.FightAgainstHatedTargets(90.0f);
                            bandit.Task.AlwaysKeepTask = true;
                            bandit.Money = 1000000;
                            bandit.WillUseCarsInCombat = true;
                            bandit.BlockPermanentEvents = true;
                            // The can is created two units from the bandit and attached to its
                            // right hand; if it never appears, the bandit still runs in, and the
                            // later throw checks skip it.
                            GTA.Object explosive = World.CreateObject("cj_gas_canz", bandit.Position.Around(2.0f));
                            while (explosive != null && !Exists(explosive)) { Wait(10); }
                            if (Exists(explosive) && Exists(bandit))
                            {
                                explosive.AttachToPed(bandit, Bone.RightHand,
                                            new Vector3(0.14f, 0.03f, 0.04f), // position
                                            new Vector3(2.21f, -0.12f, 0f)  // rotation
                                );
                            }
                            while (!Exists(Player.Character))
                            {
                                Wait(10);
                            }
                            // The target is four units along the player's local Y axis, recomputed
                            // on each poll so the bandit follows a moving player.
                            Vector3 position = Player.Character.GetOffsetPosition(new Vector3(0.0f, 4.0f, 0.0f));
                            if (Exists(bandit)) bandit.Task.RunTo(position, false);
                            Wait(1000);
                            // Polls every 100 ms until the bandit is within 20 units or hurt, or
                            // either ped is gone; RunTo is reissued only when the bandit has
                            // stopped, so a running bandit is not interrupted.
                            while (Exists(Player.Character) && Exists(bandit) && bandit.Health == 400 && bandit.Armor == 100 && bandit.Position.DistanceTo(Player.Character.Position) > 20.0f)
                            {
                                position = Player.Character.GetOffsetPosition(new Vector3(0.0f, 4.0f, 0.0f));
                                if (Exists(bandit) && bandit.Health == 400 && bandit.Armor == 100 && Function.Call<bool>("IS_CHAR_STOPPED", bandit))
                                {
                                    bandit.Task.RunTo(position, false);
                                }
                                Wait(100);
                            }
                            // The throw happens only if the bandit arrived untouched: it gets two
                            // seconds to turn, then plays the animation, and the can is let go a
                            // second later.
                            if (Exists(Player.Character) && Exists(bandit) && bandit.Health == 400 && bandit.Armor == 100)
                            {
                                AnimationSet animationSet = new AnimationSet("misseddie1");
                                AnimationFlags animationFlags = AnimationFlags.Unknown12 | AnimationFlags.Unknown11 | AnimationFlags.Unknown09;
                                bandit.Task.TurnTo(Player.Character);
                                Wait(2000);
                                // Each stage checks again that the bandit is alive and still holds
                                // the can, because either can change during the waits.
                                if (Exists(bandit) && bandit.isAliveAndWell && Exists(explosive) && explosive.isAttachedSomewhere)
                                {
                                    bandit.Task.PlayAnimation(animationSet,
                                        "throw_object", //animationName
                                        12.0f, // blendInSpeed
                                        animationFlags
                                    );
                                    Function.Call("SAY_AMBIENT_SPEECH", bandit, "FIGHT", 1, 0, 0);
                                }
                                Wait(1000);
                                if (Exists(bandit) && bandit.isAliveAndWell && Exists(explosive) && explosive.isAttachedSomewhere)
                                {
                                    explosive.Detach();
                                    Wait(100);
                                    if (Exists(explosive))
                                    {
                                        // The force is the vector from the can to a point three
                                        // units above the player, doubled: with the player 10
                                        // units away at the can's height, that is 2 * sqrt(10*10 +
                                        // 3*3), about 20.9.
                                        explosive.ApplyForce((Player.Character.GetOffsetPosition(new Vector3(0.0f, 0.0f, 3.0f)) - explosive.Position) * 2.0f, explosive.Rotation);
                                        Function.Call("SET_OBJECT_RECORDS_COLLISIONS", explosive, 1);
                                        // Collision recording is switched on first so that
                                        // HAS_OBJECT_COLLIDED_WITH_ANYTHING can report the impact;
                                        // polling every 10 ms up to 3000 ms (300 polls) makes the
                                        // can explode on impact or after three seconds in flight.
                                        int ttl = 0;
                                        while (Exists(explosive) && !Function.Call<bool>("HAS_OBJECT_COLLIDED_WITH_ANYTHING", explosive) && ttl < 3000)
                                        {
                                            Wait(10); ttl += 10;
                                        }
                                        if (Exists(explosive))
                                        {
                                            Function.Call("ADD_EXPLOSION", explosive.Position.X, explosive.Position.Y, explosive.Position.Z, 6, 15.0f, 1, 0, 0);
                                            explosive.NoLongerNeeded();
                                        }
                                        if (Exists(bandit) && bandit.isAliveAndWell)
                                        {
                                            bandit.BlockPermanentEvents = false;
                                            bandit.Task.FightAgainstHatedTargets(90.0f);
                                        }
                                    }
                                }
                            }
                            // Covers an attack cut short with the can still in hand: a damaged
                            // bandit drops it with a small random push and it explodes three
                            // seconds later, while an undamaged bandit keeps it.
                            if (Exists(bandit) && Exists(explosive) && explosive.isAttachedSomewhere)
                            {
                                if (bandit.HasBeenDamagedBy(Weapon.Misc_AnyWeapon) || bandit.Health < 400 || bandit.Armor < 100)
                                {
                                    explosive.Detach();
                                    Wait(100);
                                    if (Exists(explosive)) explosive.ApplyForce(Vector3.RandomXYZ() * 2.0f);
                                    Wait(3000);
                                    if (Exists(explosive))
                                    {
                                        Function.Call("ADD_EXPLOSION", explosive.Position.X, explosive.Position.Y, explosive.Position.Z, 6, 15.0f, 1, 0, 0);
                                        explosive.NoLongerNeeded();
                                    }
                                }
                            }
                            // Whatever happened above, the bandit is freed to react to events and
                            // set to fight hated targets within 90 units.
                            if (Exists(bandit))
                            {
                                bandit.BlockPermanentEvents = false;
                                bandit.Task.FightAgainstHatedTargets(90.0f);
                            }
                        }

                        on = true;

                        // The retry rule is the reverse of the spawn search: a new point is drawn,
                        // one per frame, only while the candidate is closer than 20 units and out
                        // of view, so the blast lands 20 or more units away or where the camera
                        // can see it.
                        Vector3 position2 = World.GetNextPositionOnStreet(Player.Character.Position.Around(40.0f));
                        while (position2.DistanceTo2D(Player.Character.Position) < 20
                            && Exists(Game.CurrentCamera) && !Game.CurrentCamera.isSphereVisible(position2, 2.0f))
                        {
                            position2 = World.GetNextPositionOnStreet(Player.Character.Position.Around(40.0f)); Wait(0);
                        }
                        // Two native explosions of radius 15 and 25 are interleaved with four
                        // Molotov explosions within two units of the point, spread over about 400
                        // ms.
                        Function.Call("ADD_EXPLOSION", position2.X, position2.Y, position2.Z, 6, 15.0f, 1, 0, 0);
                        Wait(100);
                        World.AddExplosion(position2.Around(2.0f), ExplosionType.Molotov, 4.0f, false, false, 0.0f);
                        Wait(100);
                        World.AddExplosion(position2.Around(2.0f), ExplosionType.Molotov, 3.0f, false, false, 0.0f);
                        Wait(50);
                        Function.Call("ADD_EXPLOSION", position2.X, position2.Y, position2.Z, 6, 25.0f, 1, 0, 0);
                        Wait(50);
                        World.AddExplosion(position2.Around(2.0f), ExplosionType.Molotov, 4.0f, false, false, 0.0f);
                        Wait(100);
                        World.AddExplosion(position2.Around(2.0f), ExplosionType.Molotov, 5.0f, false, false, 0.0f);
                        Wait(3000);
                        // The nearest vehicle within 70 units is blown up if it is almost
                        // stationary and not mission-required; the query then runs once more,
                        // which may hit a second vehicle or the same one again if it still
                        // matches.
                        Vehicle vehicle = World.GetClosestVehicle(Player.Character.Position, 70.0f);
                        if (Exists(vehicle) && vehicle.Speed < 1 && !vehicle.isRequiredForMission)
                        {
                            Function.Call("ADD_EXPLOSION", vehicle.Position.X, vehicle.Position.Y, vehicle.Position.Z, 4, 45.0f, 1, 0, 0);
                            Wait(1000);
                        }
                        vehicle = World.GetClosestVehicle(Player.Character.Position, 70.0f);
                        if (Exists(vehicle) && vehicle.Speed < 1 && !vehicle.isRequiredForMission)
                        {
                            Function.Call("ADD_EXPLOSION", vehicle.Position.X, vehicle.Position.Y, vehicle.Position.Z, 4, 55.0f, 1, 0, 0);
                            Wait(1000);
                        }
                    }
                }
            }
        }
    }
}
