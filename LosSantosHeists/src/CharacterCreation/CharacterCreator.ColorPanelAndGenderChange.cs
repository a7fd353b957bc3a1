/*
 * Builds the character creator's frontend menu and handles a gender switch. Most helpers send one
 * scaleform method to the frontend movie: begin the method, push parameters in a fixed order, then
 * end it. If the begin call returns false, nothing is sent. InitColorPanel uses these helpers on
 * column 7 to list tint colours, then shows the column and highlights its first row. GenderChange
 * rebuilds the player ped from the current GenderSelection and resets the shared appearance
 * fields, and clearButtons turns off the creator's instructional-button contexts.
 */
using LanviTec.Entity;
using LanviTec.GameWorld;
using GTA;
using GTA.Math;
using GTA.Native;
using System;

namespace LosSantosHeists.CharacterCreation
{
    public partial class CharacterCreator : Script
    {
        /// <summary>
        /// Fills column 7 with one RGB slot per tint, then shows the column, refreshes the
        /// appearance panel and highlights row 0. The isLipStick flag picks the makeup tint query
        /// over the hair tint query. The method is unsafe because red, green and blue are stack
        /// locals whose addresses go to the native, which writes the colour into them.
        /// </summary>
        private unsafe void InitColorPanel(PreviewData data, bool isLipStick, bool fillColours = true)
        {
            int attribute = this.GetAppearanceAttribute(data);
            int isOverlay = data.IsOverlay;
            int iVar2 = this.func_1541(data, attribute);
            int tint = 0;
            int slot = 0;
            int red = 0;
            int green = 0;
            int blue = 0;
            this.FillAppearanceOption(data, attribute);
            this.SetDataSlotEmpty(7);
            this.SetDataSlotEmpty(7);
            // All 28 tint indices are visited, and the slot index advances only when a
            // colour is written. When fillColours is false, no slots are filled, but the loop still
            // waits 28 frames.
            while (tint < 28)
            {
                if (fillColours && !isLipStick)
                {
                    // The native writes through the three pointers on each call, so each slot gets
                    // the colour of the current tint. With fillColours true, slot and tint stay
                    // equal: tint 0 goes to slot 0 and tint 27 to slot 27.
                    Function.Call(Hash.GET_PED_HAIR_TINT_COLOR, tint, (void*)&red, (void*)&green, (void*)&blue);
                    SetColorDataSlot(7, slot, red, green, blue);
                    ++slot;
                }
                else if (fillColours && isLipStick)
                {
                    Function.Call(Hash.GET_PED_MAKEUP_TINT_COLOR, tint, (void*)&red, (void*)&green, (void*)&blue);
                    SetColorDataSlot(7, slot, red, green, blue);
                    ++slot;
                }
                ++tint;
                // Yields one frame per tint, so a full pass takes 28 frames.
                Script.Wait(0);
            }
            // The column is displayed only after every slot is written, and the highlight is set
            // last so it lands on an existing row.
            this.DisplayColumn(7);
            this.UpdateAppearancePanel(data, true, true, -1f, 0, 0);
            this.SetColumnHighlight(7, 0);
        }

        /// <summary>
        /// Maps an appearance category to the matching creator-tint check. Categories 1 and 2 use
        /// the hair check, 5 uses blush and 8 uses lipstick. Any other category, for example 3,
        /// falls back to the hair check.
        /// </summary>
        private int IsCreatorTint(int category, int tint)
        {
            switch (category)
            {
                case 1:
                case 2:
                    return Function.Call<int>(GTA.Native.Hash.IS_PED_HAIR_TINT_FOR_CREATOR, tint);
                case 5:
                    return Function.Call<int>(GTA.Native.Hash.IS_PED_BLUSH_TINT_FOR_CREATOR, tint);
                case 8:
                    return Function.Call<int>(GTA.Native.Hash.IS_PED_LIPSTICK_TINT_FOR_CREATOR, tint);
            }
            return Function.Call<int>(GTA.Native.Hash.IS_PED_HAIR_TINT_FOR_CREATOR, tint);
        }

