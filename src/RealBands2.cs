/*
 * Clears three shared RealBands flags after fixed delays: mess after five seconds, Victory after
 * seven and PlayerIsDead after five.
 */
using System;
using System.Windows.Forms;
using GTA;
using GTA.Native;

namespace Bandits
{
    public class RealBands2 : Script
    {
        public RealBands2()
        {
            Tick += First;
        }

        void First(object sender, EventArgs e)
        {
            if (Exists(Player.Character) && Player.Character != null)
            {
                // The waits run one after another in this handler, so with all three flags set,
                // Victory clears about twelve seconds after the tick begins.
                if (RealBands.mess)
                {
                    Wait(5000);
                    RealBands.mess = false;
                }
                if (RealBands.Victory)
                {
                    Wait(7000);
                    RealBands.Victory = false;
                }
                if (RealBands.PlayerIsDead)
                {
                    Wait(5000);
                    RealBands.PlayerIsDead = false;
                }
            }
        }
    }
}
