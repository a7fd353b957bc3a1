using LanviTec.Core;
using LanviTec.GameWorld;
using LanviTec.Scaleforms;
using LanviTec.UI;
using GTA;
using GTA.Math;
using GTA.Native;
using GTA.UI;
using System;

namespace LosSantosHeists.Apartments
{
    #region HEIST PLANNING CONTROLLER CLASS

    /// <summary>
    /// A class representing the functionalities of a Heist Planning Board scaleform. Based on the GTA 5 scaleform of the same name.
    /// </summary>
    public class HeistPlanningController
    {
        #region ENUMERATION

        /// <summary>
        /// An enumeration representing a Heist Planning Board state.
        /// </summary>
        public enum State
        {
            /// <summary>
            /// An enumeration option representing the Strand (heist selection) Heist Planning Board scaleform.
            /// </summary>
            Strand = 69,

            /// <summary>
            /// An enumeration option representing the Fleeca Heist Planning Board scaleform.
            /// </summary>
            Fleeca = 0,

            /// <summary>
            /// An enumeration option representing the Prison Heist Planning Board scaleform.
            /// </summary>
            Prison = 1,
        }

        #endregion

        #region FIELD DECLARATIONS

        /// <summary>
        /// Enables or disables the heist planning board scaleform.
        /// </summary>
        public bool CanDrawBoardScaleform { get; set; } = true;

        /// <summary>
        /// The render target the heist map scaleform is drawn on.
        /// </summary>
        public RenderTarget _RenderTarget;

        /// <summary>
        /// The script's ini class reader file for the Los Santos Heists Mod .NET script.
        /// </summary>
        public ScriptSettings _ScriptSettings;

        /// <summary>
        /// Only one board location is listed, so BoardLocationIndex must stay 0 when Controller indexes this
        /// array.
        /// </summary>
        public Vector3[] BoardLocations = new Vector3[] // Locations for each heist planning board.
        {
            new Vector3(-760.981f, 332.50497f, 197.8285f),
        };

        /// <summary>
        /// Strand is the selection board. Fleeca and Prison equal 0 and 1 because CreateSetupBoard
        /// uses (int)state as an index into HeistTitleLabels. Strand is never used that way, since it
        /// returns before that point.
        /// </summary>
        public State CurrentState = State.Strand; // Represents the current state of the Heist Planning Board scaleform.

        // Embedded Strings Files
        public string[] HeistTitleLabels = new string[] // An array of title labels for the heist finales.
        {
            "HTITLE_TUT", // 0. The Heist Planning Board title for The Fleeca Job.
            "HTITLE_PRISON" // 1. The Heist Planning Board title for The Prison Break.
        };
        /// <summary>
        /// Entries 0 and 1 line up with HeistTitleLabels and with State.Fleeca and State.Prison.
        /// </summary>
        public string[] HeistDescriptionLabels = new string[] // An array of description labels for the heist finales.
        {
            "HEI_G_HD0", // 0. The description label for The Fleeca Job.
            "HEI_G_HD1", // 1. The description label for The Prison Break.
            "", // 2. 
            "", // 3.
            "", // 4.
            "" // 5.
        };
        /// <summary>
        /// Order matters: CreateSetupBoard reads slot x of a heist as row x plus a per-heist
        /// offset, and that row must match the same row in SetupDescriptions and TextureDictionaries.
        /// </summary>
        public string[] SetupTitles = new string[] // An array of setup titles for the heist planning boards.
        {
            "Fleeca Job - Scope Out", // 0.
            "Fleeca Job - Kuruma", // 1.
            "Prison Break - Plane", // 2.
            "Prison Break - Bus", // 3.
            "Prison Break - Station", // 4.
            "Prison Break - Wet Work", // 5.
        };
        /// <summary>
        /// Rows match SetupTitles one for one. Row 4 starts with a line break because it is a verbatim
        /// string.
        /// </summary>
        public string[] SetupDescriptions = new string[] // An array of setup descriptions for the heist planning boards.
        {
            "Observe security at the Fleeca Bank on the Western Highway. Then collect Paige and some equipment from the factory, and come back to the apartment to plan the score. — Brief. We're driving out to the bank, taking a look at it, picking up some equipment, and then heading back to make our plans.", // 0.
            "Source the getaway car for the Fleeca Job. It's currently being looked after by a Little Seoul stick up crew in a Del Perro parking lot.", // 1.
            "Steal an aircraft from the Vagos contraband smugglers at McKenzie Airfield. To be used to get Rashkovsky out of the country after the prison break.", // 2.
            "Hijack a prison transport bus in a high security convoy for use in the break out. When clear of the authorities, store it near Sandy Shores.", // 3.
            @"
Half of the team has to get a police cruiser, pose as cops, and go into a police station to get the prison transport schedule. The other half has to retrieve Rashkovsky's stolen car from a cargo ship at the port of LS.", // 4.
            "Half of the team has to take out some lawyers outside City Hall, and bring back their deposition. The other half has to silently dispatch Rashkovsky's business partner and his guards." // 5.
        };

        // Embedded YTD Files
        public string[] TextureDictionaries = new string[]
        {
            "mpheist_scopeout", // 0 texture dictionary in scaleform texture (StreamedTextures.ytd).
            "mpheist_kuruma", // 1 texture dictionary in scaleform texture (StreamedTextures.ytd).
            "mpheist_plane", // 2 texture dictionary in scaleform texture (StreamedTextures.ytd).
            "mpheist_bus", // 3 texture dictionary in scaleform texture (StreamedTextures.ytd).
            "mpheist_station", // 4 texture dictionary in scaleform texture (StreamedTextures.ytd).
            "mpheist_wetwork", // 5 texture dictionary in scaleform texture (StreamedTextures.ytd).

            "mpheist_prison", // 6. Texture dictionary for The Prison Break.

            "mpheist_tufin_veh", // 7. Vehicle preview texture dictionary for the Heist Planning Board Scaleform.
            "mpheist_tufin_gear", // 8. Weapon preview texture dictionary for the Heist Planning Board Scaleform.

            "mpheist_pbf_veh", // 9. Vehicle preview texture dictionary for the Heist Planning Board Scaleform.
            "mpheist_pbf_gear", // 10. Weapon preview texture dictionary for the Heist Planning Board Scaleform.
        };

        /// <summary>
        /// One entry per setup, in the same row order as SetupTitles: Fleeca 0 to 1, Prison 2 to 5.
        /// </summary>
        public bool[] uParam0 = new bool[]
        {
            #region FLEECA JOB BOOLS 0 -> 1

            // Scope Out

            true,
            false,

            #endregion
            #region PRISON BREAK BOOLS 2 -> 5

            // Plane

            true,

            // Bus 

            false,

            // Station

            false,

            // Wet Work

            false

            #endregion
        };
        /// <summary>
        /// One value per setup, in the same row order as SetupTitles.
        /// </summary>
        public int[] SetupCashValues = new int[]
        {
            #region FLEECA JOB CASH VALUES 0 -> 1

            // Scope Out

            -1,

            // Kuruma

            -1,

            #endregion
            #region PRISON BREAK CASH VALUES 2 -> 5

            // Plane

            -1,

            // Bus 

            -1,

            // Station

            -1,

            // Wet Work

            -1
            #endregion
        };
        public int uParam2 = -1;

