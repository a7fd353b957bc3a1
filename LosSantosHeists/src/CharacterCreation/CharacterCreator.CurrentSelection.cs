/*
 * Reads which row is selected in a frontend scaleform column over several calls. ReturnValueUpdate
 * tracks the step: 0 sends the request, 1 waits for the reply and stores it in CurrentSelection,
 * and -1 idles until an arrow press restarts it.
 */
using GTA;

namespace LosSantosHeists.CharacterCreation
{
    public partial class CharacterCreator : Script
    {
        void UpdateCurrentSelection(int column)
        {
            if (ReturnValueUpdate == 0)
            {
                GTA.Native.Function.Call(GTA.Native.Hash.BEGIN_SCALEFORM_MOVIE_METHOD_ON_FRONTEND, "GET_COLUMN_SELECTION");
                GTA.Native.Function.Call(GTA.Native.Hash.SCALEFORM_MOVIE_METHOD_ADD_PARAM_INT, column);
                // The handle is kept so later calls can poll it for readiness.
                ReturnSelectionValue = GTA.Native.Function.Call<int>(GTA.Native.Hash.END_SCALEFORM_MOVIE_METHOD_RETURN_VALUE);
                ReturnValueUpdate = 1;
            }
            else if (ReturnValueUpdate == 1)
            {
                if (GTA.Native.Function.Call<bool>(GTA.Native.Hash.IS_SCALEFORM_MOVIE_METHOD_RETURN_VALUE_READY, ReturnSelectionValue))
                {
                    CurrentSelection = GTA.Native.Function.Call<int>(GTA.Native.Hash.GET_SCALEFORM_MOVIE_METHOD_RETURN_VALUE_INT, ReturnSelectionValue);
                    // -1 stops polling until the next arrow press.
                    ReturnValueUpdate = -1;
                }
            }

            if (Game.IsControlJustPressed(GTA.Control.FrontendUp) || Game.IsControlJustPressed(GTA.Control.FrontendDown) || Game.IsControlJustPressed(GTA.Control.FrontendRight) || Game.IsControlJustPressed(GTA.Control.FrontendLeft))
            {
                // The selection may have moved, so the next call requests it again.
                ReturnValueUpdate = 0;
            }
        }
    }
}
