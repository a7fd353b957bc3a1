using GTA;
using GTA.Math;

namespace LosSantosHeists.CharacterCreation
{
    public partial class CharacterCreator : Script
    {
        /// <summary>
        /// The creator's menu state that the preview helpers pass around (the FacePreviews field).
        /// f_4 to f_19 hold one appearance option's ranges as func_1306 fills them, f_28 the open
        /// menu (func_1400), f_35 the appearance attribute func_1533 looks up, f_504 the menu id of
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

        // The names CharacterCreator.Control.cs calls the frontend and preview helpers by; each one is
        // the func_ helper beside it that does the work.
        private void UpdateHeritagePreview(uParam0 data, bool update) => func_1497(data, update);

        private void UpdateFeaturePreview(uParam0 data, int index, int type, bool update, bool updateSelection) => func_1506(data, index, type, update, updateSelection);

        private void UpdateAppearancePreview(uParam0 data, bool update) => func_1533(data, update);

        private void UpdateAppearancePanel(uParam0 data, bool showColour, bool showOpacity, float opacity, int colour, int colourCount) => func_1539(data, showColour, showOpacity, opacity, colour, colourCount);

        private void InitColorPanel(uParam0 data, bool isLipstick, bool fillColours) => func_1534(data, isLipstick, fillColours);

        private void ShowColorPanel(int column, bool visible) => func_1466(column, visible);

        private void SetColorPanelIndex(int column, int index) => func_1536(column, index);

        private void SetPreviewState(int column, int index, int flag) => func_1620(column, index, flag);

        private void SetMenuTitle(int column, string title, string subtitle, string countLabel, int firstNumber, int secondNumber) => func_1476(column, title, subtitle, countLabel, firstNumber, secondNumber);

        private void SetHelpText(int visibleColumn) => func_1465(visibleColumn);

        private void SetCamDepthOfField(Camera camera, float focusDistance, float focusBlend, float fNumber, float nearBlend) => func_1757(camera, focusDistance, focusBlend, fNumber, nearBlend);

        private Vector3 GetCreatorPosition() => func_1617();

        private Vector3 GetCreatorRotation() => func_1616();

        private int GetInstructionalButtonsCountPerState(int menuIndex) => func_1477(menuIndex);

        private int SelectedValue() => func_1505();
    }
}
