namespace LosSantosHeists.CharacterCreation {
	using GTA;
	using GTA.UI;
	using GTA.Math;
	using GTA.Native;
	using LosSantosHeists;
	
	public partial class CharacterCreator : Script {

		/// <summary>
		/// Sends one menu row to the frontend movie; update chooses UPDATE_SLOT to change an
		/// existing row instead of SET_DATA_SLOT to add one.
		/// </summary>
		private void SetMenuRow(int column, int slot, int menuId, int uniqueId, string label, string valueLabel, int type, int initialIndex, bool update, int firstNumber, int secondNumber, string substring, bool isPlayerName) { string method = null;
			method = "SET_DATA_SLOT";
			if (update) {
				method = "UPDATE_SLOT";
			}
			if (Function.Call<bool>(Hash.BEGIN_SCALEFORM_MOVIE_METHOD_ON_FRONTEND, method)) {
				Function.Call(Hash.SCALEFORM_MOVIE_METHOD_ADD_PARAM_INT, column);
				Function.Call(Hash.SCALEFORM_MOVIE_METHOD_ADD_PARAM_INT, slot);
				Function.Call(Hash.SCALEFORM_MOVIE_METHOD_ADD_PARAM_INT, menuId);
				Function.Call(Hash.SCALEFORM_MOVIE_METHOD_ADD_PARAM_INT, uniqueId);
				Function.Call(Hash.SCALEFORM_MOVIE_METHOD_ADD_PARAM_INT, type);
				// The -1 fills a fixed position between type and initialIndex.
				Function.Call(Hash.SCALEFORM_MOVIE_METHOD_ADD_PARAM_INT, -1);
				Function.Call(Hash.SCALEFORM_MOVIE_METHOD_ADD_PARAM_INT, initialIndex);
				if (!Function.Call<bool>(Hash.IS_STRING_NULL_OR_EMPTY, label)) {
					Function.Call(Hash.BEGIN_TEXT_COMMAND_SCALEFORM_STRING, label);
					Function.Call(Hash.END_TEXT_COMMAND_SCALEFORM_STRING);
				} else {
					AddScaleformLabel("");
				}
				Function.Call(Hash.SCALEFORM_MOVIE_METHOD_ADD_PARAM_INT, 0);
				Function.Call(Hash.SCALEFORM_MOVIE_METHOD_ADD_PARAM_INT, 0);
				// With no label key, the right-hand text is firstNumber, else secondNumber, else substring
				// as a plain string; -1 means unused.
				if (Function.Call<bool>(Hash.IS_STRING_NULL_OR_EMPTY, valueLabel)) {
					if (firstNumber != -1) {
						Function.Call(Hash.SCALEFORM_MOVIE_METHOD_ADD_PARAM_INT, firstNumber);
					}
					else if (secondNumber != -1) {
						Function.Call(Hash.SCALEFORM_MOVIE_METHOD_ADD_PARAM_INT, secondNumber);
					}
					else {
						Function.Call(Hash.BEGIN_TEXT_COMMAND_SCALEFORM_STRING, "STRING");
						if (!Function.Call<bool>(Hash.IS_STRING_NULL_OR_EMPTY, substring)) {
							Function.Call(Hash.ADD_TEXT_COMPONENT_SUBSTRING_PLAYER_NAME, substring);
						} else {
							Function.Call(Hash.ADD_TEXT_COMPONENT_SUBSTRING_PLAYER_NAME, "");
						}
						Function.Call(Hash.END_TEXT_COMMAND_SCALEFORM_STRING);
					}
				} else {
					// With a label key, substring is inserted as raw text when isPlayerName is true and
					// as a text label otherwise, followed by any integers that are not -1.
					Function.Call(Hash.BEGIN_TEXT_COMMAND_SCALEFORM_STRING, valueLabel);
					if (!Function.Call<bool>(Hash.IS_STRING_NULL_OR_EMPTY, substring)) {
						if (isPlayerName) {
							Function.Call(Hash.ADD_TEXT_COMPONENT_SUBSTRING_PLAYER_NAME, substring);
						} else {
							Function.Call(Hash.ADD_TEXT_COMPONENT_SUBSTRING_TEXT_LABEL, substring);
						}
					}
					else if (isPlayerName) {
						Function.Call(Hash.ADD_TEXT_COMPONENT_SUBSTRING_PLAYER_NAME, "");
					}
					if (firstNumber != -1) {
						Function.Call(Hash.ADD_TEXT_COMPONENT_INTEGER, firstNumber);
					}
					if (secondNumber != -1) {
						Function.Call(Hash.ADD_TEXT_COMPONENT_INTEGER, secondNumber);
					}
					Function.Call(Hash.END_TEXT_COMMAND_SCALEFORM_STRING);
				}
				// Only rows with type 2 get 116 in the last position; others get an empty
				// string so the count stays the same.
				if (type == 2) {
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
		private int GetMenuColumn(int menuIndex) {
			int menuColumn = 0;

			switch (menuIndex) {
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
		/// when update is true every row is sent as UPDATE_SLOT and the menu setup calls after the
		/// rows are skipped.
		/// </summary>
		private void UpdateHeritagePreview(PreviewData data, bool update) { int column = 0;
			string portraitDict = null;
			string momPortrait = null;
			string dadPortrait = null;
			bool momIsSpecial = false;
			bool dadIsSpecial = false;
			int momIndex = 0;
			int dadIndex = 0;
			portraitDict = "CHAR_CREATOR_PORTRAITS";
			momPortrait = "Female_";
			dadPortrait = "Male_";
			column = GetMenuColumn(1);


			if (!update) {
				SetDataSlotEmpty(column);
			}
			// Mom above 20 switches the mother portrait to the Special_Female_ set with suffix 0,
			// because momIndex is left at 0 in that case.
			if (Mom > 20) {
				momIsSpecial = true;
			}
			// Dad 21, 22 and 23 (the special fathers) map to suffixes 0, 1 and 2; Dad 20 and below
			// keep their own number. Example: Dad 21 gives Special_Male_0, Dad 20 gives Male_20.
			if (Dad > 19) {
				if (Dad == 21) {
					dadIndex = 0;
				} else if (Dad == 22) {
					dadIndex = 1;
				} else if (Dad == 23) {
					dadIndex = 2;
				}
			}
			if (Dad > 20) {
				dadIsSpecial = true;
			}
			if (momIsSpecial) {
				momPortrait = "Special_Female_";
			} else {
				momIndex = Mom;
			}
			// The portrait texture name is prefix plus index, e.g. Mom 5 gives Female_5.
			momPortrait = momPortrait + momIndex;
			if (dadIsSpecial) {
				dadPortrait = "Special_Male_";
			} else {
				dadIndex = Dad;
			}
			dadPortrait = dadPortrait + dadIndex;
			// Row 0 takes the portrait names as the texture arguments and passes the portrait
			// dictionary as textureDict, so both images are drawn only when the dictionary and each
			// name are non-empty.
			SetHeritageRow(column, 0, data.HeritageMenuId, 0, 0, 0f, "", 0, 0, 0, update, 1, momPortrait, dadPortrait, portraitDict);
			SetHeritageRow(column, 1, data.HeritageMenuId, 1, 2, 0f, "FACE_MUMS", momPortrait, 1, 1, update, 1, 0, 0, 0);
			SetHeritageRow(column, 2, data.HeritageMenuId, 2, 2, 0f, "FACE_DADS", dadPortrait, 1, 1, update, 1, 0, 0, 0);
			// These two rows repeat the ones just above with the same slot numbers.
			SetHeritageRow(column, 1, data.HeritageMenuId, 1, 2, 0f, "FACE_MUMS", momPortrait, 1, 1, update, 1, 0, 0, 0);
			SetHeritageRow(column, 2, data.HeritageMenuId, 2, 2, 0f, "FACE_DADS", dadPortrait, 1, 1, update, 1, 0, 0, 0);
			// Slider rows use type 1 and number -1, so no integer is added to the label and the
			// row ends with the fixed value 116.
			SetHeritageRow(column, 3, data.HeritageMenuId, 3, 1, Resemblance, "FACE_H_DOM", 0, 0, 1, update, -1, 0, 0, 0);
			SetHeritageRow(column, 4, data.HeritageMenuId, 4, 1, SkinTone, "FACE_H_STON", 0, 0, 1, update, -1, 0, 0, 0);
			if (!update) {
				DisplayColumn(column);
				SetColumnFocus(column, 1, 1);
				SetColumnCanJump(column, 1);
				ShowOnlyColumn(column);
				SetDataSlotEmpty(0);
				ShowColumn(0, true);
			}
		}
		
		/// <summary>
		/// Three overloads of SetHeritageRow share one body and differ only in whether the label and
		/// texture arguments are strings or ints; keep the bodies in step, since the parameter
		/// order is the order the movie reads them.
		/// </summary>
		private void SetHeritageRow(int column, int slot, int menuId, int uniqueId, int type, float sliderValue, string label, int valueLabel, int bParam8, int bParam9, bool update, int number, int firstTexture, int secondTexture, int textureDict) { string method = null;
			method = "SET_DATA_SLOT";
			if (update) {
				method = "UPDATE_SLOT";
			}
			if (Function.Call<bool>(Hash.BEGIN_SCALEFORM_MOVIE_METHOD_ON_FRONTEND, method)) {
				Function.Call(Hash.SCALEFORM_MOVIE_METHOD_ADD_PARAM_INT, column);
				Function.Call(Hash.SCALEFORM_MOVIE_METHOD_ADD_PARAM_INT, slot);
				Function.Call(Hash.SCALEFORM_MOVIE_METHOD_ADD_PARAM_INT, menuId);
				Function.Call(Hash.SCALEFORM_MOVIE_METHOD_ADD_PARAM_INT, uniqueId);
				Function.Call(Hash.SCALEFORM_MOVIE_METHOD_ADD_PARAM_INT, type);
				Function.Call(Hash.SCALEFORM_MOVIE_METHOD_ADD_PARAM_FLOAT, sliderValue);
				Function.Call(Hash.SCALEFORM_MOVIE_METHOD_ADD_PARAM_INT, Choose(bParam9, 1, 0));
				// Every SET_DATA_SLOT/UPDATE_SLOT call must push the same number of parameters in
				// the same order, so empty strings are pushed instead of skipping a slot.
				AddScaleformLabel(label);
				if (!Function.Call<bool>(Hash.IS_STRING_NULL_OR_EMPTY, valueLabel)) {
					Function.Call(Hash.BEGIN_TEXT_COMMAND_SCALEFORM_STRING, valueLabel);
					if (number != -1) {
						Function.Call(Hash.ADD_TEXT_COMPONENT_INTEGER, number);
					}
					Function.Call(Hash.END_TEXT_COMMAND_SCALEFORM_STRING);
				}
				// The last parameters depend on type: type 1 sends 116, type 0 sends an empty
				// string and then two image pairs, and any other type sends bParam8 as a bool.
				if (type == 1) {
					Function.Call(Hash.SCALEFORM_MOVIE_METHOD_ADD_PARAM_INT, 116);
				} else if (type == 0) {
					AddScaleformLabel("");
					// Each image is pushed as a dictionary and texture pair; if either is empty a
					// single 0 is pushed in its place.
					if (!Function.Call<bool>(Hash.IS_STRING_NULL_OR_EMPTY, firstTexture) && !Function.Call<bool>(Hash.IS_STRING_NULL_OR_EMPTY, textureDict)) {
						Function.Call(Hash.SCALEFORM_MOVIE_METHOD_ADD_PARAM_TEXTURE_NAME_STRING, textureDict);
						Function.Call(Hash.SCALEFORM_MOVIE_METHOD_ADD_PARAM_TEXTURE_NAME_STRING, firstTexture);
					} else {
						Function.Call(Hash.SCALEFORM_MOVIE_METHOD_ADD_PARAM_INT, 0);
					}
					if (!Function.Call<bool>(Hash.IS_STRING_NULL_OR_EMPTY, secondTexture) && !Function.Call<bool>(Hash.IS_STRING_NULL_OR_EMPTY, textureDict)) {
						Function.Call(Hash.SCALEFORM_MOVIE_METHOD_ADD_PARAM_TEXTURE_NAME_STRING, textureDict);
						Function.Call(Hash.SCALEFORM_MOVIE_METHOD_ADD_PARAM_TEXTURE_NAME_STRING, secondTexture);
					} else {
						Function.Call(Hash.SCALEFORM_MOVIE_METHOD_ADD_PARAM_INT, 0);
					}
				} else {
					Function.Call(Hash.SCALEFORM_MOVIE_METHOD_ADD_PARAM_BOOL, bParam8);
				}
				Function.Call(Hash.END_SCALEFORM_MOVIE_METHOD);
			}
		}

		private void SetHeritageRow(int column, int slot, int menuId, int uniqueId, int type, float sliderValue, string label, string valueLabel, int bParam8, int bParam9, bool update, int number, int firstTexture, int secondTexture, int textureDict) { string method = null;
			method = "SET_DATA_SLOT";
			if (update) {
				method = "UPDATE_SLOT";
			}
			if (Function.Call<bool>(Hash.BEGIN_SCALEFORM_MOVIE_METHOD_ON_FRONTEND, method)) {
				Function.Call(Hash.SCALEFORM_MOVIE_METHOD_ADD_PARAM_INT, column);
				Function.Call(Hash.SCALEFORM_MOVIE_METHOD_ADD_PARAM_INT, slot);
				Function.Call(Hash.SCALEFORM_MOVIE_METHOD_ADD_PARAM_INT, menuId);
				Function.Call(Hash.SCALEFORM_MOVIE_METHOD_ADD_PARAM_INT, uniqueId);
				Function.Call(Hash.SCALEFORM_MOVIE_METHOD_ADD_PARAM_INT, type);
				Function.Call(Hash.SCALEFORM_MOVIE_METHOD_ADD_PARAM_FLOAT, sliderValue);
				Function.Call(Hash.SCALEFORM_MOVIE_METHOD_ADD_PARAM_INT, Choose(bParam9, 1, 0));
				AddScaleformLabel(label);
				if (!Function.Call<bool>(Hash.IS_STRING_NULL_OR_EMPTY, valueLabel)) {
					Function.Call(Hash.BEGIN_TEXT_COMMAND_SCALEFORM_STRING, valueLabel);
					if (number != -1) {
						Function.Call(Hash.ADD_TEXT_COMPONENT_INTEGER, number);
					}
					Function.Call(Hash.END_TEXT_COMMAND_SCALEFORM_STRING);
				}
				if (type == 1) {
					Function.Call(Hash.SCALEFORM_MOVIE_METHOD_ADD_PARAM_INT, 116);
				} else if (type == 0) {
					AddScaleformLabel("");
					if (!Function.Call<bool>(Hash.IS_STRING_NULL_OR_EMPTY, firstTexture) && !Function.Call<bool>(Hash.IS_STRING_NULL_OR_EMPTY, textureDict)) {
						Function.Call(Hash.SCALEFORM_MOVIE_METHOD_ADD_PARAM_TEXTURE_NAME_STRING, textureDict);
						Function.Call(Hash.SCALEFORM_MOVIE_METHOD_ADD_PARAM_TEXTURE_NAME_STRING, firstTexture);
					} else {
						Function.Call(Hash.SCALEFORM_MOVIE_METHOD_ADD_PARAM_INT, 0);
					}
					if (!Function.Call<bool>(Hash.IS_STRING_NULL_OR_EMPTY, secondTexture) && !Function.Call<bool>(Hash.IS_STRING_NULL_OR_EMPTY, textureDict)) {
						Function.Call(Hash.SCALEFORM_MOVIE_METHOD_ADD_PARAM_TEXTURE_NAME_STRING, textureDict);
						Function.Call(Hash.SCALEFORM_MOVIE_METHOD_ADD_PARAM_TEXTURE_NAME_STRING, secondTexture);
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
		/// Sets the description text for menu column; number -1 adds no number and an empty
		/// playerName adds no name.
		/// </summary>
		private void SetDescription(int column, string label, bool bParam2, int number, string playerName) {
			if (Function.Call<bool>(Hash.BEGIN_SCALEFORM_MOVIE_METHOD_ON_FRONTEND, "SET_DESCRIPTION")) {
				Function.Call(Hash.SCALEFORM_MOVIE_METHOD_ADD_PARAM_INT, column);
				Function.Call(Hash.BEGIN_TEXT_COMMAND_SCALEFORM_STRING, label);
				if (number != -1) {
					Function.Call(Hash.ADD_TEXT_COMPONENT_INTEGER, number);
				}
				if (!Function.Call<bool>(Hash.IS_STRING_NULL_OR_EMPTY, playerName)) {
					Function.Call(Hash.ADD_TEXT_COMPONENT_SUBSTRING_PLAYER_NAME, playerName);
				}
				// The unparsed end is used here, unlike the row functions.
				Function.Call(Hash.END_TEXT_COMMAND_UNPARSED_SCALEFORM_STRING);
				Function.Call(Hash.SCALEFORM_MOVIE_METHOD_ADD_PARAM_BOOL, bParam2);
				Function.Call(Hash.END_SCALEFORM_MOVIE_METHOD);
			}
		}

		private void SetHeritageRow(int column, int slot, int menuId, int uniqueId, int type, float sliderValue, string label, int valueLabel, int bParam8, int bParam9, bool update, int number, string firstTexture, string secondTexture, string textureDict) { string method = null;
			method = "SET_DATA_SLOT";
			if (update) {
				method = "UPDATE_SLOT";
			}
			if (Function.Call<bool>(Hash.BEGIN_SCALEFORM_MOVIE_METHOD_ON_FRONTEND, method)) {
				Function.Call(Hash.SCALEFORM_MOVIE_METHOD_ADD_PARAM_INT, column);
				Function.Call(Hash.SCALEFORM_MOVIE_METHOD_ADD_PARAM_INT, slot);
				Function.Call(Hash.SCALEFORM_MOVIE_METHOD_ADD_PARAM_INT, menuId);
				Function.Call(Hash.SCALEFORM_MOVIE_METHOD_ADD_PARAM_INT, uniqueId);
				Function.Call(Hash.SCALEFORM_MOVIE_METHOD_ADD_PARAM_INT, type);
				Function.Call(Hash.SCALEFORM_MOVIE_METHOD_ADD_PARAM_FLOAT, sliderValue);
				Function.Call(Hash.SCALEFORM_MOVIE_METHOD_ADD_PARAM_INT, Choose(bParam9, 1, 0));
				AddScaleformLabel(label);
				if (!Function.Call<bool>(Hash.IS_STRING_NULL_OR_EMPTY, valueLabel)) {
					Function.Call(Hash.BEGIN_TEXT_COMMAND_SCALEFORM_STRING, valueLabel);
					if (number != -1) {
						Function.Call(Hash.ADD_TEXT_COMPONENT_INTEGER, number);
					}
					Function.Call(Hash.END_TEXT_COMMAND_SCALEFORM_STRING);
				}
				if (type == 1) {
					Function.Call(Hash.SCALEFORM_MOVIE_METHOD_ADD_PARAM_INT, 116);
				} else if (type == 0) {
					AddScaleformLabel("");
					if (!Function.Call<bool>(Hash.IS_STRING_NULL_OR_EMPTY, firstTexture) && !Function.Call<bool>(Hash.IS_STRING_NULL_OR_EMPTY, textureDict)) {
						Function.Call(Hash.SCALEFORM_MOVIE_METHOD_ADD_PARAM_TEXTURE_NAME_STRING, textureDict);
						Function.Call(Hash.SCALEFORM_MOVIE_METHOD_ADD_PARAM_TEXTURE_NAME_STRING, firstTexture);
					} else {
						Function.Call(Hash.SCALEFORM_MOVIE_METHOD_ADD_PARAM_INT, 0);
					}
					if (!Function.Call<bool>(Hash.IS_STRING_NULL_OR_EMPTY, secondTexture) && !Function.Call<bool>(Hash.IS_STRING_NULL_OR_EMPTY, textureDict)) {
						Function.Call(Hash.SCALEFORM_MOVIE_METHOD_ADD_PARAM_TEXTURE_NAME_STRING, textureDict);
						Function.Call(Hash.SCALEFORM_MOVIE_METHOD_ADD_PARAM_TEXTURE_NAME_STRING, secondTexture);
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
