/*
 * Runs the heist intro as a small stage machine driven by the static Stage. Stage 0 marks the
 * meeting point with a Lester blip, lets nearby entrance doors move, and starts the "heist_int"
 * cutscene when the player arrives. Stage 1 waits for that cutscene to end, saves completion to
 * the ini file and replaces the apartment pool. Stage -1, the default, and any other value do
 * nothing, so outside code must set Stage to 0 to begin.
 */
using LanviTec.Core;
using GTA;
using GTA.Math;
using GTA.UI;
using LosSantosHeists.Apartments;
using LosSantosHeists.Interfaces;
using System;

namespace LosSantosHeists.GlobalScripts
{
    public class HeistIntroCutscene : IGlobalScript
    {
        public static int Stage { get; set; } = -1;

        public static bool IsComplete { get; set; }

        public Vector3 MeetingPoint = new Vector3(709.9813f, -963.5311f, 30.5453f);
        public Blip LesterBlip;
        public Vector3 EntranceDoorsPosition = new Vector3(718.7808f, -975.4207f, 25f);

        public void Aborted()
        {
            LesterBlip?.Delete();
            LesterBlip = null;

            GC.Collect();
        }

        public void Run()
        {
            if (IsComplete) return;

            switch (Stage)
            {
                case 0:
                    // The blip is created on one tick and styled from the next, so the distance
                    // checks also start a tick later.
                    if (LesterBlip == null)
                    {
                        LesterBlip = World.CreateBlip(MeetingPoint);
                        return;
                    }
                    LesterBlip.Sprite = BlipSprite.Lester;
                    LesterBlip.Color = BlipColor.Yellow;
                    LesterBlip.Name = "Lester";

                    // Within 800 units the door props near the entrance are unfrozen so they can
                    // move; farther away they are left as they are.
                    if (Game.Player.Character.Position.DistanceTo(MeetingPoint) < 800f)
                    {
                        Prop[] door8Props = World.GetNearbyProps(EntranceDoorsPosition, 10f, new Model[] { "v_ilev_ss_door8" });
                        Prop[] door7Props = World.GetNearbyProps(EntranceDoorsPosition, 10f, new Model[] { "v_ilev_ss_door7" });

                        if (door8Props.Length != 0)
                        {
                            foreach (var prop in door8Props) prop.IsPositionFrozen = false;
                        }

                        if (door7Props.Length != 0)
                        {
                            foreach (var prop in door7Props) prop.IsPositionFrozen = false;
                        }
                    }

                    // Arriving within 4 units clears the wanted level before the cutscene starts
                    // and moves the machine to stage 1.
                    if (Game.Player.Character.Position.DistanceTo(MeetingPoint) < 4.0f)
                    {
                        Game.Player.WantedLevel = 0;

                        Cutscenes.LoadCutscene("heist_int");
                        Cutscenes.StartCutscene();
                        Stage = 1;
                    }
                    return;

                case 1:
                    // This loop stays inside one Run call, so GlobalScriptController's tick does
                    // not reach the scripts after this one until the cutscene ends. Each pass
                    // disables controls and yields one frame with Script.Wait(0).
                    while (Game.IsCutsceneActive)
                    {
                        Game.DisableAllControlsThisFrame();
                        Script.Wait(0);
                    }

                    LesterBlip?.Delete();
                    LesterBlip = null;

                    LoadingPrompt.Show(null, LoadingSpinnerType.RegularClockwise);
                    var settings = ScriptSettings.Load(GlobalStats.SaveDataPath);
                    settings.SetValue<bool>("Intro", "HeistIntroComplete", true);
                    settings.Save();
                    Script.Wait(2000);
                    LoadingPrompt.Hide();

                    // Replaces any existing pool with a list holding only EclipseTowers3. Stage
                    // then returns to -1, so this block runs once.
                    ApartmentPool._pool = new System.Collections.Generic.List<IApartment>() { new EclipseTowers3() };
                    Stage = -1;
                    return;
            }
        }
    }
}
