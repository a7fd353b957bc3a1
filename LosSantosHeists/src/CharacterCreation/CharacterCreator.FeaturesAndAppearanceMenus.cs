/*
 * Applies the character's face-feature and appearance selections to the player ped and mirrors
 * them in the frontend menu columns. UpdateFeaturePreview turns a preset or stored custom value
 * into slider values and micro-morph calls, and writes the matching rows and grid slot.
 * UpdateAppearancePreview maps each selection to a head-overlay index and label, and sets hair,
 * tints and eye colour. Both methods read and write the creator's shared selection, value and
 * FeaturesType fields. They also follow one order: clear slots on a full rebuild, write rows,
 * apply to the ped, then display and focus the column. InitColumnScroll and SetFeatureGridSlot
 * wrap single Scaleform begin, push and end sequences that those methods reuse.
 */
using GTA;
using GTA.Math;
using GTA.Native;
using GTA.UI;
using System;

namespace LosSantosHeists.CharacterCreation
{
    public partial class CharacterCreator : GTA.Script
    {
        /// <summary>
        /// Applies one face-feature preset and rebuilds the feature menu. index picks the feature
        /// (0 brow through 10 chin shape) and type picks the preset: 0 standard, 1 and 2 fixed
        /// presets, 3 custom. With update false the columns are cleared and rebuilt; with update
        /// true the existing slots are updated in place.
        /// </summary>
        void UpdateFeaturePreview(PreviewData data, int index, int type, bool update, bool updateSelection = true)
        {

            // The list column's number comes from GetMenuColumn, while the grid column is the
            // literal 3 in every call below.
            int column = GetMenuColumn(2);
            if (!(update))
            {
                // Slots are emptied only on a full rebuild; on an update the existing slots stay
                // and are overwritten in place.
                SetDataSlotEmpty(column);
                SetDataSlotEmpty(3);
            }
            // SetMenuRow takes this flag as an int, so the bool is turned into 1 or 0 here.
            int updateFlag = 0;
            if (update)
            {
                updateFlag = 1;
            }   
            // Each array maps a selection index to the value label of one row. p11 alone has a
            // fourth entry at index 3, matching the custom type, so BrowSelection 3 shows
            // "FACE_F_P_CUST". A selection past the end of its array throws
            // IndexOutOfRangeException, so every selection field must stay below its array's
            // length.
            string[] p11 = { "FACE_F_P_ST", "FACE_F_P3_0", "FACE_F_P3_1", "FACE_F_P_CUST"};
            string[] p12 = { "FACE_F_P_ST", "FACE_F_SQUINT", "FACE_F_WIDE_E" }; // eyes
            string[] p13 = { "FACE_F_P_ST", "FACE_F_P0_0", "FACE_F_P0_1" };
            string[] p14 = { "FACE_F_P_ST", "FACE_F_P1_0", "FACE_F_P1_1" };
            string[] p15 = { "FACE_F_P_ST", "FACE_F_P2_0", "FACE_F_P2_1" };
            string[] p16 = { "FACE_F_P_ST", "FACE_F_P4_0", "FACE_F_P4_1" };
            string[] p17 = { "FACE_F_P_ST", "FACE_F_FAT", "FACE_F_THIN" };
            string[] p18 = { "FACE_F_P_ST", "FACE_F_P4_0", "FACE_F_P4_1" };
            string[] p19 = { "FACE_F_P_ST", "FACE_F_RND", "FACE_F_NAR_J", "FACE_F_SQ_J" };
            string[] p20 = { "FACE_F_P_ST", "FACE_F_P4_0", "FACE_F_P4_1" };
            string[] p21 = { "FACE_F_P_ST", "FACE_F_P4_0", "FACE_F_P4_1" };

            // updateFlag is 1 when updating, so these rows are sent as updates rather than fresh
            // entries.
            SetMenuRow(column, 0, 0, 0, "FACE_F_BROW", p11[BrowSelection], 0, 4, updateFlag, -1, -1, 0, 0);
            // Rows 0 to 10 follow the same order as the index cases in the switch below, so row n
            // shows the preset label for feature n.
            SetMenuRow(column, 1, 0, 0, "FACE_F_EYES", p12[EyeSelection], 0, 4, updateFlag, -1, -1, 0, 0);
            SetMenuRow(column, 2, 0, 0, "FACE_F_NOSE", p13[NoseSelection], 0, 4, updateFlag, -1, -1, 0, 0);
            SetMenuRow(column, 3, 0, 0, "FACE_F_NOSEP", p14[NoseProfileSelection], 0, 4, updateFlag, -1, -1, 0, 0);
            SetMenuRow(column, 4, 0, 0, "FACE_F_NOSET", p15[NoseTipSelection], 0, 4, updateFlag, -1, -1, 0, 0);
            SetMenuRow(column, 5, 0, 0, "FACE_F_CHEEK", p16[CheekboneSelection], 0, 4, updateFlag, -1, -1, 0, 0);
            SetMenuRow(column, 6, 0, 0, "FACE_F_CHEEKS", p17[CheeksSelection], 0, 4, updateFlag, -1, -1, 0, 0);
            SetMenuRow(column, 7, 0, 0, "FACE_F_LIPS", p18[LipsSelection], 0, 4, updateFlag, -1, -1, 0, 0);
            SetMenuRow(column, 8, 0, 0, "FACE_F_JAW", p19[JawSelection], 0, 4, updateFlag, -1, -1, 0, 0);
            SetMenuRow(column, 9, 0, 0, "FACE_F_CHIN", p20[ChinProfileSelection], 0, 4, updateFlag, -1, -1, 0, 0);
            SetMenuRow(column, 10, 0, 0, "FACE_F_CHINS", p21[ChinShapeSelection], 0, 4, updateFlag, -1, -1, 0, 0);

            // The type is stored before the switch because every branch tests FeaturesType[index]
            // rather than type. index must lie inside the array.
            FeaturesType[index] = type;

            // These 50s are the values left in place when a branch matches none of its type tests.
            float fVar0 = 50f;
            float fVar1 = 50f;

            // Each case picks a slider pair on a 0 to 100 scale, divides it by 100 into the stored
            // fields, applies those fields as micro morphs, and sends the undivided pair to the
            // grid slot.
            switch (index)
            {
                case 0:
                    if (FeaturesType[index] == 0)
                    {
                        fVar0 = 50f;
                        fVar1 = 50f;
                    }
                    else if (FeaturesType[index] == 1)
                    {
                        fVar0 = 90f;
                        fVar1 = 60f;
                    }
                    else if (FeaturesType[index] == 2)
                    {
                        fVar0 = 30f;
                        fVar1 = 50f;
                    }

                    // For a preset, the slider pair becomes the stored value. For example, type 2
                    // gives 30 and 50, which are stored as 0.3 and 0.5.
                    if (FeaturesType[index] != 3)
                    {
                        BrowUpDown = (fVar0 / 100);
                        BrowInOut = (fVar1 / 100);
                    }
                    else
                    {
                        // The stored 0 to 1 values are scaled back to 0 to 100, so a stored
                        // 0.9 reaches the menu slider as 90.
                        fVar0 = BrowUpDown * 100f;
                        fVar1 = BrowInOut * 100f;
                    }

                    // The morphs read the stored fields rather than fVar0 and fVar1, so in the
                    // custom case the ped keeps the values that were already stored.
                    Function.Call(Hash.SET_PED_MICRO_MORPH, Game.Player.Character, 6, BrowUpDown);
                    Function.Call(Hash.SET_PED_MICRO_MORPH, Game.Player.Character, 7, BrowInOut);

                    // The 0 before update marks a two-axis slot with four edge labels. Passing
                    // update through keeps the grid slot's SET or UPDATE choice in step with the
                    // list rows.
                    SetFeatureGridSlot(3, 0, 0, 0, "FACE_F_UP_B", "FACE_F_DOWN_B", "FACE_F_IN_B", "FACE_F_OUT_B", fVar0, fVar1, 0, update, true);
                    break;
                case 1:
                    if (FeaturesType[index] == 0)
                    {
                        fVar0 = 50f;
                        fVar1 = 50f;
                    }
                    else if (FeaturesType[index] == 1)
                    {
                        fVar0 = 90f;
                        fVar1 = 50f;
                    }
                    else if (FeaturesType[index] == 2)
                    {
                        fVar0 = 10f;
                        fVar1 = 50f;
                    }

                    // Only the first axis is stored for eyes; fVar1 stays at 50 and fills the
                    // unused axis of the grid slot.
                    Eyes = (fVar0 / 100);

                    Function.Call(Hash.SET_PED_MICRO_MORPH, Game.Player.Character, 11, Eyes);

                    // Two labels are empty and the int flag is 1 here. The same pattern appears
                    // for cheeks and lips, the other features that store a single value.
                    SetFeatureGridSlot(3, 0, 0, 0, "", "FACE_F_WIDE_E", "", "FACE_F_SQUINT", fVar0, fVar1, 1, update, true);
                    break;
                case 2:
                    if (FeaturesType[index] == 0)
                    {
                        fVar0 = 50f;
                        fVar1 = 50f;
                    }
                    else if (FeaturesType[index] == 1)
                    {
                        fVar0 = 90f;
                        fVar1 = 75f;
                    }
                    else if (FeaturesType[index] == 2)
                    {
                        fVar0 = 10f;
                        fVar1 = 25f;
                    }

                    // Type 1 gives 90 and 75, which are stored as 0.9 and 0.75.
                    NoseNarrowWide = (fVar0 / 100);
                    NoseUpDown = (fVar1 / 100);

                    Function.Call(Hash.SET_PED_MICRO_MORPH, Game.Player.Character, 0, NoseNarrowWide);
                    Function.Call(Hash.SET_PED_MICRO_MORPH, Game.Player.Character, 1, NoseUpDown);

                    SetFeatureGridSlot(3, 0, 0, 0, "FACE_F_UP_B", "FACE_F_DOWN_B", "FACE_F_NAR_J", "FACE_F_WIDE_J", fVar0, fVar1, 0, update, true);
                    break;
                case 3:
                    if (FeaturesType[index] == 0)
                    {
                        fVar0 = 50f;
                        fVar1 = 50f;
                    }
                    else if (FeaturesType[index] == 1)
                    {
                        fVar0 = 60f;
                        fVar1 = 10f;
                    }
                    else if (FeaturesType[index] == 2)
                    {
                        fVar0 = 40f;
                        fVar1 = 90f;
                    }

                    NoseLength = (fVar0 / 100);
                    NoseCurve = (fVar1 / 100);

                    Function.Call(Hash.SET_PED_MICRO_MORPH, Game.Player.Character, 2, NoseLength);
                    Function.Call(Hash.SET_PED_MICRO_MORPH, Game.Player.Character, 3, NoseCurve);

                    SetFeatureGridSlot(3, 0, 0, 0, "FACE_F_P1_0", "FACE_F_SHORT", "FACE_F_P1_1", "FACE_F_LONG", fVar0, fVar1, 0, update, true);
                    break;
                case 4:
                    if (FeaturesType[index] == 0)
                    {
                        fVar0 = 50f;
                        fVar1 = 50f;
                    }
                    else if (FeaturesType[index] == 1)
                    {
                        fVar0 = 10f;
                        fVar1 = 50f;
                    }
                    else if (FeaturesType[index] == 2)
                    {
                        fVar0 = 50f;
                        fVar1 = 15f;
                    }

                    // Type 2 leaves the tip at 0.5 and sets the twist to 0.15.
                    NoseTip = (fVar0 / 100);
                    NoseBoneTwist = (fVar1 / 100);

                    Function.Call(Hash.SET_PED_MICRO_MORPH, Game.Player.Character, 4, NoseTip);
                    Function.Call(Hash.SET_PED_MICRO_MORPH, Game.Player.Character, 5, NoseBoneTwist);

                    SetFeatureGridSlot(3, 0, 0, 0, "FACE_F_TIPU", "FACE_F_BRL", "FACE_F_TIPD", "FACE_F_BRR", fVar0, fVar1, 0, update, true);
                    break;
                case 5:
                    if (FeaturesType[index] == 0)
                    {
                        fVar0 = 50f;
                        fVar1 = 50f;
                    }
                    else if (FeaturesType[index] == 1)
                    {
                        fVar0 = 70f;
                        fVar1 = 70f;
                    }
                    else if (FeaturesType[index] == 2)
                    {
                        fVar0 = 30f;
                        fVar1 = 30f;
                    }

                    // Both cheekbone presets move the two axes together: 0.7 for type 1 and 0.3
                    // for type 2.
                    CheekbonesInOut = (fVar0 / 100);
                    CheekbonesUpDown = (fVar1 / 100);

                    Function.Call(Hash.SET_PED_MICRO_MORPH, Game.Player.Character, 8, CheekbonesInOut);
                    Function.Call(Hash.SET_PED_MICRO_MORPH, Game.Player.Character, 9, CheekbonesUpDown);

                    SetFeatureGridSlot(3, 0, 0, 0, "FACE_F_UP_B", "FACE_F_DOWN_B", "FACE_F_IN_B", "FACE_F_OUT_B", fVar0, fVar1, 0, update, true);
                    break;
                case 6:
                    if (FeaturesType[index] == 0)
                    {
                        fVar0 = 50f;
                        fVar1 = 50f;
                    }
                    else if (FeaturesType[index] == 1)
                    {
                        fVar0 = 90f;
                        fVar1 = 50f;
                    }
                    else if (FeaturesType[index] == 2)
                    {
                        fVar0 = 10f;
                        fVar1 = 50f;
                    }

                    // Cheeks type 1 stores 0.9 and type 2 stores 0.1, while the second slider
                    // stays at 50.
                    Cheeks = (fVar0 / 100);

                    Function.Call(Hash.SET_PED_MICRO_MORPH, Game.Player.Character, 10, Cheeks);

                    SetFeatureGridSlot(3, 0, 0, 0, "", "FACE_F_PUFF", "", "FACE_F_GAUNT", fVar0, fVar1, 1, update, true);
                    break;
                case 7:
                    if (FeaturesType[index] == 0)
                    {
                        fVar0 = 50f;
                        fVar1 = 50f;
                    }
                    else if (FeaturesType[index] == 1)
                    {
                        fVar0 = 90f;
                        fVar1 = 50f;
                    }
                    else if (FeaturesType[index] == 2)
                    {
                        fVar0 = 10f;
                        fVar1 = 50f;
                    }

                    // Lips follow the cheeks pattern: 0.9 for type 1, 0.1 for type 2, and 0.5 for
                    // standard.
                    Lips = (fVar0 / 100);

                    Function.Call(Hash.SET_PED_MICRO_MORPH, Game.Player.Character, 12, Lips);

                    SetFeatureGridSlot(3, 0, 0, 0, "", "FACE_F_THIN", "", "FACE_F_FAT", fVar0, fVar1, 1, update, true);
                    break;
                case 8:
                    if (FeaturesType[index] == 0)
                    {
                        fVar0 = 50f;
                        fVar1 = 50f;
                    }
                    else if (FeaturesType[index] == 1)
                    {
                        fVar0 = 50f;
                        fVar1 = 90f;
                    }
                    else if (FeaturesType[index] == 2)
                    {
                        fVar0 = 50f;
                        fVar1 = 10f;
                    }

                    // The jaw presets vary only the second axis. Type 1 stores narrow/wide 0.5 and
                    // round/square 0.9.
                    JawNarrowWide = (fVar0 / 100);
                    JawRoundSquare = (fVar1 / 100);

                    Function.Call(Hash.SET_PED_MICRO_MORPH, Game.Player.Character, 13, JawNarrowWide);
                    Function.Call(Hash.SET_PED_MICRO_MORPH, Game.Player.Character, 14, JawRoundSquare);

                    SetFeatureGridSlot(3, 0, 0, 0, "FACE_F_RND", "FACE_F_NAR_J", "FACE_F_SQ_J", "FACE_F_WIDE_J", fVar0, fVar1, 0, update, true);
                    break;
                case 9:
                    if (FeaturesType[index] == 0)
                    {
                        fVar0 = 50f;
                        fVar1 = 50f;
                    }
                    else if (FeaturesType[index] == 1)
                    {
                        fVar0 = 90f;
                        fVar1 = 80f;
                    }
                    else if (FeaturesType[index] == 2)
                    {
                        fVar0 = 15f;
                        fVar1 = 15f;
                    }

                    // Type 1 gives 0.9 and 0.8, and type 2 gives 0.15 on both chin-profile axes.
                    ChinProfileUpDown = (fVar0 / 100);
                    ChinProfileInOut = (fVar1 / 100);

                    Function.Call(Hash.SET_PED_MICRO_MORPH, Game.Player.Character, 15, ChinProfileUpDown);
                    Function.Call(Hash.SET_PED_MICRO_MORPH, Game.Player.Character, 16, ChinProfileInOut);

                    SetFeatureGridSlot(3, 0, 0, 0, "FACE_F_UP_B", "FACE_F_DOWN_B", "FACE_F_IN_B", "FACE_F_OUT_B", fVar0, fVar1, 0, update, true);
                    break;
                case 10:
                    if (FeaturesType[index] == 0)
                    {
                        fVar0 = 50f;
                        fVar1 = 50f;
                    }
                    else if (FeaturesType[index] == 1)
                    {
                        fVar0 = 85f;
                        fVar1 = 50f;
                    }
                    else if (FeaturesType[index] == 2)
                    {
                        fVar0 = 30f;
                        fVar1 = 20f;
                    }

                    // Type 2 gives 30 and 20, which are stored as 0.3 and 0.2.
                    ChinRoundedBum = (fVar0 / 100);
                    ChinSquarePointed = (fVar1 / 100);

                    // Morph index 18 is written only by this branch, so the chin-profile
                    // values are left untouched.
                    Function.Call(Hash.SET_PED_MICRO_MORPH, Game.Player.Character, 18, ChinRoundedBum);
                    Function.Call(Hash.SET_PED_MICRO_MORPH, Game.Player.Character, 17, ChinSquarePointed);

                    SetFeatureGridSlot(3, 0, 0, 0, "FACE_F_RDD", "FACE_F_BUM", "FACE_F_SQ_CH", "FACE_F_PTD", fVar0, fVar1, 0, update, true);
                    break;
            }

            // The description is set on every call, both rebuild and update, and targets the
            // literal 1 rather than column.
            SetDescription(1, "FACE_FEAT_H", false, -1, "");
            if (!(update))
            {
                // Column 3 is set up before the list column (column), matching the reverse order in
                // which the two were cleared above.
                DisplayColumn(3);
                DisplayColumn(column);
                // After the two columns are displayed, the list gets focus and scrolling, and the
                // highlight is placed on row 0. A full rebuild therefore always starts on the
                // first feature row.
                SetColumnFocus(column, 1, 1);
                InitColumnScroll(column, 1, 1, 1, 0, 0);
                SetColumnHighlight(column, 0, 1);
                SetColumnCanJump(column, 1);
                ShowOnlyColumn(column);
                ShowColumn(3, 1);
            }
            else
            {
                if (update)
                {
                    // On an update the highlight moves to CurrentSelection only when
                    // updateSelection is true; passing false leaves it where it was.
                    if (updateSelection)
                    {
                        SetColumnHighlight(column, CurrentSelection, 1);
                    }
                }
            }
        }
        /// <summary>
        /// Sends INIT_COLUMN_SCROLL with the column first, then a fixed false, the three ints, a
        /// fixed true, iParam4, and finally bParam5 pushed as a bool. Unlike SetFeatureGridSlot,
        /// the begin call's result is not checked, so the parameters and end call are always sent.
        /// </summary>
        void InitColumnScroll(int column, int iParam1, int iParam2, int iParam3, int iParam4, int bParam5)
        {
            // The parameter pushes that follow are positional, so their order must match what the
            // frontend method reads.
            Function.Call(Hash.BEGIN_SCALEFORM_MOVIE_METHOD_ON_FRONTEND, "INIT_COLUMN_SCROLL");
            Function.Call(Hash.SCALEFORM_MOVIE_METHOD_ADD_PARAM_INT, column);
            Function.Call(Hash.SCALEFORM_MOVIE_METHOD_ADD_PARAM_BOOL, false);
            Function.Call(Hash.SCALEFORM_MOVIE_METHOD_ADD_PARAM_INT, iParam1);
            Function.Call(Hash.SCALEFORM_MOVIE_METHOD_ADD_PARAM_INT, iParam2);
            Function.Call(Hash.SCALEFORM_MOVIE_METHOD_ADD_PARAM_INT, iParam3);
            Function.Call(Hash.SCALEFORM_MOVIE_METHOD_ADD_PARAM_BOOL, true);
            Function.Call(Hash.SCALEFORM_MOVIE_METHOD_ADD_PARAM_INT, iParam4);
            Function.Call(Hash.SCALEFORM_MOVIE_METHOD_ADD_PARAM_BOOL, bParam5);
            Function.Call(Hash.END_SCALEFORM_MOVIE_METHOD);
        }


