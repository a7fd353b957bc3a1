/*
 * Builds and tears down the character creator scene and reads the creator's pause-menu input.
 * Invoke first loads the saved character or builds a default freemode ped. It then places the
 * player, streams the area, attaches the mugshot props and plays the camera move and intro
 * animation. Last, it opens the character-creation frontend menu and waits until that menu accepts
 * control. Dispose resets every appearance and selection field and releases what Invoke set up.
 * UpdateAppearancePanel and SetColumnTitleWithOpacity write column 7's title into the frontend
 * scaleform. GetPauseMenuSelectionData copies the last menu trigger into CurrentSelection.
 */
using LanviTec;
using LanviTec.Core;
using LanviTec.Entity;
using LanviTec.GameWorld;
using LanviTec.Scaleforms;
using GTA;
using GTA.Math;
using GTA.Native;
using GTA.UI;
using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Xml.Linq;

namespace LosSantosHeists.CharacterCreation
{
    public partial class CharacterCreator : Script 
    {
        /// <summary>
        /// When the colour column is enabled, colour is shown as a one-based number, so a value of
        /// 2 is shown as 3. When it is disabled, both numbers are set to -1, and SetColumnTitleWithOpacity then
        /// adds no integer text components.
        /// </summary>
        private void UpdateAppearancePanel(PreviewData data, bool showColour, bool showOpacity, float opacityValue, int colour, int colourCount)
        {
            // Hidden values use -1 and the empty string, so one SET_COLUMN_TITLE call can show or
            // hide the opacity and colour parts. For example, with showOpacity false and
            // showColour true, opacity goes out as -1 and the title label as empty.
            float opacity = -1;
            string opacityTitle = string.Empty;
            string colourTitle = String.Empty;
            if (showOpacity) {
                opacity = opacityValue;
                opacityTitle = "FACE_OPAC";
            }
            if (showColour) {
                colourTitle = "FACE_COLOUR";
                colour = colour + 1;
            }
            else {
                colour = -1;
                colourCount = -1;
                // SetDataSlotEmpty(7) is called twice with the same argument before the column title is
                // written.
                SetDataSlotEmpty(7);
                SetDataSlotEmpty(7);
            }
            // Column 7 is the slot that was emptied above when colour is hidden. The last flag is
            // always false from this caller.
            SetColumnTitleWithOpacity(7, opacityTitle, colourTitle, opacity, colour, colourCount, false);
        }
        /// <summary>
        /// The parameters are pushed in a fixed order: the column int, the title label, then a
        /// text-command string built from countLabel and up to two integers, then the opacity float
        /// and the flag. The scaleform method reads its arguments by position, so reordering these
        /// calls would shift every value. If BEGIN_SCALEFORM_MOVIE_METHOD_ON_FRONTEND returns
        /// false, nothing is sent.
        /// </summary>
        private void SetColumnTitleWithOpacity(int column, String title, dynamic countLabel, dynamic opacity, int firstNumber, int secondNumber, bool bParam6)
        {
            if (GTA.Native.Function.Call<bool>(GTA.Native.Hash.BEGIN_SCALEFORM_MOVIE_METHOD_ON_FRONTEND, "SET_COLUMN_TITLE")) {
                GTA.Native.Function.Call(GTA.Native.Hash.SCALEFORM_MOVIE_METHOD_ADD_PARAM_INT, column);
                AddScaleformLabel(title);
                GTA.Native.Function.Call(GTA.Native.Hash.BEGIN_TEXT_COMMAND_SCALEFORM_STRING, countLabel);
                // A value of -1 means no integer component. With colour 4 of 10 after the +1, the
                // label receives 4 and then 10; with both -1 it receives none.
                if (firstNumber != -1) {
                    GTA.Native.Function.Call(GTA.Native.Hash.ADD_TEXT_COMPONENT_INTEGER, firstNumber);
                }
                if (secondNumber != -1) {
                    GTA.Native.Function.Call(GTA.Native.Hash.ADD_TEXT_COMPONENT_INTEGER, secondNumber);
                }
                GTA.Native.Function.Call(GTA.Native.Hash.END_TEXT_COMMAND_SCALEFORM_STRING);
                GTA.Native.Function.Call(GTA.Native.Hash.SCALEFORM_MOVIE_METHOD_ADD_PARAM_FLOAT, opacity);
                GTA.Native.Function.Call(GTA.Native.Hash.SCALEFORM_MOVIE_METHOD_ADD_PARAM_BOOL, bParam6);
                GTA.Native.Function.Call(GTA.Native.Hash.END_SCALEFORM_MOVIE_METHOD);
            }
        }
        private unsafe void Invoke()
        {
            // The online score is stopped before the creator loop starts, so the two music events
            // run in this order.
            GTA.Native.Function.Call(Hash.TRIGGER_MUSIC_EVENT, "GTA_ONLINE_STOP_SCORE");

            GTA.Native.Function.Call(Hash.TRIGGER_MUSIC_EVENT, "FS_LOOP_START");

            // The player is resurrected every frame until no longer dead, and then loading must
            // finish before any scene changes are made.
            while (GTA.Game.Player.IsDead)
            {
                GTA.Game.Player.Character.Resurrect();
                Script.Wait(0);
            }

            while (GTA.Game.IsLoading)
            {
                Script.Wait(0);
            }

            GTA.Native.Function.Call(Hash.ANIMPOSTFX_STOP_ALL);

            GTA.Native.Function.Call(Hash.CLEAR_TIMECYCLE_MODIFIER);

            // The fade-out takes 500 ms, and the wait lets it complete, so the model swap and
            // teleport below happen on a black screen.
            GTA.UI.Screen.FadeOut(500);
            Script.Wait(500);

            GTA.UI.LoadingPrompt.Show("Loading Character Creator", LoadingSpinnerType.SocialClubSaving);
            GTA.UI.LoadingPrompt.Hide();
            // There are three cases: a saved file while editing loads the saved data, and no file
            // builds a new default ped. A file that exists while not editing matches neither
            // branch, so the current model and appearance are kept.
            if (File.Exists("scripts\\CharacterData.xml") && isEditingExistingCharacter)
            {
                setCharacterData();
            }
            else if (!File.Exists("scripts\\CharacterData.xml"))
            {
                bool modelSuccessfullyChanged = false;
                // GenderSelection 0 picks the male freemode model; any other value picks the
                // female one.
                if (GenderSelection == 0)
                {
                    modelSuccessfullyChanged = GTA.Game.Player.ChangeModel(EntityBase.RequestModel(PedHash.FreemodeMale01));
                }
                else
                {
                    modelSuccessfullyChanged = GTA.Game.Player.ChangeModel(EntityBase.RequestModel(PedHash.FreemodeFemale01));
                }
                // If ChangeModel returned false, the change is tried again on each frame until it
                // succeeds.
                while (!modelSuccessfullyChanged)
                {
                    Script.Wait(0);
                    modelSuccessfullyChanged = GTA.Game.Player.ChangeModel(EntityBase.RequestModel(GenderSelection == 0 ? PedHash.FreemodeMale01 : PedHash.FreemodeFemale01));
                }
                Script.Wait(0);

                // Both sliders start at 50, and the head blend divides them by 100. This gives a
                // shape mix of 0.5 and a skin mix of 0.5 between Mom and Dad.
                Resemblance = 50f;
                SkinTone = 50f;





                // Default components are applied before the head blend and the explicit outfit
                // below, which then override them.
                GTA.Native.Function.Call(Hash.SET_PED_DEFAULT_COMPONENT_VARIATION, GTA.Game.Player.Character);

                // Mom and Dad are passed as both shape and skin parents. The third parent is 0
                // with a third mix of 0f, and the last argument is false.
                GTA.Native.Function.Call(Hash.SET_PED_HEAD_BLEND_DATA, GTA.Game.Player.Character, Mom, Dad, 0, Mom, Dad, 0, Resemblance / 100f, SkinTone / 100f, 0f, false);

                if (GenderSelection == 0)
                {
                    // Each call sets component slot 3 through 11 to a drawable and texture, with
                    // palette 0, as the male starter outfit.
                    GTA.Native.Function.Call(Hash.SET_PED_COMPONENT_VARIATION, GTA.Game.Player.Character, 3, 0, 0, 0);
                    GTA.Native.Function.Call(Hash.SET_PED_COMPONENT_VARIATION, GTA.Game.Player.Character, 4, 15, 9, 0);
                    GTA.Native.Function.Call(Hash.SET_PED_COMPONENT_VARIATION, GTA.Game.Player.Character, 5, 0, 0, 0);
                    GTA.Native.Function.Call(Hash.SET_PED_COMPONENT_VARIATION, GTA.Game.Player.Character, 6, 12, 12, 0);
                    GTA.Native.Function.Call(Hash.SET_PED_COMPONENT_VARIATION, GTA.Game.Player.Character, 7, 17, 0, 0);
                    GTA.Native.Function.Call(Hash.SET_PED_COMPONENT_VARIATION, GTA.Game.Player.Character, 8, 2, 0, 0);
                    GTA.Native.Function.Call(Hash.SET_PED_COMPONENT_VARIATION, GTA.Game.Player.Character, 9, 0, 0, 0);
                    GTA.Native.Function.Call(Hash.SET_PED_COMPONENT_VARIATION, GTA.Game.Player.Character, 10, 0, 0, 0);
                    GTA.Native.Function.Call(Hash.SET_PED_COMPONENT_VARIATION, GTA.Game.Player.Character, 11, 0, 2, 0);
                }
                else if (GenderSelection == 1)
                {
                    // The female starter outfit is applied only for GenderSelection 1. Any other
                    // non-zero value loads the female model above but applies no outfit here.
                    GTA.Native.Function.Call(Hash.SET_PED_COMPONENT_VARIATION, GTA.Game.Player.Character, 3, 4, 0, 0);
                    GTA.Native.Function.Call(Hash.SET_PED_COMPONENT_VARIATION, GTA.Game.Player.Character, 4, 3, 8, 0);
                    GTA.Native.Function.Call(Hash.SET_PED_COMPONENT_VARIATION, GTA.Game.Player.Character, 5, 0, 0, 0);
                    GTA.Native.Function.Call(Hash.SET_PED_COMPONENT_VARIATION, GTA.Game.Player.Character, 6, 4, 2, 0);
                    GTA.Native.Function.Call(Hash.SET_PED_COMPONENT_VARIATION, GTA.Game.Player.Character, 7, 1, 0, 0);
                    GTA.Native.Function.Call(Hash.SET_PED_COMPONENT_VARIATION, GTA.Game.Player.Character, 8, 3, 0, 0);
                    GTA.Native.Function.Call(Hash.SET_PED_COMPONENT_VARIATION, GTA.Game.Player.Character, 9, 0, 0, 0);
                    GTA.Native.Function.Call(Hash.SET_PED_COMPONENT_VARIATION, GTA.Game.Player.Character, 10, 0, 0, 0);
                    GTA.Native.Function.Call(Hash.SET_PED_COMPONENT_VARIATION, GTA.Game.Player.Character, 11, 32, 0, 0);
                }
            }


            // The player is moved to the creator spot before the scene is streamed, so the load
            // sphere and the player share the same position.
            GTA.Game.Player.Character.Position = GetCreatorPosition();
            GTA.Game.Player.Character.Rotation = GetCreatorRotation();

            // Streaming starts in a 60-unit sphere around the creator position, and the script
            // waits each frame until it reports loaded. NEW_LOAD_SCENE_STOP then ends the request
            // before the props are spawned.
            GTA.Native.Function.Call<bool>(Hash.NEW_LOAD_SCENE_START_SPHERE, GetCreatorPosition().X, GetCreatorPosition().Y, GetCreatorPosition().Z, 60f, 0);
            while (!GTA.Native.Function.Call<bool>(Hash.IS_NEW_LOAD_SCENE_LOADED))
            {
                Script.Wait(0);
            }
            GTA.Native.Function.Call(Hash.NEW_LOAD_SCENE_STOP);

            // Both props spawn at the creator position with zero rotation. The text prop is
            // attached to the board with zero offsets, so the two move as one.
            MugshotBoard = GTA.World.CreateProp(EntityBase.RequestModel("prop_police_id_board"), GetCreatorPosition(), new Vector3(0f, 0f, 0f), false, false);
            MugshotIDText = GTA.World.CreateProp(EntityBase.RequestModel("prop_police_id_text"), GetCreatorPosition(), new Vector3(0f, 0f, 0f), false, false);

            MugshotIDText.AttachTo(MugshotBoard, new Vector3(), new Vector3());
            MugshotBoard.IsPositionFrozen = false;
            MugshotIDText.IsPositionFrozen = false;
            MugshotBoard.IsVisible = true;
            MugshotIDText.IsVisible = true;

            // The board is attached to the player's bone 28422 with zero offset and rotation, so
            // it follows the ped through the intro animation.
            GTA.Native.Function.Call(Hash.ATTACH_ENTITY_TO_ENTITY, MugshotBoard, GTA.Game.Player.Character, GTA.Native.Function.Call<int>(Hash.GET_PED_BONE_INDEX, GTA.Game.Player.Character, 28422), 0.0f, 0.0f, 0.0f, 0.0f, 0.0f, 0.0f, false, false, false, false, 2, true, 0);

            HudHandler.DisplayHUD = false;
            HudHandler.DisplayRadar = false;

            // After two seconds, the mugshot scaleform is requested and switched on for drawing.
            Script.Wait(2000);
            MugshotScaleform.Request();
            MugshotScaleform.IsDrawing = true;

            // Two scripted cameras are placed at fixed coordinates with the same field of view,
            // each with its own depth-of-field settings.
            Cam1 = GTA.Native.Function.Call<Camera>(Hash.CREATE_CAM, "DEFAULT_SCRIPTED_CAMERA", false);
            GTA.Native.Function.Call(Hash.SET_CAM_COORD, Cam1.Handle, 402.7391f, -1003.981f, -98.434395f);
            GTA.Native.Function.Call(Hash.SET_CAM_ROT, Cam1.Handle, -3.589798f, 0f, -0.276381f, 2);
            GTA.Native.Function.Call(Hash.SET_CAM_FOV, Cam1.Handle, 36.95373f);
            SetCamDepthOfField(Cam1, 7f, 1.0f, 1f, 1f);

            Cam2 = GTA.Native.Function.Call<Camera>(Hash.CREATE_CAM, "DEFAULT_SCRIPTED_CAMERA", false);
            GTA.Native.Function.Call(Hash.SET_CAM_COORD, Cam2.Handle, 402.75528f, -1000.6215f, -98.48412f);
            GTA.Native.Function.Call(Hash.SET_CAM_ROT, Cam2.Handle, -6.716503f, 0f, -0.276376f, 2);
            GTA.Native.Function.Call(Hash.SET_CAM_FOV, Cam2.Handle, 36.95373f);
            SetCamDepthOfField(Cam2, 3f, 1f, 1.2f, 1f);

            // Cam1 is activated and script cameras are switched on before the interpolation.
            // InterpTo then moves from Cam1 to Cam2 over 6000 ms with sine ease in and out.
            GTA.Native.Function.Call(Hash.SET_CAM_ACTIVE, Cam1.Handle, true);
            GTA.Native.Function.Call(Hash.RENDER_SCRIPT_CAMS, true, false, 0, true, false, 0);

            Cam1.InterpTo(Cam2, 6000, CamFrameInterpolatorCurveType.SinAccelDecel, CamFrameInterpolatorCurveType.SinAccelDecel, GTA.EulerRotationOrder.YXZ);

            GTA.Native.Function.Call(Hash.SET_CAM_ACTIVE, Cam2.Handle, true);
            GTA.Native.Function.Call(Hash.STOP_CAM_SHAKING, Cam2.Handle, true);
            GTA.Native.Function.Call(Hash.STOP_CAM_SHAKING, Cam1.Handle, true);

            int sequence = 0;
            string animDict = "mp_character_creation@customise@male_a";

            // The animation dictionary must be loaded before the sequence is built, because
            // TASK_PLAY_ANIM tasks reference it by name.
            GTA.Native.Function.Call(Hash.REQUEST_ANIM_DICT, animDict);
            while (!GTA.Native.Function.Call<bool>(Hash.HAS_ANIM_DICT_LOADED, animDict))
            {
                Script.Wait(0);
            }
            // The sequence handle is written through a pointer, which is why this method is
            // unsafe. Ped 0 inside an open sequence stands for whichever ped later performs it.
            GTA.Native.Function.Call(Hash.OPEN_SEQUENCE_TASK, &sequence);

            // The Intro clip plays at the creator position and rotation and is followed by the
            // Loop clip. The sequence is closed, given to the player's ped, and the local handle
            // is then cleared.
            GTA.Native.Function.Call(Hash.TASK_PLAY_ANIM_ADVANCED, 0, animDict, "Intro", GetCreatorPosition().X, GetCreatorPosition().Y, GetCreatorPosition().Z, GetCreatorRotation().X, GetCreatorRotation().Y, GetCreatorRotation().Z, 8f, -8f, -1, 4608, 0f, 2, 0);
            GTA.Native.Function.Call(Hash.TASK_PLAY_ANIM, 0, animDict, "Loop", 8f, -4f, -1, 513, 0.0f, false, false, false);

            GTA.Native.Function.Call(Hash.CLOSE_SEQUENCE_TASK, sequence);
            GTA.Native.Function.Call(Hash.TASK_PERFORM_SEQUENCE, GTA.Game.Player.Character, sequence);
            GTA.Native.Function.Call(Hash.CLEAR_SEQUENCE_TASK, &sequence);



            if (LoadingPrompt.IsActive)
            {
                LoadingPrompt.Hide();
            }
            GTA.UI.Screen.FadeIn(500);

            // RenderingCamera is set to Cam2, and the loop below then holds the view for 6000 ms
            // of game time, about the length of the camera move.
            World.RenderingCamera = Cam2;

            // Holding still
            int endTime = Game.GameTime + 6000;
            while (Game.GameTime < endTime)
            {

                Script.Wait(0);
            }

            // The character-creation frontend menu is activated by its joaat hash. The loop waits
            // until the pause menu is active and not restarting, and it suppresses frontend
            // rendering each frame so the menu stays unseen while it starts.
            GTA.Native.Function.Call(Hash.SET_FRONTEND_ACTIVE, false);
            GTA.Native.Function.Call(Hash.TAKE_CONTROL_OF_FRONTEND);
            GTA.Native.Function.Call(Hash.ACTIVATE_FRONTEND_MENU, CoreWorld.joaat("FE_MENU_VERSION_MP_CHARACTER_CREATION"), false, -1);
            while (!GTA.Native.Function.Call<bool>(Hash.IS_PAUSE_MENU_ACTIVE) || GTA.Native.Function.Call<bool>(Hash.IS_PAUSE_MENU_RESTARTING))
            {
                GTA.Native.Function.Call(Hash.SUPPRESS_FRONTEND_RENDERING_THIS_FRAME);
                Script.Wait(0);
            }

            // Menu Wait Time
            endTime = Game.GameTime + 2000;
            // For 2000 ms, createMainMenu runs every frame while rendering is still suppressed.
            while (Game.GameTime < endTime)
            {
                createMainMenu();

                GTA.Native.Function.Call(Hash.SUPPRESS_FRONTEND_RENDERING_THIS_FRAME);
                Script.Wait(0);
            }


            endTime = Game.GameTime + 5000;
            // This waits, with rendering still suppressed, until the frontend accepts control;
            // endTime is not read by this loop.
            while (!GTA.Native.Function.Call<bool>(Hash.IS_FRONTEND_READY_FOR_CONTROL))
            {
                GTA.Native.Function.Call(Hash.SUPPRESS_FRONTEND_RENDERING_THIS_FRAME);
                Script.Wait(0);
            }

            // The creator's audio bank is released and then requested again. MenuState then goes
            // back to Default for the menu handling that follows.
            GTA.Native.Function.Call(Hash.RELEASE_NAMED_SCRIPT_AUDIO_BANK, "Mugshot_Character_Creator");
            GTA.Native.Function.Call(Hash.REQUEST_SCRIPT_AUDIO_BANK, "Mugshot_Character_Creator", false, -1);
            MenuState = MenuIndex.Default;
        }