        /// <summary>
        /// Represents a highlighted item in the heist planning board scaleform.
        /// </summary>
        public int Controls { get; private set; }

        /// <summary>
        /// Whether the Fleeca Job Scope Out setup has been completed.
        /// </summary>
        public bool ScopeOut { get; private set; } = false;

        /// <summary>
        /// Whether the Fleeca Job Kuruma setup has been completed.
        /// </summary>
        public bool KurumaSetup { get; private set; } = false;

        /// <summary>
        /// Whether the Prison Break plane setup has been completed.
        /// </summary>
        public bool PlaneSetup { get; private set; } = false;

        /// <summary>
        /// Whether the Prison Break station setup has been completed.
        /// </summary>
        public bool StationSetup { get; private set; } = false;

        /// <summary>
        /// Whether the Prison Break bus setup has been completed.
        /// </summary>
        public bool BusSetup { get; private set; } = false;

        /// <summary>
        /// Whether the Prison Break wet work setup has been completed.
        /// </summary>
        public bool WetWorkSetup { get; private set; } = false;

        /// <summary>
        /// Gets the mission names for the board, based on the current state.
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        public string GetMissionString(int index)
        {
            // off and sub turn the highlighted control value into a row of SetupTitles, SetupDescriptions and
            // TextureDictionaries, which share one order: Fleeca rows 0 to 1, then Prison rows 2 to 5.
            int off = 0;
            int sub = 0;

            if (CurrentState == State.Fleeca)
            {
                off = 0;
                // Fleeca setups sit on control values 14 and 15, so 14 gives row 0 and 15 gives
                // row 1.
                sub = Controls - 14;

                // The finale strings are returned only once both Fleeca setups are saved as
                // complete. Otherwise the highlighted setup's row is used.
                if (ScopeOut)
                {
                    if (KurumaSetup)
                    {
                        switch (index)
                        {
                            case 0:
                                return Game.GetLocalizedString(HeistTitleLabels[0]);
                            case 1:
                                return Game.GetLocalizedString(HeistDescriptionLabels[0]);
                            case 2:
                                return TextureDictionaries[0];
                            default:
                                break;
                        }
                    }
                }
            }
            else if (CurrentState == State.Prison)
            {
                // Prison rows start at 2, and its setups sit on control values 14 to 17. Here
                // Controls minus 15 plus 3 equals Controls minus 12, so 14 gives row 2 and 17
                // gives row 5.
                off = 3; // + 3
                sub = Controls - 15;

                // The Prison finale strings need all four setups complete. If any one is missing,
                // the setup row is returned instead.
                if (PlaneSetup)
                {
                    if (StationSetup)
                    {
                        if (BusSetup)
                        {
                            if (WetWorkSetup)
                            {
                                switch (index)
                                {
                                    case 0:
                                        return Game.GetLocalizedString(HeistTitleLabels[1]);
                                    case 1:
                                        return Game.GetLocalizedString(HeistDescriptionLabels[1]);
                                    case 2:
                                        return TextureDictionaries[6];
                                    default:
                                        break;
                                }
                            }
                        }
                    }
                }
            }

            // Index 0 is the title, 1 the description and 2 the texture dictionary name. Controls
            // must be within the current board's range here, or sub plus off falls outside the
            // arrays. In the Strand state both stay 0, so row 0 is returned.
            switch (index)
            {
                case 0:
                    return SetupTitles[sub + off];
                case 1:
                    return SetupDescriptions[sub + off];
                case 2:
                    return TextureDictionaries[sub + off];
                default:
                    break;
            }

            // Any index other than 0, 1 or 2 gives null.
            return null;
        }

        /// <summary>
        /// The index of the heist planning board location in use.
        /// </summary>
        public int BoardLocationIndex { get; private set; }

        /// <summary>
        /// Disables any controls when using the instructional buttons at the top of the screen.
        /// </summary>
        public bool DisableControls { get; set; } = false;

        /// <summary>
        /// The handle of the heist planning board scaleform.
        /// </summary>
        public int HeistBoardScaleform = 0;

        /// <summary>
        /// The handle of the heist map scaleform.
        /// </summary>
        public int HeistMapScaleform = 0;

        #endregion

        #region EVENTS

        /// <summary>
        /// Occurs whenever a mission is selected.
        /// </summary>
        /// <remarks>
        /// The <see cref="MissionSelectedEventHandler"/> delegate instances that will be invoked.
        /// </remarks>
        public MissionSelectedEventHandler MissionSelected;

        #endregion

        #region MAIN FUNCTIONALITIES

        /// <summary>
        /// Initialises necessary scaleforms and render target to allow for the script to use the instance.
        /// </summary>
        public void Request()
        {
            // Default Heist Planning Boards.
            HeistBoardScaleform = Scaleforms.RequestScaleformMovie("HEIST_MP", 5000);
            // The map movie is drawn into the heist_brd render target created below. The board
            // movie is drawn in the world by Controller.
            HeistMapScaleform = Scaleforms.RequestScaleformMovie("HEISTMAP_MP", 5000);

            // Create render target.
            _RenderTarget = new RenderTarget("heist_brd", 695737472);

            // Load TXD's.
            if (TextureDictionaries?.Length > 0)
                foreach (string s in TextureDictionaries)
                    Streamings.RequestStreamedTextureDict(s, 120000);
        }

        /// <summary>
        /// Releases resources held by the Heist Planning Controller.
        /// </summary>
        public void Dispose()
        {
            // [Scaleforms]
            // Destroy board scaleform.
            Scaleforms.DisposeScaleformMovie(HeistBoardScaleform);
            // Handles are reset to 0 so a later Controller call finds no loaded board and returns
            // early.
            HeistBoardScaleform = 0;

            // Destroy map scaleform.
            Scaleforms.DisposeScaleformMovie(HeistMapScaleform);
            HeistMapScaleform = 0;

            // [Release Render Target]
            _RenderTarget?.Release();
            // A released target is cleared so that Request creates a fresh one.
            _RenderTarget = null;

            // [Unload TXDs]
            if (TextureDictionaries?.Length > 0)
                foreach (string s in TextureDictionaries)
                    Function.Call(Hash.SET_STREAMED_TEXTURE_DICT_AS_NO_LONGER_NEEDED, s);

            // Set the state to default.
            DisableControls = false;
            // The highlight and state go back to their defaults so the next use starts on the
            // selection board.
            Controls = 0;
            CurrentState = State.Strand;
            // Handlers attached during this use are dropped so they cannot fire after disposal.
            MissionSelected = null;

            // Suppress finalization.
            GC.SuppressFinalize(this);
        }

        #endregion

        /// <summary>
        /// Highlights an option when the player uses the controls on the board.
        /// </summary>
        /// <param name="index">The available spots or slots in the board.</param>
        public void HighlightItem(int index)
        {
            // The board movie keeps one highlighted item. The value is a control slot, 14 to 17 on
            // setup boards and 20 to 21 on the selection board.
            Function.Call(Hash.BEGIN_SCALEFORM_MOVIE_METHOD, HeistBoardScaleform, "HIGHLIGHT_ITEM");
            Function.Call(Hash.SCALEFORM_MOVIE_METHOD_ADD_PARAM_INT, index);
            Function.Call(Hash.END_SCALEFORM_MOVIE_METHOD);
        }

