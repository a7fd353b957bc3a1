/*
 * Holds the character creator's shared static state: run and edit flags, the chosen gender, nine
 * overlay opacities that all start at 100, and the menu section names. It also has two helpers.
 * One unloads the six line-up and customise animation dictionaries. The other draws the camera
 * scaleform full screen, behind the pause menu.
 */
using LanviTec.Scaleforms;
using GTA;
using GTA.Math;
using GTA.Native;
using Control = GTA.Control;
using UI = GTA.UI.Screen;

namespace LosSantosHeists.CharacterCreation
{
    public partial class CharacterCreator : Script
    {
        public static bool scriptRunning = false;

        public static bool isEditingExistingCharacter = false;

        /// <summary>
        /// Named sections of the creator menu. Default has the value 0 and the rest follow in
        /// order.
        /// </summary>
        public enum MenuIndex
        {
            Default,
            Heritage,
            Features,
            Appearance,
            SaveAndContinue
        }

        public static int GenderSelection = 0;

        public static float EyeBrowOpacity = 100f,
            FacialHairOpacity = 100f,
            SkinBlemishesOpacity = 100f,
            SkinAgingOpacity = 100f,
            SkinCompOpacity = 100f,
            MoleFrecklesOpacity = 100f,
            SkinDamageOpacity = 100f,
            EyeMakeupOpacity = 100f,
            LipstickOpacity = 100f;

        /// <summary>
        /// Releases the male and female variants together, so call it only once no creator
        /// animation still needs any of them.
        /// </summary>
        private void removeAnims()
        {
            Function.Call(Hash.REMOVE_ANIM_DICT, "mp_character_creation@lineup@male_a");
            Function.Call(Hash.REMOVE_ANIM_DICT, "mp_character_creation@lineup@male_b");
            Function.Call(Hash.REMOVE_ANIM_DICT, "mp_character_creation@lineup@female_a");
            Function.Call(Hash.REMOVE_ANIM_DICT, "mp_character_creation@lineup@female_b");
            Function.Call(Hash.REMOVE_ANIM_DICT, "mp_character_creation@customise@male_a");
            Function.Call(Hash.REMOVE_ANIM_DICT, "mp_character_creation@customise@female_a");
        }

        private void DrawDigitalCameraScaleform()
        {
            Function.Call(Hash.SET_SCRIPT_GFX_DRAW_BEHIND_PAUSEMENU, 1);
            Scaleforms.DrawScaleformMovieFullscreen(DigitalCameraScaleform);
        }
    }
}
