/*
 * Names integer HUD component IDs from 0 to 22 in order; the HUD_UNK_ members carry only their own
 * number.
 */
namespace LanviTec.UI
{
    /// <summary>
    /// Enumerates the IDs of HUD components.
    /// </summary>
    public enum ScriptHUDComponents
    {
        HUD_UNK_0 = 0,
        HUD_UNK_1 = 1,
        HUD_UNK_2 = 2,
        HUD_DRUG_PARCEL = 3,
        HUD_CASH_PARCEL = 4,
        HUD_UNK_5 = 5,
        HUD_UNK_6 = 6,
        HUD_UNK_7 = 7,
        HUD_UNK_8 = 8,
        HUD_UNK_9 = 9,
        HUD_UNK_10 = 10,
        HUD_UNK_11 = 11,
        HUD_UNK_12 = 12,
        /// <summary>
        /// The numbered cash parcel members take IDs 13 to 17, apart from HUD_CASH_PARCEL at 4.
        /// </summary>
        HUD_CASH_PARCEL_2 = 13,
        HUD_CASH_PARCEL_3 = 14,
        HUD_CASH_PARCEL_4 = 15,
        HUD_CASH_PARCEL_5 = 16,
        HUD_CASH_PARCEL_6 = 17,
        HUD_RADAR_RIGHT_ICON = 18,
        HUD_RANK_BAR = 19,
        HUD_DIRECTOR_MODE = 20,
        HUD_CASH = 21,
        HUD_CHIPS = 22,
    }
}