        #region CONTROLLER

        /// <summary>
        /// Controls the flow of the heist planning board scaleform.
        /// </summary>
        public void Controller()
        {
            // Nothing is drawn until the board movie has loaded, not even the map.
            if (!Scaleforms.HasScaleformMovieLoaded(HeistBoardScaleform))
                return;

            Function.Call(Hash.SET_SCALEFORM_MOVIE_TO_USE_SUPER_LARGE_RT, HeistMapScaleform, true);

            // The map is drawn into the board's render target, so text and drawing are pointed at
            // that target first.
            Function.Call(Hash.SET_TEXT_RENDER_ID, _RenderTarget.Handle);

            Function.Call(Hash.SET_SCRIPT_GFX_DRAW_ORDER, 4);
            Function.Call(Hash.SET_SCRIPT_GFX_DRAW_BEHIND_PAUSEMENU, true);

            Function.Call(Hash.DRAW_SCALEFORM_MOVIE, HeistMapScaleform, // Heist Planning Board Headset Screen Scaleform Movie Reference
                0.125f, 0.5f, 0.25f, 0.99f, // Draw on a render target.
                255, 255, 255, 255, 0); // Colours

            // The map keeps drawing even when the board is hidden, because this check comes after
            // it.
            if (!CanDrawBoardScaleform)
                return;

            // Drawing goes back to the default target here. Without this, the 3D board would be
            // drawn into the map's render target.
            Function.Call(Hash.SET_TEXT_RENDER_ID, Function.Call<int>(Hash.GET_DEFAULT_SCRIPT_RENDERTARGET_RENDER_ID));

            Function.Call(Hash.DRAW_SCALEFORM_MOVIE_3D, HeistBoardScaleform, // Heist Planning Board Headset Screen Scaleform Movie Reference
                BoardLocations[BoardLocationIndex].X, BoardLocations[BoardLocationIndex].Y, BoardLocations[BoardLocationIndex].Z, // Coordinates
                180f, 0f, -90f, // Rotation
                0.5, 0.5, 0.5, // Scale
                4f, 2f, 1f,
                2);

            // The same draw order is set again for the rest of the frame's drawing after the 3D
            // board.
            Function.Call(Hash.SET_SCRIPT_GFX_DRAW_ORDER, 4);
            Function.Call(Hash.SET_SCRIPT_GFX_DRAW_BEHIND_PAUSEMENU, true);

            // Sentence to use control bindings and highlight options.
            if (!Game.IsCutsceneActive && !Mission.IsOnMission && !DisableControls)
            {
                // The highlight is re-sent every frame so the movie always shows the current value
                // of Controls.
                HighlightItem(Controls);

                if (CurrentState == State.Strand)
                {
                    // Accept.
                    if (Game.IsControlJustPressed(GTA.Control.FrontendAccept))
                    {
                        // On the selection board, 20 picks the Fleeca Job and 21 the Prison Break.
                        if (Controls == 20)
                        {
                            // The chosen heist is saved under Profile/State as the enum's integer.
                            CreateSetupBoard(State.Fleeca);

                            // Load our game saved file.
                            var data = ScriptSettings.Load(GlobalScripts.GlobalStats.SaveDataPath);
                            // Store it in the save file.
                            data.SetValue("Profile", "State", (int)HeistPlanningController.State.Fleeca);
                            // Save it.
                            data.Save();

                            // This line is needed because CreateSetupBoard returns before setting
                            // CurrentState when it draws a finale board.
                            CurrentState = State.Fleeca;
                        }
                        else if (Controls == 21)
                        {
                            CreateSetupBoard(State.Prison);

                            // Load our game saved file.
                            var data = ScriptSettings.Load(GlobalScripts.GlobalStats.SaveDataPath);
                            // Store it in the save file.
                            data.SetValue("Profile", "State", (int)HeistPlanningController.State.Prison);
                            // Save it.
                            data.Save();

                            // As with Fleeca, the state is set here because the finale path in
                            // CreateSetupBoard skips its own assignment.
                            CurrentState = State.Prison;
                        }
                    }

                    // Highlight Options 20 and 21.
                    if (Controls > 21)
                        Controls = 21;
                    else if (Controls < 20)
                        Controls = 20;
                }
                else
                {
                    // The setup flags are read from the save file on every frame, so completions
                    // saved elsewhere show up without rebuilding the board.
                    if (CurrentState == State.Fleeca)
                    {
                        ScopeOut = ScriptSettings.Load(GlobalScripts.GlobalStats.SaveDataPath).GetValue<bool>("TheFleecaJob", "ScopeOut", false);
                        KurumaSetup = ScriptSettings.Load(GlobalScripts.GlobalStats.SaveDataPath).GetValue<bool>("TheFleecaJob", "Kuruma", false);

                        // Accept.
                        if (Game.IsControlJustPressed(GTA.Control.FrontendAccept))
                        {
                            Function.Call(Hash.CLEAR_ALL_HELP_MESSAGES);

                            // Once both setups are saved, Accept starts the finale whatever slot
                            // is highlighted.
                            if (ScopeOut && KurumaSetup)
                            {
                                Function.Call(Hash.PLAY_SOUND_FRONTEND, -1, "Highlight_Accept", "DLC_HEIST_PLANNING_BOARD_SOUNDS");

                                MissionSelected?.Invoke(this, new MissionSelectedArgs(new TheFleecaJob.FleecaFinale(), true));
                            }
                            else
                            {
                                // Setups are highlighted between the 14 -> 15 control values.
                                if (Controls == 14)
                                {
                                    if (ScopeOut)
                                    {
                                        Screen.ShowHelpText("You've already completed The Fleeca Job - Scope Out. Complete the Kuruma setup to move onto the Heist Finale.", 15000);

                                        Function.Call(Hash.PLAY_SOUND_FRONTEND, -1, "ERROR", "DLC_HEIST_PLANNING_BOARD_SOUNDS");

                                        // The return skips this frame's bounds check and up/down
                                        // handling.
                                        return;
                                    }
                                    else
                                    {
                                        Function.Call(Hash.PLAY_SOUND_FRONTEND, -1, "Highlight_Accept", "DLC_HEIST_PLANNING_BOARD_SOUNDS");

                                        MissionSelected?.Invoke(this, new MissionSelectedArgs(new TheFleecaJob.FleecaScopeOut(), true));
                                    }
                                }
                                else if (Controls == 15)
                                {
                                    if (!ScopeOut)
                                    {
                                        Screen.ShowHelpText("This setup is unavailable. Complete The Fleeca Job - Scope Out first.", 15000);

                                        Function.Call(Hash.PLAY_SOUND_FRONTEND, -1, "ERROR", "DLC_HEIST_PLANNING_BOARD_SOUNDS");

                                        // The Kuruma setup can only start after the Scope Out is
                                        // saved as complete. The return skips the rest of this
                                        // frame.
                                        return;
                                    }
                                    else
                                    {
                                        Function.Call(Hash.PLAY_SOUND_FRONTEND, -1, "Highlight_Accept", "DLC_HEIST_PLANNING_BOARD_SOUNDS");

                                        MissionSelected?.Invoke(this, new MissionSelectedArgs(new TheFleecaJob.Setups.FleecaKurumaSetup(), false));
                                    }
                                }
                                else
                                {
                                    // Any value other than 14 or 15 plays the error sound and
                                    // starts nothing.
                                    Function.Call(Hash.PLAY_SOUND_FRONTEND, -1, "ERROR", "DLC_HEIST_PLANNING_BOARD_SOUNDS");
                                }
                            }
                        }

                        // Highlight Options 14 and 15.
                        if (Controls > 15)
                            Controls = 14;
                        else if (Controls < 14)
                            Controls = 15;
                    }
                    else if (CurrentState == State.Prison)
                    {
                        PlaneSetup = ScriptSettings.Load(GlobalScripts.GlobalStats.SaveDataPath).GetValue<bool>("ThePrisonBreak", "PlaneSetup", false);
                        BusSetup = ScriptSettings.Load(GlobalScripts.GlobalStats.SaveDataPath).GetValue<bool>("ThePrisonBreak", "BusSetup", false);
                        StationSetup = ScriptSettings.Load(GlobalScripts.GlobalStats.SaveDataPath).GetValue<bool>("ThePrisonBreak", "StationSetup", false);
                        WetWorkSetup = ScriptSettings.Load(GlobalScripts.GlobalStats.SaveDataPath).GetValue<bool>("ThePrisonBreak", "WetWorkSetup", false);

                        // Accept.
                        if (Game.IsControlJustPressed(GTA.Control.FrontendAccept))
                        {
                            Function.Call(Hash.CLEAR_ALL_HELP_MESSAGES);

                            // All four Prison setups must be saved before Accept starts the finale
                            // from any slot.
                            if (PlaneSetup && BusSetup && StationSetup && WetWorkSetup)
                            {
                                Function.Call(Hash.PLAY_SOUND_FRONTEND, -1, "Highlight_Accept", "DLC_HEIST_PLANNING_BOARD_SOUNDS");

                                MissionSelected?.Invoke(this, new MissionSelectedArgs(new ThePrisonBreakHeist.Finales.PrisonBreakFinale(), true));
                            }
                            else
                            {
                                // Setups are highlighted between the 14 -> 17 control values.
                                if (Controls == 14)
                                {
                                    // Unlike the Fleeca board, every Prison setup can start in any
                                    // order. Completed setups are not blocked here.
                                    Function.Call(Hash.PLAY_SOUND_FRONTEND, -1, "Highlight_Accept", "DLC_HEIST_PLANNING_BOARD_SOUNDS");

                                    MissionSelected?.Invoke(this, new MissionSelectedArgs(new ThePrisonBreakHeist.Setups.PrisonPlaneSetup(), true));
                                }
                                else if (Controls == 15)
                                {
                                    Function.Call(Hash.PLAY_SOUND_FRONTEND, -1, "Highlight_Accept", "DLC_HEIST_PLANNING_BOARD_SOUNDS");

                                    MissionSelected?.Invoke(this, new MissionSelectedArgs(new ThePrisonBreakHeist.Setups.PrisonBusSetup(), false));
                                }
                                else if (Controls == 16)
                                {
                                    // Select a station setup at random.
                                    int s = Maths.GetRandomIntInRange(1, 3);

                                    // Values 1 and 2 pick the first and second variant. Any other
                                    // value falls to the last branch, which uses the first
                                    // variant.
                                    if (s == 1)
                                    {
                                        MissionSelected?.Invoke(this, new MissionSelectedArgs(new ThePrisonBreakHeist.Setups.PrisonStationSetupVar1(), false));
                                    }
                                    else if (s == 2)
                                    {
                                        MissionSelected?.Invoke(this, new MissionSelectedArgs(new ThePrisonBreakHeist.Setups.PrisonStationSetupVar2(), false));
                                    }
                                    else
                                    {
                                        MissionSelected?.Invoke(this, new MissionSelectedArgs(new ThePrisonBreakHeist.Setups.PrisonStationSetupVar1(), false));
                                    }

                                    Function.Call(Hash.PLAY_SOUND_FRONTEND, -1, "Highlight_Accept", "DLC_HEIST_PLANNING_BOARD_SOUNDS");
                                }
                                else if (Controls == 17)
                                {
                                    // Select a wet work setup at random.
                                    int s = Maths.GetRandomIntInRange(1, 3);

                                    // As with the station setup, any value other than 1 or 2 uses
                                    // the first variant.
                                    if (s == 1)
                                    {
                                        MissionSelected?.Invoke(this, new MissionSelectedArgs(new ThePrisonBreakHeist.Setups.PrisonWetWorkSetupVar1(), true));
                                    }
                                    else if (s == 2)
                                    {
                                        MissionSelected?.Invoke(this, new MissionSelectedArgs(new ThePrisonBreakHeist.Setups.PrisonWetWorkSetupVar2(), true));
                                    }
                                    else
                                    {
                                        MissionSelected?.Invoke(this, new MissionSelectedArgs(new ThePrisonBreakHeist.Setups.PrisonWetWorkSetupVar1(), true));
                                    }

                                    Function.Call(Hash.PLAY_SOUND_FRONTEND, -1, "Highlight_Accept", "DLC_HEIST_PLANNING_BOARD_SOUNDS");
                                }
                                else
                                {
                                    // Values outside 14 to 17 play an error sound and start
                                    // nothing.
                                    Function.Call(Hash.PLAY_SOUND_FRONTEND, -1, "Error", "DLC_HEIST_PLANNING_BOARD_SOUNDS");
                                }
                            }
                        }

                        // Highlight Options 14 to 17.
                        if (Controls > 17)
                            Controls = 14;
                        else if (Controls < 14)
                            Controls = 17;
                    }
                }

                // Up.
                if (Game.IsControlJustPressed(GTA.Control.MoveUpOnly))
                {
                    // Up raises Controls and Down lowers it. The bounds are applied earlier in the
                    // frame, so a value one past the range lasts until the next call. For example,
                    // 15 plus 1 gives 16 on the Fleeca board, which wraps back to 14 next frame.
                    Function.Call(Hash.PLAY_SOUND_FRONTEND, -1, "Highlight_Move", "DLC_HEIST_PLANNING_BOARD_SOUNDS");
                    ++Controls;
                    HighlightItem(Controls);
                }

                // Down.
                if (Game.IsControlJustPressed(GTA.Control.MoveDownOnly))
                {
                    Function.Call(Hash.PLAY_SOUND_FRONTEND, -1, "Highlight_Move", "DLC_HEIST_PLANNING_BOARD_SOUNDS");
                    --Controls;
                    HighlightItem(Controls);
                }
            }
        }

