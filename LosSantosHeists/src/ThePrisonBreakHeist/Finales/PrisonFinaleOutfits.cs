/*
 * Dresses peds for the prison break finale by calling the game's native functions directly. For
 * each clothing slot, the call passes the ped, the component slot, the drawable, the texture and
 * the palette. setPedAsPrisoner works on any ped passed in, but only male peds get a full outfit.
 * setPedAsGuard takes no argument and always dresses the player's current character, choosing a
 * male or female outfit from its gender. Both methods finish by setting prop slot 2 to drawable 1,
 * texture 0. The class holds no state, so the methods can be called in any order and repeated.
 */
using GTA;
using GTA.Math;
using GTA.UI;

namespace LosSantosHeists.ThePrisonBreakHeist.Finales
{
    /// <summary>
    /// Holds only static helpers and is never instantiated by the code shown.
    /// </summary>
    public class PrisonFinaleOutfits
    {

        // prisoners
        public static void setPedAsPrisoner(Ped ped)
        {

            // The male outfit sets component slots 0 and 1 and slots 3 to 11, leaving slot 2 as it
            // was. Each slot uses texture 0 except slot 4, which uses drawable 7 with texture 15.
            switch (ped.Gender)
            {
                case Gender.Male:
                    {
                        GTA.Native.Function.Call(GTA.Native.Hash.SET_PED_COMPONENT_VARIATION, ped, 0, 0, 0, 0);
                        GTA.Native.Function.Call(GTA.Native.Hash.SET_PED_COMPONENT_VARIATION, ped, 1, 0, 0, 0);
                        GTA.Native.Function.Call(GTA.Native.Hash.SET_PED_COMPONENT_VARIATION, ped, 3, 5, 0, 0);
                        GTA.Native.Function.Call(GTA.Native.Hash.SET_PED_COMPONENT_VARIATION, ped, 4, 7, 15, 0);
                        GTA.Native.Function.Call(GTA.Native.Hash.SET_PED_COMPONENT_VARIATION, ped, 5, 0, 0, 0);
                        GTA.Native.Function.Call(GTA.Native.Hash.SET_PED_COMPONENT_VARIATION, ped, 6, 7, 0, 0);
                        GTA.Native.Function.Call(GTA.Native.Hash.SET_PED_COMPONENT_VARIATION, ped, 7, 0, 0, 0);
                        GTA.Native.Function.Call(GTA.Native.Hash.SET_PED_COMPONENT_VARIATION, ped, 8, 15, 0, 0);
                        GTA.Native.Function.Call(GTA.Native.Hash.SET_PED_COMPONENT_VARIATION, ped, 9, 0, 0, 0);
                        GTA.Native.Function.Call(GTA.Native.Hash.SET_PED_COMPONENT_VARIATION, ped, 10, 0, 0, 0);
                        GTA.Native.Function.Call(GTA.Native.Hash.SET_PED_COMPONENT_VARIATION, ped, 11, 5, 0, 0);
                    }
                    break;

                // Female peds keep their current clothing, but they still receive the prop set
                // after the switch.
                case Gender.Female:
                    {
                        // not applicable
                    }
                    break;
            }

            // Runs for both genders, so female prisoners still get prop slot 2 set to drawable 1,
            // texture 0.
            GTA.Native.Function.Call(GTA.Native.Hash.SET_PED_PROP_INDEX, ped, 2, 1, 0);
        }

