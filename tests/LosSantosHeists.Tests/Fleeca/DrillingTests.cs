using GTA;
using GTA.Math;
using LosSantosHeists.TheFleecaJob;
using Xunit;

namespace LosSantosHeists.Tests.Fleeca
{
    /// <summary>The rules of the drilling minigame (FleecaDrilling), played frame by frame at the deposit box.</summary>
    public class DrillingTests
    {
        /// <summary>A fresh world, the deposit box, the player at it, Context pressed: the intro plays and the drill is ready.</summary>
        private static FleecaDrilling AtTheBox()
        {
            TestWorld.Fresh();
            StandIn.IdleLimitMs = int.MaxValue;
            Game.Player.Character.Position = new Vector3(-2952.3f, 484.3f, 15.9f);
            var drill = new FleecaDrilling();
            drill.SpawnNeededMissionProps(); // as the finale does when the mask goes on
            Frames(drill, "Context");
            Assert.Equal(1, drill.Index);
            return drill;
        }

        /// <summary>Applies the input line (if any) in the next frame, and lets <paramref name="frames"/> frames pass, the drill updated in each.</summary>
        private static void Frames(FleecaDrilling drill, string line, int frames = 1)
        {
            if (line != null) StandIn.Input(line);
            for (int i = 0; i < frames; i++)
            {
                StandIn.Frame();
                drill.Update();
            }
        }

        [Fact]
        public void PoweredAndPushed_TheHoleDeepensAndTheDrillHeats_LetGo_ItCools()
        {
            FleecaDrilling drill = AtTheBox();
            Frames(drill, "hold Attack", 50); // power alone: no progress
            Assert.Equal(0.1f, drill.Hole, 4);

            Frames(drill, "hold MoveUpOnly", 100);
            Assert.Equal(0.1f + 100 * 0.0004f, drill.Hole, 4);
            Assert.Equal(100 * 0.002f, drill.Temp, 4);

            Frames(drill, "release Attack");
            float hole = drill.Hole, temp = drill.Temp;
            Frames(drill, null, 25);
            Assert.Equal(temp - 25 * 0.004f, drill.Temp, 4);
            Assert.Equal(hole, drill.Hole);
            Frames(drill, null, 100);
            Assert.Equal(0f, drill.Temp); // never below cold
        }

        [Fact]
        public void Overheated_TheDrillJams_AndStaysOffUntilPressedAgain()
        {
            FleecaDrilling drill = AtTheBox();
            Frames(drill, "hold MoveUpOnly");
            Frames(drill, "hold Attack", 260);

            Assert.Contains("sound: Drill_Jam DLC_HEIST_FLEECA_SOUNDSET", StandIn.Lines);
            Assert.False(drill.IsDrilling);
            Assert.False(drill.IsMovingUp);
            Assert.Equal(0f, drill.Temp);
            float jammedAt = drill.Hole;
            Assert.InRange(jammedAt, 0.1f + 250 * 0.0004f, 0.1f + 252 * 0.0004f);
            Frames(drill, null, 50); // still held, but not pressed again
            Assert.Equal(jammedAt, drill.Hole);

            Frames(drill, "release Attack");
            Frames(drill, "release MoveUpOnly");
            Frames(drill, "hold MoveUpOnly");
            Frames(drill, "hold Attack", 10);
            Assert.True(drill.Hole > jammedAt);
        }
    }
}
