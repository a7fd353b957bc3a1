/*
 * Builds a Scaleform frontend menu for editing a character's face and head overlays, and drives it
 * from the script's tick. Each menu helper opens a frontend movie method, pushes its parameters in
 * a fixed order and then closes it. A column is filled with SetMenuRow calls and then shown with
 * DisplayDataSlot; SetMainMenuRows does this for the main menu. FillAppearanceOption looks up an
 * appearance option's label, overlay, index range, opacity and colour data and writes them into a
 * PreviewData record through SetAppearanceOption. OnTick calls Invoke once and then hands every
 * later running tick to Control.
 */
using GTA.Math;
using GTA.Native;
using System;

namespace LosSantosHeists.CharacterCreation
{
	public partial class CharacterCreator : GTA.Script
	{

		private int ReturnValueUpdate = -1;
		/// <summary>
		/// Starts at 0, which makes the next running tick call Invoke. OnTick then sets it to 1 so
		/// that every later tick goes to Control. Nothing in this file sets it back to 0.
		/// </summary>
		private int scriptInvoke;
		private GTA.Camera Cam1;
		private GTA.Camera Cam2;
		private GTA.Camera Cam3;
		private GTA.Prop MugshotBoard;
		private GTA.Prop MugshotIDText;
		private int DigitalCameraScaleform;
		/// <summary>
		/// A text label key rather than display text. The game resolves it to a string when it is
		/// pushed through a text command.
		/// </summary>
		private string bannerText = "FACE_TITLE";
		private GTA.InputMethod lastUpdatedInputMethod;
		/// <summary>
		/// Holds eleven entries, indexed 0 to 10. Any index outside that range throws
		/// IndexOutOfRangeException.
		/// </summary>
		private int[] FeaturesType = new int[11];
		private int hairColorUpdate;
		private int eyebrowColorUpdate;
		private int facialhairColorUpdate;
		private int lipstickColorUpdate;
		/// <summary>
		/// These public static fields hold the chosen face values. Because they are static, every
		/// instance shares them, and other classes can read them without a reference to the script.
		/// </summary>
		public static int Mom;
		public static int Dad;
		public static float SkinTone;
		public static float Resemblance;
		public static float BrowUpDown;
		public static float BrowInOut;
		public static float Eyes;
		public static float NoseUpDown;
		public static float NoseNarrowWide;
		public static float NoseLength;
		public static float NoseCurve;
		public static float NoseTip;
		public static float NoseBoneTwist;
		public static float CheekbonesUpDown;
		public static float CheekbonesInOut;
		public static float Cheeks;
		public static float Lips;
		public static float JawNarrowWide;
		public static float JawRoundSquare;
		public static float ChinProfileInOut;
		public static float ChinProfileUpDown;
		public static float ChinRoundedBum;
		public static float ChinSquarePointed;
		public static int HairSelection;
		public static int EyeBrowSelection;
		public static int FacialHairSelection;
		public static int SkinBlemishesSelection;
		public static int SkinAgingSelection;
		public static int SkinCompSelection;
		public static int MoleFrecklesSelection;
		public static int SkinDamageSelection;
		public static int EyeColorSelection;
		public static int EyeMakeupSelection;
		public static int LipstickSelection;
		public static int HairColor;
		public static int FacialHairColor;
		public static int EyeBrowColor;
		public static int LipstickColor;
		private int CurrentSelection;
		private int ReturnSelectionValue;
		private int BrowSelection;
		private int EyeSelection;
		private int NoseSelection;
		private int NoseProfileSelection;
		private int NoseTipSelection;
		private int CheekboneSelection;
		private int CheeksSelection;
		private int LipsSelection;
		private int JawSelection;
		private int ChinProfileSelection;
		private int ChinShapeProfile;
		private int ChinShapeSelection;

