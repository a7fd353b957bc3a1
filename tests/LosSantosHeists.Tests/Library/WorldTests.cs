/*
 * Unit tests for the shared library types: enemy peds, the enemy pool and enemy vehicles with
 * their blips, mission setup and teardown, custom respawn points, door registration, cutscene
 * sequencing and dialogue playback. Each test opens with Lib.Fresh and moves time forward with
 * Lib.Frames. It then checks object state, or the printed log lines it finds through Lib.Printed
 * and Lib.Starting.
 */
using System;
using System.Collections.Generic;
using GTA;
using GTA.Math;
using GTA.Native;
using LanviTec.Core;
using LanviTec.Dialogue;
using LanviTec.Entity;
using LanviTec.GameWorld;
using Xunit;

namespace LosSantosHeists.Tests.Library
{
    public class WorldTests
    {
        [Fact]
        public void EnemyPedIsArmedMarkedAndRemoved()
        {
            Lib.Fresh();
            var enemy = new EnemyPed(PedHash.Franklin, new Vector3(3, 4, 0), weaponHash: WeaponHash.Pistol);
            Lib.Frames(1);
            // The blip message holds both the Enemy label and the spawn coordinates, so a changed
            // label or position fails here.
            Assert.True(Lib.Printed("blip added: Enemy at 3 4 0"));
            Assert.Equal(WeaponHash.Pistol, enemy.CurrentWeapon);

            // The ped is killed and its handle kept before Dispose. The test can then check that
            // disposal deleted the game ped and removed the Enemy blip, even for a dead enemy.
            enemy.Handle.Health = 0;
            Ped ped = enemy.Handle;
            enemy.Dispose();
            Assert.False(ped.Exists());
            Assert.True(Lib.Printed("blip removed: Enemy"));
        }

        [Fact]
        public void PoolCountsTheDeadUntilAllAreDead()
        {
            Lib.Fresh();
            // Two enemies at different positions. The pool's counts are read after Update calls,
            // which is where this test expects deaths to be picked up.
            var a = new EnemyPed(PedHash.Franklin, new Vector3(10, 0, 0));
            var b = new EnemyPed(PedHash.Franklin, new Vector3(20, 0, 0));
            var pool = new EnemyPool();
            pool.AddRange(a, b);

            a.Handle.Health = 0;
            pool.Update();
            Assert.Equal(1, pool.DeadCount);
            // An update that sees a dead member also drops that enemy's blip. The group is not all
            // dead while one member still lives.
            Assert.Null(a.Blip);
            Assert.False(pool.IsGroupAllDead);

            b.Handle.Health = 0;
            pool.Update();
            // Update runs twice with both enemies dead, and DeadCount must still be 2, so each
            // dead member is counted once however many updates see it.
            pool.Update();
            Assert.Equal(2, pool.DeadCount);
            Assert.True(pool.IsGroupAllDead);

            pool.Clear();
            // After Clear, an Update on the empty pool must leave Count at 0.
            pool.Update();
            Assert.Equal(0, pool.Count);
        }

        [Fact]
        public void EnemyVehicleCrewRidesHiddenAndItsBlipGoesWithTheLastOfThem()
        {
            Lib.Fresh();
            // No seat list is passed, yet a crew of at least four is expected, with index 0 as the
            // driver and index 3 in the right rear.
            var car = new EnemyVehicle(VehicleHash.Granger, PedHash.Franklin, new Vector3(50, 0, 0));
            car.Update();
            Lib.Frames(1);
            Assert.Equal(car.Peds[0].Handle, car.Handle.GetPedOnSeat(VehicleSeat.Driver));
            Assert.Equal(car.Peds[3].Handle, car.Handle.GetPedOnSeat(VehicleSeat.RightRear));
            // Crew blips exist but have alpha 0. Only the vehicle's own blip, labelled "Enemy
            // Enemy", is meant to show.
            Assert.All(car.Peds, p => Assert.Equal(0, p.Blip.Alpha));
            Assert.True(Lib.Printed("blip added: Enemy Enemy at 50 0 0"));

            // Killing every crew member makes the next Update remove the vehicle's blip as well.
            foreach (EnemyPed p in car.Peds) p.Handle.Health = 0;
            car.Update();
            Assert.Null(car.Blip);
            Assert.True(Lib.Printed("blip removed: Enemy Enemy"));
        }

        [Fact]
        public void MissionSetsItsWorldAndStopResetsIt()
        {
            Lib.Fresh();
            Blip before = World.CreateBlip(new Vector3(1, 1, 0));
            // The checks below show what the arguments do. 3 becomes Mission.MaxWantedLevel, the
            // TimeSpan becomes the time of day and the cast value becomes the weather. A blip made
            // before the mission is hidden with alpha 0 while the mission runs.
            var mission = new Mission(3, "Fleeca", new TimeSpan(22, 30, 0), (Weather)6, true);
            Assert.Equal(3, Mission.MaxWantedLevel);
            Assert.Equal(new TimeSpan(22, 30, 0), World.CurrentTimeOfDay);
            Assert.Equal((Weather)6, World.Weather);
            Assert.Equal(0, before.Alpha);
            Assert.True(Game.IsMissionActive);
            // A wanted level raised during the mission must be cleared by StopAndClear.
            Game.Player.WantedLevel = 2;

            mission.StopAndClear();

            // StopAndClear must restore everything checked here: no wanted level, a limit of 5,
            // midnight and ExtraSunny. The earlier blip returns to alpha 255, no mission is active
            // or named, and the score-stop music cue is printed.
            Assert.Equal(0, Game.Player.WantedLevel);
            Assert.Equal(5, Mission.MaxWantedLevel);
            Assert.Equal(TimeSpan.Zero, World.CurrentTimeOfDay);
            Assert.Equal(Weather.ExtraSunny, World.Weather);
            Assert.Equal(255, before.Alpha);
            Assert.False(Game.IsMissionActive);
            Assert.False(Mission.IsOnMission);
            Assert.Null(Mission.Name);
            Assert.True(Lib.Printed("music: GTA_ONLINE_STOP_SCORE"));
        }