        #endregion

        #region SETUP INITIALISATION FUNCTIONALITIES

        /// <summary>
        /// Creates the strand (heist selection) planning board.
        /// </summary>
        public void SetupStrandBoard()
        {
            // CLEANUP clears the previous board. The slots are then added, the board initialised,
            // the same slots updated, and finally the board is shown.
            Function.Call(Hash.BEGIN_SCALEFORM_MOVIE_METHOD, HeistBoardScaleform, "CLEANUP");
            Function.Call(Hash.END_SCALEFORM_MOVIE_METHOD);
            Function.Call(Hash.BEGIN_SCALEFORM_MOVIE_METHOD, HeistBoardScaleform, "SET_STRAND_BOARD_TITLE");
            Function.Call(Hash.SCALEFORM_MOVIE_METHOD_ADD_PARAM_PLAYER_NAME_STRING, "OG HEISTS");
            Function.Call(Hash.END_SCALEFORM_MOVIE_METHOD);
            // Slot 0 is the Fleeca Job and uses rows 0 of HeistTitleLabels and HeistDescriptionLabels. Slot 1 uses rows 1
            // for the Prison Break.
            Function.Call(Hash.BEGIN_SCALEFORM_MOVIE_METHOD, HeistBoardScaleform, "ADD_STRAND_SLOT");
            Function.Call(Hash.SCALEFORM_MOVIE_METHOD_ADD_PARAM_INT, 0);
            Function.Call(Hash.SCALEFORM_MOVIE_METHOD_ADD_PARAM_TEXTURE_NAME_STRING, "mpheist_scopeout");
            Function.Call(Hash.SCALEFORM_MOVIE_METHOD_ADD_PARAM_LITERAL_STRING, Game.GetLocalizedString(HeistTitleLabels[0]));
            Function.Call(Hash.SCALEFORM_MOVIE_METHOD_ADD_PARAM_LITERAL_STRING, Game.GetLocalizedString(HeistDescriptionLabels[0]));
            Function.Call(Hash.SCALEFORM_MOVIE_METHOD_ADD_PARAM_TEXTURE_NAME_STRING, "mpheist_scopeout");
            Function.Call(Hash.SCALEFORM_MOVIE_METHOD_ADD_PARAM_INT, 0);
            Function.Call(Hash.SCALEFORM_MOVIE_METHOD_ADD_PARAM_INT, 1);
            Function.Call(Hash.END_SCALEFORM_MOVIE_METHOD);
            Function.Call(Hash.BEGIN_SCALEFORM_MOVIE_METHOD, HeistBoardScaleform, "ADD_STRAND_SLOT");
            Function.Call(Hash.SCALEFORM_MOVIE_METHOD_ADD_PARAM_INT, 1);
            Function.Call(Hash.SCALEFORM_MOVIE_METHOD_ADD_PARAM_TEXTURE_NAME_STRING, "mpheist_prison");
            Function.Call(Hash.SCALEFORM_MOVIE_METHOD_ADD_PARAM_LITERAL_STRING, Game.GetLocalizedString(HeistTitleLabels[1]));
            Function.Call(Hash.SCALEFORM_MOVIE_METHOD_ADD_PARAM_LITERAL_STRING, Game.GetLocalizedString(HeistDescriptionLabels[1]));
            Function.Call(Hash.SCALEFORM_MOVIE_METHOD_ADD_PARAM_TEXTURE_NAME_STRING, "mpheist_prison");
            Function.Call(Hash.SCALEFORM_MOVIE_METHOD_ADD_PARAM_INT, 0);
            Function.Call(Hash.SCALEFORM_MOVIE_METHOD_ADD_PARAM_INT, 1);
            Function.Call(Hash.END_SCALEFORM_MOVIE_METHOD);
            Function.Call(Hash.BEGIN_SCALEFORM_MOVIE_METHOD, HeistBoardScaleform, "INITIALISE_STRANDBOARD");
            Function.Call(Hash.END_SCALEFORM_MOVIE_METHOD);

            Function.Call(Hash.BEGIN_SCALEFORM_MOVIE_METHOD, HeistBoardScaleform, "UPDATE_STRAND_SLOT");
            Function.Call(Hash.SCALEFORM_MOVIE_METHOD_ADD_PARAM_INT, 0);
            Function.Call(Hash.SCALEFORM_MOVIE_METHOD_ADD_PARAM_TEXTURE_NAME_STRING, "mpheist_scopeout");
            Function.Call(Hash.SCALEFORM_MOVIE_METHOD_ADD_PARAM_LITERAL_STRING, Game.GetLocalizedString(HeistTitleLabels[0]));
            Function.Call(Hash.SCALEFORM_MOVIE_METHOD_ADD_PARAM_LITERAL_STRING, Game.GetLocalizedString(HeistDescriptionLabels[0]));
            Function.Call(Hash.SCALEFORM_MOVIE_METHOD_ADD_PARAM_TEXTURE_NAME_STRING, "mpheist_scopeout");
            Function.Call(Hash.SCALEFORM_MOVIE_METHOD_ADD_PARAM_INT, 0);
            Function.Call(Hash.SCALEFORM_MOVIE_METHOD_ADD_PARAM_INT, 1);
            Function.Call(Hash.END_SCALEFORM_MOVIE_METHOD);
            Function.Call(Hash.BEGIN_SCALEFORM_MOVIE_METHOD, HeistBoardScaleform, "UPDATE_STRAND_SLOT");
            Function.Call(Hash.SCALEFORM_MOVIE_METHOD_ADD_PARAM_INT, 1);
            Function.Call(Hash.SCALEFORM_MOVIE_METHOD_ADD_PARAM_TEXTURE_NAME_STRING, "mpheist_prison");
            Function.Call(Hash.SCALEFORM_MOVIE_METHOD_ADD_PARAM_LITERAL_STRING, Game.GetLocalizedString(HeistTitleLabels[1]));
            Function.Call(Hash.SCALEFORM_MOVIE_METHOD_ADD_PARAM_LITERAL_STRING, Game.GetLocalizedString(HeistDescriptionLabels[1]));
            Function.Call(Hash.SCALEFORM_MOVIE_METHOD_ADD_PARAM_TEXTURE_NAME_STRING, "mpheist_prison");
            Function.Call(Hash.SCALEFORM_MOVIE_METHOD_ADD_PARAM_INT, 0);
            Function.Call(Hash.SCALEFORM_MOVIE_METHOD_ADD_PARAM_INT, 1);
            Function.Call(Hash.END_SCALEFORM_MOVIE_METHOD);
            Function.Call(Hash.BEGIN_SCALEFORM_MOVIE_METHOD, HeistBoardScaleform, "SHOW_STRANDBOARD");
            Function.Call(Hash.END_SCALEFORM_MOVIE_METHOD);

            // Resetting to Strand makes Controller treat accept as choosing a heist and limit
            // Controls to 20 to 21.
            CurrentState = State.Strand;
        }