        /// <summary>
        /// Sends the title label, then a text command built from countLabel with up to two integer
        /// components, then the opacity and the flag. A value of -1 skips a number. For example,
        /// (3, 10) adds both numbers, while (-1, 10) adds only 10, which then becomes the first
        /// integer component.
        /// </summary>
        private void SetColumnTitleWithOpacity(int column, string title, string countLabel, float opacity, int firstNumber, int secondNumber, bool bParam6)
        {
            if (Function.Call<bool>(Hash.BEGIN_SCALEFORM_MOVIE_METHOD_ON_FRONTEND, "SET_COLUMN_TITLE"))
            {
                Function.Call(Hash.SCALEFORM_MOVIE_METHOD_ADD_PARAM_INT, column);
                this.AddScaleformLabel(title);
                Function.Call(Hash.BEGIN_TEXT_COMMAND_SCALEFORM_STRING, countLabel);
                if (firstNumber != -1)
                {
                    Function.Call(Hash.ADD_TEXT_COMPONENT_INTEGER, firstNumber);
                }
                if (secondNumber != -1)
                {
                    Function.Call(Hash.ADD_TEXT_COMPONENT_INTEGER, secondNumber);
                }
                Function.Call(Hash.END_TEXT_COMMAND_SCALEFORM_STRING);
                Function.Call(Hash.SCALEFORM_MOVIE_METHOD_ADD_PARAM_FLOAT, opacity);
                Function.Call(Hash.SCALEFORM_MOVIE_METHOD_ADD_PARAM_BOOL, bParam6);
                Function.Call(Hash.END_SCALEFORM_MOVIE_METHOD);
            }
        }

        /// <summary>
        /// Picks a field of data by attribute. 13 or 15 gives f_509, 12 gives f_508 and 0 to 4
        /// gives f_507. Any other attribute, such as 14, returns 1.
        /// </summary>
        private int func_1541(PreviewData data, int attribute)
        {
            switch (attribute)
            {
                case 13:
                case 15:
                    return data.f_509;
                case 12:
                    return data.f_508;
                case 0:
                case 1:
                case 2:
                case 3:
                case 4:
                    return data.f_507;
            }
            return 1;
        }

        /// <summary>
        /// Sends column, slot and the three colour channels as five ints, in that order.
        /// </summary>
        private void SetColorDataSlot(int column, int slot, int red, int green, int blue)
        {
            if (Function.Call<bool>(Hash.BEGIN_SCALEFORM_MOVIE_METHOD_ON_FRONTEND, "SET_DATA_SLOT"))
            {
                Function.Call(Hash.SCALEFORM_MOVIE_METHOD_ADD_PARAM_INT, column);
                Function.Call(Hash.SCALEFORM_MOVIE_METHOD_ADD_PARAM_INT, slot);
                Function.Call(Hash.SCALEFORM_MOVIE_METHOD_ADD_PARAM_INT, red);
                Function.Call(Hash.SCALEFORM_MOVIE_METHOD_ADD_PARAM_INT, green);
                Function.Call(Hash.SCALEFORM_MOVIE_METHOD_ADD_PARAM_INT, blue);
                Function.Call(Hash.END_SCALEFORM_MOVIE_METHOD);
            }
        }

        /// <summary>
        /// Uses the same five-int layout as SetColorDataSlot but calls UPDATE_DATA_SLOT.
        /// </summary>
        private void updateDataSlot(int iParam0, int iParam1, int iParam2, int iParam3, int iParam4)
        {
            if (Function.Call<bool>(Hash.BEGIN_SCALEFORM_MOVIE_METHOD_ON_FRONTEND, "UPDATE_DATA_SLOT"))
            {
                Function.Call(Hash.SCALEFORM_MOVIE_METHOD_ADD_PARAM_INT, iParam0);
                Function.Call(Hash.SCALEFORM_MOVIE_METHOD_ADD_PARAM_INT, iParam1);
                Function.Call(Hash.SCALEFORM_MOVIE_METHOD_ADD_PARAM_INT, iParam2);
                Function.Call(Hash.SCALEFORM_MOVIE_METHOD_ADD_PARAM_INT, iParam3);
                Function.Call(Hash.SCALEFORM_MOVIE_METHOD_ADD_PARAM_INT, iParam4);
                Function.Call(Hash.END_SCALEFORM_MOVIE_METHOD);
            }
        }

