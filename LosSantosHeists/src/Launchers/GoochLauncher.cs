/*
 * Runs the street launcher for the Gooch contact missions at one fixed spot. Within 200 units it
 * loads a mission-name scaleform, then adds a blip and draws the scaleform facing the camera along
 * with a marker. Within 3 units it prompts the player and, on the context key, hands
 * MissionController the mission matching GlobalStats.GoochEnterprisesProgress. While a mission is
 * active, the blip and scaleform are removed, and the next approach builds them again.
 */
using LanviTec.GameWorld;
using LanviTec.Scaleforms;
using GTA;
using GTA.Math;
using GTA.Native;
using LosSantosHeists.GlobalScripts;
using LosSantosHeists.Interfaces;
using LosSantosHeists.TheGoochContactMissions;
using LosSantosHeists.TheYetiRaid.Setups;
using System;
using System.Drawing;

namespace LosSantosHeists.Launchers
{
    public class GoochLauncher : IGlobalScript
    {
        public Vector3 _position = new Vector3(428.073f, -975.268f, 29.8f);
        public int _scaleform = 0;

        /// <summary>
        /// Indexed by GlobalStats.GoochEnterprisesProgress, whose case values in Run match these
        /// three positions.
        /// </summary>
        public string[] missionNames = new string[]
        {
            "Setup: Blow Torches", // 0
            "Setup: Avisa", // 1
            "Finale: The Yeti Raid" // 2
        };

        public void SetupScaleform()
        {
            // Run calls this on every tick the movie is not yet reported loaded, storing the
            // newest handle in _scaleform.
            _scaleform = Scaleforms.RequestScaleformMovie("MP_MISSION_NAME_FREEMODE", 5000);
            Scaleforms.CallFunction(_scaleform, "SET_MISSION_INFO",
                "The Yeti Raid", // Job Name
                "Contact Missions", // Type
                "", // Subtype
                "", // Stars
                "", // Header
                0, // Rank
                1, // Min Players
                "", // Rank Icon
                "", // Challenge Icon
                ""); // Challenge Objective
        }
        public void DestroyScaleform()
        {
            Scaleforms.DisposeScaleformMovie(_scaleform);
            // 0 marks that no movie is held, which Run checks before destroying again on a
            // mission.
            _scaleform = 0;
            GC.SuppressFinalize(this);
        }

        public Blip Blip;
        public void Run()
        {
            if (Mission.IsOnMission)
            {
                if (_scaleform != 0) DestroyScaleform();
                Blip?.Delete();
                Blip = null;
                return;
            }

            if (Game.Player.Character.Position.DistanceTo(_position) < 200f)
            {
                if (!Scaleforms.HasScaleformMovieLoaded(_scaleform)) SetupScaleform();
                else
                {
                    // The blip is created on one tick, and it is styled and drawn with the
                    // scaleform from the next.
                    if (Blip == null)
                    {
                        Blip = World.CreateBlip(_position);
                        return;
                    }

                    Blip.Sprite = BlipSprite.Gerald;
                    Blip.Color = BlipColor.Yellow;
                    Blip.Name = "The Gooch Enterprises";

                    // The movie's z rotation follows GameplayCamera.Rotation.Z, so the panel turns
                    // with the camera heading.
                    Function.Call(Hash.DRAW_SCALEFORM_MOVIE_3D_SOLID,
                        _scaleform,
                        _position.X,
                        _position.Y,
                        _position.Z,
                        0f,
                        0f,
                        GameplayCamera.Rotation.Z,
                        2f,
                        2f,
                        1f,
                        2f,
                        2f,
                        1f,
                        2);

                    World.DrawMarker(MarkerType.VerticalCylinder, _position, Vector3.Zero, Vector3.Zero, new Vector3(3.0f, 3.0f, 1.0f), Color.FromArgb(254, 235, 169), false, false, false, null, null, false);
                }
            }

            // This check sits outside the 200-unit block, but 3 units lies inside that range, so
            // the prompt shows even while the scaleform is still loading.
            if (Game.Player.Character.Position.DistanceTo(_position) < 3f)
            {
                // A progress value outside 0 to 2 throws here when indexing missionNames, before
                // the switch is reached.
                GTA.UI.Screen.ShowHelpTextThisFrame($"Press ~INPUT_CONTEXT~ to start {missionNames[GlobalStats.GoochEnterprisesProgress]}.");
                if (Game.IsControlJustPressed(Control.Context))
                {
                    // Assigning CurrentMission is all it takes to start a job, because
                    // MissionController.Run updates it from the next tick.
                    switch (GlobalStats.GoochEnterprisesProgress)
                    {
                        case 0:
                            MissionController.CurrentMission = new SetupBlowTorches();
                            break;
                        case 1:
                            MissionController.CurrentMission = new SetupAvisa();
                            break;
                        case 2:
                            MissionController.CurrentMission = new FinaleYetiRaid();
                            break;
                    }
                }
            }
        }

        public void Aborted()
        {
            DestroyScaleform();
            Blip?.Delete();
            Blip = null;
        }
    }
}
