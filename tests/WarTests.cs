/*
 * Tests the running war. It covers the militant spawner and its limit, the recruiting of nearby
 * defenders, loss counting, victory and its cooldown, the player's death, the SWAT van and its
 * rocket, and a militant driving a car. Most tests start with StartWar, which saves K and runs 15
 * seconds of opening, so Bands already holds eight militants. Tests call ScriptHost.Shoot and then
 * run frames before checking RealBands' static lists Bands, Bandsblip and DeadBands. Bands and
 * Bandsblip must stay aligned by index.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using GTA;
using Xunit;

namespace Bandits.Tests
{
    public class WarTests : ModTest
    {
        [Fact]
        public void SpawnerKeepsEightMilitantsOutOfViewUntil314AreDead()
        {
            StartWar();
            Assert.Equal(8, RealBands.Bands.Count);
            for (int i = 1; i < 8; i++)
            {
                // Index 0 is the opening bandit. The other seven spawn more than 70 units away in
                // 2D, each with a green blip and 500 Glock rounds.
                Assert.True(RealBands.Bands[i].Position.DistanceTo2D(PlayerPed.Position) > 70f);
                Assert.Same(RealBands.Bands[i], RealBands.Bandsblip[i].AttachedPed);
                Assert.Equal(BlipColor.Green, RealBands.Bandsblip[i].Color);
                Assert.Equal(500, RealBands.Bands[i].Weapons.Glock.Ammo);
            }
            ScriptHost.Run(2000);
            Assert.Equal(8, RealBands.Bands.Count);

            // Padding DeadBands with 314 nulls reaches the dead count at which spawning stops.
            // After a shot and two seconds, no militant is left.
            RealBands.DeadBands.AddRange(Enumerable.Repeat<Ped>(null, 314));
            ScriptHost.Shoot();
            ScriptHost.Run(2000);
            Assert.Empty(RealBands.Bands);
        }

        [Fact]
        public void NearbyCopsAndCiviliansAreRecruitedOnce()
        {
            // The defenders stand 20 to 30 units from the player. The van 150 units away has the
            // same mission flag as the near one.
            Ped cop = World.CreatePed("Cop", new Vector3(20f, 5f, 0f), RelationshipGroup.Cop);
            Ped civilian = World.CreatePed("Civilian", new Vector3(-20f, 5f, 0f), RelationshipGroup.Civillian_Female);
            Vehicle patrol = World.CreateVehicle("police", new Vector3(0f, -30f, 0f));
            Ped driver = patrol.CreatePedOnSeat(VehicleSeat.Driver, "Cop", RelationshipGroup.Cop);
            Vehicle farVan = World.CreateVehicle("nstockade", new Vector3(150f, 0f, 0f));
            Vehicle van = World.CreateVehicle("pstockade", new Vector3(0f, 30f, 0f));
            // After the war starts, the far van's flag is cleared while the recruits keep theirs.
            farVan.isRequiredForMission = van.isRequiredForMission = true;
            // The van's proof at index 2 starts false. It becomes true after the first explosion
            // at the van and false again after the second.
            van.MakeProofTo(false, false, true, false, false);
            StartWar();

            // Each recruit, whatever its starting group, ends in the Cop group. It hates Criminal,
            // is immune to the player, is mission-required and holds a weapon.
            foreach (Ped defender in new[] { cop, civilian, driver })
            {
                Assert.True(defender.isRequiredForMission);
                Assert.Equal(RelationshipGroup.Cop, defender.RelationshipGroup);
                Assert.Equal(Relationship.Hate, defender.Relationships[RelationshipGroup.Criminal]);
                Assert.Contains(RelationshipGroup.Player, defender.ImmuneTo);
                Assert.NotEqual(Weapon.Unarmed, (Weapon)defender.Weapons.Current);
            }
            Assert.Equal(700, cop.Weapons.Glock.Ammo);
            Assert.Equal(400, civilian.Health);
            Assert.True(patrol.SirenActive);
            Assert.False(farVan.isRequiredForMission);
            // Recruiting happens once, so health set to 100 stays at 100 a second later instead of
            // being raised again.
            cop.Health = 100;
            ScriptHost.Run(1000);
            Assert.Equal(100, cop.Health);

            World.AddExplosion(van.Position, ExplosionType.Molotov, 4f, false, false, 0f);
            ScriptHost.Run(100);
            Assert.True(van.Proofs[2]);
            World.AddExplosion(van.Position, ExplosionType.Molotov, 4f, false, false, 0f);
            ScriptHost.Run(100);
            Assert.False(van.Proofs[2]);
        }

        [Fact]
        public void LossesAreCountedOnceAndFarMilitantsDeleted()
        {
            Ped cop = World.CreatePed("Cop", new Vector3(20f, 5f, 0f), RelationshipGroup.Cop);
            StartWar();
            Ped far = RealBands.Bands[1];
            Blip farBlip = RealBands.Bandsblip[1];
            // A militant moved 300 units away is deleted along with its blip within 100 ms. The
            // loss count stays at 0.
            far.Position = new Vector3(300f, 0f, 0f);
            ScriptHost.Run(100);
            Assert.False(far.Exists());
            Assert.False(farBlip.Exists());
            Assert.True(Drawn("Militant losses: 0"));

            int militants = RealBands.Bands.Count;
            // The shot kills every militant and the cop. Two separate seconds of frames must still
            // show the same totals, so each death is counted only once.
            ScriptHost.Shoot();
            cop.Damage(cop.Health, Weapon.Rifle_AK47);
            ScriptHost.Run(1000);
            ScriptHost.Run(1000);
            Assert.True(Drawn("Militant losses: " + militants));
            Assert.True(Drawn("Defender losses: 1"));
            // After deaths and removals, the two lists have equal length, and each blip is
            // attached to the ped at the same index.
            Assert.Equal(RealBands.Bands.Count, RealBands.Bandsblip.Count);
            for (int i = 0; i < RealBands.Bands.Count; i++) Assert.Same(RealBands.Bands[i], RealBands.Bandsblip[i].AttachedPed);
        }

        [Fact]
        public void VictoryEndsTheWarAndHoldsACooldown()
        {
            Ped cop = World.CreatePed("Cop", new Vector3(20f, 5f, 0f), RelationshipGroup.Cop);
            StartWar();
            // The loop allows up to 100 rounds of a shot plus 200 ms, stopping as soon as the war
            // is over.
            for (int round = 0; round < 100 && RealBands.war; round++)
            {
                ScriptHost.Shoot();
                ScriptHost.Run(200);
            }
            Assert.False(RealBands.war);
            Assert.True(Drawn("Victory!"));
            // Victory restores a wanted multiplier of 1 and a maximum wanted level of 6, and
            // clears the recruits' mission flag.
            Assert.Equal(1f, GTA.Game.WantedMultiplier);
            Assert.Equal(6, GTA.Game.MaxWantedLevel);
            Assert.False(cop.isRequiredForMission);

            // K pressed one second after victory is ignored. Pressed seven seconds later, it
            // starts a war, so the cooldown ends between about 1.1 and 8.1 seconds.
            Press(Keys.K, 1000);
            Assert.False(RealBands.war);
            ScriptHost.Run(7000);
            Press(Keys.K);
            Assert.True(RealBands.war);
        }

        [Fact]
        public void PlayersDeathEndsTheWar()
        {
            StartWar();
            Ped militant = RealBands.Bands[1];
            // Two militants are deleted before the death. Ending the war still empties Bands and
            // clears the flag on those that remain.
            RealBands.Bands[2].Delete();
            RealBands.Bands[3].Delete();
            PlayerPed.Damage(PlayerPed.Health, Weapon.Misc_AnyWeapon);
            ScriptHost.Run(100);
            Assert.False(RealBands.war);
            Assert.Empty(RealBands.Bands);
            Assert.False(militant.isRequiredForMission);
            Assert.True(Drawn("Niko died during the war."));
            // The death message is still drawn at 100 ms and gone 5 seconds later.
            ScriptHost.Run(5000);
            Assert.False(Drawn("Niko died"));
        }

        [Fact]
        public void SwatVanBringsFourOfficersToThePlayer()
        {
            // With the van models missing, no van appears. With only the officer model missing, no
            // officer appears. Once both are available, within 10 s a driverless van stops within
            // 35 units of the player with four officers on foot nearby.
            World.MissingModels.UnionWith(new Model[] { "pstockade", "nstockade", "M_Y_Swat" });
            StartWar(2000);
            World.MissingModels.Remove("pstockade");
            World.MissingModels.Remove("nstockade");
            ScriptHost.Run(2000);
            Assert.Empty(World.GetAllPeds("M_Y_Swat"));
            World.MissingModels.Remove("M_Y_Swat");
            ScriptHost.Run(10000);
            Vehicle van = RealBands3.SwatVan;
            Assert.InRange(van.Position.DistanceTo(PlayerPed.Position), 0f, 35f);
            Assert.Null(van.GetPedOnSeat(VehicleSeat.Driver));
            Ped[] crew = World.GetAllPeds("M_Y_Swat").Where(p => !p.isInVehicle()).ToArray();
            Assert.Equal(4, crew.Length);
            foreach (Ped officer in crew)
            {
                Assert.InRange(officer.Position.DistanceTo(PlayerPed.Position), 0f, 35f);
                Assert.True(officer.Weapons.Glock.Ammo == 1500 || officer.Weapons.DesertEagle.Ammo == 1500);
            }
            // The burning officer is put out within 5 seconds. By then eight peds of the officer
            // model exist.
            crew[0].isOnFire = true;
            ScriptHost.Run(5000);
            Assert.False(crew[0].isOnFire);
            Assert.Equal(8, World.GetAllPeds("M_Y_Swat").Length);
        }

        [Fact]
        public void SwatOfficerFiresOneRocketThenRearms()
        {
            StartWar(100);
            var weapons = new Dictionary<Ped, Weapon>();
            Ped rocketeer = null;
            // Each officer's weapon is recorded while it is not the rocket launcher, so the weapon
            // given back after the rocket can be compared.
            RunUntil(() =>
            {
                foreach (Ped cop in World.GetAllPeds("M_Y_Swat"))
                    if (cop.Weapons.Current.Type == Weapon.Heavy_RocketLauncher) rocketeer = cop;
                    else weapons[cop] = cop.Weapons.Current;
                return rocketeer != null;
            }, 40000);
            Assert.Equal(1, rocketeer.Weapons.RocketLauncher.Ammo);
            // The officer holds one rocket and fights a militant from Bands that is more than 30
            // units away.
            RunUntil(() => rocketeer.Task.Name == "FightAgainst", 5000);
            Assert.True(((Ped)rocketeer.Task.Target).Position.DistanceTo2D(rocketeer.Position) > 30f);
            Assert.Contains((Ped)rocketeer.Task.Target, RealBands.Bands);
            // Once the rocket is used, the officer gets back the recorded weapon with 600 rounds.
            RunUntil(() => rocketeer.Weapons.Current.Type != Weapon.Heavy_RocketLauncher, 10000);
            Assert.Equal(weapons[rocketeer], (Weapon)rocketeer.Weapons.Current);
            Assert.Equal(600, rocketeer.Weapons.Current.Ammo);

            // The war ends while the next rocket is out; the next war has rockets all the same.
            RunUntil(() => World.GetAllPeds("M_Y_Swat").Any(p => p.Weapons.Current.Type == Weapon.Heavy_RocketLauncher), 40000);
            PlayerPed.Damage(PlayerPed.Health, Weapon.Misc_AnyWeapon);
            ScriptHost.Run(100);
            Assert.False(RealBands.war);
            // Health goes back to 200 so that K can start the next war; that war must again lead
            // some officer to fight a militant.
            PlayerPed.Health = 200;
            Press(Keys.K);
            Func<bool> firing = () => World.GetAllPeds("M_Y_Swat").Any(p => p.Task.Name == "FightAgainst" && RealBands.Bands.Contains((Ped)p.Task.Target));
            RunUntil(firing, 40000);
            Assert.True(firing());
        }

        [Fact]
        public void MilitantInACarCruisesShootsAndGetsOut()
        {
            StartWar();
            // Warped into a car, this militant gets a 500-round Desert Eagle, cruises, and can be
            // shot while inside.
            Ped militant = RealBands.Bands[7];
            Vehicle car = World.CreateVehicle("Sentinel", militant.Position);
            militant.WarpIntoVehicle(car, VehicleSeat.Driver);
            ScriptHost.Run(2000);
            Assert.Equal(500, militant.Weapons.DesertEagle.Ammo);
            Assert.Equal("CruiseWithVehicle", militant.Task.Name);
            Assert.True(militant.CanBeShotInVehicle);

            // About 11 units from the player, the militant shoots at a ped outside the Criminal
            // group. At 3 units it leaves the car and fights hated targets.
            car.Position = new Vector3(10f, -5f, 0f);
            ScriptHost.Run(2000);
            Assert.Equal("ShootAt", militant.Task.Name);
            Assert.NotEqual(RelationshipGroup.Criminal, ((Ped)militant.Task.Target).RelationshipGroup);

            car.Position = new Vector3(3f, 0f, 0f);
            ScriptHost.Run(2000);
            Assert.False(militant.isInVehicle());
            Assert.Equal("FightAgainstHatedTargets", militant.Task.Name);
        }
    }
}