        /// <summary>
        /// Only the Z component of the creator rotation is nonzero, at -40.
        /// </summary>
        private Vector3 GetCreatorRotation() => new Vector3(0f, 0f, -40f);

        private Vector3 GetCreatorPosition() => new Vector3(404.834f, -997.838f, -98.841f);

        /// <summary>
        /// InitColorPanel passes index 0 here to select the first colour row.
        /// </summary>
        private void SetColumnHighlight(int column, int index)
        {
            if (Function.Call<bool>(Hash.BEGIN_SCALEFORM_MOVIE_METHOD_ON_FRONTEND, "SET_COLUMN_HIGHLIGHT"))
            {
                Function.Call(Hash.SCALEFORM_MOVIE_METHOD_ADD_PARAM_INT, column);
                Function.Call(Hash.SCALEFORM_MOVIE_METHOD_ADD_PARAM_INT, index);
                Function.Call(Hash.END_SCALEFORM_MOVIE_METHOD);
            }
        }

        private void SetColumnHighlight(int column, int index, int bParam2)
        {
            if (Function.Call<bool>(Hash.BEGIN_SCALEFORM_MOVIE_METHOD_ON_FRONTEND, "SET_COLUMN_HIGHLIGHT"))
            {
                Function.Call(Hash.SCALEFORM_MOVIE_METHOD_ADD_PARAM_INT, column);
                Function.Call(Hash.SCALEFORM_MOVIE_METHOD_ADD_PARAM_INT, index);
                // This form of SET_COLUMN_HIGHLIGHT sends two extra booleans, and the first is
                // always false. The two-argument SetColumnHighlight sends only the column and the index.
                Function.Call(Hash.SCALEFORM_MOVIE_METHOD_ADD_PARAM_BOOL, false);
                Function.Call(Hash.SCALEFORM_MOVIE_METHOD_ADD_PARAM_BOOL, bParam2);
                Function.Call(Hash.END_SCALEFORM_MOVIE_METHOD);
            }
        }

        private int GetAppearanceAttribute(PreviewData data) => data.AppearanceAttribute;

        /// <summary>
        /// Applies four depth-of-field overrides to one camera handle. A null camera throws
        /// NullReferenceException at the first call, because camera.Handle is read.
        /// </summary>
        private void SetCamDepthOfField(Camera camera, float focusDistance, float focusBlend, float fNumber, float nearBlend)
        {
            Function.Call(Hash.SET_CAM_DOF_OVERRIDDEN_FOCUS_DISTANCE, camera.Handle, focusDistance);
            Function.Call(Hash.SET_CAM_DOF_OVERRIDDEN_FOCUS_DISTANCE_BLEND_LEVEL, camera.Handle, focusBlend);
            Function.Call(Hash.SET_CAM_DOF_FNUMBER_OF_LENS, camera.Handle, fNumber);
            Function.Call(Hash.SET_CAM_DOF_MAX_NEAR_IN_FOCUS_DISTANCE_BLEND_LEVEL, camera.Handle, nearBlend);
        }

        /// <summary>
        /// Writes through ref, so the caller's variable gets the new values even if PreviewData is
        /// a value type. The value comes from iParam1 and MinValue from iParam4.
        /// </summary>
        private void func_3888(ref PreviewData data, int iParam1, string sParam2, bool bParam3, int iParam4)
        {
            data.DefaultValue = 0;
            // Both ColorType and HasOpacity take the same flag, stored as 0 or 1. The string argument is not
            // stored.
            data.value = iParam1;
            data.ColorType = Convert.ToInt32(bParam3);
            data.HasOpacity = Convert.ToInt32(bParam3);
            // DefaultOpacity starts at -1 and DefaultValue at 0 for every new entry.
            data.DefaultOpacity = -1f;
            data.MinValue = iParam4;
        }

