using GTA;
using GTA.Math;

namespace LosSantosHeists.CharacterCreation
{
    public partial class CharacterCreator : Script
    {
        /// <summary>
        /// The creator's menu state that the preview helpers pass around (the FacePreviews field).
        /// IsOverlay to IsFilled hold one appearance option's ranges as SetAppearanceOption fills them,
        /// OpenMenu the open menu (SetOpenMenu), AppearanceAttribute the appearance attribute
        /// UpdateAppearancePreview looks up, HeritageMenuId the menu id of the heritage rows and f_507
        /// to f_509 the per-category values func_1541 returns. A struct,
        /// so helpers that take it by value change only their own copy.
        /// </summary>
        private struct PreviewData
        {
            public int value;
            public int IsOverlay, OverlayIndex, HasOpacity, HasColor, ColorType, DefaultValue;
            public float DefaultOpacity;
            public int MinValue, MinIndex, MaxIndex;
            public float MinOpacity, MaxOpacity;
            public int MinColor, MaxColor, ColorGroup, IsFilled;
            public int OpenMenu, AppearanceAttribute, f_467, HeritageMenuId, f_507, f_508, f_509;
        }

        // The names CharacterCreator.Control.cs calls the colour panel (column 7) and the menu title
        // by; each one is the general column helper beside it that does the work.
        private void ShowColorPanel(int column, bool visible) => ShowColumn(column, visible);

        private void SetColorPanelIndex(int column, int index) => SetColumnHighlight(column, index);

        private void SetMenuTitle(int column, string title, string subtitle, string countLabel, int firstNumber, int secondNumber) => SetColumnTitle(column, title, subtitle, countLabel, firstNumber, secondNumber);
    }
}
