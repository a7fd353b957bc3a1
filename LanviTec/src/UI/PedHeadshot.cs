/*
 * Registers a headshot texture of a ped and returns its texture dictionary name once the game
 * reports it ready. Either Register method sets Handle. The TxdString, IsReady and IsValid
 * properties query the game for that handle each time they are read, and Unregister releases it.
 */
using GTA;
using GTA.Native;

namespace LanviTec.UI
{
    public class PedHeadshot
    {
        public Ped Ped { get; set; }

        public int Handle { get; private set; }
        public string TxdString => Function.Call<string>(Hash.GET_PEDHEADSHOT_TXD_STRING, Handle);
        public bool IsReady => Function.Call<bool>(Hash.IS_PEDHEADSHOT_READY, Handle);
        public bool IsValid => Function.Call<bool>(Hash.IS_PEDHEADSHOT_VALID, Handle);

        public PedHeadshot(Ped ped)
        {
            Ped = ped;
        }

        /// <summary>
        /// Blocks the script until the headshot is ready, or returns at once if the registration
        /// failed (no valid headshot).
        /// </summary>
        public string Register()
        {
            Handle = Function.Call<int>(Hash.REGISTER_PEDHEADSHOT, Ped);

            while (Function.Call<bool>(Hash.IS_PEDHEADSHOT_VALID, Handle) && !Function.Call<bool>(Hash.IS_PEDHEADSHOT_READY, Handle))
            {
                Script.Wait(0);
            }

            return Function.Call<string>(Hash.GET_PEDHEADSHOT_TXD_STRING, Handle);
        }

        /// <summary>
        /// Performs the same wait as Register, using the transparent-background variant of the
        /// headshot.
        /// </summary>
        public string RegisterTransparent()
        {
            Handle = Function.Call<int>(Hash.REGISTER_PEDHEADSHOT_TRANSPARENT, Ped);

            while (Function.Call<bool>(Hash.IS_PEDHEADSHOT_VALID, Handle) && !Function.Call<bool>(Hash.IS_PEDHEADSHOT_READY, Handle))
            {
                Script.Wait(0);
            }

            return Function.Call<string>(Hash.GET_PEDHEADSHOT_TXD_STRING, Handle);
        }

        /// <summary>
        /// Releases only a handle the game still reports as valid, so calling it twice or after a
        /// failed registration does nothing.
        /// </summary>
        public void Unregister()
        {
            if (Function.Call<bool>(Hash.IS_PEDHEADSHOT_VALID,Handle))
            {
                Function.Call(Hash.UNREGISTER_PEDHEADSHOT, Handle);
            }
        }
    }
}