        private unsafe void GenderChange()
        {
            string[] genderLabels = new string[2] { "FACE_MALE", "FACE_FEMALE" };
            // The menu row shows the label at index GenderSelection.
            SetMenuRow(0, 0, 0, 0, "FACE_SEX", genderLabels[GenderSelection], 0, 4, 1, -1, -1, 0, 0);
            PedHash pedHash = PedHash.FreemodeMale01;
            // The gender is read back from the label array, so GenderSelection must already be 0
            // or 1 here. Any other value throws IndexOutOfRange in the SetMenuRow call above.
            if (genderLabels[GenderSelection] == "FACE_FEMALE")
            {
                pedHash = PedHash.FreemodeFemale01;
                GenderSelection = 1;
                customiseAnimDict = "mp_character_creation@customise@female_a";
            }
            else
            {
                customiseAnimDict = "mp_character_creation@customise@male_a";
            }
            // Hair and eyebrow values are set to zero on every gender switch, before the model
            // swap.
            HairColor = 0;
            HairSelection = 0;
            EyeBrowSelection = 0;
            EyeBrowColor = 0;
            EyeBrowOpacity = 0;
            // Any failure in RequestModel or ChangeModel becomes an exception with only the fixed
            // message, with no inner exception attached.
            try
            {
                Game.Player.ChangeModel(EntityBase.RequestModel(pedHash));
            }
            catch
            {
                throw new Exception("ERROR: Unable to change ped's model");
            }
            // Game.Player.Character is read after ChangeModel, so the freeze, head blend,
            // components and board attachment below all apply to the new ped. The unfreeze is the
            // last step, so a throw from the animation timeout leaves the ped frozen.
            Game.Player.Character.IsPositionFrozen = true;
            Mom = 0;
            Dad = 0;
            Resemblance = 50;
            SkinTone = 50;
            // Mom and Dad serve as both the shape and skin parents, and the third parents are 0.
            Function.Call(Hash.SET_PED_HEAD_BLEND_DATA, Game.Player.Character, Mom, Dad, 0, Mom, Dad, 0, Resemblance / 100, SkinTone / 100, 0.0f, false);
            // Only the male model gets its default component variation before the explicit
            // components are set.
            if (GenderSelection == 0)
            {
                Function.Call(Hash.SET_PED_DEFAULT_COMPONENT_VARIATION, Game.Player.Character);
            }
            if (GenderSelection == 0)
            {
                // Each gender sets components 3 to 11 to a fixed drawable and texture with palette
                // 0. For example, the male sets component 4 to drawable 15, texture 9.
                Function.Call(Hash.SET_PED_COMPONENT_VARIATION, Game.Player.Character, 3, 0, 0, 0);
                Function.Call(Hash.SET_PED_COMPONENT_VARIATION, Game.Player.Character, 4, 15, 9, 0);
                Function.Call(Hash.SET_PED_COMPONENT_VARIATION, Game.Player.Character, 5, 0, 0, 0);
                Function.Call(Hash.SET_PED_COMPONENT_VARIATION, Game.Player.Character, 6, 12, 12, 0);
                Function.Call(Hash.SET_PED_COMPONENT_VARIATION, Game.Player.Character, 7, 17, 0, 0);
                Function.Call(Hash.SET_PED_COMPONENT_VARIATION, Game.Player.Character, 8, 2, 0, 0);
                Function.Call(Hash.SET_PED_COMPONENT_VARIATION, Game.Player.Character, 9, 0, 0, 0);
                Function.Call(Hash.SET_PED_COMPONENT_VARIATION, Game.Player.Character, 10, 0, 0, 0);
                Function.Call(Hash.SET_PED_COMPONENT_VARIATION, Game.Player.Character, 11, 0, 2, 0);
            }
            else if (GenderSelection == 1)
            {
                Function.Call(Hash.SET_PED_COMPONENT_VARIATION, Game.Player.Character, 3, 4, 0, 0);
                Function.Call(Hash.SET_PED_COMPONENT_VARIATION, Game.Player.Character, 4, 3, 8, 0);
                Function.Call(Hash.SET_PED_COMPONENT_VARIATION, Game.Player.Character, 5, 0, 0, 0);
                Function.Call(Hash.SET_PED_COMPONENT_VARIATION, Game.Player.Character, 6, 4, 2, 0);
                Function.Call(Hash.SET_PED_COMPONENT_VARIATION, Game.Player.Character, 7, 1, 0, 0);
                Function.Call(Hash.SET_PED_COMPONENT_VARIATION, Game.Player.Character, 8, 3, 0, 0);
                Function.Call(Hash.SET_PED_COMPONENT_VARIATION, Game.Player.Character, 9, 0, 0, 0);
                Function.Call(Hash.SET_PED_COMPONENT_VARIATION, Game.Player.Character, 10, 0, 0, 0);
                Function.Call(Hash.SET_PED_COMPONENT_VARIATION, Game.Player.Character, 11, 32, 0, 0);
            }
            // MugshotBoard is attached again to the new ped with zero offset and rotation. The
            // bone index is looked up on that ped because the model has just changed.
            Function.Call(Hash.ATTACH_ENTITY_TO_ENTITY, MugshotBoard, Game.Player.Character, Function.Call<int>(Hash.GET_PED_BONE_INDEX, Game.Player.Character, 28422), 0f, 0.0f, 0.0f, 0.0f, 0.0f, 0.0f, false, false, false, false, 2, true, 0);
            Function.Call(Hash.REQUEST_ANIM_DICT, customiseAnimDict);
            // The deadline is 10000 ms after the current game time. For example, starting at
            // 50000, the loop throws once GameTime goes past 60000. Wait(0) lets a frame pass
            // between checks so the dictionary can load.
            int animTimeout = Game.GameTime + 10000;
            while (!Function.Call<bool>(Hash.HAS_ANIM_DICT_LOADED, customiseAnimDict))
            {
                if (Game.GameTime > animTimeout)
                {
                    throw new Exception("ERROR: Timed out while loading the following animation: " + customiseAnimDict);
                }
                GTA.Script.Wait(0);
            }
            // Builds a one-step sequence that plays the dictionary's Loop clip, using ped 0 as the
            // sequence's own target. The sequence is closed before TASK_PERFORM_SEQUENCE gives it
            // to the player ped, and it is cleared afterwards, which releases only the local
            // sequence id.
            int sequence = 0;
            Function.Call(Hash.OPEN_SEQUENCE_TASK, (void*)&sequence);
            Function.Call(Hash.TASK_PLAY_ANIM, 0, customiseAnimDict, "Loop", 8.0f, -4f, -1, 513, 0.0f, false, false, false);
            Function.Call(Hash.CLOSE_SEQUENCE_TASK, sequence);
            Function.Call(Hash.TASK_PERFORM_SEQUENCE, Game.Player.Character, sequence);
            Function.Call(Hash.CLEAR_SEQUENCE_TASK, (void*)&sequence);
            Game.Player.Character.IsPositionFrozen = false;
        }

