/*
 * Drives the character creator one frame at a time as a state machine on MenuState. The main menu
 * picks a section; Heritage, Features and Appearance edit fields that are pushed to the player ped
 * through natives and mirrored by the Update*Preview calls; SaveAndContinue frames and saves a
 * mugshot. Two shared camera fields, Cam2 and Cam3, swap roles on each transition: one camera is
 * created, the other interpolates into it over 500 ms, and the old one is deleted afterwards.
 * Camera blends, held-button opacity changes and the final photo run in Wait(0) loops, so Control
 * does not return until they end.
 */
using LanviTec.Core;
using LanviTec.Scaleforms;
using GTA;
using GTA.Math;
using GTA.Native;
using GTA.UI;
using Control = GTA.Control;

namespace LosSantosHeists.CharacterCreation
{
    public partial class CharacterCreator : Script
    {
        /// <summary>
        /// Called once per script tick. It is marked unsafe only because the preview branch passes
        /// the address of a local to OPEN_SEQUENCE_TASK and CLEAR_SEQUENCE_TASK. The order of steps
        /// matters. Button prompts are refreshed first, then the selected row is updated, then the
        /// Cancel check may drop back to the main menu. Only after that does the per-menu switch
        /// read input. As a result, a Cancel that has just returned to Default is also seen by the
        /// Default case in the same frame.
        /// </summary>
        private unsafe void Control()
        {

            // Prompts are rebuilt whenever the current menu differs from ButtonsState, or the
            // input device has changed since the last rebuild. The device is recorded right after
            // the rebuild, so switching from keyboard to gamepad causes a single rebuild rather
            // than one every frame. Whether ButtonsState itself is updated depends on
            // resetButtons.
            if (ButtonsState != MenuState || Game.LastInputMethod != lastUpdatedInputMethod)
            {
                resetButtons();
                lastUpdatedInputMethod = Game.LastInputMethod;
            }
            // Each menu passes its own argument to UpdateCurrentSelection before any input is read
            // in the second switch. The Default menu passes 0, Heritage 2 and Features 1, while
            // Appearance asks GetMenuColumn(4) for its value instead of using a constant. Because
            // this runs first, the CurrentSelection read by the handlers below is the value
            // UpdateCurrentSelection left this frame.
            switch (MenuState)
            {
                case MenuIndex.Default:
                    UpdateCurrentSelection(0);
                    break;
                case MenuIndex.Heritage:
                    UpdateCurrentSelection(2);
                    break;
                case MenuIndex.Features:
                    UpdateCurrentSelection(1);
                    break;
                case MenuIndex.Appearance:
                    UpdateCurrentSelection(GetMenuColumn(4));
                    break;
            }


            // Cancel from any state ordered above Default in MenuIndex returns to the main menu
            // with a zoom-out. The close-up Cam3 serves as the source of the blend toward a fresh
            // wide Cam2. If no close-up exists, one is created first, so the interpolation always
            // has a source camera.
            if (MenuState > MenuIndex.Default && Game.IsControlJustPressed(GTA.Control.FrontendCancel))
            {
                Function.Call(Hash.PLAY_SOUND, -1, "Zoom_Out", "MUGSHOT_CHARACTER_CREATION_SOUNDS", false, 0, true);
                if (Cam3 == null)
                {
                    // Cam3 is created only when no close-up exists. It is a narrow 15-degree view
                    // from the shared anchor position that every World.CreateCamera call here
                    // uses. It is rendered at once so the zoom-out still begins from a close shot.
                    Cam3 = World.CreateCamera(new Vector3(402.8625f, -1000.425f, -98.6f), new Vector3(1, 0, 1), 15);
                    World.RenderingCamera = Cam3;
                }
                // A new wide Cam2 (pitch -4, field of view 40) is created on every return to the
                // main menu. This is the camera that the section branches later look for when they
                // test Cam2 for null. If it exists there, they reuse it instead of creating
                // another one.
                Cam2 = World.CreateCamera(new Vector3(402.8625f, -1000.425f, -98.6f), new Vector3(-4, 0, 0), 40);
                Cam3.InterpTo(Cam2, 500, CamFrameInterpolatorCurveType.SinAccelDecel, CamFrameInterpolatorCurveType.SinAccelDecel, EulerRotationOrder.YXZ);
                World.RenderingCamera = Cam2;
                // The idle Loop clip from customiseAnimDict is replayed so the ped returns to its
                // main-menu pose. No load is waited for in this branch, so the clip depends on the
                // dictionary named in customiseAnimDict having been requested and loaded earlier,
                // as the preview branch and the SaveAndContinue Cancel path do.
                Function.Call(Hash.TASK_PLAY_ANIM, Game.Player.Character, customiseAnimDict, "Loop", 8f, -4f, -1, 513, 0f, false, false, false);
                // For the 500 ms of the camera blend, the main menu is rebuilt and frontend
                // rendering is suppressed on every frame. Each Wait(0) yields one game frame, and
                // Control does not return until GameTime passes the deadline. Nothing else in the
                // menu reacts to input during this time.
                int gameTimer = Game.GameTime + 500;
                while (Game.GameTime < gameTimer)
                {
                    createMainMenu();
                    Function.Call(Hash.SUPPRESS_FRONTEND_RENDERING_THIS_FRAME);
                    Wait(0);
                }
                // Cam3 is the source of the interpolation, so it is kept until the 500 ms have
                // passed and only then deleted and nulled. CurrentSelection is zeroed and
                // MenuState set to Default last. The Default case of the second switch then runs
                // in this same frame, starting on row 0.
                Cam3?.Delete();
                Cam3 = null;
                CurrentSelection = 0;
                MenuState = MenuIndex.Default;
            }
            switch (MenuState)
            {
                case MenuIndex.Default:
                    // Row 0 of the main menu is the gender toggle. Left and Right step
                    // GenderSelection within 0 to 1, and GenderChange applies each change. For
                    // example, Right at 1 is ignored because 1 is not below 1, and Left at 0 is
                    // ignored for the same reason.
                    if (CurrentSelection == 0)
                    {
                        if (Game.IsControlJustPressed(GTA.Control.FrontendRight) && GenderSelection < 1)
                        {
                            GenderSelection++;
                            GenderChange();
                        }
                        if (Game.IsControlJustPressed(GTA.Control.FrontendLeft) && GenderSelection > 0)
                        {
                            GenderSelection--;
                            GenderChange();
                        }
                    }
                    // Accept on the main menu acts on the highlighted row, after the prompts have
                    // been cleared. Rows 1 to 3 open Heritage, Features and Appearance, and row 4
                    // starts the photo preview. Any other row, including the gender row 0, plays
                    // an error sound.
                    if (Game.IsControlJustPressed(GTA.Control.FrontendAccept))
                    {
                        //Proceed on Option selected
                        clearButtons();
                        switch (CurrentSelection)
                        {
                            // The error path returns from Control at once. This skips the Cancel
                            // check at the end of the Default case for this frame. The prompts
                            // cleared just above are left to the rebuild check at the top of the
                            // next call.
                            default:
                                Function.Call(Hash.PLAY_SOUND_FRONTEND, -1, "ERROR", "HUD_FRONTEND_DEFAULT_SOUNDSET");
                                return;

                            // Heritage entry. The wide Cam2 is rendered, or created and rendered
                            // if the main menu left none. A close-up Cam3 is then built, Cam2
                            // blends into it, and the section opens once the 500 ms blend has
                            // finished. The Features and Appearance branches below repeat this
                            // same camera sequence.
                            case 1:
                                Function.Call(Hash.PLAY_SOUND, -1, "Zoom_In", "MUGSHOT_CHARACTER_CREATION_SOUNDS", false, 0, true);
                                if (Cam2 != null)
                                { World.RenderingCamera = Cam2; }
                                else
                                {
                                    Cam2 = World.CreateCamera(new Vector3(402.8625f, -1000.425f, -98.6f), new Vector3(-4, 0, 0), 40);
                                    World.RenderingCamera = Cam2;
                                }
                                // Unlike the other cameras in this method, this close-up is made
                                // with the CREATE_CAM native and configured by separate
                                // SET_CAM_COORD, SET_CAM_ROT and SET_CAM_FOV calls on its Handle.
                                // The same position, rotation and field of view are used for
                                // Heritage, Features and Appearance.
                                Cam3 = Function.Call<Camera>(Hash.CREATE_CAM, "DEFAULT_SCRIPTED_CAMERA", 0);
                                Function.Call(Hash.SET_CAM_COORD, Cam3.Handle, 402.65146f, -1000.1291f, -98.46554f);
                                Function.Call(Hash.SET_CAM_ROT, Cam3.Handle, 0.70509f, 0.00000f, -2.348163f, 2);
                                Function.Call(Hash.SET_CAM_FOV, Cam3.Handle, 11.185616f);
                                // Depth of field is set on Cam2, the source of the blend, before
                                // InterpTo carries Cam2 into Cam3 over 500 ms with sine ease at
                                // both ends. Cam3 is then made the rendering camera.
                                SetCamDepthOfField(Cam2, 3.8f, 1f, 1.2f, 1f);
                                Cam2.InterpTo(Cam3, 500, CamFrameInterpolatorCurveType.SinAccelDecel, CamFrameInterpolatorCurveType.SinAccelDecel, EulerRotationOrder.YXZ);
                                World.RenderingCamera = Cam3;
                                // FacePreviews is reset to the default value of PreviewData before
                                // the heritage preview is drawn. This discards any preview state
                                // left over from another section. The Features branch does the
                                // same, while the Appearance branch does not.
                                FacePreviews = default(PreviewData);
                                UpdateHeritagePreview(FacePreviews, false);
                                // Heritage rows are numbered from 1, which is why both the
                                // highlight and CurrentSelection below use 1 rather than 0. In the
                                // Heritage handler, row 0 falls to the default case and ignores
                                // Left and Right.
                                SetColumnHighlight(2, 1, 0);
                                SetMenuTitle(0, bannerText, "FACE_HERT", "", -1, -1);
                                // This 500 ms wait is blocking, so the blend finishes before Cam2,
                                // its source, is deleted and the state changes to Heritage. Unlike
                                // the Cancel branch, no menu is redrawn while waiting.
                                int heritageCamTime = Game.GameTime + 500;
                                while (Game.GameTime < heritageCamTime)
                                { Wait(0); }
                                Cam2?.Delete();
                                Cam2 = null;
                                CurrentSelection = 1;
                                MenuState = MenuIndex.Heritage;
                                break;
                            // Features entry uses the same zoom as Heritage. Both feature preview
                            // panes are then drawn for feature 0 at value 0, once with the fourth
                            // argument false and once with it true, before any input is read.
                            case 2:
                                Function.Call(Hash.PLAY_SOUND, -1, "Zoom_In", "MUGSHOT_CHARACTER_CREATION_SOUNDS", false, 0, true);
                                if (Cam2 != null)
                                { World.RenderingCamera = Cam2; }
                                else
                                {
                                    Cam2 = World.CreateCamera(new Vector3(402.8625f, -1000.425f, -98.6f), new Vector3(-4, 0, 0), 40);
                                    World.RenderingCamera = Cam2;
                                }
                                Cam3 = Function.Call<Camera>(Hash.CREATE_CAM, "DEFAULT_SCRIPTED_CAMERA", 0);
                                Function.Call(Hash.SET_CAM_COORD, Cam3.Handle, 402.65146f, -1000.1291f, -98.46554f);
                                Function.Call(Hash.SET_CAM_ROT, Cam3.Handle, 0.70509f, 0.00000f, -2.348163f, 2);
                                Function.Call(Hash.SET_CAM_FOV, Cam3.Handle, 11.185616f);
                                SetCamDepthOfField(Cam2, 3.8f, 1f, 1.2f, 1f);
                                Cam2.InterpTo(Cam3, 500, CamFrameInterpolatorCurveType.SinAccelDecel, CamFrameInterpolatorCurveType.SinAccelDecel, EulerRotationOrder.YXZ);
                                World.RenderingCamera = Cam3;
                                FacePreviews = default(PreviewData);
                                UpdateFeaturePreview(FacePreviews, 0, 0, false, true);
                                UpdateFeaturePreview(FacePreviews, 0, 0, true, true);
                                // The highlight and title here target the column returned by
                                // GetMenuColumn(2), not a fixed index as in the Heritage branch.
                                // Their last two arguments are 0 rather than the -1 used for the
                                // Heritage title.
                                SetColumnHighlight(GetMenuColumn(2), 0, 0);
                                SetMenuTitle(GetMenuColumn(2), bannerText, "FACE_FEATT", "", 0, 0);
                                int featuresCamTime = Game.GameTime + 500;
                                while (Game.GameTime < featuresCamTime)
                                { Wait(0); }
                                Cam2?.Delete();
                                Cam2 = null;
                                // Features rows are numbered from 0, matching the feature indices
                                // 0 to 10 that the Features handler passes to
                                // UpdateFeaturePreview. Starting at row 0 lands on the brow entry.
                                CurrentSelection = 0;
                                MenuState = MenuIndex.Features;
                                break;
                            // Appearance entry uses the same zoom. FacePreviews is not reset here,
                            // so whatever preview state the other sections left is passed on to
                            // UpdateAppearancePreview. The color panel, index 7 in every call in
                            // this method, is moved to entry 0.
                            case 3:
                                Function.Call(Hash.PLAY_SOUND, -1, "Zoom_In", "MUGSHOT_CHARACTER_CREATION_SOUNDS", false, 0, true);
                                if (Cam2 != null)
                                { World.RenderingCamera = Cam2; }
                                else
                                {
                                    Cam2 = World.CreateCamera(new Vector3(402.8625f, -1000.425f, -98.6f), new Vector3(-4, 0, 0), 40);
                                    World.RenderingCamera = Cam2;
                                }
                                Cam3 = Function.Call<Camera>(Hash.CREATE_CAM, "DEFAULT_SCRIPTED_CAMERA", 0);
                                Function.Call(Hash.SET_CAM_COORD, Cam3.Handle, 402.65146f, -1000.1291f, -98.46554f);
                                Function.Call(Hash.SET_CAM_ROT, Cam3.Handle, 0.70509f, 0.00000f, -2.348163f, 2);
                                Function.Call(Hash.SET_CAM_FOV, Cam3.Handle, 11.185616f);
                                SetCamDepthOfField(Cam2, 3.8f, 1f, 1.2f, 1f);
                                Cam2.InterpTo(Cam3, 500, CamFrameInterpolatorCurveType.SinAccelDecel, CamFrameInterpolatorCurveType.SinAccelDecel, EulerRotationOrder.YXZ);
                                World.RenderingCamera = Cam3;
                                UpdateAppearancePreview(FacePreviews, false);
                                SetColorPanelIndex(7, 0);
                                int appearanceCamTime = Game.GameTime + 500;
                                while (Game.GameTime < appearanceCamTime)
                                { Wait(0); }
                                Cam2?.Delete();
                                Cam2 = null;
                                CurrentSelection = 0;
                                MenuState = MenuIndex.Appearance;
                                break;
                            // Photo preview. The ped plays the outro clip and then outro_loop as
                            // one task sequence. The DIGITAL_CAMERA scaleform is loaded and
                            // configured, and the camera zooms to a gender-dependent close-up
                            // before the state moves to SaveAndContinue.
                            case 4:
                                //Preview
                                int PREVIEW_CLIP_NUM = 0;
                                // The dictionary is picked from GenderSelection (1 selects the
                                // female set). The choice is stored in customiseAnimDict because the Cancel
                                // paths replay its "Loop" clip later.
                                customiseAnimDict = "mp_character_creation@customise@male_a";
                                if (GenderSelection == 1)
                                { customiseAnimDict = "mp_character_creation@customise@female_a"; }
                                // The chosen dictionary is requested once per frame until it
                                // reports loaded. This ensures the sequence below is only built
                                // once its clips are available. This loop also blocks Control.
                                while (!Function.Call<bool>(Hash.HAS_ANIM_DICT_LOADED, customiseAnimDict))
                                {
                                    Function.Call(Hash.REQUEST_ANIM_DICT, customiseAnimDict);
                                    Wait(0);
                                }
                                // OPEN_SEQUENCE_TASK writes a new sequence id into
                                // PREVIEW_CLIP_NUM through the pointer. Tasks issued until
                                // CLOSE_SEQUENCE_TASK are recorded into that sequence instead of
                                // running, which is why they name ped 0. The closed sequence is
                                // then given to the player ped with TASK_PERFORM_SEQUENCE, and its
                                // id is released with CLEAR_SEQUENCE_TASK.
                                Function.Call(Hash.OPEN_SEQUENCE_TASK, &PREVIEW_CLIP_NUM);
                                // The outro clip is placed at GetCreatorPosition and
                                // GetCreatorRotation. Each getter is called three times, once per
                                // component, so both must return the same value every time for the
                                // placement to be consistent.
                                Function.Call(Hash.TASK_PLAY_ANIM_ADVANCED, 0, customiseAnimDict, "outro", GetCreatorPosition().X, GetCreatorPosition().Y, GetCreatorPosition().Z, GetCreatorRotation().X, GetCreatorRotation().Y, GetCreatorRotation().Z, 8f, -8f, -1, 4608, 0f, 2, 0);
                                Function.Call(Hash.TASK_PLAY_ANIM, 0, customiseAnimDict, "outro_loop", 8f, -4f, -1, 513, 0f, false, false, false);
                                Function.Call(Hash.CLOSE_SEQUENCE_TASK, PREVIEW_CLIP_NUM);
                                Function.Call(Hash.TASK_PERFORM_SEQUENCE, Game.Player.Character, PREVIEW_CLIP_NUM);
                                Function.Call(Hash.CLEAR_SEQUENCE_TASK, &PREVIEW_CLIP_NUM);
                               
                                // The scaleform handle is stored in DigitalCameraScaleform because
                                // SaveAndContinue draws it every frame and later disposes of it on
                                // Cancel. Loading is waited for, one frame at a time, before any
                                // method is sent to the movie.
                                DigitalCameraScaleform = Function.Call<int>(Hash.REQUEST_SCALEFORM_MOVIE, "DIGITAL_CAMERA");
                                while (!Function.Call<bool>(Hash.HAS_SCALEFORM_MOVIE_LOADED, DigitalCameraScaleform))
                                { Wait(0); }
                                // Each BEGIN_SCALEFORM_MOVIE_METHOD, parameter and
                                // END_SCALEFORM_MOVIE_METHOD group sends one call to the movie. In
                                // order, the remaining-photo counter is shown and set with two
                                // ints, the photo frame is shown, the border is hidden, and the
                                // shutter is opened with no duration argument.
                                Function.Call(Hash.BEGIN_SCALEFORM_MOVIE_METHOD, DigitalCameraScaleform, "SHOW_REMAINING_PHOTOS");
                                Function.Call(Hash.SCALEFORM_MOVIE_METHOD_ADD_PARAM_BOOL, true);
                                Function.Call(Hash.END_SCALEFORM_MOVIE_METHOD);
                                Function.Call(Hash.BEGIN_SCALEFORM_MOVIE_METHOD, DigitalCameraScaleform, "SET_REMAINING_PHOTOS");
                                Function.Call(Hash.SCALEFORM_MOVIE_METHOD_ADD_PARAM_INT, 0);
                                Function.Call(Hash.SCALEFORM_MOVIE_METHOD_ADD_PARAM_INT, 1);
                                Function.Call(Hash.END_SCALEFORM_MOVIE_METHOD);
                                Function.Call(Hash.BEGIN_SCALEFORM_MOVIE_METHOD, DigitalCameraScaleform, "SHOW_PHOTO_FRAME");
                                Function.Call(Hash.SCALEFORM_MOVIE_METHOD_ADD_PARAM_BOOL, true);
                                Function.Call(Hash.END_SCALEFORM_MOVIE_METHOD);
                                Function.Call(Hash.BEGIN_SCALEFORM_MOVIE_METHOD, DigitalCameraScaleform, "SHOW_PHOTO_BORDER");
                                Function.Call(Hash.SCALEFORM_MOVIE_METHOD_ADD_PARAM_BOOL, false);
                                Function.Call(Hash.END_SCALEFORM_MOVIE_METHOD);
                                Function.Call(Hash.BEGIN_SCALEFORM_MOVIE_METHOD, DigitalCameraScaleform, "OPEN_SHUTTER");
                                Function.Call(Hash.END_SCALEFORM_MOVIE_METHOD);

                               
                                ShowOnlyColumn(-1);
                                Function.Call(Hash.PLAY_SOUND, -1, "Zoom_In", "MUGSHOT_CHARACTER_CREATION_SOUNDS", false, 0, true);
                                // The close-up rotation depends on gender. It is (2, 0, 1) for
                                // GenderSelection 0 and (3, 0, -1.5) for 1. Both use field of view
                                // 10 from the same anchor position as the other World.CreateCamera
                                // calls.
                                Vector3 camCoords = new Vector3(2, 0, 1);
                                if (GenderSelection == 1)
                                {
                                    camCoords = new Vector3(3, 0, -1.5f);
                                }
                                // Cam3 now holds the preview close-up. It stays alive through
                                // SaveAndContinue, where Cancel blends out of it and deletes it.
                                Cam3 = World.CreateCamera(new Vector3(402.8625f, -1000.425f, -98.6f), camCoords, 10);
                                // Cam2 normally survives from the main menu. If it does not, a
                                // wide camera is made here with pitch -3 instead of the -4 used
                                // elsewhere, so the blend still has a source camera to start from.
                                if (Cam2 == null)
                                {
                                    Cam2 = World.CreateCamera(new Vector3(402.8625f, -1000.425f, -98.6f), new Vector3(-3, 0, 0), 40);
                                    World.RenderingCamera = Cam2;
                                }
                                // The blend runs for 500 ms with sine easing. The scaleform is
                                // drawn on every frame of the wait, so the camera overlay is
                                // visible during the zoom and not only after SaveAndContinue
                                // begins.
                                Cam2.InterpTo(Cam3, 500, CamFrameInterpolatorCurveType.SinAccelDecel, CamFrameInterpolatorCurveType.SinAccelDecel, EulerRotationOrder.YXZ);
                                World.RenderingCamera = Cam3;
                                int previewCamTime = Game.GameTime + 500;
                                while (Game.GameTime < previewCamTime)
                                { DrawDigitalCameraScaleform(); Wait(0); }
                                Cam2?.Delete();
                                Cam2 = null;
                                // MenuState changes without touching CurrentSelection, and Cam3
                                // stays as the rendering camera the photo is framed with. From the
                                // next frame on, only the SaveAndContinue case handles input.
                                MenuState = MenuIndex.SaveAndContinue;
                                break;
                        }        
                    }
                    // This runs on any frame where Cancel is pressed while MenuState is Default.
                    // That includes the frame in which the earlier Cancel branch has just returned
                    // to Default. In both cases the highlight returns to column 0, row 0.
                    if (Game.IsControlJustPressed(GTA.Control.FrontendCancel))
                    {
                        CurrentSelection = 0;
                        SetColumnHighlight(0, 0, 0);
                    }
                    break;
                case MenuIndex.Heritage:
                    // Heritage is reapplied to the ped on every frame. Mom and Dad feed both the
                    // shape and the skin parent slots. Resemblance and SkinTone are kept on a 0 to
                    // 100 scale and divided by 100 to give the mix values; for example,
                    // Resemblance 50 gives 0.5 and SkinTone 25 gives 0.25.
                    headMoveAnimControl();
                    Function.Call(Hash.SET_PED_HEAD_BLEND_DATA, Game.Player.Character, Mom, Dad, 0, Mom, Dad, 0, Resemblance / 100, SkinTone / 100, 0f, 0);
                    if (Game.IsControlJustPressed(GTA.Control.Jump))
                    {
                        //Randomize Heritage 
                        Dad = Function.Call<int>(Hash.GET_RANDOM_INT_IN_RANGE, 0, 23);
                        // Jump randomizes all four heritage values at once. The fields change
                        // here, the preview is refreshed immediately, and SET_PED_HEAD_BLEND_DATA
                        // applies the new values to the ped on the next frame, since the call
                        // above has already run for this one.
                        Mom = Function.Call<int>(Hash.GET_RANDOM_INT_IN_RANGE, 0, 21);
                        // Resemblance and SkinTone are drawn as floats, so after randomizing they
                        // usually carry a fractional part. The whole-number steps below keep that
                        // fraction: for example, 37.4 steps to 38.4 with Right and back to 37.4
                        // with Left.
                        Resemblance = Function.Call<float>(Hash.GET_RANDOM_FLOAT_IN_RANGE, 0f, 101f);
                        SkinTone = Function.Call<float>(Hash.GET_RANDOM_FLOAT_IN_RANGE, 0f, 101f);
                        UpdateHeritagePreview(FacePreviews, true);
                    }
                    // Left and Right adjust the value of the highlighted row, and each step that
                    // changes a value refreshes the heritage preview. Rows 1 to 4 are Mom, Dad,
                    // Resemblance and SkinTone. Any other row does nothing.
                    switch (CurrentSelection)
                    {
                        default:
                            break;
                        case 1:
                            // On the Mom row, Right increases the value only while it is below 21
                            // and Left decreases it only while it is above 0, so 0 and 21 are the
                            // reachable ends. The Dad row below works the same way with 23 as its
                            // top.
                            if (Game.IsControlJustPressed(GTA.Control.FrontendRight) && Mom < 21)
                            {
                                Mom++;
                                UpdateHeritagePreview(FacePreviews, true);
                            }
                            if (Game.IsControlJustPressed(GTA.Control.FrontendLeft) && Mom > 0)
                            {
                                Mom--;
                                UpdateHeritagePreview(FacePreviews, true);
                            }
                            break;
                        case 2:
                            if (Game.IsControlJustPressed(GTA.Control.FrontendRight) && Dad < 23)
                            {
                                Dad++;
                                UpdateHeritagePreview(FacePreviews, true);
                            }
                            if (Game.IsControlJustPressed(GTA.Control.FrontendLeft) && Dad > 0)
                            {
                                Dad--;
                                UpdateHeritagePreview(FacePreviews, true);
                            }
                            break;
                        case 3:
                            if (Game.IsControlJustPressed(GTA.Control.FrontendRight) && Resemblance < 100f)
                            {
                                Resemblance++;
                                UpdateHeritagePreview(FacePreviews, true);
                            }
                            if (Game.IsControlJustPressed(GTA.Control.FrontendLeft) && Resemblance > 0)
                            {
                                Resemblance--;
                                UpdateHeritagePreview(FacePreviews, true);
                            }
                            break;
                        case 4:
                            if (Game.IsControlJustPressed(GTA.Control.FrontendRight) && SkinTone < 100f)
                            {
                                SkinTone++;
                                UpdateHeritagePreview(FacePreviews, true);
                            }
                            if (Game.IsControlJustPressed(GTA.Control.FrontendLeft) && SkinTone > 0)
                            {
                                SkinTone--;
                                UpdateHeritagePreview(FacePreviews, true);
                            }
                            break;
                    }
                    break;
                case MenuIndex.Features:
                    // Jump draws each of the eleven features from the same random range and
                    // redraws its preview pane straight away. Feature indices 0 to 10 are used in
                    // the same order as the rows below: brow, eyes, nose, nose profile, nose tip,
                    // cheekbones, cheeks, lips, jaw, chin profile, chin shape.
                    headMoveAnimControl();
                    if (Game.IsControlJustPressed(GTA.Control.Jump))
                    {
                        //Randomize Features 
                        BrowSelection = Function.Call<int>(Hash.GET_RANDOM_INT_IN_RANGE, 0, 3);
                        UpdateFeaturePreview(FacePreviews, 0, BrowSelection, true, true);

                        EyeSelection = Function.Call<int>(Hash.GET_RANDOM_INT_IN_RANGE, 0, 3);
                        UpdateFeaturePreview(FacePreviews, 1, EyeSelection, true, true);

                        NoseSelection = Function.Call<int>(Hash.GET_RANDOM_INT_IN_RANGE, 0, 3);
                        UpdateFeaturePreview(FacePreviews, 2, NoseSelection, true, true);

                        NoseProfileSelection = Function.Call<int>(Hash.GET_RANDOM_INT_IN_RANGE, 0, 3);
                        UpdateFeaturePreview(FacePreviews, 3, NoseProfileSelection, true, true);

                        NoseTipSelection = Function.Call<int>(Hash.GET_RANDOM_INT_IN_RANGE, 0, 3);
                        UpdateFeaturePreview(FacePreviews, 4, NoseTipSelection, true, true);

                        CheekboneSelection = Function.Call<int>(Hash.GET_RANDOM_INT_IN_RANGE, 0, 3);
                        UpdateFeaturePreview(FacePreviews, 5, CheekboneSelection, true, true);

                        CheeksSelection = Function.Call<int>(Hash.GET_RANDOM_INT_IN_RANGE, 0, 3);
                        UpdateFeaturePreview(FacePreviews, 6, CheeksSelection, true, true);

                        LipsSelection = Function.Call<int>(Hash.GET_RANDOM_INT_IN_RANGE, 0, 3);
                        UpdateFeaturePreview(FacePreviews, 7, LipsSelection, true, true);

                        JawSelection = Function.Call<int>(Hash.GET_RANDOM_INT_IN_RANGE, 0, 3);
                        UpdateFeaturePreview(FacePreviews, 8, JawSelection, true, true);

                        ChinProfileSelection = Function.Call<int>(Hash.GET_RANDOM_INT_IN_RANGE, 0, 3);
                        UpdateFeaturePreview(FacePreviews, 9, ChinProfileSelection, true, true);

                        ChinShapeSelection = Function.Call<int>(Hash.GET_RANDOM_INT_IN_RANGE, 0, 3);
                        UpdateFeaturePreview(FacePreviews, 10, ChinShapeSelection, true, true);

                    }
                    // Up and Down both redraw the preview for the row that is now selected, using
                    // the stored value from SelectedValue and false as the last argument; value
                    // changes pass true there instead. The row here is whatever
                    // UpdateCurrentSelection set earlier in this frame.
                    if (Game.IsControlJustPressed(GTA.Control.FrontendDown))
                    {
                        UpdateFeaturePreview(FacePreviews, CurrentSelection, SelectedValue(), true, false);
                    }
                    if (Game.IsControlJustPressed(GTA.Control.FrontendUp))
                    {
                        UpdateFeaturePreview(FacePreviews, CurrentSelection, SelectedValue(), true, false);
                    }
                    // Each feature row is a three-way choice clamped to 0 to 2, and the feature
                    // index passed to UpdateFeaturePreview equals the row number. Rows outside 0
                    // to 10 fall to the default case and ignore Left and Right.
                    switch (CurrentSelection)
                    {
                        default:
                            break;
                        case 0:
                            // For example, on the brow row at 1, Right gives 2 and a second Right
                            // is ignored because 2 is not below 2. The preview is redrawn only
                            // when the value actually changes, so a press at either end costs
                            // nothing.
                            if (Game.IsControlJustPressed(GTA.Control.FrontendRight) && BrowSelection < 2)
                            {
                                BrowSelection++;
                                UpdateFeaturePreview(FacePreviews, 0, BrowSelection, true, true);
                            }
                            if (Game.IsControlJustPressed(GTA.Control.FrontendLeft) && BrowSelection > 0)
                            {
                                BrowSelection--;
                                UpdateFeaturePreview(FacePreviews, 0, BrowSelection, true, true);
                            }
                            break;
                        case 1:
                            if (Game.IsControlJustPressed(GTA.Control.FrontendRight) && EyeSelection < 2)
                            {
                                EyeSelection++;
                                UpdateFeaturePreview(FacePreviews, 1, EyeSelection, true, true);
                            }
                            if (Game.IsControlJustPressed(GTA.Control.FrontendLeft) && EyeSelection > 0)
                            {
                                EyeSelection--;
                                UpdateFeaturePreview(FacePreviews, 1, EyeSelection, true, true);
                            }
                            break;
                        case 2:
                            if (Game.IsControlJustPressed(GTA.Control.FrontendRight) && NoseSelection < 2)
                            {
                                NoseSelection++;
                                UpdateFeaturePreview(FacePreviews, 2, NoseSelection, true, true);
                            }
                            if (Game.IsControlJustPressed(GTA.Control.FrontendLeft) && NoseSelection > 0)
                            {
                                NoseSelection--;
                                UpdateFeaturePreview(FacePreviews, 2, NoseSelection, true, true);
                            }
                            break;
                        case 3:
                            if (Game.IsControlJustPressed(GTA.Control.FrontendRight) && NoseProfileSelection < 2)
                            {
                                NoseProfileSelection++;
                                UpdateFeaturePreview(FacePreviews, 3, NoseProfileSelection, true, true);
                            }
                            if (Game.IsControlJustPressed(GTA.Control.FrontendLeft) && NoseProfileSelection > 0)
                            {
                                NoseProfileSelection--;
                                UpdateFeaturePreview(FacePreviews, 3, NoseProfileSelection, true, true);
                            }
                            break;
                        case 4:
                            if (Game.IsControlJustPressed(GTA.Control.FrontendRight) && NoseTipSelection < 2)
                            {
                                NoseTipSelection++;
                                UpdateFeaturePreview(FacePreviews, 4, NoseTipSelection, true, true);
                            }
                            if (Game.IsControlJustPressed(GTA.Control.FrontendLeft) && NoseTipSelection > 0)
                            {
                                NoseTipSelection--;
                                UpdateFeaturePreview(FacePreviews, 4, NoseTipSelection, true, true);
                            }
                            break;
                        case 5:
                            if (Game.IsControlJustPressed(GTA.Control.FrontendRight) && CheekboneSelection < 2)
                            {
                                CheekboneSelection++;
                                UpdateFeaturePreview(FacePreviews, 5, CheekboneSelection, true, true);
                            }
                            if (Game.IsControlJustPressed(GTA.Control.FrontendLeft) && CheekboneSelection > 0)
                            {
                                CheekboneSelection--;
                                UpdateFeaturePreview(FacePreviews, 5, CheekboneSelection, true, true);
                            }
                            break;
                        case 6:
                            if (Game.IsControlJustPressed(GTA.Control.FrontendRight) && CheeksSelection < 2)
                            {
                                CheeksSelection++;
                                UpdateFeaturePreview(FacePreviews, 6, CheeksSelection, true, true);
                            }
                            if (Game.IsControlJustPressed(GTA.Control.FrontendLeft) && CheeksSelection > 0)
                            {
                                CheeksSelection--;
                                UpdateFeaturePreview(FacePreviews, 6, CheeksSelection, true, true);
                            }
                            break;
                        case 7:
                            if (Game.IsControlJustPressed(GTA.Control.FrontendRight) && LipsSelection < 2)
                            {
                                LipsSelection++;
                                UpdateFeaturePreview(FacePreviews, 7, LipsSelection, true, true);
                            }
                            if (CurrentSelection == 7)
                            {
                                if (Game.IsControlJustPressed(GTA.Control.FrontendLeft) && LipsSelection > 0)
                                {
                                    LipsSelection--;
                                    UpdateFeaturePreview(FacePreviews, 7, LipsSelection, true, true);
                                }
                            }
                            break;
                        case 8:
                            if (Game.IsControlJustPressed(GTA.Control.FrontendRight) && JawSelection < 2)
                            {
                                JawSelection++;
                                UpdateFeaturePreview(FacePreviews, 8, JawSelection, true, true);
                            }
                            if (Game.IsControlJustPressed(GTA.Control.FrontendLeft) && JawSelection > 0)
                            {
                                JawSelection--;
                                UpdateFeaturePreview(FacePreviews, 8, JawSelection, true, true);
                            }
                            break;
                        case 9:
                            if (Game.IsControlJustPressed(GTA.Control.FrontendRight) && ChinProfileSelection < 2)
                            {
                                ChinProfileSelection++;
                                UpdateFeaturePreview(FacePreviews, 9, ChinProfileSelection, true, true);
                            }
                            if (Game.IsControlJustPressed(GTA.Control.FrontendLeft) && ChinProfileSelection > 0)
                            {
                                ChinProfileSelection--;
                                UpdateFeaturePreview(FacePreviews, 9, ChinProfileSelection, true, true);
                            }
                            break;
                        case 10:
                            if (Game.IsControlJustPressed(GTA.Control.FrontendRight) && ChinShapeSelection < 2)
                            {
                                ChinShapeSelection++;
                                UpdateFeaturePreview(FacePreviews, 10, ChinShapeSelection, true, true);
                            }
                            if (Game.IsControlJustPressed(GTA.Control.FrontendLeft) && ChinShapeSelection > 0)
                            {
                                ChinShapeSelection--;
                                UpdateFeaturePreview(FacePreviews, 10, ChinShapeSelection, true, true);
                            }
                            break;
                    }
                    break;
                case MenuIndex.Appearance:
                    // The four color-update flags record that a row's color panel has been
                    // initialized during the current visit to that row. Leaving the row clears its
                    // flag, so coming back to hair (row 0), eyebrows (1), facial hair (2) or
                    // lipstick (10) reinitializes the panel at the stored color.
                    if (lipstickColorUpdate == 1 && CurrentSelection != 10)
                    { lipstickColorUpdate = 0; }
                    if (hairColorUpdate == 1 && CurrentSelection != 0)
                    { hairColorUpdate = 0; }
                    if (eyebrowColorUpdate == 1 && CurrentSelection != 1)
                    { eyebrowColorUpdate = 0; }
                    if (facialhairColorUpdate == 1 && CurrentSelection != 2)
                    { facialhairColorUpdate = 0; }

                    // Jump randomizes the appearance fields and applies most of them to the ped
                    // immediately. Each overlay call pairs a field with a fixed overlay slot: 0
                    // SkinBlemishes, 1 FacialHair, 2 EyeBrow, 3 SkinAging, 4 EyeMakeup, 6
                    // SkinComp, 7 SkinDamage, 8 Lipstick, 9 MoleFreckles. The row handlers below
                    // use the same slots.
                    if (Game.IsControlJustPressed(GTA.Control.Jump))
                    {
                        //Randomize Apperance 
                        
                        HairSelection = Function.Call<int>(Hash.GET_RANDOM_INT_IN_RANGE, 0, 22);
                        HairColor = Function.Call<int>(Hash.GET_RANDOM_INT_IN_RANGE, 0, 22);
                        Function.Call(Hash.SET_PED_HAIR_TINT, Game.Player.Character, HairColor, 0);
                        
                        // Eyebrows show how an overlay is applied. SET_PED_HEAD_OVERLAY sets the
                        // style and opacity in slot 2, then SET_PED_HEAD_OVERLAY_TINT sets its
                        // color in the same slot with 1 as the second argument.
                        EyeBrowSelection = Function.Call<int>(Hash.GET_RANDOM_INT_IN_RANGE, 0, 34);
                        EyeBrowColor = Function.Call<int>(Hash.GET_RANDOM_INT_IN_RANGE, 0, 29);
                        EyeBrowOpacity = Function.Call<float>(Hash.GET_RANDOM_FLOAT_IN_RANGE, 0f, 1f);
                        Function.Call(Hash.SET_PED_HEAD_OVERLAY, Game.Player.Character, 2, EyeBrowSelection, EyeBrowOpacity);
                        Function.Call(Hash.SET_PED_HEAD_OVERLAY_TINT, Game.Player.Character, 2, 1, EyeBrowColor, 0);
                        
                        FacialHairSelection = Function.Call<int>(Hash.GET_RANDOM_INT_IN_RANGE, 0, 29);
                        FacialHairColor = Function.Call<int>(Hash.GET_RANDOM_INT_IN_RANGE, 0, 29);
                        FacialHairOpacity = Function.Call<float>(Hash.GET_RANDOM_FLOAT_IN_RANGE, 0f, 1f);
                        Function.Call(Hash.SET_PED_HEAD_OVERLAY_TINT, Game.Player.Character, 1, 1, FacialHairColor, 0);

                        SkinBlemishesSelection = Function.Call<int>(Hash.GET_RANDOM_INT_IN_RANGE, 0, 24);
                        SkinBlemishesOpacity = Function.Call<float>(Hash.GET_RANDOM_FLOAT_IN_RANGE, 0f, 1f);
                        Function.Call(Hash.SET_PED_HEAD_OVERLAY, Game.Player.Character, 0, SkinBlemishesSelection, SkinBlemishesOpacity);

                        SkinAgingSelection = Function.Call<int>(Hash.GET_RANDOM_INT_IN_RANGE, 0, 14);
                        SkinAgingOpacity = Function.Call<float>(Hash.GET_RANDOM_FLOAT_IN_RANGE, 0f, 1f);
                        Function.Call(Hash.SET_PED_HEAD_OVERLAY, Game.Player.Character, 3, SkinAgingSelection, SkinAgingOpacity);

                        SkinCompSelection = Function.Call<int>(Hash.GET_RANDOM_INT_IN_RANGE, 0, 12);
                        SkinCompOpacity = Function.Call<float>(Hash.GET_RANDOM_FLOAT_IN_RANGE, 0f, 1f);
                        Function.Call(Hash.SET_PED_HEAD_OVERLAY, Game.Player.Character, 6, SkinCompSelection, SkinCompOpacity);

                        MoleFrecklesSelection = Function.Call<int>(Hash.GET_RANDOM_INT_IN_RANGE, 0, 18);
                        MoleFrecklesOpacity = Function.Call<float>(Hash.GET_RANDOM_FLOAT_IN_RANGE, 0f, 1f);
                        Function.Call(Hash.SET_PED_HEAD_OVERLAY, Game.Player.Character, 9, MoleFrecklesSelection, MoleFrecklesOpacity);

                        SkinDamageSelection = Function.Call<int>(Hash.GET_RANDOM_INT_IN_RANGE, 0, 12);
                        SkinDamageOpacity = Function.Call<float>(Hash.GET_RANDOM_FLOAT_IN_RANGE, 0, 1f);
                        Function.Call(Hash.SET_PED_HEAD_OVERLAY, Game.Player.Character, 7, SkinDamageSelection, SkinDamageOpacity);
                        
                        EyeMakeupSelection = Function.Call<int>(Hash.GET_RANDOM_INT_IN_RANGE, 0, 17);
                        EyeMakeupOpacity = Function.Call<float>(Hash.GET_RANDOM_FLOAT_IN_RANGE, 0f, 1f);
                        Function.Call(Hash.SET_PED_HEAD_OVERLAY, Game.Player.Character, 4, EyeMakeupSelection, EyeMakeupOpacity);
                        
                        // For lipstick, the tint call uses 2 as its second argument instead of 1,
                        // and the tint is set before the overlay. The lipstick row below uses the
                        // same pair of calls.
                        LipstickSelection = Function.Call<int>(Hash.GET_RANDOM_INT_IN_RANGE, 0, 10);
                        LipstickColor = Function.Call<int>(Hash.GET_RANDOM_INT_IN_RANGE, 0, 30);
                        LipstickOpacity = Function.Call<float>(Hash.GET_RANDOM_FLOAT_IN_RANGE, 0f, 1f);
                        Function.Call(Hash.SET_PED_HEAD_OVERLAY_TINT, Game.Player.Character, 8, 2, LipstickColor, 0);
                        Function.Call(Hash.SET_PED_HEAD_OVERLAY, Game.Player.Character, 8, LipstickSelection, LipstickOpacity);
                                                
                        // After all the fields have changed, the appearance preview is refreshed
                        // once and the color panel marker is moved back to entry 0.
                        UpdateAppearancePreview(FacePreviews, true);
                        SetColorPanelIndex(7, 0);
                    }

                    switch (CurrentSelection)
                    {
                        default:
                            break;
                        // Hair row. The color panel is visible only while a style other than 0 is
                        // chosen. On the first frame of a visit with a style set, the panel is
                        // initialized and moved to the stored HairColor, and hairColorUpdate then
                        // prevents this from repeating until the row is left.
                        case 0:

                            if (HairSelection == 0)
                            {
                                ShowColorPanel(7, false);
                            }
                            else
                            { ShowColorPanel(7, true); }

                            if (hairColorUpdate == 0 && HairSelection > 0)
                            {
                                InitColorPanel(FacePreviews, false, true);
                                SetColorPanelIndex(7, HairColor);
                                hairColorUpdate = 1;
                            }
                            // The panel is refreshed every frame with the hair color and 28 as the
                            // last argument. This matches the HairColor clamp below, so the marker
                            // and the ped's tint cover the same 0 to 28 range.
                            UpdateAppearancePanel(FacePreviews, true, false, 0f, HairColor, 28);

                            // Styles run from 0 to 21. Changing the style refreshes the preview
                            // and resets both HairColor and the panel marker to 0, so each new
                            // style starts at the first color.
                            if (Game.IsControlJustPressed(GTA.Control.FrontendRight) && HairSelection < 21)
                            {
                                HairSelection++;
                                UpdateAppearancePreview(FacePreviews, true);
                                HairColor = 0;
                                SetColorPanelIndex(7, 0);
                            }
                            if (Game.IsControlJustPressed(GTA.Control.FrontendLeft) && HairSelection > 0)
                            {
                                HairSelection--;
                                UpdateAppearancePreview(FacePreviews, true);
                                HairColor = 0;
                                SetColorPanelIndex(7, 0);
                            }
                            // Style 0 leaves the row here, so color input is ignored while no hair
                            // style is chosen.
                            if (HairSelection == 0)
                            { break; }
                            // ScriptedFlyZDown raises the color and ScriptedFlyZUp lowers it,
                            // within 0 to 28. Each step is applied to the ped with
                            // SET_PED_HAIR_TINT and moves the panel marker to match; for example,
                            // 27 goes to 28 and then stops.
                            if (Game.IsControlJustPressed(GTA.Control.ScriptedFlyZDown) && HairColor < 28)
                            {
                                HairColor++;
                                Function.Call(Hash.SET_PED_HAIR_TINT, Game.Player.Character, HairColor, 0);
                                SetColorPanelIndex(7, HairColor);
                            }
                            if (Game.IsControlJustPressed(GTA.Control.ScriptedFlyZUp) && HairColor > 0)
                            {
                                HairColor--;
                                Function.Call(Hash.SET_PED_HAIR_TINT, Game.Player.Character, HairColor, 0);
                                SetColorPanelIndex(7, HairColor);
                            }
                            break;
                        // The eyebrow row follows the hair pattern, with styles 0 to 33 on overlay
                        // slot 2, and adds an opacity control. Each style step refreshes the
                        // preview and moves the color panel marker to 0.
                        case 1:

                            if (EyeBrowSelection == 0)
                            {
                                ShowColorPanel(7, false);
                            }
                            else
                            { ShowColorPanel(7, true); }

                            if (eyebrowColorUpdate == 0 && EyeBrowSelection > 0)
                            {
                                InitColorPanel(FacePreviews, false, true);
                                SetColorPanelIndex(7, EyeBrowColor);
                                eyebrowColorUpdate = 1;
                            }
                            UpdateAppearancePanel(FacePreviews, true, true, EyeBrowOpacity, EyeBrowColor, 28);

                            if (Game.IsControlJustPressed(GTA.Control.FrontendRight) && EyeBrowSelection < 33)
                            {
                                EyeBrowSelection++;
                                UpdateAppearancePreview(FacePreviews, true);
                                SetColorPanelIndex(7, 0);
                            }
                            if (Game.IsControlJustPressed(GTA.Control.FrontendLeft) && EyeBrowSelection > 0)
                            {
                                EyeBrowSelection--;
                                UpdateAppearancePreview(FacePreviews, true);
                                SetColorPanelIndex(7, 0);
                            }
                            if (EyeBrowSelection == 0)
                            { break; }
                            // Opacity changes while a button is held. With mouse and keyboard,
                            // Attack raises it and Aim lowers it by 1 per frame. With a gamepad,
                            // LookRightOnly and LookLeftOnly move it by 1.2 per frame. The same
                            // scheme is used by every row that has opacity.
                            switch (Game.LastInputMethod)
                            {
                                case InputMethod.MouseAndKeyboard:
                                    if (Game.IsControlJustPressed(GTA.Control.Attack))
                                    {
                                        // Each hold loop yields one frame with Wait(0) and ends
                                        // when the button is released or the bound (below 100 to
                                        // raise, above 0 to lower) fails. For example, holding
                                        // Attack for 30 frames from 40 reaches 70. Control does
                                        // not return while the loop runs, so no other menu input
                                        // is handled meanwhile.
                                        while (!Game.IsControlJustReleased(GTA.Control.Attack) && EyeBrowOpacity < 100f)
                                        {
                                            EyeBrowOpacity++;
                                            UpdateAppearancePanel(FacePreviews, true, true, EyeBrowOpacity, EyeBrowColor, 28);
                                            Function.Call(Hash.SET_PED_HEAD_OVERLAY, Game.Player.Character, 2, EyeBrowSelection, EyeBrowOpacity);
                                            Wait(0);
                                        }
                                    }
                                    if (Game.IsControlJustPressed(GTA.Control.Aim))
                                    {
                                        while (!Game.IsControlJustReleased(GTA.Control.Aim) && EyeBrowOpacity > 0)
                                        {
                                            EyeBrowOpacity--;
                                            UpdateAppearancePanel(FacePreviews, true, true, EyeBrowOpacity, EyeBrowColor, 28);
                                            Function.Call(Hash.SET_PED_HEAD_OVERLAY, Game.Player.Character, 2, EyeBrowSelection, EyeBrowOpacity);
                                            Wait(0);
                                        }
                                    }
                                    break;
                                case InputMethod.GamePad:
                                    // On a gamepad, each frame adds 1.2 and redraws both the panel
                                    // and the ped overlay. For example, 10 frames of holding raise
                                    // the opacity from 50 to 62.
                                    if (Game.IsControlJustPressed(GTA.Control.LookRightOnly))
                                    {
                                        while (!Game.IsControlJustReleased(GTA.Control.LookRightOnly) && EyeBrowOpacity < 100f)
                                        {
                                            EyeBrowOpacity = EyeBrowOpacity + 1.2f;
                                            UpdateAppearancePanel(FacePreviews, true, true, EyeBrowOpacity, EyeBrowColor, 28);
                                            Function.Call(Hash.SET_PED_HEAD_OVERLAY, Game.Player.Character, 2, EyeBrowSelection, EyeBrowOpacity);
                                            Wait(0);
                                        }
                                    }
                                    if (Game.IsControlJustPressed(GTA.Control.LookLeftOnly))
                                    {
                                        while (!Game.IsControlJustReleased(GTA.Control.LookLeftOnly) && EyeBrowOpacity > 0)
                                        {
                                            EyeBrowOpacity = EyeBrowOpacity - 1.2f;
                                            UpdateAppearancePanel(FacePreviews, true, true, EyeBrowOpacity, EyeBrowColor, 28);
                                            Function.Call(Hash.SET_PED_HEAD_OVERLAY, Game.Player.Character, 2, EyeBrowSelection, EyeBrowOpacity);
                                            Wait(0);
                                        }
                                    }
                                    break;
                            }
                            // Eyebrow color uses the same ScriptedFly buttons and the same 0 to 28
                            // clamp as hair. The tint goes to overlay slot 2 and the panel marker
                            // follows it.
                            if (Game.IsControlJustPressed(GTA.Control.ScriptedFlyZDown) && EyeBrowColor < 28)
                            {
                                EyeBrowColor++;
                                Function.Call(Hash.SET_PED_HEAD_OVERLAY_TINT, Game.Player.Character, 2, 1, EyeBrowColor, 0);
                                SetColorPanelIndex(7, EyeBrowColor);
                            }
                            if (Game.IsControlJustPressed(GTA.Control.ScriptedFlyZUp) && EyeBrowColor > 0)
                            {
                                EyeBrowColor--;
                                Function.Call(Hash.SET_PED_HEAD_OVERLAY_TINT, Game.Player.Character, 2, 1, EyeBrowColor, 0);
                                SetColorPanelIndex(7, EyeBrowColor);
                            }
                            break;
                        // Facial hair mirrors the eyebrow row on overlay slot 1, with styles 0 to
                        // 28, colors 0 to 28 and the same opacity loops. Unlike the hair and
                        // eyebrow rows, a style change here leaves the panel marker where it is.
                        case 2:
                            if (FacialHairSelection == 0)
                            {
                                ShowColorPanel(7, false);
                            }
                            else
                            { ShowColorPanel(7, true); }

                            if (facialhairColorUpdate == 0 && FacialHairSelection > 0)
                            {
                                InitColorPanel(FacePreviews, false, true);
                                SetColorPanelIndex(7, FacialHairColor);
                                facialhairColorUpdate = 1;
                            }
                            UpdateAppearancePanel(FacePreviews, true, true, FacialHairOpacity, FacialHairColor, 28);

                            if (Game.IsControlJustPressed(GTA.Control.FrontendRight) && FacialHairSelection < 28)
                            {
                                FacialHairSelection++;
                                UpdateAppearancePreview(FacePreviews, true);
                            }
                            if (Game.IsControlJustPressed(GTA.Control.FrontendLeft) && FacialHairSelection > 0)
                            {
                                FacialHairSelection--;
                                UpdateAppearancePreview(FacePreviews, true);

                            }
                            // As in the other rows, style 0 ends the row here, so neither opacity
                            // nor color can be changed while no facial hair is chosen.
                            if (FacialHairSelection == 0)
                            { break; }
                            switch (Game.LastInputMethod)
                            {
                                case InputMethod.MouseAndKeyboard:
                                    if (Game.IsControlJustPressed(GTA.Control.Attack))
                                    {
                                        while (!Game.IsControlJustReleased(GTA.Control.Attack) && FacialHairOpacity < 100f)
                                        {
                                            FacialHairOpacity++;
                                            UpdateAppearancePanel(FacePreviews, true, true, FacialHairOpacity, FacialHairColor, 28);
                                            Function.Call(Hash.SET_PED_HEAD_OVERLAY, Game.Player.Character, 1, FacialHairSelection, FacialHairOpacity);
                                            Wait(0);
                                        }
                                    }
                                    if (Game.IsControlJustPressed(GTA.Control.Aim))
                                    {
                                        while (!Game.IsControlJustReleased(GTA.Control.Aim) && FacialHairOpacity > 0)
                                        {
                                            FacialHairOpacity--;
                                            UpdateAppearancePanel(FacePreviews, true, true, FacialHairOpacity, FacialHairColor, 28);
                                            Function.Call(Hash.SET_PED_HEAD_OVERLAY, Game.Player.Character, 1, FacialHairSelection, FacialHairOpacity);
                                            Wait(0);
                                        }
                                    }
                                    break;
                                case InputMethod.GamePad:
                                    if (Game.IsControlJustPressed(GTA.Control.LookRightOnly))
                                    {
                                        while (!Game.IsControlJustReleased(GTA.Control.LookRightOnly) && FacialHairOpacity < 100f)
                                        {
                                            FacialHairOpacity += 1.2f;
                                            UpdateAppearancePanel(FacePreviews, true, true, FacialHairOpacity, FacialHairColor, 28);
                                            Function.Call(Hash.SET_PED_HEAD_OVERLAY, Game.Player.Character, 1, FacialHairSelection, FacialHairOpacity);
                                            Wait(0);
                                        }
                                    }
                                    if (Game.IsControlJustPressed(GTA.Control.LookLeftOnly))
                                    {
                                        while (!Game.IsControlJustReleased(GTA.Control.LookLeftOnly) && FacialHairOpacity > 0)
                                        {
                                            FacialHairOpacity -= 1.2f;
                                            UpdateAppearancePanel(FacePreviews, true, true, FacialHairOpacity, FacialHairColor, 28);
                                            Function.Call(Hash.SET_PED_HEAD_OVERLAY, Game.Player.Character, 1, FacialHairSelection, FacialHairOpacity);
                                            Wait(0);
                                        }
                                    }
                                    break;
                            }
                            // Color steps reapply the tint on slot 1 with the same second argument
                            // of 1 used for eyebrows, and move the panel marker in step.
                            if (Game.IsControlJustPressed(GTA.Control.ScriptedFlyZDown) && FacialHairColor < 28)
                            {
                                FacialHairColor++;
                                Function.Call(Hash.SET_PED_HEAD_OVERLAY_TINT, Game.Player.Character, 1, 1, FacialHairColor, 0);
                                SetColorPanelIndex(7, FacialHairColor);
                            }
                            if (Game.IsControlJustPressed(GTA.Control.ScriptedFlyZUp) && FacialHairColor > 0)
                            {
                                FacialHairColor--;
                                Function.Call(Hash.SET_PED_HEAD_OVERLAY_TINT, Game.Player.Character, 1, 1, FacialHairColor, 0);
                                SetColorPanelIndex(7, FacialHairColor);
                            }
                            break;
                        // Blemishes have opacity but no color. Outside the hold loops, the panel
                        // is refreshed with -1 for the color and the maximum; inside the loops, 0
                        // and 0 are passed instead. This row makes no ShowColorPanel call.
                        case 3:
                            UpdateAppearancePanel(FacePreviews, false, true, SkinBlemishesOpacity, -1, -1);

                            if (Game.IsControlJustPressed(GTA.Control.FrontendRight) && SkinBlemishesSelection < 23)
                            {
                                SkinBlemishesSelection++;
                                UpdateAppearancePreview(FacePreviews, true);
                            }
                            if (Game.IsControlJustPressed(GTA.Control.FrontendLeft) && SkinBlemishesSelection > 0)
                            {
                                SkinBlemishesSelection--;
                                UpdateAppearancePreview(FacePreviews, true);
                            }
                            // Styles run from 0 to 23. Style 0 ends the row before the hold loops,
                            // so opacity only changes while a blemish style is chosen.
                            if (SkinBlemishesSelection == 0)
                            { break; }
                            switch (Game.LastInputMethod)
                            {
                                case InputMethod.MouseAndKeyboard:
                                    if (Game.IsControlJustPressed(GTA.Control.Attack))
                                    {
                                        while (!Game.IsControlJustReleased(GTA.Control.Attack) && SkinBlemishesOpacity < 100f)
                                        {
                                            SkinBlemishesOpacity++;
                                            UpdateAppearancePanel(FacePreviews, true, true, SkinBlemishesOpacity, 0, 0);
                                            Function.Call(Hash.SET_PED_HEAD_OVERLAY, Game.Player.Character, 0, SkinBlemishesSelection, SkinBlemishesOpacity);
                                            Wait(0);
                                        }
                                    }
                                    if (Game.IsControlJustPressed(GTA.Control.Aim))
                                    {
                                        while (!Game.IsControlJustReleased(GTA.Control.Aim) && SkinBlemishesOpacity > 0)
                                        {
                                            SkinBlemishesOpacity--;
                                            UpdateAppearancePanel(FacePreviews, true, true, SkinBlemishesOpacity, 0, 0);
                                            Function.Call(Hash.SET_PED_HEAD_OVERLAY, Game.Player.Character, 0, SkinBlemishesSelection, SkinBlemishesOpacity);
                                            Wait(0);
                                        }
                                    }
                                    break;
                                case InputMethod.GamePad:
                                    if (Game.IsControlJustPressed(GTA.Control.LookRightOnly))
                                    {
                                        while (!Game.IsControlJustReleased(GTA.Control.LookRightOnly) && SkinBlemishesOpacity < 100f)
                                        {
                                            SkinBlemishesOpacity += 1.2f;
                                            UpdateAppearancePanel(FacePreviews, true, true, SkinBlemishesOpacity, 0, 0);
                                            Function.Call(Hash.SET_PED_HEAD_OVERLAY, Game.Player.Character, 0, SkinBlemishesSelection, SkinBlemishesOpacity);
                                            Wait(0);
                                        }
                                    }
                                    if (Game.IsControlJustPressed(GTA.Control.LookLeftOnly))
                                    {
                                        while (!Game.IsControlJustReleased(GTA.Control.LookLeftOnly) && SkinBlemishesOpacity > 0)
                                        {
                                            SkinBlemishesOpacity -= 1.2f;
                                            UpdateAppearancePanel(FacePreviews, true, true, SkinBlemishesOpacity, 0, 0);
                                            Function.Call(Hash.SET_PED_HEAD_OVERLAY, Game.Player.Character, 0, SkinBlemishesSelection, SkinBlemishesOpacity);
                                            Wait(0);
                                        }
                                    }
                                    break;

                            }
                            break;
                        // Aging, on overlay slot 3, hides the panel for style 0. For any other
                        // style, it shows the panel and refreshes it from the stored
                        // SkinAgingOpacity on every frame, before input is read.
                        case 4:
                            if (SkinAgingSelection == 0)
                            {
                                ShowColorPanel(7, false);
                            }
                            else
                            {
                                ShowColorPanel(7, true);
                                UpdateAppearancePanel(FacePreviews, false, true, SkinAgingOpacity, -1, -1);
                            }

                            // Styles run from 0 to 14. Each step refreshes the preview, but the
                            // opacity is left as it was, so a new style keeps the previous
                            // strength.
                            if (Game.IsControlJustPressed(GTA.Control.FrontendRight) && SkinAgingSelection < 14)
                            {
                                SkinAgingSelection++;
                                UpdateAppearancePreview(FacePreviews, true);
                            }
                            if (Game.IsControlJustPressed(GTA.Control.FrontendLeft) && SkinAgingSelection > 0)
                            {
                                SkinAgingSelection--;
                                UpdateAppearancePreview(FacePreviews, true);
                            }

                            if (SkinAgingSelection == 0)
                            { break; }

                            switch (Game.LastInputMethod)
                            {
                                case InputMethod.MouseAndKeyboard:
                                    if (Game.IsControlJustPressed(GTA.Control.Attack))
                                    {
                                        while (!Game.IsControlJustReleased(GTA.Control.Attack) && SkinAgingOpacity < 100f)
                                        {
                                            SkinAgingOpacity++;
                                            UpdateAppearancePanel(FacePreviews, true, true, SkinAgingOpacity, -1, -1);
                                            Function.Call(Hash.SET_PED_HEAD_OVERLAY, Game.Player.Character, 3, SkinAgingSelection, SkinAgingOpacity);
                                            Wait(0);
                                        }
                                    }
                                    if (Game.IsControlJustPressed(GTA.Control.Aim))
                                    {
                                        while (!Game.IsControlJustReleased(GTA.Control.Aim) && SkinAgingOpacity > 0)
                                        {
                                            SkinAgingOpacity--;
                                            UpdateAppearancePanel(FacePreviews, true, true, SkinAgingOpacity, -1, -1);
                                            Function.Call(Hash.SET_PED_HEAD_OVERLAY, Game.Player.Character, 3, SkinAgingSelection, SkinAgingOpacity);
                                            Wait(0);
                                        }
                                    }
                                    break;
                                case InputMethod.GamePad:
                                    if (Game.IsControlJustPressed(GTA.Control.LookRightOnly))
                                    {
                                        while (!Game.IsControlJustReleased(GTA.Control.LookRightOnly) && SkinAgingOpacity < 100f)
                                        {
                                            SkinAgingOpacity += 1.2f;
                                            UpdateAppearancePanel(FacePreviews, true, true, SkinAgingOpacity, -1, -1);
                                            Function.Call(Hash.SET_PED_HEAD_OVERLAY, Game.Player.Character, 3, SkinAgingSelection, SkinAgingOpacity);
                                            Wait(0);
                                        }
                                    }
                                    if (Game.IsControlJustPressed(GTA.Control.LookLeftOnly))
                                    {
                                        while (!Game.IsControlJustReleased(GTA.Control.LookLeftOnly) && SkinAgingOpacity > 0)
                                        {
                                            SkinAgingOpacity -= 1.2f;
                                            UpdateAppearancePanel(FacePreviews, true, true, SkinAgingOpacity, -1, -1);
                                            Function.Call(Hash.SET_PED_HEAD_OVERLAY, Game.Player.Character, 3, SkinAgingSelection, SkinAgingOpacity);
                                            Wait(0);
                                        }
                                    }
                                    break;
                            }
                            break;
                        // Complexion, on overlay slot 6, follows the aging row exactly. Styles run
                        // from 0 to 11, and the panel is shown and refreshed only while a style is
                        // chosen.
                        case 5:
                            if (SkinCompSelection == 0)
                            {
                                ShowColorPanel(7, false);
                            }
                            else
                            {
                                ShowColorPanel(7, true);
                                UpdateAppearancePanel(FacePreviews, false, true, SkinCompOpacity, -1, -1);
                            }
                            if (Game.IsControlJustPressed(GTA.Control.FrontendRight) && SkinCompSelection < 11)
                            {
                                SkinCompSelection++;
                                UpdateAppearancePreview(FacePreviews, true);
                            }
                            if (Game.IsControlJustPressed(GTA.Control.FrontendLeft) && SkinCompSelection > 0)
                            {
                                SkinCompSelection--;
                                UpdateAppearancePreview(FacePreviews, true);
                            }
                            if (SkinCompSelection == 0)
                            { break; }
                            switch (Game.LastInputMethod)
                            {
                                case InputMethod.MouseAndKeyboard:
                                    if (Game.IsControlJustPressed(GTA.Control.Attack))
                                    {
                                        while (!Game.IsControlJustReleased(GTA.Control.Attack) && SkinCompOpacity < 100f)
                                        {
                                            SkinCompOpacity++;
                                            UpdateAppearancePanel(FacePreviews, true, true, SkinCompOpacity, -1, -1);
                                            Function.Call(Hash.SET_PED_HEAD_OVERLAY, Game.Player.Character, 6, SkinCompSelection, SkinCompOpacity);
                                            Wait(0);
                                        }
                                    }
                                    if (Game.IsControlJustPressed(GTA.Control.Aim))
                                    {
                                        while (!Game.IsControlJustReleased(GTA.Control.Aim) && SkinCompOpacity > 0)
                                        {
                                            SkinCompOpacity--;
                                            UpdateAppearancePanel(FacePreviews, true, true, SkinCompOpacity, -1, -1);
                                            Function.Call(Hash.SET_PED_HEAD_OVERLAY, Game.Player.Character, 6, SkinCompSelection, SkinCompOpacity);
                                            Wait(0);
                                        }
                                    }
                                    break;
                                case InputMethod.GamePad:
                                    if (Game.IsControlJustPressed(GTA.Control.LookRightOnly))
                                    {
                                        while (!Game.IsControlJustReleased(GTA.Control.LookRightOnly) && SkinCompOpacity < 100f)
                                        {
                                            SkinCompOpacity += 1.2f;
                                            UpdateAppearancePanel(FacePreviews, true, true, SkinCompOpacity, -1, -1);
                                            Function.Call(Hash.SET_PED_HEAD_OVERLAY, Game.Player.Character, 6, SkinCompSelection, SkinCompOpacity);
                                            Wait(0);
                                        }
                                    }
                                    if (Game.IsControlJustPressed(GTA.Control.LookLeftOnly))
                                    {
                                        while (!Game.IsControlJustReleased(GTA.Control.LookLeftOnly) && SkinCompOpacity > 0)
                                        {
                                            SkinCompOpacity -= 1.2f;
                                            UpdateAppearancePanel(FacePreviews, true, true, SkinCompOpacity, -1, -1);
                                            Function.Call(Hash.SET_PED_HEAD_OVERLAY, Game.Player.Character, 6, SkinCompSelection, SkinCompOpacity);
                                            Wait(0);
                                        }
                                    }
                                    break;
                            }
                            break;
                        // Moles and freckles, on overlay slot 9, show or hide the panel by style.
                        // Unlike aging and complexion, the panel is only refreshed inside the hold
                        // loops, not on every frame.
                        case 6:
                            if (MoleFrecklesSelection == 0)
                            {
                                ShowColorPanel(7, false);
                            }
                            else
                            { ShowColorPanel(7, true); }

                            // Styles run from 0 to 17. Each style step refreshes the preview, and
                            // style 0 ends the row before the opacity loops.
                            if (Game.IsControlJustPressed(GTA.Control.FrontendRight) && MoleFrecklesSelection < 17)
                            {
                                MoleFrecklesSelection++;
                                UpdateAppearancePreview(FacePreviews, true);
                            }
                            if (Game.IsControlJustPressed(GTA.Control.FrontendLeft) && MoleFrecklesSelection > 0)
                            {
                                MoleFrecklesSelection--;
                                UpdateAppearancePreview(FacePreviews, true);
                            }

                            if (MoleFrecklesSelection == 0)
                            { break; }

                            switch (Game.LastInputMethod)
                            {
                                case InputMethod.MouseAndKeyboard:
                                    if (Game.IsControlJustPressed(GTA.Control.Attack))
                                    {
                                        while (!Game.IsControlJustReleased(GTA.Control.Attack) && MoleFrecklesOpacity < 100f)
                                        {
                                            MoleFrecklesOpacity++;
                                            UpdateAppearancePanel(FacePreviews, true, true, MoleFrecklesOpacity, -1, -1);
                                            Function.Call(Hash.SET_PED_HEAD_OVERLAY, Game.Player.Character, 9, MoleFrecklesSelection, MoleFrecklesOpacity);
                                            Wait(0);
                                        }
                                    }
                                    if (Game.IsControlJustPressed(GTA.Control.Aim))
                                    {
                                        while (!Game.IsControlJustReleased(GTA.Control.Aim) && MoleFrecklesOpacity > 0)
                                        {
                                            MoleFrecklesOpacity--;
                                            UpdateAppearancePanel(FacePreviews, true, true, MoleFrecklesOpacity, -1, -1);
                                            Function.Call(Hash.SET_PED_HEAD_OVERLAY, Game.Player.Character, 9, MoleFrecklesSelection, MoleFrecklesOpacity);
                                            Wait(0);
                                        }
                                    }
                                    break;
                                case InputMethod.GamePad:

                                    if (Game.IsControlJustPressed(GTA.Control.LookRightOnly))
                                    {
                                        while (!Game.IsControlJustReleased(GTA.Control.LookRightOnly) && MoleFrecklesOpacity < 100f)
                                        {
                                            MoleFrecklesOpacity += 1.2f;
                                            UpdateAppearancePanel(FacePreviews, true, true, MoleFrecklesOpacity, -1, -1);
                                            Function.Call(Hash.SET_PED_HEAD_OVERLAY, Game.Player.Character, 9, MoleFrecklesSelection, MoleFrecklesOpacity);
                                            Wait(0);
                                        }
                                    }
                                    if (Game.IsControlJustPressed(GTA.Control.LookLeftOnly))
                                    {
                                        while (!Game.IsControlJustReleased(GTA.Control.LookLeftOnly) && MoleFrecklesOpacity > 0)
                                        {
                                            MoleFrecklesOpacity -= 1.2f;
                                            UpdateAppearancePanel(FacePreviews, true, true, MoleFrecklesOpacity, -1, -1);
                                            Function.Call(Hash.SET_PED_HEAD_OVERLAY, Game.Player.Character, 9, MoleFrecklesSelection, MoleFrecklesOpacity);
                                            Wait(0);
                                        }
                                    }
                                    break;
                            }
                            break;
                        // Sun damage, on overlay slot 7, follows the moles pattern. Styles run
                        // from 0 to 11, and the panel is refreshed only while an opacity button is
                        // held.
                        case 7:
                            if (SkinDamageSelection == 0)
                            {
                                ShowColorPanel(7, false);
                            }
                            else
                            {
                                ShowColorPanel(7, true);
                            }
                            if (Game.IsControlJustPressed(GTA.Control.FrontendRight) && SkinDamageSelection < 11)
                            {
                                SkinDamageSelection++;
                                UpdateAppearancePreview(FacePreviews, true);
                            }
                            if (Game.IsControlJustPressed(GTA.Control.FrontendLeft) && SkinDamageSelection > 0)
                            {
                                SkinDamageSelection--;
                                UpdateAppearancePreview(FacePreviews, true);
                            }
                            if (SkinDamageSelection == 0)
                            { break; }
                            switch (Game.LastInputMethod)
                            {
                                case InputMethod.MouseAndKeyboard:
                                    if (Game.IsControlJustPressed(GTA.Control.Attack))
                                    {
                                        while (!Game.IsControlJustReleased(GTA.Control.Attack) && SkinDamageOpacity < 100f)
                                        {
                                            SkinDamageOpacity++;
                                            UpdateAppearancePanel(FacePreviews, true, true, SkinDamageOpacity, -1, -1);
                                            Function.Call(Hash.SET_PED_HEAD_OVERLAY, Game.Player.Character, 7, SkinDamageSelection, SkinDamageOpacity);
                                            Wait(0);
                                        }
                                    }
                                    if (Game.IsControlJustPressed(GTA.Control.Aim))
                                    {
                                        while (!Game.IsControlJustReleased(GTA.Control.Aim) && SkinDamageOpacity > 0)
                                        {
                                            SkinDamageOpacity--;
                                            UpdateAppearancePanel(FacePreviews, true, true, SkinDamageOpacity, -1, -1);
                                            Function.Call(Hash.SET_PED_HEAD_OVERLAY, Game.Player.Character, 7, SkinDamageSelection, SkinDamageOpacity);
                                            Wait(0);
                                        }
                                    }
                                    break;
                                case InputMethod.GamePad:

                                    if (Game.IsControlJustPressed(GTA.Control.LookRightOnly))
                                    {
                                        while (!Game.IsControlJustReleased(GTA.Control.LookRightOnly) && SkinDamageOpacity < 100f)
                                        {
                                            SkinDamageOpacity += 1.2f;
                                            UpdateAppearancePanel(FacePreviews, true, true, SkinDamageOpacity, -1, -1);
                                            Function.Call(Hash.SET_PED_HEAD_OVERLAY, Game.Player.Character, 7, SkinDamageSelection, SkinDamageOpacity);
                                            Wait(0);
                                        }
                                    }
                                    if (Game.IsControlJustPressed(GTA.Control.LookLeftOnly))
                                    {
                                        while (!Game.IsControlJustReleased(GTA.Control.LookLeftOnly) && SkinDamageOpacity > 0)
                                        {
                                            SkinDamageOpacity -= 1.2f;
                                            UpdateAppearancePanel(FacePreviews, true, true, SkinDamageOpacity, -1, -1);
                                            Function.Call(Hash.SET_PED_HEAD_OVERLAY, Game.Player.Character, 7, SkinDamageSelection, SkinDamageOpacity);
                                            Wait(0);
                                        }
                                    }
                                    break;
                            }
                            break;
                        // Eye color is a plain index from 0 to 31, with no opacity and no style 0
                        // cut-off. The panel is refreshed every frame with the index and 28 as the
                        // last argument. Unlike the other rows, no native is called here directly;
                        // each step only refreshes the appearance preview.
                        case 8:
                            UpdateAppearancePanel(FacePreviews, false, false, 0f, EyeColorSelection, 28);

                            if (Game.IsControlJustPressed(GTA.Control.FrontendRight) && EyeColorSelection < 31)
                            {
                                EyeColorSelection++;
                                UpdateAppearancePreview(FacePreviews, true);
                            }
                            if (Game.IsControlJustPressed(GTA.Control.FrontendLeft) && EyeColorSelection > 0)
                            {
                                EyeColorSelection--;
                                UpdateAppearancePreview(FacePreviews, true);
                            }
                            break;
                        // Eye makeup, on overlay slot 4, follows the aging pattern. Styles run
                        // from 0 to 16, and the panel is shown and refreshed every frame only
                        // while a style is chosen.
                        case 9:
                            if (EyeMakeupSelection == 0)
                            {
                                ShowColorPanel(7, false);
                            }
                            else
                            {
                                ShowColorPanel(7, true);
                                UpdateAppearancePanel(FacePreviews, false, true, EyeMakeupOpacity, -1, -1);
                            }
                            if (Game.IsControlJustPressed(GTA.Control.FrontendRight) && EyeMakeupSelection < 16)
                            {
                                EyeMakeupSelection++;
                                UpdateAppearancePreview(FacePreviews, true);
                            }
                            if (Game.IsControlJustPressed(GTA.Control.FrontendLeft) && EyeMakeupSelection > 0)
                            {
                                EyeMakeupSelection--;
                                UpdateAppearancePreview(FacePreviews, true);
                            }
                            if (EyeMakeupSelection == 0)
                            { break; }

                            switch (Game.LastInputMethod)
                            {
                                case InputMethod.MouseAndKeyboard:
                                    if (Game.IsControlJustPressed(GTA.Control.Attack))
                                    {
                                        while (!Game.IsControlJustReleased(GTA.Control.Attack) && EyeMakeupOpacity < 100f)
                                        {
                                            EyeMakeupOpacity++;
                                            UpdateAppearancePanel(FacePreviews, true, true, EyeMakeupOpacity, -1, -1);
                                            Function.Call(Hash.SET_PED_HEAD_OVERLAY, Game.Player.Character, 4, EyeMakeupSelection, EyeMakeupOpacity);
                                            Wait(0);
                                        }
                                    }
                                    if (Game.IsControlJustPressed(GTA.Control.Aim))
                                    {
                                        while (!Game.IsControlJustReleased(GTA.Control.Aim) && EyeMakeupOpacity > 0)
                                        {
                                            EyeMakeupOpacity--;
                                            UpdateAppearancePanel(FacePreviews, true, true, EyeMakeupOpacity, -1, -1);
                                            Function.Call(Hash.SET_PED_HEAD_OVERLAY, Game.Player.Character, 4, EyeMakeupSelection, EyeMakeupOpacity);
                                            Wait(0);
                                        }
                                    }
                                    break;
                                case InputMethod.GamePad:
                                    if (Game.IsControlJustPressed(GTA.Control.LookRightOnly))
                                    {
                                        while (!Game.IsControlJustReleased(GTA.Control.LookRightOnly) && EyeMakeupOpacity < 100f)
                                        {
                                            EyeMakeupOpacity += 1.2f;
                                            UpdateAppearancePanel(FacePreviews, true, true, EyeMakeupOpacity, -1, -1);
                                            Function.Call(Hash.SET_PED_HEAD_OVERLAY, Game.Player.Character, 4, EyeMakeupSelection, EyeMakeupOpacity);
                                            Wait(0);
                                        }
                                    }
                                    if (Game.IsControlJustPressed(GTA.Control.LookLeftOnly))
                                    {
                                        while (!Game.IsControlJustReleased(GTA.Control.LookLeftOnly) && EyeMakeupOpacity > 0)
                                        {
                                            EyeMakeupOpacity -= 1.2f;
                                            UpdateAppearancePanel(FacePreviews, true, true, EyeMakeupOpacity, -1, -1);
                                            Function.Call(Hash.SET_PED_HEAD_OVERLAY, Game.Player.Character, 4, EyeMakeupSelection, EyeMakeupOpacity);
                                            Wait(0);
                                        }
                                    }
                                    break;
                            }
                            break;
                        // Lipstick combines color and opacity on overlay slot 8, with colors 0 to
                        // 29. Its panel is shown only for styles above 0. It is refreshed on
                        // initialization, on each color step and inside the hold loops, rather
                        // than on every frame.
                        case 10:
                            if (LipstickSelection == 0)
                            {
                                ShowColorPanel(7, false);
                            }
                            else
                            {
                                ShowColorPanel(7, true);
                            }

                            // On the first frame of a visit with a style set, the panel is
                            // initialized with true as its first flag (the hair, eyebrow and
                            // facial hair rows pass false), moved to the stored color, and drawn
                            // with 29 as the last argument. lipstickColorUpdate then prevents a
                            // repeat until the row is left.
                            if (lipstickColorUpdate == 0 && LipstickSelection > 0)
                            {
                                InitColorPanel(FacePreviews, true, true);
                                SetColorPanelIndex(7, LipstickColor);
                                UpdateAppearancePanel(FacePreviews, true, true, LipstickOpacity, LipstickColor, 29);
                                lipstickColorUpdate = 1;
                            }
                            // Styles run from 0 to 9. Style 0 ends the row, so color and opacity
                            // input are ignored while no lipstick is chosen.
                            if (Game.IsControlJustPressed(GTA.Control.FrontendRight) && LipstickSelection < 9)
                            {
                                LipstickSelection++;
                                UpdateAppearancePreview(FacePreviews, true);
                            }
                            if (Game.IsControlJustPressed(GTA.Control.FrontendLeft) && LipstickSelection > 0)
                            {
                                LipstickSelection--;
                                UpdateAppearancePreview(FacePreviews, true);
                            }
                            if (LipstickSelection == 0)
                            { break; }

                            // Color steps reapply the tint with 2 as the second argument, matching
                            // the randomizer. They move the marker and redraw the panel with 29 as
                            // its top, so, for example, 28 goes to 29 and then stops.
                            if (Game.IsControlJustPressed(GTA.Control.ScriptedFlyZDown) && LipstickColor < 29)
                            {
                                LipstickColor++;
                                Function.Call(Hash.SET_PED_HEAD_OVERLAY_TINT, Game.Player.Character, 8, 2, LipstickColor, 0);
                                SetColorPanelIndex(7, LipstickColor);
                                UpdateAppearancePanel(FacePreviews, true, true, LipstickOpacity, LipstickColor, 29);
                            }
                            if (Game.IsControlJustPressed(GTA.Control.ScriptedFlyZUp) && LipstickColor > 0)
                            {
                                LipstickColor--;
                                Function.Call(Hash.SET_PED_HEAD_OVERLAY_TINT, Game.Player.Character, 8, 2, LipstickColor, 0);
                                SetColorPanelIndex(7, LipstickColor);
                                UpdateAppearancePanel(FacePreviews, true, true, LipstickOpacity, LipstickColor, 29);
                            }

                            // Opacity uses the same hold loops as the other rows, but the panel is
                            // redrawn with the current lipstick color and 29, so the color swatch
                            // stays visible while the strength changes.
                            switch (Game.LastInputMethod)
                            {
                                case InputMethod.MouseAndKeyboard:
                                    if (Game.IsControlJustPressed(GTA.Control.Attack))
                                    {
                                        while (!Game.IsControlJustReleased(GTA.Control.Attack) && LipstickOpacity < 100f)
                                        {
                                            LipstickOpacity++;
                                            UpdateAppearancePanel(FacePreviews, true, true, LipstickOpacity, LipstickColor, 29);
                                            Function.Call(Hash.SET_PED_HEAD_OVERLAY, Game.Player.Character, 8, LipstickSelection, LipstickOpacity);
                                            Wait(0);
                                        }
                                    }
                                    if (Game.IsControlJustPressed(GTA.Control.Aim))
                                    {
                                        while (!Game.IsControlJustReleased(GTA.Control.Aim) && LipstickOpacity > 0)
                                        {
                                            LipstickOpacity--;
                                            UpdateAppearancePanel(FacePreviews, true, true, LipstickOpacity, LipstickColor, 29);
                                            Function.Call(Hash.SET_PED_HEAD_OVERLAY, Game.Player.Character, 8, LipstickSelection, LipstickOpacity);
                                            Wait(0);
                                        }
                                    }
                                    break;
                                case InputMethod.GamePad:
                                    if (Game.IsControlJustPressed(GTA.Control.LookRightOnly))
                                    {
                                        while (!Game.IsControlJustReleased(GTA.Control.LookRightOnly) && LipstickOpacity < 100f)
                                        {
                                            LipstickOpacity += 1.2f;
                                            UpdateAppearancePanel(FacePreviews, true, true, LipstickOpacity, LipstickColor, 29);
                                            Function.Call(Hash.SET_PED_HEAD_OVERLAY, Game.Player.Character, 8, LipstickSelection, LipstickOpacity);
                                            Wait(0);
                                        }
                                    }
                                    if (Game.IsControlJustPressed(GTA.Control.LookLeftOnly))
                                    {
                                        while (!Game.IsControlJustReleased(GTA.Control.LookLeftOnly) && LipstickOpacity > 0)
                                        {
                                            LipstickOpacity -= 1.2f;
                                            UpdateAppearancePanel(FacePreviews, true, true, LipstickOpacity, LipstickColor, 29);
                                            Function.Call(Hash.SET_PED_HEAD_OVERLAY, Game.Player.Character, 8, LipstickSelection, LipstickOpacity);
                                            Wait(0);
                                        }
                                    }
                                    break;
                            }
                            break;
                    }
                    break;
                // The digital camera overlay is drawn on every frame while the photo is being
                // framed, including frames where neither Cancel nor Accept is pressed.
                case MenuIndex.SaveAndContinue:

                    DrawDigitalCameraScaleform();

                    // Cancel first disposes of the scaleform and zeroes its handle. It then zooms
                    // back out in the same way as the top-level Cancel branch: a fallback Cam3 is
                    // made if none exists, and a fresh wide Cam2 becomes the blend target.
                    if (Game.IsControlJustPressed(GTA.Control.FrontendCancel))
                    {
                        Scaleforms.DisposeScaleformMovie(DigitalCameraScaleform);
                        DigitalCameraScaleform = 0;
                        Function.Call(Hash.PLAY_SOUND, -1, "Zoom_Out", "MUGSHOT_CHARACTER_CREATION_SOUNDS", false, 0, true);
                        if (Cam3 == null)
                        {
                            Cam3 = World.CreateCamera(new Vector3(402.8625f, -1000.425f, -98.6f), new Vector3(1, 0, 1), 15);
                            World.RenderingCamera = Cam3;
                        }
                        Cam2 = World.CreateCamera(new Vector3(402.8625f, -1000.425f, -98.6f), new Vector3(-4, 0, 0), 40);
                        Cam3.InterpTo(Cam2, 500, CamFrameInterpolatorCurveType.SinAccelDecel, CamFrameInterpolatorCurveType.SinAccelDecel, EulerRotationOrder.YXZ);
                        World.RenderingCamera = Cam2;
                        // The dictionary is reloaded if needed before the idle Loop clip replaces
                        // the outro_loop the preview sequence left running. The wait is again one
                        // frame per request.
                        while (!Function.Call<bool>(Hash.HAS_ANIM_DICT_LOADED, customiseAnimDict))
                        {
                            Function.Call(Hash.REQUEST_ANIM_DICT, customiseAnimDict);
                            Wait(0);
                        }
                        Function.Call(Hash.TASK_PLAY_ANIM, Game.Player.Character, customiseAnimDict, "Loop", 8f, -4f, -1, 513, 0f, false, false, false);
                        // The main menu is built once here, with no timed wait. Cam3 is then
                        // deleted, and the state returns to Default on row 0, matching the end of
                        // the top-level Cancel branch.
                        createMainMenu();
                        Cam3?.Delete();
                        Cam3 = null;
                        CurrentSelection = 0;
                        MenuState = MenuIndex.Default;
                    }
                    // Accept takes the photo. The shutter closes over 250 ms, the rendered frame
                    // is frozen, the bordered photo is shown and the shutter reopens, and the
                    // frozen image is held for 5 seconds. A high-quality mugshot is then captured
                    // and saved.
                    if (Game.IsControlJustPressed(GTA.Control.FrontendAccept))
                    {
                        clearButtons();
                        Function.Call(Hash.PLAY_SOUND, -1, "Take_Picture", "MUGSHOT_CHARACTER_CREATION_SOUNDS", false, 0, true);
                        Function.Call(Hash.BEGIN_SCALEFORM_MOVIE_METHOD, DigitalCameraScaleform, "CLOSE_SHUTTER");
                        Function.Call(Hash.SCALEFORM_MOVIE_METHOD_ADD_PARAM_INT, 250);
                        Function.Call(Hash.END_SCALEFORM_MOVIE_METHOD);
                        // Each timed wait in this path keeps drawing the scaleform every frame.
                        // This way the shutter, frame and border animations stay on screen while
                        // Control is blocked.
                        int intTimer = Game.GameTime + 250;
                        while (Game.GameTime < intTimer)
                        {
                            DrawDigitalCameraScaleform();
                            Wait(0);
                        }
                        // TOGGLE_PAUSED_RENDERPHASES with false freezes the image on screen, so
                        // the photo frame and border below are shown over a still frame. The call
                        // with true further down resumes rendering.
                        Function.Call(Hash.TOGGLE_PAUSED_RENDERPHASES, false);
                        // The photo frame is hidden and the border shown. SHOW_PHOTO_BORDER
                        // receives its visibility flag followed by three floats and two ints, in
                        // that order.
                        Function.Call(Hash.BEGIN_SCALEFORM_MOVIE_METHOD, DigitalCameraScaleform, "SHOW_PHOTO_FRAME");
                        Function.Call(Hash.SCALEFORM_MOVIE_METHOD_ADD_PARAM_BOOL, false);
                        Function.Call(Hash.END_SCALEFORM_MOVIE_METHOD);
                        Function.Call(Hash.BEGIN_SCALEFORM_MOVIE_METHOD, DigitalCameraScaleform, "SHOW_PHOTO_BORDER");
                        Function.Call(Hash.SCALEFORM_MOVIE_METHOD_ADD_PARAM_BOOL, true);
                        Function.Call(Hash.SCALEFORM_MOVIE_METHOD_ADD_PARAM_FLOAT, -0.70F);
                        Function.Call(Hash.SCALEFORM_MOVIE_METHOD_ADD_PARAM_FLOAT, 0.5f);
                        Function.Call(Hash.SCALEFORM_MOVIE_METHOD_ADD_PARAM_FLOAT, 0.5f);
                        Function.Call(Hash.SCALEFORM_MOVIE_METHOD_ADD_PARAM_INT, 162);
                        Function.Call(Hash.SCALEFORM_MOVIE_METHOD_ADD_PARAM_INT, 120);
                        Function.Call(Hash.END_SCALEFORM_MOVIE_METHOD);

                        Function.Call(Hash.BEGIN_SCALEFORM_MOVIE_METHOD, DigitalCameraScaleform, "OPEN_SHUTTER");
                        Function.Call(Hash.SCALEFORM_MOVIE_METHOD_ADD_PARAM_INT, 250);
                        Function.Call(Hash.END_SCALEFORM_MOVIE_METHOD);
                        // The frozen, bordered image stays on screen for 5000 ms of game time
                        // before the capture starts.
                        intTimer = Game.GameTime + 5000;
                        while (Game.GameTime < intTimer)
                        {
                            DrawDigitalCameraScaleform();
                            Wait(0);
                        }
                        // The photo is started, marked as a mugshot and saved, in that order,
                        // while render phases are still paused.
                        Function.Call(Hash.BEGIN_TAKE_HIGH_QUALITY_PHOTO);
                        Function.Call(Hash.SET_TAKEN_PHOTO_IS_MUGSHOT, true);
                        Function.Call(Hash.SAVE_HIGH_QUALITY_PHOTO, 1);
                        // The screen fades out over 250 ms, with the overlay still drawn.
                        // Rendering resumes only after that wait, so the unfrozen scene comes back
                        // behind the fade.
                        Screen.FadeOut(250);
                        intTimer = Game.GameTime + 250;
                        while (Game.GameTime < intTimer)
                        {
                            DrawDigitalCameraScaleform();
                            Wait(0);
                        }
                        Function.Call(Hash.TOGGLE_PAUSED_RENDERPHASES, true);
                        // The HUD and radar are turned back on, and the choices are stored by
                        // saveData before Dispose is called. The player handling below still runs
                        // afterwards in this same call.
                        HudHandler.DisplayHUD = true;
                        HudHandler.DisplayRadar = true;
                        saveData();
                        Dispose();
                        
                        // Collision is re-enabled and the ped's tasks are cleared, which ends the
                        // looping clip. After one second, the ped is moved to a fixed street
                        // position with heading 94.
                        Game.Player.Character.IsCollisionEnabled = true;
                        Game.Player.Character.IsPainAudioEnabled = false;
                        Game.Player.Character.Task.ClearAll();
                        Wait(1000);
                        Game.Player.Character.Position = new Vector3(427.9473f, -981.4736f, 30.7101f);
                        Game.Player.Character.Heading = 94f;
                        // A relative heading and pitch of 0 put the gameplay camera straight
                        // behind the ped. The second one-second wait lets the new position settle
                        // before the 250 ms fade-in.
                        GameplayCamera.RelativeHeading = 0f;
                        GameplayCamera.RelativePitch = 0f;
                        Wait(1000);
                        Screen.FadeIn(250);

                    }
                    break;
            }
        }
    }
}
