/*
 * Drives the Voltlab wiring puzzle with FixedRandom 1. Start activates it and ticks two frames,
 * then each Press gives one input and two ticks. Accept wires the current number to the selected
 * multiplier. After 40 more frames the puzzle settles into Done or Fail and turns itself inactive,
 * playing the matching sound.
 */
using GTA;
using LanviTec.UI;
using Xunit;

namespace LosSantosHeists.Tests.Library
{
    public class VoltlabTests
    {
        /// <summary>Target 31 (FixedRandom 1) from the numbers 1, 5, 2 and the multipliers x1, x2, x10.</summary>
        private static Voltlab Start()
        {
            Lib.Fresh();
            StandIn.FixedRandom = 1;
            var voltlab = new Voltlab { Active = true };
            Lib.Frames(2, voltlab.RaiseTick);
            return voltlab;
        }

        [Fact]
        public void WiringThatReachesTheTargetWins()
        {
            Voltlab voltlab = Start();
            // The target is shown as three digits, zero-padded.
            Assert.True(Lib.Printed("text: TARGET 031"));

            // 1 -> x1, 5 -> x2, 2 -> x10 = 31
            Lib.Press(voltlab.RaiseTick, "FrontendAccept", "FrontendDown", "FrontendAccept", "FrontendDown", "FrontendAccept");
            // The running total is printed in the same padded form once all three wires are
            // placed.
            Assert.True(Lib.Printed("text: 031"));
            // The 40 frames give the puzzle time to judge the total and close; Active is false
            // afterwards.
            Lib.Frames(40, voltlab.RaiseTick);

            Assert.True(voltlab.Done);
            Assert.False(voltlab.Fail);
            Assert.False(voltlab.Active);
            Assert.Contains("sound: HACKING_SUCCESS ", StandIn.Lines);
        }

        [Fact]
        public void WiringToAnotherTotalFails()
        {
            Voltlab voltlab = Start();

            // Up from x1 goes round to x10, down from x10 round to x1: 1 -> x10, 5 -> x1, 2 -> x2 = 19
            Lib.Press(voltlab.RaiseTick, "FrontendUp", "FrontendAccept", "FrontendDown", "FrontendAccept", "FrontendDown", "FrontendAccept");
            Assert.True(Lib.Printed("text: 019"));
            Lib.Frames(40, voltlab.RaiseTick);

            Assert.True(voltlab.Fail);
            Assert.False(voltlab.Done);
            Assert.False(voltlab.Active);
            Assert.Contains("sound: HACKING_FAILURE ", StandIn.Lines);
        }
    }
}