        private void Dispose()
        {
            // Dispose undoes Invoke: it stops the score, clears the running flags and resets the
            // creator state.
            GTA.Native.Function.Call(Hash.TRIGGER_MUSIC_EVENT, "GTA_ONLINE_STOP_SCORE");

            isEditingExistingCharacter = false;
            scriptRunning = false;

            // The appearance, slider and selection fields below go back to 0, so the next Invoke
            // starts from defaults. ReturnValueUpdate is the one exception and is set to -1.
            scriptInvoke = 0;

            MenuState = MenuIndex.Default;
            ButtonsState = MenuIndex.Default;
            hairColorUpdate = 0;
            eyebrowColorUpdate = 0;
            facialhairColorUpdate = 0;
            lipstickColorUpdate = 0;
            Mom = 0;
            Dad = 0;
            SkinTone = 0f;
            Resemblance = 0f;

            BrowUpDown = 0f;
            BrowInOut = 0f;
            Eyes = 0f;
            NoseUpDown = 0f;
            NoseNarrowWide = 0f;
            NoseLength = 0f;
            NoseCurve = 0f;
            NoseTip = 0f;
            NoseBoneTwist = 0f;
            CheekbonesUpDown = 0f;
            CheekbonesInOut = 0f;
            Cheeks = 0f;
            Lips = 0f;
            JawNarrowWide = 0f;
            JawRoundSquare = 0f;
            ChinProfileInOut = 0f;
            ChinProfileUpDown = 0f;
            ChinRoundedBum = 0f;
            ChinSquarePointed = 0f;

            HairSelection = 0;
            EyeBrowSelection = 0;
            FacialHairSelection = 0;
            SkinBlemishesSelection = 0;
            SkinAgingSelection = 0;
            SkinCompSelection = 0;
            MoleFrecklesSelection = 0;
            SkinDamageSelection = 0;
            EyeColorSelection = 0;
            EyeMakeupSelection = 0;
            LipstickSelection = 0;

            HairColor = 0;
            FacialHairColor = 0;
            EyeBrowColor = 0;
            LipstickColor = 0;

            CurrentSelection = 0;
            ReturnSelectionValue = 0;
            ReturnValueUpdate = -1;

            GenderSelection = 0;
            BrowSelection = 0;
            EyeSelection = 0;
            NoseSelection = 0;
            NoseProfileSelection = 0;
            NoseTipSelection = 0;
            CheekboneSelection = 0;
            CheeksSelection = 0;
            LipsSelection = 0;
            JawSelection = 0;
            ChinProfileSelection = 0;

            ChinShapeProfile = 0;
            ChinShapeSelection = 0;

            // The menu call is made only when the current frontend menu version equals the
            // character-creation menu's hash.
            if (GTA.Native.Function.Call<Hash>(Hash.GET_CURRENT_FRONTEND_MENU_VERSION) == CoreWorld.joaat("FE_MENU_VERSION_MP_CHARACTER_CREATION"))
            {
                GTA.Native.Function.Call(Hash.ACTIVATE_FRONTEND_MENU, CoreWorld.joaat("FE_MENU_VERSION_MP_CHARACTER_CREATION"), false, -1);
            }

            if (GTA.UI.LoadingPrompt.IsActive)
            {
                GTA.UI.LoadingPrompt.Hide();
            }
            // The handle is set to 0 after the movie is disposed, so later code does not hold the
            // disposed handle.
            if (Scaleforms.HasScaleformMovieLoaded(DigitalCameraScaleform))
            {
                Scaleforms.DisposeScaleformMovie(DigitalCameraScaleform);
                DigitalCameraScaleform = 0;
            }

            if (GTA.Native.Function.Call<bool>(Hash.HINT_SCRIPT_AUDIO_BANK, "Mugshot_Character_Creator", false, -1))
            {
                GTA.Native.Function.Call(Hash.RELEASE_NAMED_SCRIPT_AUDIO_BANK, "Mugshot_Character_Creator", false, -1);
            }

            // Animations and tasks are cleared before the rendering camera is reset. Each camera
            // and prop is deleted if present and its field set to null, so a second Dispose skips
            // them.
            removeAnims();
            GTA.Game.Player.Character.Task.ClearAllImmediately();
            GTA.World.RenderingCamera = null;
            Cam1?.Delete();
            Cam1 = null;
            Cam2?.Delete();
            Cam2 = null;
            Cam3?.Delete();
            Cam3 = null;
            MugshotBoard?.Delete();
            MugshotBoard?.MarkAsNoLongerNeeded();
            MugshotBoard = null;
            MugshotIDText?.Delete();
            MugshotIDText?.MarkAsNoLongerNeeded();
            MugshotIDText = null;
            MugshotScaleform.CleanUp();
            // This tells the runtime not to run a finalizer for this object.
            GC.SuppressFinalize(this);
        }

        private unsafe void GetPauseMenuSelectionData()
        {
            // CurrentSelection changes only when the frontend is ready and a trigger event has
            // occurred. Otherwise it keeps its previous value.
            if (GTA.Native.Function.Call<bool>(Hash.IS_FRONTEND_READY_FOR_CONTROL) && GTA.Native.Function.Call<bool>(Hash.HAS_MENU_TRIGGER_EVENT_OCCURRED))
            {
                int menuId = 0;
                int selectedItem = 0;

                // The menu id and the selected item are written through pointers into locals that
                // start at 0. Only the selected item is kept.
                GTA.Native.Function.Call(Hash.GET_MENU_TRIGGER_EVENT_DETAILS, &menuId, &selectedItem);

                CurrentSelection = selectedItem;
            }
        }
    }
}