        // guards, male & female
        public static void setPedAsGuard()
         {

            // The outfit follows the gender of Game.Player.Character at the moment of the call.
            // Whoever the player is controlling then is the ped that gets changed.
            switch (Game.Player.Character.Gender)
            {

                case Gender.Male:
                    {
                        // Every male guard slot passes palette 2, while the female branch below
                        // passes palette 0.
                        GTA.Native.Function.Call(GTA.Native.Hash.SET_PED_COMPONENT_VARIATION, Game.Player.Character, 0, 0, 0, 2);
                        GTA.Native.Function.Call(GTA.Native.Hash.SET_PED_COMPONENT_VARIATION, Game.Player.Character, 1, 0, 0, 2);
                        GTA.Native.Function.Call(GTA.Native.Hash.SET_PED_COMPONENT_VARIATION, Game.Player.Character, 3, 11, 0, 2);
                        GTA.Native.Function.Call(GTA.Native.Hash.SET_PED_COMPONENT_VARIATION, Game.Player.Character, 4, 31, 2, 2);
                        GTA.Native.Function.Call(GTA.Native.Hash.SET_PED_COMPONENT_VARIATION, Game.Player.Character, 5, 0, 0, 2);
                        GTA.Native.Function.Call(GTA.Native.Hash.SET_PED_COMPONENT_VARIATION, Game.Player.Character, 6, 24, 0, 2);
                        GTA.Native.Function.Call(GTA.Native.Hash.SET_PED_COMPONENT_VARIATION, Game.Player.Character, 7, 0, 0, 2);
                        GTA.Native.Function.Call(GTA.Native.Hash.SET_PED_COMPONENT_VARIATION, Game.Player.Character, 8, 15, 0, 2);
                        GTA.Native.Function.Call(GTA.Native.Hash.SET_PED_COMPONENT_VARIATION, Game.Player.Character, 9, 4, 1, 2);
                        GTA.Native.Function.Call(GTA.Native.Hash.SET_PED_COMPONENT_VARIATION, Game.Player.Character, 10, 0, 0, 2);
                        GTA.Native.Function.Call(GTA.Native.Hash.SET_PED_COMPONENT_VARIATION, Game.Player.Character, 11, 26, 2);
                    }
                    break;

                case Gender.Female:
                    {
                        // Unlike the male branch, this one also sets slot 2, passing -1 for both
                        // drawable and texture. The remaining slots mostly use texture 0, with
                        // slots 4 and 11 using texture 2.
                        GTA.Native.Function.Call(GTA.Native.Hash.SET_PED_COMPONENT_VARIATION, Game.Player.Character, 0, 0, 0, 0);
                        GTA.Native.Function.Call(GTA.Native.Hash.SET_PED_COMPONENT_VARIATION, Game.Player.Character, 1, 0, 0, 0);
                        GTA.Native.Function.Call(GTA.Native.Hash.SET_PED_COMPONENT_VARIATION, Game.Player.Character, 2, -1, -1, 0);
                        GTA.Native.Function.Call(GTA.Native.Hash.SET_PED_COMPONENT_VARIATION, Game.Player.Character, 3, 0, 0, 0);
                        GTA.Native.Function.Call(GTA.Native.Hash.SET_PED_COMPONENT_VARIATION, Game.Player.Character, 4, 30, 2, 0);
                        GTA.Native.Function.Call(GTA.Native.Hash.SET_PED_COMPONENT_VARIATION, Game.Player.Character, 5, 0, 0, 0);
                        GTA.Native.Function.Call(GTA.Native.Hash.SET_PED_COMPONENT_VARIATION, Game.Player.Character, 6, 24, 0, 0);
                        GTA.Native.Function.Call(GTA.Native.Hash.SET_PED_COMPONENT_VARIATION, Game.Player.Character, 7, 0, 0, 0);
                        GTA.Native.Function.Call(GTA.Native.Hash.SET_PED_COMPONENT_VARIATION, Game.Player.Character, 8, 15, 0, 0);
                        GTA.Native.Function.Call(GTA.Native.Hash.SET_PED_COMPONENT_VARIATION, Game.Player.Character, 9, 1, 0, 0);
                        GTA.Native.Function.Call(GTA.Native.Hash.SET_PED_COMPONENT_VARIATION, Game.Player.Character, 10, 0, 0, 0);
                        GTA.Native.Function.Call(GTA.Native.Hash.SET_PED_COMPONENT_VARIATION, Game.Player.Character, 11, 27, 2, 0);
                    }
                    break;

            }

            // Like the prisoner method, this ends by setting prop slot 2 to drawable 1, texture 0
            // on the player's character, whatever its gender.
            GTA.Native.Function.Call(GTA.Native.Hash.SET_PED_PROP_INDEX, Game.Player.Character, 2, 1, 0);
        }

    }
}
