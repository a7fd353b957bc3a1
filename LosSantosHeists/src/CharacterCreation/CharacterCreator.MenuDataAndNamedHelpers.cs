using GTA;
using GTA.Math;

namespace LosSantosHeists.CharacterCreation
{
    public partial class CharacterCreator : Script
    {
        /// <summary>
        /// The creator's menu state that the preview helpers pass around (the FacePreviews field).
        /// f_4 to f_19 hold one appearance option's ranges as SetAppearanceOption fills them, f_28 the open
        /// menu (SetOpenMenu), f_35 the appearance attribute UpdateAppearancePreview looks up, f_504 the menu id of
        /// the heritage rows and f_507 to f_509 the per-category values func_1541 returns. A struct,
        /// so helpers that take it by value change only their own copy.
        /// </summary>
        private struct uParam0
        {
            public int value;
            public int f_4, f_5, f_6, f_7, f_8, f_9;
            public float f_10;
            public int f_11, f_12, f_13;
            public float f_14, f_15;
            public int f_16, f_17, f_18, f_19;
            public int f_28, f_35, f_467, f_504, f_507, f_508, f_509;
        }

        // The names CharacterCreator.Control.cs calls the colour panel (column 7) and the menu title
        // by; each one is the general column helper beside it that does the work.
        private void ShowColorPanel(int column, bool visible) => ShowColumn(column, visible);

        private void SetColorPanelIndex(int column, int index) => SetColumnHighlight(column, index);

        private void SetMenuTitle(int column, string title, string subtitle, string countLabel, int firstNumber, int secondNumber) => SetColumnTitle(column, title, subtitle, countLabel, firstNumber, secondNumber);
    }
}