        [Fact]
        public void CustomSpawnPutsTheRespawnedPlayerThereUntilCleared()
        {
            Lib.Fresh();
            Ped player = Game.Player.Character;
            player.Position = new Vector3(10f, 20f, 30f);
            Respawn.CustomSpawn = new Vector4(100f, 200f, 30f, 90f);
            player.Health = 0;
            // Integer division drops any remainder of the respawn delay, so two extra frames make
            // sure the respawn has happened. With a 3000 ms delay and 16 ms frames, that is 187 +
            // 2 = 189 frames, about 3024 ms.
            Lib.Frames(StandIn.RespawnMs / StandIn.FrameMs + 2);
            Assert.True(player.IsAlive);
            Assert.Equal(100f, player.Position.X);
            Assert.Equal(200f, player.Position.Y);

            // Setting CustomSpawn back to default turns the custom point off, so the player comes
            // back where they died, at X 10.
            Respawn.CustomSpawn = default;
            player.Position = new Vector3(10f, 20f, 30f);
            player.Health = 0;
            Lib.Frames(StandIn.RespawnMs / StandIn.FrameMs + 2);
            Assert.True(player.IsAlive);
            Assert.Equal(10f, player.Position.X);
        }

        [Fact]
        public void DoorSystemRegistersEachDoorByItsOwnHash()
        {
            Lib.Fresh();
            DoorSystem.Doors.Clear();
            // Both doors share one model hash but have their own names. Registration is checked by
            // the hash of the name, so removing one door must leave the other registered.
            var left = new Door("fleeca_vault_l", Game.GenerateHash("v_ilev_gb_vaubar"), new Vector3(1, 2, 3));
            var right = new Door("fleeca_vault_r", Game.GenerateHash("v_ilev_gb_vaubar"), new Vector3(1, 4, 3));
            DoorSystem.Add(left);
            DoorSystem.Add(right);

            DoorSystem.Remove(left);

            Assert.False(Function.Call<bool>(Hash.IS_DOOR_REGISTERED_WITH_SYSTEM, Game.GenerateHash("fleeca_vault_l")));
            Assert.True(Function.Call<bool>(Hash.IS_DOOR_REGISTERED_WITH_SYSTEM, Game.GenerateHash("fleeca_vault_r")));
            // DoorSystem.Doors must hold only the door still added.
            Assert.Equal(new[] { right }, DoorSystem.Doors);
        }

        [Fact]
        public void CutscenesLoadPlayAndEnd()
        {
            Lib.Fresh();
            Cutscenes.LoadCutscene("mph_pri_fin_int");
            Cutscenes.RegisterEntityForCutscene(Game.Player.Character, "MP_1");
            Cutscenes.StartCutscene();
            Assert.True(Game.IsCutsceneActive);
            // CutsceneMs worth of frames lets the first cutscene end before the second is loaded,
            // so its end is logged before the next start.
            Lib.Frames(StandIn.CutsceneMs / StandIn.FrameMs);

            Cutscenes.LoadCutsceneWithPlaybackList("mph_pri_fin_mcs1", 60, 8);
            Cutscenes.StartCutscene();

            // Lib.Starting keeps log order, so start, end and the next start must appear in
            // exactly this sequence.
            Assert.Equal(new[] { "cutscene started: mph_pri_fin_int", "cutscene ended: mph_pri_fin_int", "cutscene started: mph_pri_fin_mcs1" }, Lib.Starting("cutscene "));
        }

        [Fact]
        public void DialoguePlaysItsLinesThenReportsEnded()
        {
            Lib.Fresh();
            // Registering the second label lets the conversation go on past its first line.
            // Exactly lines _1 and _2 must play.
            StandIn.TextLabels.Add("LSH_INTRO_2");
            DialogueController.RunDialogue("LSHAUD", new Dictionary<int, string> { { 3, "LESTER" } }, "LSH_INTRO");
            // The status is Active as soon as RunDialogue returns, before any frame runs.
            Assert.Equal(eConvStatus.Active, DialogueController._convStatus);

            // Frames for two lines: 2 * ConversationLineMs is divided once by FrameMs, and one
            // frame is added. With 2000 ms lines and 16 ms frames, that is 4000 / 16 = 250, plus
            // 1, so 251 frames.
            Lib.Frames(2 * StandIn.ConversationLineMs / StandIn.FrameMs + 1);

            Assert.Equal(new[] { "conversation: LSH_INTRO_1", "conversation: LSH_INTRO_2" }, Lib.Starting("conversation: "));
            Assert.Equal(eConvStatus.Ended, DialogueController._convStatus);
        }
    }
}