        /// <summary>
        /// Writes one grid slot with four edge labels and two slider values. update selects
        /// UPDATE_SLOT over SET_DATA_SLOT. Parameters are pushed only if the method could be
        /// started, so a failed begin sends nothing and skips the end call.
        /// </summary>
        void SetFeatureGridSlot(int column, int slot, int menuId, int uniqueId, string sParam4, string sParam5, string sParam6, string sParam7, float fParam8, float fParam9, int iParam10, bool update, bool bParam12)
        {
            // The default method writes a fresh slot, and the update flag swaps it for an in-place
            // update.
            string method = "SET_DATA_SLOT";
            if (update)
            {
                method = "UPDATE_SLOT";
            }
            if (Function.Call<bool>(Hash.BEGIN_SCALEFORM_MOVIE_METHOD_ON_FRONTEND, method))
            {
                Function.Call(Hash.SCALEFORM_MOVIE_METHOD_ADD_PARAM_INT, column);
                Function.Call(Hash.SCALEFORM_MOVIE_METHOD_ADD_PARAM_INT, slot);
                Function.Call(Hash.SCALEFORM_MOVIE_METHOD_ADD_PARAM_INT, menuId);
                Function.Call(Hash.SCALEFORM_MOVIE_METHOD_ADD_PARAM_INT, uniqueId);
                // The three constant ints 0, 0 and 1 sit between the ids and the labels on every
                // call, so the positions of the labels and floats depend on them.
                Function.Call(Hash.SCALEFORM_MOVIE_METHOD_ADD_PARAM_INT, 0);
                Function.Call(Hash.SCALEFORM_MOVIE_METHOD_ADD_PARAM_INT, 0);
                Function.Call(Hash.SCALEFORM_MOVIE_METHOD_ADD_PARAM_INT, 1);
                AddScaleformLabel(sParam4);
                AddScaleformLabel(sParam5);
                AddScaleformLabel(sParam6);
                AddScaleformLabel(sParam7);
                // The floats are sent on the 0 to 100 slider scale, not the 0 to 1 morph scale.
                Function.Call(Hash.SCALEFORM_MOVIE_METHOD_ADD_PARAM_FLOAT, fParam8);
                Function.Call(Hash.SCALEFORM_MOVIE_METHOD_ADD_PARAM_FLOAT, fParam9);
                Function.Call(Hash.SCALEFORM_MOVIE_METHOD_ADD_PARAM_INT, iParam10);
                Function.Call(Hash.SCALEFORM_MOVIE_METHOD_ADD_PARAM_BOOL, bParam12);
                Function.Call(Hash.END_SCALEFORM_MOVIE_METHOD);
            }
        }