        /// <summary>
        /// Deactivates each creator context by the joaat hash of its name, plus one given as a raw
        /// number. The instructional buttons are redrawn last, after all contexts are off.
        /// </summary>
        private void clearButtons()
        {
            Function.Call(Hash.PAUSE_MENU_DEACTIVATE_CONTEXT, CoreWorld.joaat("CC_BACK"));
            Function.Call(Hash.PAUSE_MENU_DEACTIVATE_CONTEXT, CoreWorld.joaat("CC_QUIT"));
            Function.Call(Hash.PAUSE_MENU_DEACTIVATE_CONTEXT, CoreWorld.joaat("CC_SELECT"));
            Function.Call(Hash.PAUSE_MENU_DEACTIVATE_CONTEXT, CoreWorld.joaat("CC_SELECT_NEW"));
            Function.Call(Hash.PAUSE_MENU_DEACTIVATE_CONTEXT, CoreWorld.joaat("CC_RETRY"));
            Function.Call(Hash.PAUSE_MENU_DEACTIVATE_CONTEXT, CoreWorld.joaat("CC_RANDOM"));
            Function.Call(Hash.PAUSE_MENU_DEACTIVATE_CONTEXT, CoreWorld.joaat("CC_RANDOM_FEATURE"));
            Function.Call(Hash.PAUSE_MENU_DEACTIVATE_CONTEXT, CoreWorld.joaat("CC_TUNE"));
            Function.Call(Hash.PAUSE_MENU_DEACTIVATE_CONTEXT, CoreWorld.joaat("CC_TUNE_MOUSE"));
            Function.Call(Hash.PAUSE_MENU_DEACTIVATE_CONTEXT, CoreWorld.joaat("CC_DELETE"));
            Function.Call(Hash.PAUSE_MENU_DEACTIVATE_CONTEXT, CoreWorld.joaat("CC_EDITNAME"));
            Function.Call(Hash.PAUSE_MENU_DEACTIVATE_CONTEXT, CoreWorld.joaat("CC_RETURNSP"));
            Function.Call(Hash.PAUSE_MENU_DEACTIVATE_CONTEXT, CoreWorld.joaat("CC_NAV"));
            Function.Call(Hash.PAUSE_MENU_DEACTIVATE_CONTEXT, CoreWorld.joaat("CC_NAV_KEYBOARD"));
            Function.Call(Hash.PAUSE_MENU_DEACTIVATE_CONTEXT, CoreWorld.joaat("CC_CLEARSTATS"));
            Function.Call(Hash.PAUSE_MENU_DEACTIVATE_CONTEXT, CoreWorld.joaat("CC_TURN_HEAD"));
            Function.Call(Hash.PAUSE_MENU_DEACTIVATE_CONTEXT, CoreWorld.joaat("CC_TURN_HEAD_MOUSE"));
            Function.Call(Hash.PAUSE_MENU_DEACTIVATE_CONTEXT, CoreWorld.joaat("CC_YES"));
            Function.Call(Hash.PAUSE_MENU_DEACTIVATE_CONTEXT, CoreWorld.joaat("CC_NO"));
            Function.Call(Hash.PAUSE_MENU_DEACTIVATE_CONTEXT, CoreWorld.joaat("CC_PHOTO"));
            Function.Call(Hash.PAUSE_MENU_DEACTIVATE_CONTEXT, CoreWorld.joaat("CC_TURN_RIGHT"));
            Function.Call(Hash.PAUSE_MENU_DEACTIVATE_CONTEXT, CoreWorld.joaat("CC_TURN_LEFT"));
            Function.Call(Hash.PAUSE_MENU_DEACTIVATE_CONTEXT, CoreWorld.joaat("CC_CHANGE_COLOUR"));
            Function.Call(Hash.PAUSE_MENU_DEACTIVATE_CONTEXT, CoreWorld.joaat("CC_CHANGE_OPACITY"));
            Function.Call(Hash.PAUSE_MENU_DEACTIVATE_CONTEXT, CoreWorld.joaat("CC_CHANGE_OPACITY_MOUSE"));
            Function.Call(Hash.PAUSE_MENU_DEACTIVATE_CONTEXT, CoreWorld.joaat("CC_RANDOM_APPEARANCE"));
            Function.Call(Hash.PAUSE_MENU_DEACTIVATE_CONTEXT, CoreWorld.joaat("CC_RETURN"));
            Function.Call(Hash.PAUSE_MENU_DEACTIVATE_CONTEXT, 2095583939);
            Function.Call(Hash.PAUSE_MENU_REDRAW_INSTRUCTIONAL_BUTTONS, 0);
        }
    }
}
