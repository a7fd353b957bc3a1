namespace LosSantosHeists.CharacterCreation {
	using GTA;
	using GTA.UI;
	using GTA.Math;
	using GTA.Native;
	using LosSantosHeists;
	
	public partial class CharacterCreator : Script {

		/// <summary>
		/// Sends one menu row to the frontend movie; bParam8 chooses UPDATE_SLOT to change an
		/// existing row instead of SET_DATA_SLOT to add one.
		/// </summary>
		private void SetMenuRow(int iParam0, int iParam1, int iParam2, int iParam3, string sParam4, string sParam5, int iParam6, int iParam7, bool bParam8, int iParam9, int iParam10, string sParam11, bool bParam12) { string LV_000b = null;
			LV_000b = "SET_DATA_SLOT";
			if (bParam8) {
				LV_000b = "UPDATE_SLOT";
			}
			if (Function.Call<bool>(Hash.BEGIN_SCALEFORM_MOVIE_METHOD_ON_FRONTEND, LV_000b)) {
				Function.Call(Hash.SCALEFORM_MOVIE_METHOD_ADD_PARAM_INT, iParam0);
				Function.Call(Hash.SCALEFORM_MOVIE_METHOD_ADD_PARAM_INT, iParam1);
				Function.Call(Hash.SCALEFORM_MOVIE_METHOD_ADD_PARAM_INT, iParam2);
				Function.Call(Hash.SCALEFORM_MOVIE_METHOD_ADD_PARAM_INT, iParam3);
				Function.Call(Hash.SCALEFORM_MOVIE_METHOD_ADD_PARAM_INT, iParam6);
				// The -1 fills a fixed position between iParam6 and iParam7.
				Function.Call(Hash.SCALEFORM_MOVIE_METHOD_ADD_PARAM_INT, -1);
				Function.Call(Hash.SCALEFORM_MOVIE_METHOD_ADD_PARAM_INT, iParam7);
				if (!Function.Call<bool>(Hash.IS_STRING_NULL_OR_EMPTY, sParam4)) {
					Function.Call(Hash.BEGIN_TEXT_COMMAND_SCALEFORM_STRING, sParam4);
					Function.Call(Hash.END_TEXT_COMMAND_SCALEFORM_STRING);
				} else {
					AddScaleformLabel("");
				}
				Function.Call(Hash.SCALEFORM_MOVIE_METHOD_ADD_PARAM_INT, 0);
				Function.Call(Hash.SCALEFORM_MOVIE_METHOD_ADD_PARAM_INT, 0);
				// With no label key, the right-hand text is iParam9, else iParam10, else sParam11
				// as a plain string; -1 means unused.
				if (Function.Call<bool>(Hash.IS_STRING_NULL_OR_EMPTY, sParam5)) {
					if (iParam9 != -1) {
						Function.Call(Hash.SCALEFORM_MOVIE_METHOD_ADD_PARAM_INT, iParam9);
					}
					else if (iParam10 != -1) {
						Function.Call(Hash.SCALEFORM_MOVIE_METHOD_ADD_PARAM_INT, iParam10);
					}
					else {
						Function.Call(Hash.BEGIN_TEXT_COMMAND_SCALEFORM_STRING, "STRING");
						if (!Function.Call<bool>(Hash.IS_STRING_NULL_OR_EMPTY, sParam11)) {
							Function.Call(Hash.ADD_TEXT_COMPONENT_SUBSTRING_PLAYER_NAME, sParam11);
						} else {
							Function.Call(Hash.ADD_TEXT_COMPONENT_SUBSTRING_PLAYER_NAME, "");
						}
						Function.Call(Hash.END_TEXT_COMMAND_SCALEFORM_STRING);
					}
				} else {
					// With a label key, sParam11 is inserted as raw text when bParam12 is true and
					// as a text label otherwise, followed by any integers that are not -1.
					Function.Call(Hash.BEGIN_TEXT_COMMAND_SCALEFORM_STRING, sParam5);
					if (!Function.Call<bool>(Hash.IS_STRING_NULL_OR_EMPTY, sParam11)) {
						if (bParam12) {
							Function.Call(Hash.ADD_TEXT_COMPONENT_SUBSTRING_PLAYER_NAME, sParam11);
						} else {
							Function.Call(Hash.ADD_TEXT_COMPONENT_SUBSTRING_TEXT_LABEL, sParam11);
						}
					}
					else if (bParam12) {
						Function.Call(Hash.ADD_TEXT_COMPONENT_SUBSTRING_PLAYER_NAME, "");
					}
					if (iParam9 != -1) {
						Function.Call(Hash.ADD_TEXT_COMPONENT_INTEGER, iParam9);
					}
					if (iParam10 != -1) {
						Function.Call(Hash.ADD_TEXT_COMPONENT_INTEGER, iParam10);
					}
					Function.Call(Hash.END_TEXT_COMMAND_SCALEFORM_STRING);
				}
				// Only rows with iParam6 2 get 116 in the last position; others get an empty
				// string so the count stays the same.
				if (iParam6 == 2) {
					Function.Call(Hash.SCALEFORM_MOVIE_METHOD_ADD_PARAM_INT, 116);
				}
				else {
					AddScaleformLabel("");
				}
				Function.Call(Hash.END_SCALEFORM_MOVIE_METHOD);
			}
		}

		/// <summary>
		/// Maps a menu index to a menu id; 0 and 5 both give 0, and anything outside 0 to 5 gives
		/// 0.
		/// </summary>
		private int GetMenuColumn(int iParam0) {
			int menuColumn = 0;

			switch (iParam0) {
				case 0: menuColumn = 0; break;
				case 1: menuColumn = 2; break;
				case 2: menuColumn = 1; break;
				case 3: menuColumn = 4; break;
				case 4: menuColumn = 6; break;
				case 5: menuColumn = 0; break;
				default: break;
			}

			return menuColumn;
		}

		/// <summary>
		/// Builds the parent row (row 0), the two parent pickers and the two sliders on one menu;
		/// when bParam1 is true every row is sent as UPDATE_SLOT and the menu setup calls after the
		/// rows are skipped.
		/// </summary>
		private void UpdateHeritagePreview(PreviewData data, bool bParam1) { int LV_0000 = 0;
			string LV_0002 = null;
			string LV_0003 = null;
			string LV_0004 = null;
			bool LV_0005 = false;
			bool LV_0006 = false;
			int LV_0007 = 0;
			int LV_0008 = 0;
			LV_0002 = "CHAR_CREATOR_PORTRAITS";
			LV_0003 = "Female_";
			LV_0004 = "Male_";
			LV_0000 = GetMenuColumn(1);


			if (!bParam1) {
				SetDataSlotEmpty(LV_0000);
			}
			// Mom above 20 switches the mother portrait to the Special_Female_ set with suffix 0,
			// because LV_0007 is left at 0 in that case.
			if (Mom > 20) {
				LV_0005 = true;
			}
			// Dad 20, 21 and 22 map to suffixes 0, 1 and 2, but that suffix is only kept when Dad
			// is above 20; Dad 20 falls through to Male_20 because LV_0006 stays false. Example:
			// Dad 21 gives Special_Male_1, Dad 20 gives Male_20.
			if (Dad > 19) {
				if (Dad == 20) {
					LV_0008 = 0;
				} else if (Dad == 21) {
					LV_0008 = 1;
				} else if (Dad == 22) {
					LV_0008 = 2;
				}
			}
			if (Dad > 20) {
				LV_0006 = true;
			}
			if (LV_0005) {
				LV_0003 = "Special_Female_";
			} else {
				LV_0007 = Mom;
			}
			// The portrait texture name is prefix plus index, e.g. Mom 5 gives Female_5.
			LV_0003 = LV_0003 + LV_0007;
			if (LV_0006) {
				LV_0004 = "Special_Male_";
			} else {
				LV_0008 = Dad;
			}
			LV_0004 = LV_0004 + LV_0008;
			// Row 0 takes the portrait names as the texture arguments and passes the portrait
			// dictionary as sParam14, so both images are drawn only when the dictionary and each
			// name are non-empty.
			SetHeritageRow(LV_0000, 0, data.HeritageMenuId, 0, 0, 0f, "", 0, 0, 0, bParam1, 1, LV_0003, LV_0004, LV_0002);
			SetHeritageRow(LV_0000, 1, data.HeritageMenuId, 1, 2, 0f, "FACE_MUMS", LV_0003, 1, 1, bParam1, 1, 0, 0, 0);
			SetHeritageRow(LV_0000, 2, data.HeritageMenuId, 2, 2, 0f, "FACE_DADS", LV_0004, 1, 1, bParam1, 1, 0, 0, 0);
			// These two rows repeat the ones just above with the same slot numbers.
			SetHeritageRow(LV_0000, 1, data.HeritageMenuId, 1, 2, 0f, "FACE_MUMS", LV_0003, 1, 1, bParam1, 1, 0, 0, 0);
			SetHeritageRow(LV_0000, 2, data.HeritageMenuId, 2, 2, 0f, "FACE_DADS", LV_0004, 1, 1, bParam1, 1, 0, 0, 0);
			// Slider rows use type 1 and iParam11 -1, so no integer is added to the label and the
			// row ends with the fixed value 116.
			SetHeritageRow(LV_0000, 3, data.HeritageMenuId, 3, 1, Resemblance, "FACE_H_DOM", 0, 0, 1, bParam1, -1, 0, 0, 0);
			SetHeritageRow(LV_0000, 4, data.HeritageMenuId, 4, 1, SkinTone, "FACE_H_STON", 0, 0, 1, bParam1, -1, 0, 0, 0);
			if (!bParam1) {
				DisplayColumn(LV_0000);
				SetColumnFocus(LV_0000, 1, 1);
				SetColumnCanJump(LV_0000, 1);
				ShowOnlyColumn(LV_0000);
				SetDataSlotEmpty(0);
				ShowColumn(0, true);
			}
		}
		
		/// <summary>
		/// Three overloads of SetHeritageRow share one body and differ only in whether the label and
		/// texture arguments are strings or ints; keep the bodies in step, since the parameter
		/// order is the order the movie reads them.
		/// </summary>
		private void SetHeritageRow(int iParam0, int iParam1, int iParam2, int iParam3, int iParam4, float fParam5, string sParam6, int sParam7, int bParam8, int bParam9, bool bParam10, int iParam11, int sParam12, int sParam13, int sParam14) { string LV_0015 = null;
			LV_0015 = "SET_DATA_SLOT";
			if (bParam10) {
				LV_0015 = "UPDATE_SLOT";
			}
			if (Function.Call<bool>(Hash.BEGIN_SCALEFORM_MOVIE_METHOD_ON_FRONTEND, LV_0015)) {
				Function.Call(Hash.SCALEFORM_MOVIE_METHOD_ADD_PARAM_INT, iParam0);
				Function.Call(Hash.SCALEFORM_MOVIE_METHOD_ADD_PARAM_INT, iParam1);
				Function.Call(Hash.SCALEFORM_MOVIE_METHOD_ADD_PARAM_INT, iParam2);
				Function.Call(Hash.SCALEFORM_MOVIE_METHOD_ADD_PARAM_INT, iParam3);
				Function.Call(Hash.SCALEFORM_MOVIE_METHOD_ADD_PARAM_INT, iParam4);
				Function.Call(Hash.SCALEFORM_MOVIE_METHOD_ADD_PARAM_FLOAT, fParam5);
				Function.Call(Hash.SCALEFORM_MOVIE_METHOD_ADD_PARAM_INT, Choose(bParam9, 1, 0));
				// Every SET_DATA_SLOT/UPDATE_SLOT call must push the same number of parameters in
				// the same order, so empty strings are pushed instead of skipping a slot.
				AddScaleformLabel(sParam6);
				if (!Function.Call<bool>(Hash.IS_STRING_NULL_OR_EMPTY, sParam7)) {
					Function.Call(Hash.BEGIN_TEXT_COMMAND_SCALEFORM_STRING, sParam7);
					if (iParam11 != -1) {
						Function.Call(Hash.ADD_TEXT_COMPONENT_INTEGER, iParam11);
					}
					Function.Call(Hash.END_TEXT_COMMAND_SCALEFORM_STRING);
				}
				// The last parameters depend on iParam4: type 1 sends 116, type 0 sends an empty
				// string and then two image pairs, and any other type sends bParam8 as a bool.
				if (iParam4 == 1) {
					Function.Call(Hash.SCALEFORM_MOVIE_METHOD_ADD_PARAM_INT, 116);
				} else if (iParam4 == 0) {
					AddScaleformLabel("");
					// Each image is pushed as a dictionary and texture pair; if either is empty a
					// single 0 is pushed in its place.
					if (!Function.Call<bool>(Hash.IS_STRING_NULL_OR_EMPTY, sParam12) && !Function.Call<bool>(Hash.IS_STRING_NULL_OR_EMPTY, sParam14)) {
						Function.Call(Hash.SCALEFORM_MOVIE_METHOD_ADD_PARAM_TEXTURE_NAME_STRING, sParam14);
						Function.Call(Hash.SCALEFORM_MOVIE_METHOD_ADD_PARAM_TEXTURE_NAME_STRING, sParam12);
					} else {
						Function.Call(Hash.SCALEFORM_MOVIE_METHOD_ADD_PARAM_INT, 0);
					}
					if (!Function.Call<bool>(Hash.IS_STRING_NULL_OR_EMPTY, sParam13) && !Function.Call<bool>(Hash.IS_STRING_NULL_OR_EMPTY, sParam14)) {
						Function.Call(Hash.SCALEFORM_MOVIE_METHOD_ADD_PARAM_TEXTURE_NAME_STRING, sParam14);
						Function.Call(Hash.SCALEFORM_MOVIE_METHOD_ADD_PARAM_TEXTURE_NAME_STRING, sParam13);
					} else {
						Function.Call(Hash.SCALEFORM_MOVIE_METHOD_ADD_PARAM_INT, 0);
					}
				} else {
					Function.Call(Hash.SCALEFORM_MOVIE_METHOD_ADD_PARAM_BOOL, bParam8);
				}
				Function.Call(Hash.END_SCALEFORM_MOVIE_METHOD);
			}
		}

		private void SetHeritageRow(int iParam0, int iParam1, int iParam2, int iParam3, int iParam4, float fParam5, string sParam6, string sParam7, int bParam8, int bParam9, bool bParam10, int iParam11, int sParam12, int sParam13, int sParam14) { string LV_0014 = null;
			LV_0014 = "SET_DATA_SLOT";
			if (bParam10) {
				LV_0014 = "UPDATE_SLOT";
			}
			if (Function.Call<bool>(Hash.BEGIN_SCALEFORM_MOVIE_METHOD_ON_FRONTEND, LV_0014)) {
				Function.Call(Hash.SCALEFORM_MOVIE_METHOD_ADD_PARAM_INT, iParam0);
				Function.Call(Hash.SCALEFORM_MOVIE_METHOD_ADD_PARAM_INT, iParam1);
				Function.Call(Hash.SCALEFORM_MOVIE_METHOD_ADD_PARAM_INT, iParam2);
				Function.Call(Hash.SCALEFORM_MOVIE_METHOD_ADD_PARAM_INT, iParam3);
				Function.Call(Hash.SCALEFORM_MOVIE_METHOD_ADD_PARAM_INT, iParam4);
				Function.Call(Hash.SCALEFORM_MOVIE_METHOD_ADD_PARAM_FLOAT, fParam5);
				Function.Call(Hash.SCALEFORM_MOVIE_METHOD_ADD_PARAM_INT, Choose(bParam9, 1, 0));
				AddScaleformLabel(sParam6);
				if (!Function.Call<bool>(Hash.IS_STRING_NULL_OR_EMPTY, sParam7)) {
					Function.Call(Hash.BEGIN_TEXT_COMMAND_SCALEFORM_STRING, sParam7);
					if (iParam11 != -1) {
						Function.Call(Hash.ADD_TEXT_COMPONENT_INTEGER, iParam11);
					}
					Function.Call(Hash.END_TEXT_COMMAND_SCALEFORM_STRING);
				}
				if (iParam4 == 1) {
					Function.Call(Hash.SCALEFORM_MOVIE_METHOD_ADD_PARAM_INT, 116);
				} else if (iParam4 == 0) {
					AddScaleformLabel("");
					if (!Function.Call<bool>(Hash.IS_STRING_NULL_OR_EMPTY, sParam12) && !Function.Call<bool>(Hash.IS_STRING_NULL_OR_EMPTY, sParam14)) {
						Function.Call(Hash.SCALEFORM_MOVIE_METHOD_ADD_PARAM_TEXTURE_NAME_STRING, sParam14);
						Function.Call(Hash.SCALEFORM_MOVIE_METHOD_ADD_PARAM_TEXTURE_NAME_STRING, sParam12);
					} else {
						Function.Call(Hash.SCALEFORM_MOVIE_METHOD_ADD_PARAM_INT, 0);
					}
					if (!Function.Call<bool>(Hash.IS_STRING_NULL_OR_EMPTY, sParam13) && !Function.Call<bool>(Hash.IS_STRING_NULL_OR_EMPTY, sParam14)) {
						Function.Call(Hash.SCALEFORM_MOVIE_METHOD_ADD_PARAM_TEXTURE_NAME_STRING, sParam14);
						Function.Call(Hash.SCALEFORM_MOVIE_METHOD_ADD_PARAM_TEXTURE_NAME_STRING, sParam13);
					} else {
						Function.Call(Hash.SCALEFORM_MOVIE_METHOD_ADD_PARAM_INT, 0);
					}
				} else {
					Function.Call(Hash.SCALEFORM_MOVIE_METHOD_ADD_PARAM_BOOL, bParam8);
				}
				Function.Call(Hash.END_SCALEFORM_MOVIE_METHOD);
			}
		}

		/// <summary>
		/// Sets the description text for menu iParam0; iParam3 -1 adds no number and an empty
		/// sParam4 adds no name.
		/// </summary>
		private void SetDescription(int iParam0, string sParam1, bool bParam2, int iParam3, string sParam4) {
			if (Function.Call<bool>(Hash.BEGIN_SCALEFORM_MOVIE_METHOD_ON_FRONTEND, "SET_DESCRIPTION")) {
				Function.Call(Hash.SCALEFORM_MOVIE_METHOD_ADD_PARAM_INT, iParam0);
				Function.Call(Hash.BEGIN_TEXT_COMMAND_SCALEFORM_STRING, sParam1);
				if (iParam3 != -1) {
					Function.Call(Hash.ADD_TEXT_COMPONENT_INTEGER, iParam3);
				}
				if (!Function.Call<bool>(Hash.IS_STRING_NULL_OR_EMPTY, sParam4)) {
					Function.Call(Hash.ADD_TEXT_COMPONENT_SUBSTRING_PLAYER_NAME, sParam4);
				}
				// The unparsed end is used here, unlike the row functions.
				Function.Call(Hash.END_TEXT_COMMAND_UNPARSED_SCALEFORM_STRING);
				Function.Call(Hash.SCALEFORM_MOVIE_METHOD_ADD_PARAM_BOOL, bParam2);
				Function.Call(Hash.END_SCALEFORM_MOVIE_METHOD);
			}
		}

		private void SetHeritageRow(int iParam0, int iParam1, int iParam2, int iParam3, int iParam4, float fParam5, string sParam6, int sParam7, int bParam8, int bParam9, bool bParam10, int iParam11, string sParam12, string sParam13, string sParam14) { string LV_0015 = null;
			LV_0015 = "SET_DATA_SLOT";
			if (bParam10) {
				LV_0015 = "UPDATE_SLOT";
			}
			if (Function.Call<bool>(Hash.BEGIN_SCALEFORM_MOVIE_METHOD_ON_FRONTEND, LV_0015)) {
				Function.Call(Hash.SCALEFORM_MOVIE_METHOD_ADD_PARAM_INT, iParam0);
				Function.Call(Hash.SCALEFORM_MOVIE_METHOD_ADD_PARAM_INT, iParam1);
				Function.Call(Hash.SCALEFORM_MOVIE_METHOD_ADD_PARAM_INT, iParam2);
				Function.Call(Hash.SCALEFORM_MOVIE_METHOD_ADD_PARAM_INT, iParam3);
				Function.Call(Hash.SCALEFORM_MOVIE_METHOD_ADD_PARAM_INT, iParam4);
				Function.Call(Hash.SCALEFORM_MOVIE_METHOD_ADD_PARAM_FLOAT, fParam5);
				Function.Call(Hash.SCALEFORM_MOVIE_METHOD_ADD_PARAM_INT, Choose(bParam9, 1, 0));
				AddScaleformLabel(sParam6);
				if (!Function.Call<bool>(Hash.IS_STRING_NULL_OR_EMPTY, sParam7)) {
					Function.Call(Hash.BEGIN_TEXT_COMMAND_SCALEFORM_STRING, sParam7);
					if (iParam11 != -1) {
						Function.Call(Hash.ADD_TEXT_COMPONENT_INTEGER, iParam11);
					}
					Function.Call(Hash.END_TEXT_COMMAND_SCALEFORM_STRING);
				}
				if (iParam4 == 1) {
					Function.Call(Hash.SCALEFORM_MOVIE_METHOD_ADD_PARAM_INT, 116);
				} else if (iParam4 == 0) {
					AddScaleformLabel("");
					if (!Function.Call<bool>(Hash.IS_STRING_NULL_OR_EMPTY, sParam12) && !Function.Call<bool>(Hash.IS_STRING_NULL_OR_EMPTY, sParam14)) {
						Function.Call(Hash.SCALEFORM_MOVIE_METHOD_ADD_PARAM_TEXTURE_NAME_STRING, sParam14);
						Function.Call(Hash.SCALEFORM_MOVIE_METHOD_ADD_PARAM_TEXTURE_NAME_STRING, sParam12);
					} else {
						Function.Call(Hash.SCALEFORM_MOVIE_METHOD_ADD_PARAM_INT, 0);
					}
					if (!Function.Call<bool>(Hash.IS_STRING_NULL_OR_EMPTY, sParam13) && !Function.Call<bool>(Hash.IS_STRING_NULL_OR_EMPTY, sParam14)) {
						Function.Call(Hash.SCALEFORM_MOVIE_METHOD_ADD_PARAM_TEXTURE_NAME_STRING, sParam14);
						Function.Call(Hash.SCALEFORM_MOVIE_METHOD_ADD_PARAM_TEXTURE_NAME_STRING, sParam13);
					} else {
						Function.Call(Hash.SCALEFORM_MOVIE_METHOD_ADD_PARAM_INT, 0);
					}
				} else {
					Function.Call(Hash.SCALEFORM_MOVIE_METHOD_ADD_PARAM_BOOL, bParam8);
				}
				Function.Call(Hash.END_SCALEFORM_MOVIE_METHOD);
			}
		}

		/// <summary>
		/// Returns the stored value for the facial feature picked by CurrentSelection 0 to 10; any
		/// other value gives 0.
		/// </summary>
		private int SelectedValue() {
			int value = 0;
			if (CurrentSelection == 0) {
				value = BrowSelection;
			}
			else if (CurrentSelection == 1) {
				value = EyeSelection;
			}
			else if (CurrentSelection == 2) {
				value = NoseSelection;
			}
			else if (CurrentSelection == 3) {
				value = NoseProfileSelection;
			}
			else if (CurrentSelection == 4) {
				value = NoseTipSelection;
			}
			else if (CurrentSelection == 5) {
				value = CheekboneSelection;
			}
			else if (CurrentSelection == 6) {
				value = CheeksSelection;
			}
			else if (CurrentSelection == 7) {
				value = LipsSelection;
			}
			else if (CurrentSelection == 8) {
				value = JawSelection;
			}
			else if (CurrentSelection == 9) {
				value = ChinProfileSelection;
			}
			else if (CurrentSelection == 10) {
				value = ChinShapeSelection;
			}
			return value;
		}
	}
}
