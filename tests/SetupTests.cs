/*
 * Tests the first-run setup menu and the saved start key. The menu draws its title and the current
 * key, which starts as J and takes the next key pressed; Escape afterwards leaves K. NumPad5 asks
 * to confirm. NumPad2 cancels without writing the file, while NumPad8 saves the key, marks setup
 * done and clears the screen.
 */
using System.IO;
using System.Windows.Forms;
using GTA;
using Xunit;

namespace Bandits.Tests
{
    public class SetupTests : ModTest
    {
        [Fact]
        public void FirstRunMenuTakesTheKeyAndSavesIt()
        {
            StartScripts();
            ScriptHost.Run(100);
            Assert.True(Drawn("Invasion of the Angels of Death 1.0"));
            Assert.True(Drawn("Press NumPad5 to save"));
            Assert.True(Drawn("Start The War Key: J"));

            Press(Keys.K);
            Press(Keys.Escape);
            Assert.True(Drawn("Start The War Key: K"));

            Press(Keys.NumPad5);
            Assert.True(Drawn("Save and exit?"));
            Press(Keys.NumPad2);
            Assert.False(Drawn("Save and exit?"));
            Assert.False(File.Exists(SettingsFile));

            Press(Keys.NumPad5);
            Press(Keys.NumPad8, 500);
            Assert.True(RealBands.Setup);
            Assert.Empty(ScriptHost.LastFrame);
            Assert.Contains("Start The War Key=K", File.ReadAllText(SettingsFile));
        }

        [Fact]
        public void LaterRunReadsTheSavedKey()
        {
            StartScripts();
            Press(Keys.L);
            Press(Keys.NumPad5);
            Press(Keys.NumPad8, 500);

            // NewGame keeps the file written above, so fresh scripts read L, count setup as done
            // and draw no menu.
            NewGame();
            StartScripts();
            ScriptHost.Run(100);
            Assert.True(RealBands.Setup);
            Assert.Equal(Keys.L, RealBands.StartTheWar);
            Assert.Empty(ScriptHost.LastFrame);
        }
    }
}
