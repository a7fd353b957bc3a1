/*
 * Drives four animation helpers through simulated frames and control presses and checks what they
 * print or store: a sub door cut open with a blowtorch, a turned valve, the clamped speed of a
 * synchronized scene and an orbiting camera. Each test starts with Lib.Fresh, moves the player
 * with StandIn.Input "goto" commands, and then advances with Lib.Frames or Lib.Press. Both take
 * the object's Update, so the helper runs once per simulated frame. The assertions read back the
 * printed blip and help lines and the objects' public state.
 */
using GTA;
using GTA.Math;
using GTA.Native;
using LanviTec.Anims;
using LanviTec.GameWorld;
using Xunit;

namespace LosSantosHeists.Tests.Library
{
    public class AnimTests
    {
        [Fact]
        public void SubDoorIsCutOpenWithTheBlowtorch()
        {
            Lib.Fresh();
            // The blip line checked below shows only the X, Y and Z of this Vector4 (10 20 0).
            var door = new SubDoor(new Vector4(10f, 20f, 0f, 180f));
            Lib.Frames(2, door.Update);
            Assert.True(Lib.Printed("blip added: Standard at 10 20 0"));

            // Half a metre from the door is close enough for the cut-open help to print after two
            // more frames.
            StandIn.Input("goto 10.5 20 0");
            Lib.Frames(2, door.Update);
            Assert.True(Lib.Printed("help: Press ~INPUT_CONTEXT~ to cut open the door."));

            // A single Context press finishes the cut: the door reports open, its blip is removed
            // and BlowTorch is back to null.
            Lib.Press(door.Update, "Context");

            Assert.True(door.IsOpened);
            Assert.True(Lib.Printed("blip removed: Standard Sub Door"));
            Assert.Null(door.BlowTorch);
        }

        [Fact]
        public void ValveIsTurnedWhenThePlayerIsClose()
        {
            Lib.Fresh();
            var valve = new ValveTurn(new Vector4(5f, 5f, 0f, 90f));
            valve.Create();
            Lib.Frames(1, valve.Update);
            Assert.True(Lib.Printed("blip added: Standard Oil Wellhead at 5 5 0"));
            // Before the player walks over, the valve prompt must not appear; it prints only once
            // the player stands a metre away.
            Assert.False(Lib.Printed("help: Press ~INPUT_CONTEXT~ to turn the valve."));

            StandIn.Input("goto 6 5 0");
            Lib.Press(valve.Update, "Context");

            Assert.True(valve.HasBeenTurned);
            Assert.True(Lib.Printed("help: Press ~INPUT_CONTEXT~ to turn the valve."));
            Assert.True(Lib.Printed("blip removed: Standard Oil Wellhead"));
            Assert.True(valve.OilWellhead.IsPositionFrozen);
        }

        [Fact]
        public void SpeedControlKeepsTheRateBetweenItsFloorAndCapAndPausesAtTheMarks()
        {
            Lib.Fresh();
            // SpeedControl reads the phase of the first scene and sets the rate of the second, as
            // the phase and rate checks below show.
            int scene = Function.Call<int>(Hash.CREATE_SYNCHRONIZED_SCENE, 0f, 0f, 0f, 0f, 0f, 0f, 2);
            int scene2 = Function.Call<int>(Hash.CREATE_SYNCHRONIZED_SCENE, 0f, 0f, 0f, 0f, 0f, 0f, 2);
            int index = 1;

            float speed = 0.3f;
            // Worked: 0.3 is below the floor, yet the rate applied to scene2 is still 0.3, while
            // speed comes back raised to 0.5.
            SpeedControl.Update(ref speed, scene, scene2, ref index);
            Assert.Equal(0.3f, Function.Call<float>(Hash.GET_SYNCHRONIZED_SCENE_RATE, scene2));
            Assert.Equal(0.5f, speed);

            speed = 1.5f;
            // Worked: 1.5 is above the cap and comes back as 1.2; at phase 0 the mark index stays
            // at 1.
            SpeedControl.Update(ref speed, scene, scene2, ref index);
            Assert.Equal(1.2f, speed);
            Assert.Equal(1, index);

            speed = 0.5f;
            // Phase 0.2093 reaches the mark for index 1, so the call moves index to 2 and sets the
            // rate of scene2 to 0, which pauses it.
            Function.Call(Hash.SET_SYNCHRONIZED_SCENE_PHASE, scene, 0.2093f);
            SpeedControl.Update(ref speed, scene, scene2, ref index);
            Assert.Equal(2, index);
            Assert.Equal(0f, Function.Call<float>(Hash.GET_SYNCHRONIZED_SCENE_RATE, scene2));
        }

        [Fact]
        public void OrbitCameraCirclesThePlayerWithTheLookInput()
        {
            Lib.Fresh();
            var orbit = new OrbitCamera();
            Lib.Frames(1, orbit.Update);
            Assert.Equal(orbit.Handle, World.RenderingCamera);
            Vector3 before = orbit.Handle.Position;
            // Before any look input, the camera sits about 1.3 from the player's offset point.
            Assert.InRange(before.DistanceTo(Game.Player.Character.GetOffsetPosition(orbit.offset)), 1.29f, 1.31f);

            // One LookLeftRight press and seven LookUpDown presses move the angles to 140 and 8
            // degrees and take the camera off its first position.
            Lib.Press(orbit.Update, "LookLeftRight", "LookUpDown", "LookUpDown", "LookUpDown", "LookUpDown", "LookUpDown", "LookUpDown", "LookUpDown");

            Assert.Equal(8f, orbit._polarAngleDeg);
            Assert.Equal(140f, orbit._azimuthAngleDeg);
            Assert.NotEqual(before, orbit.Handle.Position);
        }
    }
}
