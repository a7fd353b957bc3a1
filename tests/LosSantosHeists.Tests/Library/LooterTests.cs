/*
 * Runs each looter through a full loot at (0, 5, 0): cash, gold, deposit boxes, a painting and
 * washing-machine money, followed by the duffel bag helpers. Each test creates the looter, walks
 * the player up with WalkUp, and starts with a Context press. It then taps or waits frame by
 * frame, handing the looter's Update to every step. Duffel() reads the player's component 9, which
 * is "0 0 2" once looting starts and "1 0 2" after a loot ends.
 */
using System;
using GTA;
using GTA.Math;
using LanviTec.Anims.Looting;
using LanviTec.Entity;
using Xunit;

namespace LosSantosHeists.Tests.Library
{
    public class LooterTests
    {
        /// <summary>The player walks up to a loot at (0, 5, 0), each looter created there.</summary>
        private static void WalkUp(Action update)
        {
            // One metre short of the loot is close enough for the prompt to print within the two
            // frames that follow.
            StandIn.Input("goto 0 4 0");
            Lib.Frames(2, update);
        }

        /// <summary>Taps the control until the loot says it is done (at most <paramref name="taps"/> taps).</summary>
        private static void TapUntil(Func<bool> done, Action update, string control, int taps = 600)
        {
            // The loop stops as soon as done() is true, so a loot that finishes early costs no
            // extra presses; if the limit runs out first, the final assert fails the test.
            for (int i = 0; i < taps && !done(); i++) Lib.Press(update, control);
            Assert.True(done());
        }

        /// <summary>
        /// The returned text has the form seen below, such as "0 0 2" or "1 0 2".
        /// </summary>
        private static string Duffel() => StandIn.Look(Game.Player.Character, "component 9");

        [Fact]
        public void CashIsGrabbedIntoTheBag()
        {
            Lib.Fresh();
            var cash = new CashLooter(new Vector3(0, 5, 0), 0f);
            cash.Create();
            WalkUp(cash.Update);
            Assert.True(Lib.Printed("help: Press ~INPUT_CONTEXT~ to start looting."));

            Lib.Press(cash.Update, "Context");
            Assert.Equal("0 0 2", Duffel());
            Lib.Frames(1, cash.Update);
            Assert.True(cash.Speed >= 0.5f); // the first grab doesn't start slowing down
            // Index turns -1 once the grab sequence has ended, and up to 600 Attack taps are
            // allowed before the test fails.
            TapUntil(() => cash.Index == -1, cash.Update, "Attack");
            Assert.True(Lib.Printed("help: Repeatedly tap ~INPUT_ATTACK~ to quickly grab the cash."));
            // After the loot, the bag object is released and the rendering camera is no longer the
            // looter's own.
            Assert.Null(cash.Bag);
            Assert.Equal("1 0 2", Duffel());
            Assert.NotEqual(cash._camera.Handle, World.RenderingCamera);
        }

        [Fact]
        public void GoldIsGrabbedForTheFullTake()
        {
            Lib.Fresh();
            var gold = new GoldLooter(new Vector3(0, 5, 0), 0f);
            gold.Create();
            WalkUp(gold.Update);
            Assert.True(Lib.Printed("blip added: HumaneLabs Gold at 0 5 0"));

            Lib.Press(gold.Update, "Context");
            TapUntil(() => gold.Case == -1, gold.Update, "Attack");

            Assert.True(Lib.Printed("help: Repeatedly tap ~INPUT_ATTACK~ to quickly grab the gold."));
            // Worked: 11 stages at 13500 each give 148500.
            Assert.Equal(11 * 13500, gold.Value);
            Assert.True(Lib.Printed("blip removed: HumaneLabs Gold"));
            Assert.Equal("1 0 2", Duffel());

            // a second stack counts its own stages from the first
            var second = new GoldLooter(new Vector3(0, 5, 0), 0f);
            second.Create();
            WalkUp(second.Update);
            Lib.Press(second.Update, "Context");
            TapUntil(() => second.Case == -1, second.Update, "Attack");
            // Value starts over for the new looter, so the second stack also ends at 148500
            // instead of adding to the first.
            Assert.Equal(11 * 13500, second.Value);
        }