		private CharacterCreator.MenuIndex MenuState;
		private CharacterCreator.MenuIndex ButtonsState;
		private PreviewData FacePreviews;
		private int Choose(bool condition, int whenTrue, int whenFalse)
		{
			if (condition)
			{
				return whenTrue;
			}
			return whenFalse;
		}
		/// <summary>
		/// Only exactly 1 counts as true here, so 2 or -1 selects whenFalse. The int overloads of
		/// ShowColumn and SetColumnCanJump differ: they treat any nonzero value as true.
		/// </summary>
		private int Choose(int condition, int whenTrue, int whenFalse)
		{
			if (condition == 1)
			{
				return whenTrue;
			}
			return whenFalse;
		}
		/// <summary>
		/// Pushes a text label as one string parameter of the Scaleform method that is already
		/// open. It must sit between a begin and an end call, and every caller in this file calls
		/// it there.
		/// </summary>
		private void AddScaleformLabel(string label)
		{
			Function.Call(Hash.BEGIN_TEXT_COMMAND_SCALEFORM_STRING, label);
			Function.Call(Hash.END_TEXT_COMMAND_SCALEFORM_STRING);
		}
		/// <summary>
		/// Sends DISPLAY_DATA_SLOT for the column once its rows have been set, as SetMainMenuRows
		/// does for column 0. If the method cannot be begun, nothing is sent.
		/// </summary>
		private void DisplayDataSlot(int column)
		{
			if (Function.Call<bool>(Hash.BEGIN_SCALEFORM_MOVIE_METHOD_ON_FRONTEND, new InputArgument[]
			{
				"DISPLAY_DATA_SLOT"
			}))
			{
				Function.Call(Hash.SCALEFORM_MOVIE_METHOD_ADD_PARAM_INT, new InputArgument[]
				{
					column
				});
				Function.Call(Hash.END_SCALEFORM_MOVIE_METHOD, new InputArgument[0]);
			}
		}
		/// <summary>
		/// Fills the record for one of the attribute indices 0 to 20 and returns true when one of
		/// them matched. Overlay options take their maximum index from GET_PED_HEAD_OVERLAY_NUM for
		/// the overlay they name, so their range follows the game's own count. Options with colour
		/// take their maximum colour from the hair or makeup tint count.
		/// </summary>
		private bool FillAppearanceOption(PreviewData appearance, int attribute)
		{
			// IsFilled is cleared first so that an attribute index outside 0 to 20 leaves it at zero
			// and the method returns false; only a matched case sets it back to 1 through
			// SetAppearanceOption.
			appearance.IsFilled = 0;
			switch (attribute)
			{
			case 0:
				// Cases 0 and 1 differ only in default value (11 and 1) and colour group (1 and
				// 2). Both store IsOverlay 0 and an index range from 0 to 7.
				this.SetAppearanceOption(appearance, "FACE_A_HS", 0, 7, 0, 1, 1, 11, 100f, 0, 0, 7, 100f, 100f, 0, Function.Call<int>(Hash.GET_NUM_PED_HAIR_TINTS, new InputArgument[0]), 1);
				break;
			case 1:
				this.SetAppearanceOption(appearance, "FACE_A_HS", 0, 7, 0, 1, 1, 1, 100f, 0, 0, 7, 100f, 100f, 0, Function.Call<int>(Hash.GET_NUM_PED_HAIR_TINTS, new InputArgument[0]), 2);
				break;
			case 2:
				// Cases 2 and 3 get their default from GET_RANDOM_INT_IN_RANGE, with bounds 1 and
				// 13 or 13 and 28. Two calls for the same attribute can therefore store different
				// defaults.
				this.SetAppearanceOption(appearance, "FACE_F_EYEBR", 1, 2, 1, 1, 1, Function.Call<int>(Hash.GET_RANDOM_INT_IN_RANGE, new InputArgument[]
				{
					1,
					13
				}), 100f, 0, 0, Function.Call<int>(Hash.GET_PED_HEAD_OVERLAY_NUM, new InputArgument[]
				{
					2
				}), 0f, 100f, 0, Function.Call<int>(Hash.GET_NUM_PED_HAIR_TINTS, new InputArgument[0]), 1);
				break;
			case 3:
				this.SetAppearanceOption(appearance, "FACE_F_EYEBR", 1, 2, 1, 1, 1, Function.Call<int>(Hash.GET_RANDOM_INT_IN_RANGE, new InputArgument[]
				{
					13,
					28
				}), 100f, 0, 0, Function.Call<int>(Hash.GET_PED_HEAD_OVERLAY_NUM, new InputArgument[]
				{
					2
				}), 0f, 100f, 0, Function.Call<int>(Hash.GET_NUM_PED_HAIR_TINTS, new InputArgument[0]), 2);
				break;
			case 4:
				// Cases 4 to 9 and 11 to 20 store -1 as the minimum index. Cases 4 to 15 also let
				// opacity run from 0 to 100.
				this.SetAppearanceOption(appearance, "FACE_F_BEARD", 1, 1, 1, 1, 1, -1, 100f, 0, -1, Function.Call<int>(Hash.GET_PED_HEAD_OVERLAY_NUM, new InputArgument[]
				{
					1
				}), 0f, 100f, 0, Function.Call<int>(Hash.GET_NUM_PED_HAIR_TINTS, new InputArgument[0]), 2);
				break;
			case 5:
				// Cases 5 to 9 set HasColor 0 and colour group 0, yet they still store 5 as the
				// maximum colour.
				this.SetAppearanceOption(appearance, "FACE_F_SKINB", 1, 0, 1, 0, 0, -1, 100f, 0, -1, Function.Call<int>(Hash.GET_PED_HEAD_OVERLAY_NUM, new InputArgument[]
				{
					0
				}), 0f, 100f, 0, 5, 0);
				break;
			case 6:
				this.SetAppearanceOption(appearance, "FACE_F_SKINA", 1, 3, 1, 0, 0, -1, 100f, 0, -1, Function.Call<int>(Hash.GET_PED_HEAD_OVERLAY_NUM, new InputArgument[]
				{
					3
				}), 0f, 100f, 0, 5, 0);
				break;
			case 7:
				this.SetAppearanceOption(appearance, "FACE_F_SKC", 1, 6, 1, 0, 0, -1, 100f, 0, -1, Function.Call<int>(Hash.GET_PED_HEAD_OVERLAY_NUM, new InputArgument[]
				{
					6
				}), 0f, 100f, 0, 5, 0);
				break;
			case 8:
				this.SetAppearanceOption(appearance, "FACE_F_MOLE", 1, 9, 1, 0, 0, -1, 100f, 0, -1, Function.Call<int>(Hash.GET_PED_HEAD_OVERLAY_NUM, new InputArgument[]
				{
					9
				}), 0f, 100f, 0, 5, 0);
				break;
			case 9:
				this.SetAppearanceOption(appearance, "FACE_F_SUND", 1, 7, 1, 0, 0, -1, 100f, 0, -1, Function.Call<int>(Hash.GET_PED_HEAD_OVERLAY_NUM, new InputArgument[]
				{
					7
				}), 0f, 100f, 0, 5, 0);
				break;
			case 10:
				// Together with cases 0 and 1, this is one of only three non-overlay options. Its
				// index runs from 0 to 8, with a default of 0.
				this.SetAppearanceOption(appearance, "FACE_APP_EYE", 0, 7, 0, 0, 0, 0, 100f, 0, 0, 8, 0f, 100f, 0, 5, 0);
				break;
			case 11:
				// Cases 11 and 14 share this label and overlay 4, just as cases 13 and 15 share
				// overlay 8. In each pair the first case has default 4 and colour group 1, and the
				// second has default -1 and colour group 2.
				this.SetAppearanceOption(appearance, "FACE_F_EYEM", 1, 4, 1, 0, 0, 4, 50f, 0, -1, Function.Call<int>(Hash.GET_PED_HEAD_OVERLAY_NUM, new InputArgument[]
				{
					4
				}), 0f, 100f, 0, 5, 1);
				break;
			case 12:
				// Blush is the only option with a default opacity of 25. It draws its colour range
				// from the makeup tint count.
				this.SetAppearanceOption(appearance, "FACE_F_BLUSH", 1, 5, 1, 1, 2, -1, 25f, 0, -1, Function.Call<int>(Hash.GET_PED_HEAD_OVERLAY_NUM, new InputArgument[]
				{
					5
				}), 0f, 100f, 0, Function.Call<int>(Hash.GET_NUM_PED_MAKEUP_TINTS, new InputArgument[0]), 1);
				break;
			case 13:
				this.SetAppearanceOption(appearance, "FACE_F_LIPST", 1, 8, 1, 1, 2, 4, 50f, 0, -1, Function.Call<int>(Hash.GET_PED_HEAD_OVERLAY_NUM, new InputArgument[]
				{
					8
				}), 0f, 100f, 0, Function.Call<int>(Hash.GET_NUM_PED_MAKEUP_TINTS, new InputArgument[0]), 1);
				break;
			case 14:
				this.SetAppearanceOption(appearance, "FACE_F_EYEM", 1, 4, 1, 0, 0, -1, 50f, 0, -1, Function.Call<int>(Hash.GET_PED_HEAD_OVERLAY_NUM, new InputArgument[]
				{
					4
				}), 0f, 100f, 0, 5, 2);
				break;
			case 15:
				this.SetAppearanceOption(appearance, "FACE_F_LIPST", 1, 8, 1, 1, 2, -1, 50f, 0, -1, Function.Call<int>(Hash.GET_PED_HEAD_OVERLAY_NUM, new InputArgument[]
				{
					8
				}), 0f, 100f, 0, Function.Call<int>(Hash.GET_NUM_PED_MAKEUP_TINTS, new InputArgument[0]), 2);
				break;
			case 16:
				// Cases 16 to 20 pass an empty label, HasOpacity 0, both opacity limits at 100 and
				// a maximum colour of 0. Each of them uses colour group 3 or 4, and overlays 11
				// and 12 appear in both groups.
				this.SetAppearanceOption(appearance, "", 1, 11, 0, 0, 0, -1, 100f, 0, -1, Function.Call<int>(Hash.GET_PED_HEAD_OVERLAY_NUM, new InputArgument[]
				{
					11
				}), 100f, 100f, 0, 0, 3);
				break;
			case 17:
				this.SetAppearanceOption(appearance, "", 1, 12, 0, 0, 0, -1, 100f, 0, -1, Function.Call<int>(Hash.GET_PED_HEAD_OVERLAY_NUM, new InputArgument[]
				{
					12
				}), 100f, 100f, 0, 0, 3);
				break;
			case 18:
				this.SetAppearanceOption(appearance, "", 1, 10, 0, 1, 1, -1, 100f, 0, -1, Function.Call<int>(Hash.GET_PED_HEAD_OVERLAY_NUM, new InputArgument[]
				{
					10
				}), 100f, 100f, 0, 0, 4);
				break;
			case 19:
				this.SetAppearanceOption(appearance, "", 1, 11, 0, 0, 0, -1, 100f, 0, -1, Function.Call<int>(Hash.GET_PED_HEAD_OVERLAY_NUM, new InputArgument[]
				{
					11
				}), 100f, 100f, 0, 0, 4);
				break;
			case 20:
				this.SetAppearanceOption(appearance, "", 1, 12, 0, 0, 0, -1, 100f, 0, -1, Function.Call<int>(Hash.GET_PED_HEAD_OVERLAY_NUM, new InputArgument[]
				{
					12
				}), 100f, 100f, 0, 0, 4);
				break;
			}
			return Convert.ToBoolean(appearance.IsFilled);
		}
		/// <summary>
		/// Copies one option's ranges into IsOverlay to ColorGroup and sets IsFilled to 1 to mark the record as
		/// filled. The argument order must match the field order here, because every call in
		/// FillAppearanceOption passes them by position.
		/// </summary>
		private void SetAppearanceOption(PreviewData appearance, string label, int isOverlay, int overlayIndex, int hasOpacity, int hasColor, int colorType, int defaultValue, float defaultOpacity, int minValue, int minIndex, int maxIndex, float minOpacity, float maxOpacity, int minColor, int maxColor, int colorGroup)
		{
			appearance.IsOverlay = isOverlay;
			appearance.OverlayIndex = overlayIndex;
			appearance.HasOpacity = hasOpacity;
			appearance.HasColor = hasColor;
			appearance.ColorType = colorType;
			appearance.DefaultValue = defaultValue;
			appearance.DefaultOpacity = defaultOpacity;
			appearance.MinValue = minValue;
			appearance.MinIndex = minIndex;
			appearance.MaxIndex = maxIndex;
			appearance.MinOpacity = minOpacity;
			appearance.MaxOpacity = maxOpacity;
			appearance.MinColor = minColor;
			appearance.MaxColor = maxColor;
			appearance.ColorGroup = colorGroup;
			appearance.IsFilled = 1;
		}
		private bool func_1312(PreviewData state)
		{
			return state.f_467 == 0;
		}
		private void SetOpenMenu(PreviewData state, int value)
		{
			state.OpenMenu = value;
		}
		/// <summary>
		/// Hides columns 0 to 7 and calls Wait(0) after each one, so a single call spans at least
		/// eight frames. It then shows visibleColumn. A negative argument leaves every column
		/// hidden, and a value above 7 is shown without first being hidden.
		/// </summary>
		private void ShowOnlyColumn(int visibleColumn)
		{
			int column = 0;
			while (column <= 7)
			{
				this.ShowColumn(column, false);
				column++;
				CharacterCreator.Wait(0);
			}
			if (visibleColumn >= 0)
			{
				this.ShowColumn(visibleColumn, true);
			}
		}
		private void ShowColumn(int column, bool visible)
		{
			if (Function.Call<bool>(Hash.BEGIN_SCALEFORM_MOVIE_METHOD_ON_FRONTEND, new InputArgument[]
			{
				"SHOW_COLUMN"
			}))
			{
				Function.Call(Hash.SCALEFORM_MOVIE_METHOD_ADD_PARAM_INT, new InputArgument[]
				{
					column
				});
				Function.Call(Hash.SCALEFORM_MOVIE_METHOD_ADD_PARAM_BOOL, new InputArgument[]
				{
					visible
				});
				Function.Call(Hash.END_SCALEFORM_MOVIE_METHOD, new InputArgument[0]);
			}
		}
		/// <summary>
		/// Any nonzero visible value shows the column, so 2 shows it as well. Choose(int, ...) is
		/// stricter and needs exactly 1.
		/// </summary>
		private void ShowColumn(int column, int visible)
		{
			bool isVisible = Convert.ToBoolean(visible);
			if (Function.Call<bool>(Hash.BEGIN_SCALEFORM_MOVIE_METHOD_ON_FRONTEND, new InputArgument[]
			{
				"SHOW_COLUMN"
			}))
			{
				Function.Call(Hash.SCALEFORM_MOVIE_METHOD_ADD_PARAM_INT, new InputArgument[]
				{
					column
				});
				Function.Call(Hash.SCALEFORM_MOVIE_METHOD_ADD_PARAM_BOOL, new InputArgument[]
				{
					isVisible
				});
				Function.Call(Hash.END_SCALEFORM_MOVIE_METHOD, new InputArgument[0]);
			}
		}
		/// <summary>
		/// Writes five main-menu rows into column 0 at slots 0 to 4. With update 0, the column is
		/// emptied first and, after it is displayed, becomes the only visible column. With update
		/// 1, SetMenuRow sends UPDATE_SLOT so the existing rows change in place. gender indexes a
		/// two-entry array, so any value other than 0 or 1 throws.
		/// </summary>
		private void SetMainMenuRows(int update, int gender)
		{
			if (update == 0)
			{
				this.SetDataSlotEmpty(0);
			}
			int slot = 0;
			string[] genderLabels = new string[]
			{
				"FACE_MALE",
				"FACE_FEMALE"
			};
			// Only this row has a value label, which shows the male or female label. The other
			// rows pass an empty label with both numbers at -1, so SetMenuRow pushes an empty
			// player-name string as their value.
			this.SetMenuRow(0, slot, 0, 0, "FACE_SEX", genderLabels[gender], 0, 4, update, -1, -1, 0, 0);
			slot++;
			// Unique ids run 0, 1, 2, 3 and then 6 for the save row, so they do not follow the
			// slot numbers.
			this.SetMenuRow(0, slot, 0, 1, "FACE_HERI", "", 1, 4, update, -1, -1, 0, 0);
			slot++;
			this.SetMenuRow(0, slot, 0, 2, "FACE_FEAT", "", 1, 4, update, -1, -1, 0, 0);
			slot++;
			this.SetMenuRow(0, slot, 0, 3, "FACE_APP", "", 1, 4, update, -1, -1, 0, 0);
			slot++;
			// The save row uses type 2, which makes SetMenuRow push the number 116 as its final
			// argument in place of an empty string.
			this.SetMenuRow(0, slot, 0, 6, "FACE_SAVE", "", 2, 1, update, -1, -1, 0, 0);
			this.DisplayDataSlot(0);
			if (update == 0)
			{
				this.ShowOnlyColumn(0);
			}
		}
		private void SetColumnFocus(int column, int hasFocus, int highlight)
		{
			if (Function.Call<bool>(Hash.BEGIN_SCALEFORM_MOVIE_METHOD_ON_FRONTEND, new InputArgument[]
			{
				"SET_COLUMN_FOCUS"
			}))
			{
				Function.Call(Hash.SCALEFORM_MOVIE_METHOD_ADD_PARAM_INT, new InputArgument[]
				{
					column
				});
				Function.Call(Hash.SCALEFORM_MOVIE_METHOD_ADD_PARAM_BOOL, new InputArgument[]
				{
					hasFocus
				});
				Function.Call(Hash.SCALEFORM_MOVIE_METHOD_ADD_PARAM_BOOL, new InputArgument[]
				{
					hasFocus
				});
				Function.Call(Hash.SCALEFORM_MOVIE_METHOD_ADD_PARAM_BOOL, new InputArgument[]
				{
					highlight
				});
				Function.Call(Hash.END_SCALEFORM_MOVIE_METHOD, new InputArgument[0]);
			}
		}
		/// <summary>
		/// Opens SET_DATA_SLOT for a new row, or UPDATE_SLOT when update is 1. It then pushes
		/// column, slot, menuId, uniqueId, type, a fixed -1, initialIndex, the row label, two
		/// zeros, the value and a trailing parameter. The movie reads these by position, so the
		/// order must stay fixed.
		/// </summary>
		private void SetMenuRow(int column, int slot, int menuId, int uniqueId, string label, string valueLabel, int type, int initialIndex, int update, int firstNumber, int secondNumber, int substring, int isPlayerName)
		{
			string method = "SET_DATA_SLOT";
			if (update == 1)
			{
				method = "UPDATE_SLOT";
			}
			if (Function.Call<bool>(Hash.BEGIN_SCALEFORM_MOVIE_METHOD_ON_FRONTEND, new InputArgument[]
			{
				method
			}))
			{
				Function.Call(Hash.SCALEFORM_MOVIE_METHOD_ADD_PARAM_INT, new InputArgument[]
				{
					column
				});
				Function.Call(Hash.SCALEFORM_MOVIE_METHOD_ADD_PARAM_INT, new InputArgument[]
				{
					slot
				});
				Function.Call(Hash.SCALEFORM_MOVIE_METHOD_ADD_PARAM_INT, new InputArgument[]
				{
					menuId
				});
				Function.Call(Hash.SCALEFORM_MOVIE_METHOD_ADD_PARAM_INT, new InputArgument[]
				{
					uniqueId
				});
				Function.Call(Hash.SCALEFORM_MOVIE_METHOD_ADD_PARAM_INT, new InputArgument[]
				{
					type
				});
				Function.Call(Hash.SCALEFORM_MOVIE_METHOD_ADD_PARAM_INT, new InputArgument[]
				{
					-1
				});
				Function.Call(Hash.SCALEFORM_MOVIE_METHOD_ADD_PARAM_INT, new InputArgument[]
				{
					initialIndex
				});
				// An empty label is still pushed as an empty string so that every later parameter
				// keeps its position.
				if (!Function.Call<bool>(Hash.IS_STRING_NULL_OR_EMPTY, new InputArgument[]
				{
					label
				}))
				{
					Function.Call(Hash.BEGIN_TEXT_COMMAND_SCALEFORM_STRING, new InputArgument[]
					{
						label
					});
					Function.Call(Hash.END_TEXT_COMMAND_SCALEFORM_STRING, new InputArgument[0]);
				}
				else
				{
					this.AddScaleformLabel("");
				}
				Function.Call(Hash.SCALEFORM_MOVIE_METHOD_ADD_PARAM_INT, new InputArgument[]
				{
					0
				});
				Function.Call(Hash.SCALEFORM_MOVIE_METHOD_ADD_PARAM_INT, new InputArgument[]
				{
					0
				});
				// Without a value label, the value is a single plain parameter: firstNumber if it
				// is not -1, otherwise secondNumber, otherwise an empty player-name string. For
				// example, firstNumber 3 with secondNumber 7 pushes only 3.
				if (Function.Call<bool>(Hash.IS_STRING_NULL_OR_EMPTY, new InputArgument[]
				{
					valueLabel
				}))
				{
					if (firstNumber != -1)
					{
						Function.Call(Hash.SCALEFORM_MOVIE_METHOD_ADD_PARAM_INT, new InputArgument[]
						{
							firstNumber
						});
					}
					else if (secondNumber != -1)
					{
						Function.Call(Hash.SCALEFORM_MOVIE_METHOD_ADD_PARAM_INT, new InputArgument[]
						{
							secondNumber
						});
					}
					else
					{
						Function.Call(Hash.BEGIN_TEXT_COMMAND_SCALEFORM_STRING, new InputArgument[]
						{
							"STRING"
						});
						Function.Call(Hash.ADD_TEXT_COMPONENT_SUBSTRING_PLAYER_NAME, new InputArgument[]
						{
							""
						});
						Function.Call(Hash.END_TEXT_COMMAND_SCALEFORM_STRING, new InputArgument[0]);
					}
				}
				else
				{
					// With a value label, the numbers become integer components of that label
					// instead. Each is added only when it is not -1, so firstNumber 3 and
					// secondNumber 7 both enter the text in that order.
					Function.Call(Hash.BEGIN_TEXT_COMMAND_SCALEFORM_STRING, new InputArgument[]
					{
						valueLabel
					});
					if (Function.Call<bool>(Hash.IS_STRING_NULL_OR_EMPTY, new InputArgument[]
					{
						substring
					}))
					{
						if (isPlayerName == 1)
						{
							Function.Call(Hash.ADD_TEXT_COMPONENT_SUBSTRING_PLAYER_NAME, new InputArgument[]
							{
								substring
							});
						}
						else
						{
							Function.Call(Hash.ADD_TEXT_COMPONENT_SUBSTRING_TEXT_LABEL, new InputArgument[]
							{
								substring
							});
						}
					}
					else if (isPlayerName == 1)
					{
						Function.Call(Hash.ADD_TEXT_COMPONENT_SUBSTRING_PLAYER_NAME, new InputArgument[]
						{
							""
						});
					}
					if (firstNumber != -1)
					{
						Function.Call(Hash.ADD_TEXT_COMPONENT_INTEGER, new InputArgument[]
						{
							firstNumber
						});
					}
					if (secondNumber != -1)
					{
						Function.Call(Hash.ADD_TEXT_COMPONENT_INTEGER, new InputArgument[]
						{
							secondNumber
						});
					}
					Function.Call(Hash.END_TEXT_COMMAND_SCALEFORM_STRING, new InputArgument[0]);
				}
				// The trailing parameter is always present, so every row sends the same number of
				// values. Type 2 sends the integer 116, and any other type sends an empty label.
				if (type == 2)
				{
					Function.Call(Hash.SCALEFORM_MOVIE_METHOD_ADD_PARAM_INT, new InputArgument[]
					{
						116
					});
				}
				else
				{
					this.AddScaleformLabel("");
				}
				Function.Call(Hash.END_SCALEFORM_MOVIE_METHOD, new InputArgument[0]);
			}
		}
		/// <summary>
		/// Pushes column, title, subtitle and a count line. An empty subtitle or count label is
		/// still sent as an empty string, so the count line stays in the third text position. The
		/// count label takes firstNumber and secondNumber as integer components and skips any that
		/// is -1: 2 and 5 fill both, while 2 and -1 fill only the first.
		/// </summary>
		private void SetColumnTitle(int column, string title, string subtitle, string countLabel, int firstNumber, int secondNumber)
		{
			if (Function.Call<bool>(Hash.BEGIN_SCALEFORM_MOVIE_METHOD_ON_FRONTEND, new InputArgument[]
			{
				"SET_COLUMN_TITLE"
			}))
			{
				Function.Call(Hash.SCALEFORM_MOVIE_METHOD_ADD_PARAM_INT, new InputArgument[]
				{
					column
				});
				this.AddScaleformLabel(title);
				if (!Function.Call<bool>(Hash.IS_STRING_NULL_OR_EMPTY, new InputArgument[]
				{
					subtitle
				}))
				{
					this.AddScaleformLabel(subtitle);
				}
				else
				{
					this.AddScaleformLabel("");
				}
				if (!Function.Call<bool>(Hash.IS_STRING_NULL_OR_EMPTY, new InputArgument[]
				{
					countLabel
				}))
				{
					Function.Call(Hash.BEGIN_TEXT_COMMAND_SCALEFORM_STRING, new InputArgument[]
					{
						countLabel
					});
					if (firstNumber != -1)
					{
						Function.Call(Hash.ADD_TEXT_COMPONENT_INTEGER, new InputArgument[]
						{
							firstNumber
						});
					}
					if (secondNumber != -1)
					{
						Function.Call(Hash.ADD_TEXT_COMPONENT_INTEGER, new InputArgument[]
						{
							secondNumber
						});
					}
					Function.Call(Hash.END_TEXT_COMMAND_SCALEFORM_STRING, new InputArgument[0]);
				}
				else
				{
					this.AddScaleformLabel("");
				}
				Function.Call(Hash.END_SCALEFORM_MOVIE_METHOD, new InputArgument[0]);
			}
		}
		/// <summary>
		/// SetMainMenuRows sends this before a full rebuild with update 0, and never before an
		/// update with update 1.
		/// </summary>
		public void SetDataSlotEmpty(int column)
		{
			Function.Call(Hash.BEGIN_SCALEFORM_MOVIE_METHOD_ON_FRONTEND, new InputArgument[]
			{
				"SET_DATA_SLOT_EMPTY"
			});
			Function.Call(Hash.SCALEFORM_MOVIE_METHOD_ADD_PARAM_INT, new InputArgument[]
			{
				column
			});
			Function.Call(Hash.END_SCALEFORM_MOVIE_METHOD, new InputArgument[0]);
		}
		/// <summary>
		/// The flag sent is the inverse of blockJump, so true sends false.
		/// </summary>
		private void SetColumnCanJump(int column, bool blockJump)
		{
			if (Function.Call<bool>(Hash.BEGIN_SCALEFORM_MOVIE_METHOD_ON_FRONTEND, new InputArgument[]
			{
				"SET_COLUMN_CAN_JUMP"
			}))
			{
				Function.Call(Hash.SCALEFORM_MOVIE_METHOD_ADD_PARAM_INT, new InputArgument[]
				{
					column
				});
				Function.Call(Hash.SCALEFORM_MOVIE_METHOD_ADD_PARAM_BOOL, new InputArgument[]
				{
					!blockJump
				});
				Function.Call(Hash.END_SCALEFORM_MOVIE_METHOD, new InputArgument[0]);
			}
		}
		/// <summary>
		/// Any nonzero blockJump counts as blocked and sends false; 0 sends true.
		/// </summary>
		private void SetColumnCanJump(int column, int blockJump)
		{
			if (Function.Call<bool>(Hash.BEGIN_SCALEFORM_MOVIE_METHOD_ON_FRONTEND, new InputArgument[]
			{
				"SET_COLUMN_CAN_JUMP"
			}))
			{
				Function.Call(Hash.SCALEFORM_MOVIE_METHOD_ADD_PARAM_INT, new InputArgument[]
				{
					column
				});
				bool blocked = Convert.ToBoolean(blockJump);
				Function.Call(Hash.SCALEFORM_MOVIE_METHOD_ADD_PARAM_BOOL, new InputArgument[]
				{
					!blocked
				});
				Function.Call(Hash.END_SCALEFORM_MOVIE_METHOD, new InputArgument[0]);
			}
		}
		private void DisplayColumn(int column)
		{
			this.DisplayDataSlot(column);
		}
		private int SoundID;
		private string customiseAnimDict;

		/// <summary>
		/// Subscribes the tick and abort handlers. No menu work happens until OnTick finds
		/// scriptRunning set.
		/// </summary>
		public CharacterCreator()
		{
			this.Tick += new EventHandler(this.OnTick);
			this.Aborted += new EventHandler(this.OnAborted);
		}
		/// <summary>
		/// Runs when the script is aborted and disposes the script base.
		/// </summary>
		public void OnAborted(object sender, EventArgs e)
		{
			base.Dispose();
		}
		/// <summary>
		/// Does nothing while scriptRunning is false. On the first running tick it calls Invoke,
		/// sets scriptInvoke and returns, so Control is skipped on that tick. Every later running
		/// tick calls Control. Because scriptInvoke is never cleared in this file, this method
		/// calls Invoke at most once per instance.
		/// </summary>
		public void OnTick(object sender, EventArgs e)
		{
			if (CharacterCreator.scriptRunning && this.scriptInvoke == 0)
			{
				this.Invoke();
				this.scriptInvoke = 1;
				return;
			}
			if (CharacterCreator.scriptRunning && this.scriptInvoke == 1)
			{
				this.Control();
			}
		}
	}
}