        /// <summary>
        /// Generate the Fleeca Job - Scope Out heist planning board.
        /// </summary>
        public void SetEndFleecaScopeOut()
        {
            // Request is called first so the movies, render target and texture dictionaries exist
            // before the board is built.
            Request();

            Scaleforms.CallFunction(HeistBoardScaleform, "CLEANUP");
            Scaleforms.CallFunction(HeistBoardScaleform, "SET_HEIST_NAME", Game.GetLocalizedString(HeistTitleLabels[0]), "Info", "Crew", Game.GetLocalizedString(HeistTitleLabels[0]));
            // Slot 0 is sent with 0 and slot 1 with -1. CreateSetupBoard uses 0 for a completed
            // setup and -1 otherwise.
            Scaleforms.CallFunction(HeistBoardScaleform, "ADD_PLANNING_SLOT",
            0, TextureDictionaries[0], SetupTitles[0], TextureDictionaries[0], "", "", "", "", "", 0, true, false, false);
            Scaleforms.CallFunction(HeistBoardScaleform, "ADD_PLANNING_SLOT",
            1, TextureDictionaries[1], SetupTitles[1], TextureDictionaries[1], "", "", "", "", "", -1, true, false, false);
            Scaleforms.CallFunction(HeistBoardScaleform, "INITIALISE_PLANNINGBOARD");

            Scaleforms.CallFunction(HeistBoardScaleform, "UPDATE_HEIST_NAME", Game.GetLocalizedString(HeistTitleLabels[0]), "Info", "Crew", Game.GetLocalizedString(HeistTitleLabels[0]));
            Scaleforms.CallFunction(HeistBoardScaleform, "UPDATE_PLANNING_SLOT",
            0, TextureDictionaries[0], SetupTitles[0], TextureDictionaries[0], "", "", "", "", "", 0, true, false, false);
            Scaleforms.CallFunction(HeistBoardScaleform, "UPDATE_PLANNING_SLOT",
            1, TextureDictionaries[1], SetupTitles[1], TextureDictionaries[1], "", "", "", "", "", -1, true, false, false);
            Function.Call(Hash.BEGIN_SCALEFORM_MOVIE_METHOD, HeistBoardScaleform, "UPDATE_PLANNING_SLOT_LEFT");
            Function.Call(Hash.SCALEFORM_MOVIE_METHOD_ADD_PARAM_INT, 0);
            Function.Call(Hash.SCALEFORM_MOVIE_METHOD_ADD_PARAM_LITERAL_STRING, SetupDescriptions[0]);
            Function.Call(Hash.END_SCALEFORM_MOVIE_METHOD);
            Function.Call(Hash.BEGIN_SCALEFORM_MOVIE_METHOD, HeistBoardScaleform, "UPDATE_PLANNING_SLOT_LEFT");
            Function.Call(Hash.SCALEFORM_MOVIE_METHOD_ADD_PARAM_INT, 1);
            Function.Call(Hash.SCALEFORM_MOVIE_METHOD_ADD_PARAM_LITERAL_STRING, SetupDescriptions[1]);
            Function.Call(Hash.END_SCALEFORM_MOVIE_METHOD);
            // The board is shown before the save is written, so it does not depend on the ScopeOut
            // flag read later.
            Function.Call(Hash.BEGIN_SCALEFORM_MOVIE_METHOD, HeistBoardScaleform, "SHOW_PLANNINGBOARD");
            Function.Call(Hash.END_SCALEFORM_MOVIE_METHOD);

            // Load our game saved file.
            var data = ScriptSettings.Load(GlobalScripts.GlobalStats.SaveDataPath);
            // Store it in the save file.
            data.SetValue("TheFleecaJob", "ScopeOut", true);
            // Save it.
            data.Save();
        }