        [Fact]
        public void DepositBoxIsDrilledOpenForItsTake()
        {
            Lib.Fresh();
            StandIn.FixedRandom = 2; // the box holds a reward
            var box = new BoxLooter(new Vector3(0, 5, 0), 0f);
            box.Create();
            // The box is half a metre away, nearer than WalkUp's one metre.
            StandIn.Input("goto 0 4.5 0");
            Lib.Frames(2, box.Update);

            Lib.Press(box.Update, "Context");
            // Starting to drill hides the HUD until drilling is stopped with Reload.
            Assert.False(GTA.UI.Hud.IsVisible);
            // 70 frames pass before tapping begins, and 70 more after index reaches 3, before the
            // take is read.
            Lib.Frames(70, box.Update);
            // Drilling needs more taps, so the limit here is 800 instead of the default 600.
            TapUntil(() => box.Index == 3, box.Update, "Attack", 800);
            Lib.Frames(70, box.Update);
            Assert.InRange(box.Value, 200000, 799999); // the native's upper bound is exclusive

            // Reload stops drilling; 70 frames later the index is back at 0, the HUD is shown
            // again and the full drilling help has been printed.
            Lib.Press(box.Update, "Reload");
            Lib.Frames(70, box.Update);
            Assert.Equal(0, box.Index);
            Assert.True(GTA.UI.Hud.IsVisible);
            Assert.True(Lib.Printed("help: Hold ~INPUT_ATTACK~ to drill into the safety deposit ~n~boxes.~n~Press ~INPUT_RELOAD~ to stop drilling into the safety deposit boxes."));
        }

        [Fact]
        public void PaintingIsCutOutInFourStrokes()
        {
            Lib.Fresh();
            var art = new ArtworkLooter(new Vector3(0, 5, 0), 0f);
            art.Create();
            WalkUp(art.Update);
            Assert.True(Lib.Printed("help: Press ~INPUT_CONTEXT~ to cut the painting."));

            Lib.Press(art.Update, "Context");
            Assert.Equal(art.Camera, World.RenderingCamera);
            // One press on each of the four controls cuts one stroke, and after the last one the
            // painting counts as looted.
            Lib.Press(art.Update, "MoveRight", "MoveDown", "MoveLeftOnly", "MoveDownOnly");

            Assert.True(art.IsLooted);
            Assert.Null(art.Bag);
            Assert.Equal("1 0 2", Duffel());
            Assert.NotEqual(art.Camera, World.RenderingCamera);
        }

        [Fact]
        public void DryerMoneyIsGrabbedFasterWithEachTap()
        {
            Lib.Fresh();
            var dryer = new WashingMachineLooter(new Vector3(0, 5, 0), 0f);
            dryer.Create();
            WalkUp(dryer.Update);
            Assert.True(Lib.Printed("help: Press ~INPUT_CONTEXT~ to loot the Washing Machine"));

            Lib.Press(dryer.Update, "Context");
            // Context alone moves this loot to index 1, creates the bag and sets component 9 to "0
            // 0 2".
            Assert.Equal(1, dryer.Index);
            Assert.NotNull(dryer.Bag);
            Assert.Equal("0 0 2", Duffel());

            // After five Attack taps, both Speed and the scene rate read 0.5, compared to three
            // decimal places.
            Lib.Press(dryer.Update, "Attack", "Attack", "Attack", "Attack", "Attack");
            Assert.Equal(0.5f, dryer.Speed, 3);
            Assert.Equal(0.5f, GTA.Native.Function.Call<float>(GTA.Native.Hash.GET_SYNCHRONIZED_SCENE_RATE, dryer.sceneanim), 3);
            Assert.True(Lib.Printed("help: Repeatedly tap ~INPUT_ATTACK~ to quickly grab the cash."));
        }

        [Fact]
        public void DuffelBagGoesOnAndOffAFreemodeCharacter()
        {
            Lib.Fresh();
            Game.Player.ChangeModel(PedHash.FreemodeMale01);

            // On a FreemodeMale01 model the bag uses component 5, as "45 0 2", and deleting it
            // returns the component to "0 0 2".
            DuffelBags.AddDuffel();
            Assert.Equal("45 0 2", StandIn.Look(Game.Player.Character, "component 5"));
            DuffelBags.DeleteDuffel();
            Assert.Equal("0 0 2", StandIn.Look(Game.Player.Character, "component 5"));
            // CreateDuffelBag places a new bag object at the player's position.
            Assert.Equal(Game.Player.Character.Position, DuffelBags.CreateDuffelBag().Position);
        }
    }
}