        /// <summary>
        /// Applies every appearance layer (hair, overlays, eye colour) to the player and fills the
        /// appearance menu column. With update false the columns are cleared first and the column
        /// is initialised and focused afterwards.
        /// </summary>
        void UpdateAppearancePreview(PreviewData data, bool update)
        {
            // The appearance list column comes from GetMenuColumn, while 7 is a literal second
            // column that is cleared and shown alongside it.
            int column = GetMenuColumn(4);

            if (!(update))
            {
                // The open menu is switched only on a full rebuild, before the slots are emptied.
                SetOpenMenu(data, 4);
                SetDataSlotEmpty(column);
                SetDataSlotEmpty(7);
            }
            // initialRow is set to -1 and then at once to 0, so the initial row is always 0.
            int initialRow = -1;
            if (initialRow == -1)
            {
                initialRow = 0;
            }
            // Convert.ToInt32 turns true into 1 and false into 0, the same flag values used for
            // the feature rows.
            int updateFlag = Convert.ToInt32(update);
            string eyebrowLabel = "";
            int eyebrowOverlay;
            // Eyebrows are not shifted, unlike the overlays below. Selection 0 becomes overlay 255
            // with label "NONE", and selection 3 becomes overlay 3 with label "CC_EYEBRW_3".
            if (EyeBrowSelection == 0)
            {
                eyebrowLabel = "NONE";
                eyebrowOverlay = 255;
            }
            else
            {
                eyebrowLabel = "CC_EYEBRW_" + (EyeBrowSelection).ToString();
                eyebrowOverlay = EyeBrowSelection;
            }
            string beardLabel = "";
            int beardOverlay;
            // Facial hair uses its own empty-state label instead of "NONE". Selection 1 becomes
            // overlay 0 with label "CC_BEARD_0".
            if (FacialHairSelection == 0)
            {
                beardLabel = "BERD_P1_0_0";
                beardOverlay = 255;
            }
            else
            {
                int beardIndex = FacialHairSelection - 1;
                beardLabel = "CC_BEARD_" + (beardIndex).ToString();
                beardOverlay = beardIndex;
            }
            string blemishesLabel = "";
            int blemishesOverlay;
            if (SkinBlemishesSelection == 0)
            {
                blemishesLabel = "NONE";
                blemishesOverlay = 255;
            }
            else
            {
                // For the shifted overlays, selection n maps to overlay n - 1. For example,
                // SkinBlemishesSelection 5 gives overlay 4 and label "CC_SKINBLEM_4".
                int blemishesIndex = SkinBlemishesSelection - 1;
                blemishesLabel = "CC_SKINBLEM_" + (blemishesIndex).ToString();
                blemishesOverlay = blemishesIndex;
            }
            string agingLabel = "";
            int agingOverlay;
            if (SkinAgingSelection == 0)
            {
                agingLabel = "NONE";
                agingOverlay = 255;
            }
            else
            {
                int agingIndex = SkinAgingSelection - 1;
                agingLabel = "CC_SKINAGE_" + (agingIndex).ToString();
                agingOverlay = agingIndex;
            }
            string complexionLabel = "";
            int complexionOverlay;
            if (SkinCompSelection == 0)
            {
                complexionLabel = "NONE";
                complexionOverlay = 255;
            }
            else
            {
                int complexionIndex = SkinCompSelection - 1;
                complexionLabel = "CC_SKINCOM_" + (complexionIndex).ToString();
                complexionOverlay = complexionIndex;
            }
            string molesLabel = "";
            int molesOverlay;
            if (MoleFrecklesSelection == 0)
            {
                molesLabel = "NONE";
                molesOverlay = 255;
            }
            else
            {
                int molesIndex = MoleFrecklesSelection - 1;
                molesLabel = "CC_MOLEFRECK_" + (molesIndex).ToString();
                molesOverlay = molesIndex;
            }
            string damageLabel = "";
            int damageOverlay;
            if (SkinDamageSelection == 0)
            {
                damageLabel = "NONE";
                damageOverlay = 255;
            }
            else
            {
                int damageIndex = SkinDamageSelection - 1;
                damageLabel = "CC_SUND_" + (damageIndex).ToString();
                damageOverlay = damageIndex;
            }
            // Eye colour has no empty case; the selection builds the label directly and is passed
            // unchanged to SET_HEAD_BLEND_EYE_COLOR below.
            string eyeColorLabel = "FACE_E_C_" + (EyeColorSelection).ToString();
            string eyeMakeupLabel = "";
            int eyeMakeupOverlay;
            if (EyeMakeupSelection == 0)
            {
                eyeMakeupLabel = "NONE";
                eyeMakeupOverlay = 255;
            }
            else
            {
                int eyeMakeupIndex = EyeMakeupSelection - 1;
                eyeMakeupLabel = "CC_MKUP_" + (eyeMakeupIndex).ToString();
                eyeMakeupOverlay = eyeMakeupIndex;
            }
            string lipstickLabel = "";
            int lipstickOverlay;
            if (LipstickSelection == 0)
            {
                lipstickLabel = "NONE";
                lipstickOverlay = 255;
            }
            else
            {
                int lipstickIndex = LipstickSelection - 1;
                lipstickLabel = "CC_LIPSTICK_" + (lipstickIndex).ToString();
                lipstickOverlay = lipstickIndex;
            }

            // Hair is applied as component 2 with HairSelection as the drawable and texture 0, and
            // is tinted with HairColor and a second colour of 0.
            Function.Call(Hash.SET_PED_COMPONENT_VARIATION, Game.Player.Character, 2, HairSelection, 0, false);
            Function.Call(Hash.SET_PED_HAIR_TINT, Game.Player.Character, HairColor, 0);
            // Each head-overlay call passes the overlay slot, the index worked out above (255 for
            // an empty selection) and that layer's opacity field.
            Function.Call(Hash.SET_PED_HEAD_OVERLAY, Game.Player.Character, 2, eyebrowOverlay, EyeBrowOpacity);
            // Eyebrow and beard tints pass colour type 1, and the lipstick tint passes type 2,
            // each with a second colour of 0.
            Function.Call(Hash.SET_PED_HEAD_OVERLAY_TINT, Game.Player.Character, 2, 1, (dynamic)EyeBrowColor, 0);
            Function.Call(Hash.SET_PED_HEAD_OVERLAY, Game.Player.Character, 1, beardOverlay, FacialHairOpacity);
            Function.Call(Hash.SET_PED_HEAD_OVERLAY_TINT, Game.Player.Character, 1, 1, (dynamic)FacialHairColor, 0);
            Function.Call(Hash.SET_PED_HEAD_OVERLAY, Game.Player.Character, 0, blemishesOverlay, SkinBlemishesOpacity);
            Function.Call(Hash.SET_PED_HEAD_OVERLAY, Game.Player.Character, 3, agingOverlay, SkinAgingOpacity);
            Function.Call(Hash.SET_PED_HEAD_OVERLAY, Game.Player.Character, 6, complexionOverlay, SkinCompOpacity);
            Function.Call(Hash.SET_PED_HEAD_OVERLAY, Game.Player.Character, 9, molesOverlay, MoleFrecklesOpacity);
            Function.Call(Hash.SET_PED_HEAD_OVERLAY, Game.Player.Character, 7, damageOverlay, SkinDamageOpacity);
            Function.Call(Hash.SET_PED_HEAD_OVERLAY, Game.Player.Character, 4, eyeMakeupOverlay, EyeMakeupOpacity);
            Function.Call(Hash.SET_PED_HEAD_OVERLAY, Game.Player.Character, 8, lipstickOverlay, LipstickOpacity);
            Function.Call(Hash.SET_PED_HEAD_OVERLAY_TINT, Game.Player.Character, 8, 2, (dynamic)LipstickColor, 0);
            Function.Call(Hash.SET_HEAD_BLEND_EYE_COLOR, Game.Player.Character, EyeColorSelection);


            // The gender letter feeds the hair label. GenderSelection 1 gives "F" and any other
            // value gives "M", so female hair 4 is labelled "CC_F_HS_4".
            string sGender = "M";
            if (GenderSelection == 1)
            {
                sGender = "F";
            }

            SetMenuRow(column, 0, 0, 0, "FACE_HAIR", "CC_" + sGender + "_HS_" + (HairSelection).ToString(), 0, 4, updateFlag, -1, -1, 0, 0);
            SetMenuRow(column, 1, 0, 0, "FACE_F_EYEBR", eyebrowLabel, 0, 4, updateFlag, -1, -1, 0, 0);
            SetMenuRow(column, 2, 0, 0, "FACE_F_BEARD", beardLabel, 0, 4, updateFlag, -1, -1, 0, 0);
            SetMenuRow(column, 3, 0, 0, "FACE_F_SKINB", blemishesLabel, 0, 4, updateFlag, -1, -1, 0, 0);
            SetMenuRow(column, 4, 0, 0, "FACE_F_SKINA", agingLabel, 0, 4, updateFlag, -1, -1, 0, 0);
            SetMenuRow(column, 5, 0, 0, "FACE_F_SKC", complexionLabel, 0, 4, updateFlag, -1, -1, 0, 0);
            SetMenuRow(column, 6, 0, 0, "FACE_F_MOLE", molesLabel, 0, 4, updateFlag, -1, -1, 0, 0);
            SetMenuRow(column, 7, 0, 0, "FACE_F_SUND", damageLabel, 0, 4, updateFlag, -1, -1, 0, 0);
            SetMenuRow(column, 8, 0, 0, "FACE_APP_EYE", eyeColorLabel, 0, 4, updateFlag, -1, -1, 0, 0);
            SetMenuRow(column, 9, 0, 0, "FACE_F_EYEM", eyeMakeupLabel, 0, 4, updateFlag, -1, -1, 0, 0);
            SetMenuRow(column, 10, 0, 0, "FACE_F_LIPST", lipstickLabel, 0, 4, updateFlag, -1, -1, 0, 0);
            // The column title uses the bannerText field together with the literal title label.
            SetColumnTitle(column, bannerText, "FACE_APPT", "", 0, 0);
            // The appearance option is filled for the attribute read from data. If that fill
            // returns false, attribute 0 is filled instead, and the second call's result is not
            // checked.
            int attribute = GetAppearanceAttribute(data);
            if (!(FillAppearanceOption(data, attribute)))
            {
                FillAppearanceOption(data, 0);
            }
            // The full-rebuild setup runs in this order: display, focus, highlight initialRow,
            // jumping, then showing column 7. Scrolling is set up after the columns are shown,
            // unlike in UpdateFeaturePreview.
            if (!(update))
            {
                DisplayColumn(column);
                SetColumnFocus(column, 1, 1);
                SetColumnHighlight(column, initialRow, 1);
                SetColumnCanJump(column, 1);
                ShowOnlyColumn(column);
                ShowColumn(7, 1);
                InitColumnScroll(column, 1, 1, 1, 0, 0);
                SetDescription(column, "FACE_APP_H", false, -1, "");
                // Column 7's highlight is reset to row 0 before the colour panel is initialised as
                // the last step.
                SetColumnHighlight(7, 0);
                InitColorPanel(data, false, true);
            }
        }


    }
}
