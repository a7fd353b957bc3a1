using LanviTec.Core;
using GTA;
using GTA.Math;
using GTA.UI;
using LosSantosHeists.Apartments;
using LosSantosHeists.Interfaces;
using System;

namespace LosSantosHeists.GlobalScripts
{
    /// <summary>
    /// One-off intro: a Lester blip leads to a point where the heist_int cutscene plays, after
    /// which completion is saved and the apartment pool reset.
    /// </summary>
    public class HeistIntroCutscene : IGlobalScript
    {
        /// <summary>
        /// Stage: 0 waits for the player, 1 waits for the cutscene to finish, -1 does nothing. It
        /// starts at -1, so stage 0 must be set from elsewhere.
        /// </summary>
        public static int iParam0 { get; set; } = -1;

        public static bool IsComplete { get; set; }

        public Vector3 iLocal0 = new Vector3(709.9813f, -963.5311f, 30.5453f);
        public Blip iLocal1;
        public Vector3 iLocal3 = new Vector3(718.7808f, -975.4207f, 25f);

        public void Aborted()
        {
            iLocal1?.Delete();
            iLocal1 = null;

            GC.Collect();
        }

        public void Run()
        {
            if (IsComplete) return;

            switch (iParam0)
            {
                case 0:
                    if (iLocal1 == null)
                    {
                        iLocal1 = World.CreateBlip(iLocal0);
                        return;
                    }
                    iLocal1.Sprite = BlipSprite.Lester;
                    iLocal1.Color = BlipColor.Yellow;
                    iLocal1.Name = "Lester";

                    if (Game.Player.Character.Position.DistanceTo(iLocal0) < 800f)
                    {
                        // Within 800 units the two door models near the entrance are unfrozen so
                        // the player can get through.
                        Prop[] door8Props = World.GetNearbyProps(iLocal3, 10f, new Model[] { "v_ilev_ss_door8" });
                        Prop[] door7Props = World.GetNearbyProps(iLocal3, 10f, new Model[] { "v_ilev_ss_door7" });

                        if (door8Props.Length != 0)
                        {
                            foreach (var prop in door8Props) prop.IsPositionFrozen = false;
                        }

                        if (door7Props.Length != 0)
                        {
                            foreach (var prop in door7Props) prop.IsPositionFrozen = false;
                        }
                    }

                    if (Game.Player.Character.Position.DistanceTo(iLocal0) < 4.0f)
                    {
                        // The wanted level is cleared before the cutscene so police are not
                        // waiting when it ends.
                        Game.Player.WantedLevel = 0;

                        Cutscenes.LoadCutscene("heist_int");
                        Cutscenes.StartCutscene();
                        iParam0 = 1;
                    }
                    return;

                case 1:
                    // Blocks this tick, and every other global script on this Script, until the
                    // cutscene ends; controls stay off meanwhile.
                    while (Game.IsCutsceneActive)
                    {
                        Game.DisableAllControlsThisFrame();
                        Script.Wait(0);
                    }

                    iLocal1?.Delete();
                    iLocal1 = null;

                    LoadingPrompt.Show(null, LoadingSpinnerType.RegularClockwise);
                    var settings = ScriptSettings.Load(GlobalStats.SaveDataPath);
                    // Saved under Intro/HeistIntroComplete so the intro is not offered again after
                    // a reload.
                    settings.SetValue<bool>("Intro", "HeistIntroComplete", true);
                    settings.Save();
                    Script.Wait(2000);
                    LoadingPrompt.Hide();

                    // Replaces the whole apartment pool with this one apartment.
                    ApartmentPool._pool = new System.Collections.Generic.List<IApartment>() { new EclipseTowers3() };
                    // Returning to -1 stops the intro from repeating this session; IsComplete is
                    // not set here.
                    iParam0 = -1;
                    return;
            }
        }
    }
}
