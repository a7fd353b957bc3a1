/*
 * Wraps the tab slot that FrontendLobbyTabSlot.Invoke passes along when its selection handler is
 * raised.
 */
namespace LanviTec.Scaleforms.Frontend
{
    public class FrontendLobbyItemSelectedArgs
    {
        private FrontendLobbyTabSlot Tab { get; set; }

        public FrontendLobbyItemSelectedArgs(FrontendLobbyTabSlot tab)
        {
            Tab = tab;
        }
    }
}
