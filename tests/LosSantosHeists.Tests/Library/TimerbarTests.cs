/*
 * Draws every kind of timerbar through a TimerbarPool and checks the printed text and drawn
 * sprites. It also follows a countdown bar over time and checks that bars are hidden by the HUD
 * switch and by a bar's own Visible flag. Bars are added to the pool, and pool.Draw is called once
 * per frame.
 */
using System.Drawing;
using System.Linq;
using GTA;
using LanviTec.Core;
using LanviTec.UI.Timerbars;
using Xunit;

namespace LosSantosHeists.Tests.Library
{
    public class TimerbarTests
    {
        [Fact]
        public void PoolDrawsEveryKindOfBar()
        {
            Lib.Fresh();
            var pool = new TimerbarPool();
            pool.Add(new TextTimerbar("LOOT"));
            // ToggleSlash makes the number print as "3/10".
            pool.Add(new NumberTimerbar("DRILLS") { Number = 3, MaxNumber = 10, ToggleSlash = true });
            // One minute and five seconds print as "01:05".
            pool.Add(new CountdownTimerbar("TIME", 1, 5));
            pool.Add(new ProgressBarTimerbar("HACK", Color.Green, 0.4f));
            // The heist bar prints the label "Take" and the value with the ESDOLLA prefix, the
            // amount shown twice.
            pool.Add(new HeistTimerbar { Value = 25000 });

            Lib.Frames(2, pool.Draw);

            foreach (string text in new[] { "LOOT", "DRILLS", "3/10", "TIME", "01:05", "HACK", "Take", "ESDOLLA 25000 25000" })
                Assert.True(Lib.Printed("text: " + text), text);
            Assert.True(Lib.DrewSprite("timerbars", "all_black_bg"));
            // The fill is 150 * 0.4 of 1920 wide, drawn over the faded full-width track.
            string[] widths = StandIn.Drawn.Where(d => d.StartsWith("sprite timerbars damagebarfill_128 ")).Select(d => d.Split(' ')[5]).Distinct().ToArray();
            // Worked: 150 × 0.4 / 1920 ≈ 0.031 prints as 0.03, and the full track 150 / 1920 ≈
            // 0.078 prints as 0.08; Distinct drops the repeats across frames.
            Assert.Equal(new[] { "0.03", "0.08" }, widths);
        }

        [Fact]
        public void CountdownCountsDownTurnsRedAndStopsAtZero()
        {
            Lib.Fresh();
            var pool = new TimerbarPool();
            // The bar is set to 31 seconds and starts running at once.
            var bar = new CountdownTimerbar("TIME", 0, 31) { IsCountdownRunning = true };
            pool.Add(bar);
            Lib.Frames(3000 / StandIn.FrameMs); // first drawn 3 s after it was built

            // Within these 21 frames the text moves from 00:31 to 00:30, and the bar has turned
            // red.
            Lib.Frames(21, pool.Draw);
            Assert.True(Lib.Printed("text: 00:31"));
            Assert.True(Lib.Printed("text: 00:30"));
            Assert.Equal(Color.Red, bar.Color);

            // These are far more frames than the seconds left, so the count stops at 00:00 with
            // minutes and seconds both 0, and IsCountdownRunning is cleared.
            Lib.Frames(40 * 20, pool.Draw);
            Assert.True(Lib.Printed("text: 00:00"));
            Assert.False(bar.IsCountdownRunning);
            Assert.Equal(0, bar.TimerController.Mins);
            Assert.Equal(0, bar.TimerController.Secs);
        }

        [Fact]
        public void HiddenHudHidesTheBars()
        {
            Lib.Fresh();
            var pool = new TimerbarPool();
            pool.Add(new TextTimerbar("LOOT"));
            pool.Add(new NumberTimerbar("DRILLS") { Number = 3, Visible = false });

            // With DisplayHUD false the pool draws nothing, not even the visible text bar.
            HudHandler.DisplayHUD = false;
            Lib.Frames(2, pool.Draw);
            Assert.False(Lib.Printed("text: LOOT"));

            HudHandler.DisplayHUD = true;
            Lib.Frames(2, pool.Draw);
            Assert.True(Lib.Printed("text: LOOT"));
            Assert.False(Lib.Printed("text: 3")); // a hidden bar draws not even its value
        }
    }
}