        /// <summary>
        /// Generates the heist planning board for the given state.
        /// </summary>
        /// <param name="state">The state of the heist planning board.</param>
        /// 
        public void CreateSetupBoard(State state)
        {
            // slotCount is the number of setup slots and firstRow is the first row of that heist in
            // SetupTitles, SetupDescriptions and TextureDictionaries. Fleeca uses 2 slots from row 0; Prison uses 4 slots
            // from row 2, so slot x reads row x plus 2.
            int slotCount = 0;
            int firstRow = 0;

            // Every flag is read once from the save file so this method decides from a single
            // snapshot and the properties match it.
            bool fleecaScopeOut = ScriptSettings.Load(GlobalScripts.GlobalStats.SaveDataPath).GetValue<bool>("TheFleecaJob", "ScopeOut", false);
            bool fleecaKuruma = ScriptSettings.Load(GlobalScripts.GlobalStats.SaveDataPath).GetValue<bool>("TheFleecaJob", "Kuruma", false);
            bool prisonPlane = ScriptSettings.Load(GlobalScripts.GlobalStats.SaveDataPath).GetValue<bool>("ThePrisonBreak", "PlaneSetup", false);
            bool prisonBus = ScriptSettings.Load(GlobalScripts.GlobalStats.SaveDataPath).GetValue<bool>("ThePrisonBreak", "BusSetup", false);
            bool prisonStation = ScriptSettings.Load(GlobalScripts.GlobalStats.SaveDataPath).GetValue<bool>("ThePrisonBreak", "StationSetup", false);
            bool prisonWetWork = ScriptSettings.Load(GlobalScripts.GlobalStats.SaveDataPath).GetValue<bool>("ThePrisonBreak", "WetWorkSetup", false);

            ScopeOut = fleecaScopeOut;
            KurumaSetup = fleecaKuruma;
            PlaneSetup = prisonPlane;
            BusSetup = prisonBus;
            StationSetup = prisonStation;
            WetWorkSetup = prisonWetWork;

            // The selection board returns early with the highlight on 20, its first slot.
            if (state == State.Strand)
            {
                SetupStrandBoard();
                Controls = 20;
                HighlightItem(20);

                return;
            }
            else if (state == State.Fleeca)
            {
                slotCount = 2;
                firstRow = 0;

                // The finale board is built only when both setups are done. It returns without
                // reaching the setup board or the CurrentState assignment.
                if (fleecaScopeOut && fleecaKuruma)
                {
                    Scaleforms.CallFunction(HeistMapScaleform, "REMOVE_ALL_POSTITS");
                    Scaleforms.CallFunction(HeistMapScaleform, "REMOVE_ALL_HIGHLIGHTS");

                    // Post-its and highlights go on the map movie. Each one's id, from 0, is
                    // shared by its SCALE_POSTIT and ADD_HIGHLIGHT calls.
                    Scaleforms.CallFunction(HeistMapScaleform, "ADD_POSTIT", 0, 1, -3000f, 900f);
                    Scaleforms.CallFunction(HeistMapScaleform, "SCALE_POSTIT", 0, 130f);

                    Scaleforms.CallFunction(HeistMapScaleform, "ADD_POSTIT", 1, 2, -900, -500f);
                    Scaleforms.CallFunction(HeistMapScaleform, "SCALE_POSTIT", 1, 130f);

                    Scaleforms.CallFunction(HeistMapScaleform, "ADD_HIGHLIGHT", 0, -3000f, 500f, 1100f, 187, 206, 64, 255);
                    Scaleforms.CallFunction(HeistMapScaleform, "ADD_HIGHLIGHT", 1, -900f, -800f, 1100f, 187, 206, 64, 255);

                    // The headshot stays registered while its TxdString is passed to the player
                    // card and crew row, and is released after the last call that uses it.
                    PedHeadshot MyHeadshot = new PedHeadshot(Game.Player.Character);
                    MyHeadshot.Register();

                    Scaleforms.CallFunction(HeistBoardScaleform, "SET_LABELS", "The Fleeca Job", Game.GetLocalizedString("HEIST_LAUN_0"), Game.GetLocalizedString("HEIST_TAKE"), Game.GetLocalizedString("HEIST_PLAN"), Game.GetLocalizedString("HEIST_TOTAL"), "", "ROLE", "CUT", "STATUS", "", "");
                    // The cut shown is 150000 times the saved multiplier. For example, a
                    // multiplier of 1.5 shows 225000.
                    Scaleforms.CallFunction(HeistBoardScaleform, "ADD_CREW_MEMBER", 0, Game.Player.Name, GlobalScripts.GlobalScriptController.ProgressionHandler.PlayerLevel, "", "Driver/Driller", 0, Game.GetLocalizedString("HEIST_RDY_NO"), 7, 150000f * GlobalScripts.GlobalStats.TheFleecaJobMultiplier, "100", 0, "", "", 1);
                    Scaleforms.CallFunction(HeistBoardScaleform, "ADD_PLAYERCARD", 0, Game.Player.Name, GlobalScripts.GlobalScriptController.ProgressionHandler.PlayerLevel, "Driver/Driller", MyHeadshot.TxdString, true, true, true, true, 1.0, "Heist Leader", "Clean Player", 100f, 100f, 100f, 100f, 100f, 100f, 100f);
                    Scaleforms.CallFunction(HeistBoardScaleform, "ADD_PIECHART", 150000f * GlobalScripts.GlobalStats.TheFleecaJobMultiplier, 100f, "0", "0", "0", "REWARD");

                    Scaleforms.CallFunction(HeistBoardScaleform, "ADD_PREVIEW", 0, Game.GetLocalizedString("HEIST_GEAR"), "");
                    Scaleforms.CallFunction(HeistBoardScaleform, "ADD_PREVIEW", 1, Game.GetLocalizedString("HEIST_VEH"), "");
                    Scaleforms.CallFunction(HeistBoardScaleform, "SET_HEIST_NAME", "The Fleeca Job", "HEIST", "HEIST", "HEIST"); // For ending screen title.
                    Scaleforms.CallFunction(HeistBoardScaleform, "ADD_TODO_LIST", "Go to ~y~Lester's factory.~w~~n~- Get in the Kuruma.", "Enter the ~y~Bank.~w~~n~- Take out the ~r~cameras.~w~~n~- Go to the ~g~safety deposit box.~w~");

                    // The launch button is added before INITIALISE_HEISTBOARD and then made
                    // visible and enabled, the same add, initialise, update order as the planning
                    // slots.
                    Scaleforms.CallFunction(HeistBoardScaleform, "ADD_LAUNCH_BUTTON");
                    Scaleforms.CallFunction(HeistBoardScaleform, "INITIALISE_HEISTBOARD");
                    Scaleforms.CallFunction(HeistBoardScaleform, "LAUCNH_BUTTON_VISIBLE", true);
                    Scaleforms.CallFunction(HeistBoardScaleform, "LAUCNH_BUTTON_ENABLED", true);
                    Scaleforms.CallFunction(HeistBoardScaleform, "SET_LEADER_COST", Game.GetLocalizedString("HEIST_LCOST"), 0);
                    Scaleforms.CallFunction(HeistBoardScaleform, "UPDATE_PIECHART", 150000f * GlobalScripts.GlobalStats.TheFleecaJobMultiplier, 100f, "0", "0", "0", "REWARD");
                    Scaleforms.CallFunction(HeistBoardScaleform, "UPDATE_PREVIEW", 0, Game.GetLocalizedString("HEIST_GEAR"), "mpheist_tufin_gear");
                    Scaleforms.CallFunction(HeistBoardScaleform, "UPDATE_PREVIEW", 1, Game.GetLocalizedString("HEIST_VEH"), "mpheist_tufin_veh");
                    Scaleforms.CallFunction(HeistBoardScaleform, "UPDATE_CREW_MEMBER", 0, Game.Player.Name, GlobalScripts.GlobalScriptController.ProgressionHandler.PlayerLevel, MyHeadshot.TxdString, "Driver/Driller", 0, "Not Ready", 7, 150000f * GlobalScripts.GlobalStats.TheFleecaJobMultiplier, "100", 0, "", "", 1);

                    MyHeadshot.Unregister();

                    Scaleforms.CallFunction(HeistBoardScaleform, "SHOW_HEISTBOARD");

                    return;
                }
            }
            else if (state == State.Prison)
            {
                slotCount = 4;
                firstRow = 2;

                // The Prison finale board needs all four Prison setups saved. Otherwise it falls
                // through to the setup board below.
                if (prisonPlane && prisonBus && prisonStation && prisonWetWork)
                {
                    PedHeadshot MyHeadshot = new PedHeadshot(Game.Player.Character);
                    MyHeadshot.Register();

                    Scaleforms.CallFunction(HeistBoardScaleform, "SET_LABELS", Game.GetLocalizedString(HeistTitleLabels[1]), Game.GetLocalizedString("HEIST_LAUN_0"), Game.GetLocalizedString("HEIST_TAKE"), Game.GetLocalizedString("HEIST_PLAN"), Game.GetLocalizedString("HEIST_TOTAL"), "", "ROLE", "CUT", "STATUS", "", "");
                    Scaleforms.CallFunction(HeistBoardScaleform, "ADD_CREW_MEMBER", 0, Game.Player.Name, GlobalScripts.GlobalScriptController.ProgressionHandler.PlayerLevel, "", "Prison Guard/Evac", 0, Game.GetLocalizedString("HEIST_RDY_NO"), 7, 150000f * GlobalScripts.GlobalStats.ThePrisonBreakMultiplier, "100", 0, "", "", 1);
                    Scaleforms.CallFunction(HeistBoardScaleform, "ADD_PLAYERCARD", 0, Game.Player.Name, GlobalScripts.GlobalScriptController.ProgressionHandler.PlayerLevel, "Prison Guard/Evac", MyHeadshot.TxdString, true, true, true, true, 1.0, "Heist Leader", "Clean Player", 100f, 100f, 100f, 100f, 100f, 100f, 100f);
                    // The pie chart total is 500000 times the Prison's multiplier, while the crew
                    // row uses 150000 times the same multiplier.
                    Scaleforms.CallFunction(HeistBoardScaleform, "ADD_PIECHART", 500000f * GlobalScripts.GlobalStats.ThePrisonBreakMultiplier, 100f, "0", "0", "0", "REWARD");

                    Scaleforms.CallFunction(HeistBoardScaleform, "ADD_PREVIEW", 0, Game.GetLocalizedString("HEIST_GEAR"), "");
                    Scaleforms.CallFunction(HeistBoardScaleform, "ADD_PREVIEW", 1, Game.GetLocalizedString("HEIST_VEH"), "");
                    Scaleforms.CallFunction(HeistBoardScaleform, "SET_HEIST_NAME", Game.GetLocalizedString(HeistTitleLabels[1]), "HEIST", "HEIST", "HEIST");
                    Scaleforms.CallFunction(HeistBoardScaleform, "ADD_TODO_LIST", "Get in the ~d~prison bus.~n~- ~w~Park inside the ~y~prison.~w~ ~n~- Collect Rashkovsky.", "Clear the area of ~r~NOOSE.~w~ ~n~- Get in the Velum.", "Regroup on the ~y~beach.~w~~n~- Get in the Buzzard.");

                    Scaleforms.CallFunction(HeistBoardScaleform, "ADD_LAUNCH_BUTTON");
                    Scaleforms.CallFunction(HeistBoardScaleform, "INITIALISE_HEISTBOARD");
                    Scaleforms.CallFunction(HeistBoardScaleform, "LAUCNH_BUTTON_VISIBLE", true);
                    Scaleforms.CallFunction(HeistBoardScaleform, "LAUCNH_BUTTON_ENABLED", true);
                    Scaleforms.CallFunction(HeistBoardScaleform, "SET_LEADER_COST", Game.GetLocalizedString("HEIST_LCOST"), 0);
                    Scaleforms.CallFunction(HeistBoardScaleform, "UPDATE_PIECHART", 500000f * GlobalScripts.GlobalStats.ThePrisonBreakMultiplier, 100f, "0", "0", "0", "REWARD");

                    Scaleforms.CallFunction(HeistBoardScaleform, "UPDATE_PREVIEW", 0, Game.GetLocalizedString("HEIST_GEAR"), "mpheist_pbf_gear");
                    Scaleforms.CallFunction(HeistBoardScaleform, "UPDATE_PREVIEW", 1, Game.GetLocalizedString("HEIST_VEH"), "mpheist_pbf_veh");
                    Scaleforms.CallFunction(HeistBoardScaleform, "UPDATE_CREW_MEMBER", 0, Game.Player.Name, GlobalScripts.GlobalScriptController.ProgressionHandler.PlayerLevel, MyHeadshot.TxdString, "Prison Guard/Evac", 0, "Not Ready", 7, 150000f * GlobalScripts.GlobalStats.ThePrisonBreakMultiplier, "100", 0, "", "", 1);

                    MyHeadshot.Unregister();

                    Scaleforms.CallFunction(HeistBoardScaleform, "SHOW_HEISTBOARD");

                    return;
                }
            }

            // Loop through and load heist planning board texture dictionaries.
            foreach (string txd in TextureDictionaries)
            {
                // Request.
                Function.Call(Hash.REQUEST_STREAMED_TEXTURE_DICT, txd);
            }

            // From here on a setup board is built for Fleeca or Prison, slots 0 to slotCount minus 1.
            Scaleforms.CallFunction(HeistBoardScaleform, "CLEANUP");
            Scaleforms.CallFunction(HeistBoardScaleform, "SET_HEIST_NAME", Game.GetLocalizedString(HeistTitleLabels[(int)state]), "Info", "Crew", Game.GetLocalizedString(HeistTitleLabels[(int)state]));

            // Slots are first added as not done (-1) and are marked done in the switch below from
            // the saved flags.
            for (int x = 0; x < slotCount; x++)
                Scaleforms.CallFunction(HeistBoardScaleform, "ADD_PLANNING_SLOT",
                x, TextureDictionaries[x + firstRow], SetupTitles[x + firstRow], TextureDictionaries[x + firstRow], "", "", "", "", "", -1, true, false, false);

            Scaleforms.CallFunction(HeistBoardScaleform, "INITIALISE_PLANNINGBOARD");
            Scaleforms.CallFunction(HeistBoardScaleform, "UPDATE_HEIST_NAME", Game.GetLocalizedString(HeistTitleLabels[(int)state]), "Info", "Crew", Game.GetLocalizedString(HeistTitleLabels[(int)state]));

            for (int x = 0; x < slotCount; x++)
            {
                Scaleforms.CallFunction(HeistBoardScaleform, "UPDATE_PLANNING_SLOT",
                    x, TextureDictionaries[x + firstRow], SetupTitles[x + firstRow], TextureDictionaries[x + firstRow], "", "", "", "", "", -1, true, false, false);

                // Updates the description information of the plan.
                Function.Call(Hash.BEGIN_SCALEFORM_MOVIE_METHOD, HeistBoardScaleform, "UPDATE_PLANNING_SLOT_LEFT");
                Function.Call(Hash.SCALEFORM_MOVIE_METHOD_ADD_PARAM_INT, x);
                Function.Call(Hash.SCALEFORM_MOVIE_METHOD_ADD_PARAM_LITERAL_STRING, SetupDescriptions[x + firstRow]);
                Function.Call(Hash.END_SCALEFORM_MOVIE_METHOD);
            }

            // Only this step marks completed setups. It re-sends a slot with 0 in place of -1.
            switch (state)
            {
                case State.Fleeca:
                    if (fleecaScopeOut == false)
                    {
                        if (fleecaKuruma == false)
                        {
                            Scaleforms.CallFunction(HeistBoardScaleform, "UPDATE_PLANNING_SLOT",
                                1, TextureDictionaries[1], SetupTitles[1], TextureDictionaries[1], "", "", "", "", "", -1, true, false, false);
                        }
                    }
                    else if (fleecaScopeOut == true)
                    {
                        if (fleecaKuruma == false)
                        {
                            Scaleforms.CallFunction(HeistBoardScaleform, "UPDATE_PLANNING_SLOT",
                                0, TextureDictionaries[0], SetupTitles[0], TextureDictionaries[0], "", "", "", "", "", 0, true, false, false);
                            Scaleforms.CallFunction(HeistBoardScaleform, "UPDATE_PLANNING_SLOT",
                                1, TextureDictionaries[1], SetupTitles[1], TextureDictionaries[1], "", "", "", "", "", -1, true, false, false);
                        }
                    }
                    break;

                case State.Prison:
                    // Each Prison slot x maps to row x plus 2, so slot 0 reads row 2 and slot 3
                    // reads row 5.
                    if (prisonPlane)
                        Scaleforms.CallFunction(HeistBoardScaleform, "UPDATE_PLANNING_SLOT",
                        0, TextureDictionaries[2], SetupTitles[2], TextureDictionaries[2], "", "", "", "", "", 0, true, false, false);

                    if (prisonBus)
                        Scaleforms.CallFunction(HeistBoardScaleform, "UPDATE_PLANNING_SLOT",
                        1, TextureDictionaries[3], SetupTitles[3], TextureDictionaries[3], "", "", "", "", "", 0, true, false, false);

                    if (prisonStation)
                        Scaleforms.CallFunction(HeistBoardScaleform, "UPDATE_PLANNING_SLOT",
                        2, TextureDictionaries[4], SetupTitles[4], TextureDictionaries[4], "", "", "", "", "", 0, true, false, false);

                    if (prisonWetWork)
                        Scaleforms.CallFunction(HeistBoardScaleform, "UPDATE_PLANNING_SLOT",
                        3, TextureDictionaries[5], SetupTitles[5], TextureDictionaries[5], "", "", "", "", "", 0, true, false, false);

                    break;
            }

            Function.Call(Hash.BEGIN_SCALEFORM_MOVIE_METHOD, HeistBoardScaleform, "SHOW_PLANNINGBOARD");
            Function.Call(Hash.END_SCALEFORM_MOVIE_METHOD);

            // The highlight starts at 20. On the next Controller frame it is above the setup range
            // and wraps to 14, the first slot.
            Controls = 20;

            HighlightItem(20);

            // This assignment runs only on setup boards. The early returns for the selection board
            // and finale boards skip it.
            CurrentState = state;
        }

        #endregion
    }

    #endregion
}
