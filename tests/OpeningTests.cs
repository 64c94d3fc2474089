/*
 * Checks the war's opening after the start key. Each test begins with no settings file and fresh
 * static state from ModTest, so the setup menu runs first. Until K is saved through that menu
 * (NumPad5, then NumPad8), the default key J starts nothing. The opening shows a message for a
 * while, re-equips the player and spawns one bandit with a yellow blip. It also makes explosions
 * that the tests find by type and position.
 */
using System.Linq;
using System.Windows.Forms;
using GTA;
using Xunit;

namespace Bandits.Tests
{
    public class OpeningTests : ModTest
    {
        [Fact]
        public void StartKeyStartsTheWar()
        {
            StartScripts();
            // J is the key the menu first offers, yet pressing it before any key is saved leaves
            // the war off.
            Press(Keys.J);
            Assert.False(RealBands.war);
            Press(Keys.K);
            Press(Keys.NumPad5);
            Press(Keys.NumPad8, 500);
            // The car placed 10 units out lets the last assertion count the type-4 explosions at
            // its position, exactly two.
            Vehicle car = World.CreateVehicle("Sentinel", new Vector3(10f, 0f, 0f));

            Press(Keys.K);
            Assert.True(RealBands.war);
            Assert.True(Drawn("SOS!"));
            Assert.Equal(0f, GTA.Game.WantedMultiplier);
            // Fifteen seconds of game time let the opening finish. After that the message is gone
            // and the outfit, 600 rifle rounds and 1000 armor are in place.
            ScriptHost.Run(15000);

            Assert.False(Drawn("SOS!"));
            Assert.True(Militant.on);
            Assert.Equal(12, PlayerPed.Skin.Component.UpperBody.ModelIndex);
            Assert.Equal(2, PlayerPed.Skin.Component.Bags.ModelIndex);
            Assert.Equal(600, PlayerPed.Weapons.AssaultRifle_AK47.Ammo);
            Assert.Equal(1000, PlayerPed.Armor);
            Ped bandit = RealBands.Bands[0];
            Assert.Same(bandit, RealBands.Bandsblip[0].AttachedPed);
            Assert.Equal(BlipColor.Yellow, RealBands.Bandsblip[0].Color);
            Explosion can = World.Explosions.First(e => e.Type == 6);
            Assert.InRange(can.Position.DistanceTo(PlayerPed.Position), 0f, 10f);
            // Besides the type-6 explosion within 10 units of the player, there must be one of
            // radius 25 more than 20 units away in 2D.
            Assert.Contains(World.Explosions, e => e.Type == 6 && e.Radius == 25f && e.Position.DistanceTo2D(PlayerPed.Position) > 20f);
            Assert.Equal(2, World.Explosions.Count(e => e.Type == 4 && e.Position.DistanceTo(car.Position) < 1f));
        }

        [Fact]
        public void BanditHurtBeforeTheThrowDropsTheCan()
        {
            StartWar(100);
            RunUntil(() => RealBands.Bands.Count > 0, 5000);
            Ped bandit = RealBands.Bands[0];
            // Hurting the bandit early moves the type-6 explosion to within 3 units of the bandit
            // instead of near the player.
            bandit.Damage(10, Weapon.Rifle_AK47);
            ScriptHost.Run(6000);

            Explosion can = World.Explosions.First(e => e.Type == 6);
            Assert.InRange(can.Position.DistanceTo(bandit.Position), 0f, 3f);
        }

        [Fact]
        public void OpeningGoesOnWithoutTheOutfitTheCanOrTheBandit()
        {
            // With the outfit locked and one model missing, the opening still turns militant mode
            // on and keeps the yellow blip and the radius-25 explosion.
            PlayerPed.Skin.Component.UpperBody.Changeable = false;
            World.MissingModels.Add("cj_gas_canz");
            StartWar();
            Assert.True(Militant.on);
            Assert.Equal(BlipColor.Yellow, RealBands.Bandsblip[0].Color);
            Assert.Contains(World.Explosions, e => e.Type == 6 && e.Radius == 25f);

            // NewGame keeps the file saved by StartWar, so K starts the second war at once without
            // the menu. With every militant model missing, Bands stays empty but the opening
            // completes.
            NewGame();
            StartScripts();
            foreach (string model in RealBands.pedsband) World.MissingModels.Add(model);
            Press(Keys.K, 15000);
            Assert.True(Militant.on);
            Assert.Empty(RealBands.Bands);
            Assert.Contains(World.Explosions, e => e.Type == 6 && e.Radius == 25f);
        }
    }
}
