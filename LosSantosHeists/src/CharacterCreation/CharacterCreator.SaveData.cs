/*
 * Snapshots the character creator's current choices and the player ped's worn clothing into one
 * XML file. The method reads the selection fields shared across this partial class and remaps the
 * "none" overlay entries. It then builds a tree with Gender, Heritage, Features, Appearance and
 * PedComps sections. The PedComps values are not taken from menu fields; they are read live from
 * the game through native calls at save time. The finished document is written to a fixed relative
 * path, replacing any earlier save.
 */
using GTA;
using GTA.Math;
using GTA.Native;
using System.Xml.Linq;

namespace LosSantosHeists.CharacterCreation
{
    public partial class CharacterCreator : Script
    {
        /// <summary>
        /// Writes one complete character record. It reads the menu selection fields and the player
        /// ped as they are at the moment of the call, so it should run only after the preview ped
        /// has been dressed and styled to match the menus. Nothing is returned; the only output is
        /// the file.
        /// </summary>
        private void saveData()
        {
            // In the menus, index 0 of each overlay list stands for "none". The file stores 255
            // instead, the head overlay index the game treats as no overlay, and setCharacterData
            // applies the other selections as the preview does. For example, a facial hair
            // selection of 0 is written as 255, and a selection of 3 is written as 3.
            var FH = FacialHairSelection;
            // Each test checks the original property rather than the copy, and the copy starts out
            // equal to it, so only an exact 0 is replaced. Any other value, including a negative
            // one, is written unchanged.
            if (FacialHairSelection == 0)
                FH = 255;
            var SB = SkinBlemishesSelection;
            if (SkinBlemishesSelection == 0)
                SB = 255;
            var SA = SkinAgingSelection;
            if (SkinAgingSelection == 0)
                SA = 255;
            var SC = SkinCompSelection;
            if (SkinCompSelection == 0)
                SC = 255;
            var MF = MoleFrecklesSelection;
            if (MoleFrecklesSelection == 0)
                MF = 255;
            var SD = SkinDamageSelection;
            if (SkinDamageSelection == 0)
                SD = 255;
            // Eyebrows, eye makeup and lipstick use the same zero-to-none mapping as the skin
            // overlays. Hair and eye colour are not remapped: a hair or eye colour selection of 0
            // is written as 0.
            var EB = EyeBrowSelection;
            if (EyeBrowSelection == 0)
                EB = 255;
            var EM = EyeMakeupSelection;
            if (EyeMakeupSelection == 0)
                EM = 255;
            var LS = LipstickSelection;
            if (LipstickSelection == 0)
                LS = 255;
            XDocument xDocument = new XDocument(
                new XElement("CharacterData",
                new XElement("Gender", GenderSelection),
                new XElement("Heritage",
                    new XElement("Mom", Mom),
                    new XElement("Dad", Dad),
                    new XElement("Resemblance", Resemblance),
                    new XElement("SkinTone", SkinTone)),
                new XElement("Features",
                    new XElement("Brow",
                        new XElement("InOut", BrowInOut),
                        new XElement("UpDown", BrowUpDown)),
                    new XElement("Eyes", Eyes),
                    new XElement("Nose",
                        new XElement("NarrowWide", NoseNarrowWide),
                        new XElement("UpDown", NoseUpDown),
                        new XElement("ShortLong", NoseLength),
                        new XElement("CrookedCurved", NoseCurve),
                        new XElement("BrokenLeftRight", NoseBoneTwist),
                        new XElement("TipUpDown", NoseTip)),
                    new XElement("Cheeks",
                        new XElement("Cheekbones",
                            new XElement("InOut", CheekbonesInOut),
                            new XElement("UpDown", CheekbonesUpDown)),
                        new XElement("GauntPuffed", Cheeks)),
                    new XElement("Lips",
                        new XElement("ThinFat", Lips)),
                    new XElement("Jaw",
                        new XElement("NarrowWide", JawNarrowWide),
                        new XElement("RoundSquare", JawRoundSquare)),
                    new XElement("Chin",
                        new XElement("Profile",
                            new XElement("InOut", ChinProfileInOut),
                            new XElement("UpDown", ChinProfileUpDown)),
                        new XElement("Shape",
                            new XElement("SquarePointed", ChinSquarePointed),
                            new XElement("RoundedBum", ChinRoundedBum))
                        )
                    ),
                new XElement("Appearance",
                    new XElement("Hair",
                        new XElement("Selection", HairSelection),
                        new XElement("Color", HairColor)),
                    new XElement("Eyebrows",
                        new XElement("Selection", EB),
                        new XElement("Opacity", EyeBrowOpacity),
                        new XElement("Color", EyeBrowColor)),
                    new XElement("FacialHair",
                        new XElement("Selection", FH),
                        new XElement("Opacity", FacialHairOpacity),
                        new XElement("Color", FacialHairColor)),
                    new XElement("SkinBlemishes",
                        new XElement("Selection", SB),
                        new XElement("Opacity", SkinBlemishesOpacity)),
                    new XElement("SkinAging",
                        new XElement("Selection", SA),
                        new XElement("Opacity", SkinAgingOpacity)),
                    new XElement("SkinComplexion",
                        new XElement("Selection", SC),
                        new XElement("Opacity", SkinCompOpacity)),
                    new XElement("MolesFreckles",
                        new XElement("Selection", MF),
                        new XElement("Opacity", MoleFrecklesOpacity)),
                    new XElement("SkinDamage",
                        new XElement("Selection", SD),
                        new XElement("Opacity", SkinDamageOpacity)),
                    new XElement("EyeColor",
                        new XElement("Selection", EyeColorSelection)),
                    new XElement("EyeMakeup",
                        new XElement("Selection", EM),
                        new XElement("Opacity", EyeMakeupOpacity)),
                    new XElement("Lipstick",
                        new XElement("Selection", LS),
                        new XElement("Opacity", LipstickOpacity),
                        new XElement("Color", LipstickColor))
                    ),
                new XElement("PedComps",
                    new XElement("Head",
                        new XElement("Drawable", Function.Call<int>(Hash.GET_PED_DRAWABLE_VARIATION, Game.Player.Character, 0)),
                        new XElement("Texture", Function.Call<int>(Hash.GET_PED_TEXTURE_VARIATION, Game.Player.Character, 0))
                        ),
                     new XElement("Beard",
                        new XElement("Drawable", Function.Call<int>(Hash.GET_PED_DRAWABLE_VARIATION, Game.Player.Character, 1)),
                        new XElement("Texture", Function.Call<int>(Hash.GET_PED_TEXTURE_VARIATION, Game.Player.Character, 1))
                        ),
                     new XElement("Hair",
                        new XElement("Drawable", Function.Call<int>(Hash.GET_PED_DRAWABLE_VARIATION, Game.Player.Character, 2)),
                        new XElement("Texture", Function.Call<int>(Hash.GET_PED_TEXTURE_VARIATION, Game.Player.Character, 2))
                        ),
                     new XElement("Torso",
                        new XElement("Drawable", Function.Call<int>(Hash.GET_PED_DRAWABLE_VARIATION, Game.Player.Character, 3)),
                        new XElement("Texture", Function.Call<int>(Hash.GET_PED_TEXTURE_VARIATION, Game.Player.Character, 3))
                        ),
                     new XElement("Legs",
                        new XElement("Drawable", Function.Call<int>(Hash.GET_PED_DRAWABLE_VARIATION, Game.Player.Character, 4)),
                        new XElement("Texture", Function.Call<int>(Hash.GET_PED_TEXTURE_VARIATION, Game.Player.Character, 4))
                        ),
                     new XElement("Hands",
                        new XElement("Drawable", Function.Call<int>(Hash.GET_PED_DRAWABLE_VARIATION, Game.Player.Character, 5)),
                        new XElement("Texture", Function.Call<int>(Hash.GET_PED_TEXTURE_VARIATION, Game.Player.Character, 5))
                        ),
                     new XElement("Foot",
                        new XElement("Drawable", Function.Call<int>(Hash.GET_PED_DRAWABLE_VARIATION, Game.Player.Character, 6)),
                        new XElement("Texture", Function.Call<int>(Hash.GET_PED_TEXTURE_VARIATION, Game.Player.Character, 6))
                        ),
                     new XElement("Neck",
                        new XElement("Drawable", Function.Call<int>(Hash.GET_PED_DRAWABLE_VARIATION, Game.Player.Character, 7)),
                        new XElement("Texture", Function.Call<int>(Hash.GET_PED_TEXTURE_VARIATION, Game.Player.Character, 7))
                        ),
                     new XElement("Accessories1",
                        new XElement("Drawable", Function.Call<int>(Hash.GET_PED_DRAWABLE_VARIATION, Game.Player.Character, 8)),
                        new XElement("Texture", Function.Call<int>(Hash.GET_PED_TEXTURE_VARIATION, Game.Player.Character, 8))
                        ),
                     new XElement("Accessories2",
                        new XElement("Drawable", Function.Call<int>(Hash.GET_PED_DRAWABLE_VARIATION, Game.Player.Character, 9)),
                        new XElement("Texture", Function.Call<int>(Hash.GET_PED_TEXTURE_VARIATION, Game.Player.Character, 9))
                        ),
                     new XElement("Decals",
                        new XElement("Drawable", Function.Call<int>(Hash.GET_PED_DRAWABLE_VARIATION, Game.Player.Character, 10)),
                        new XElement("Texture", Function.Call<int>(Hash.GET_PED_TEXTURE_VARIATION, Game.Player.Character, 10))
                        ),
                     new XElement("Tops",
                        new XElement("Drawable", Function.Call<int>(Hash.GET_PED_DRAWABLE_VARIATION, Game.Player.Character, 11)),
                        new XElement("Texture", Function.Call<int>(Hash.GET_PED_TEXTURE_VARIATION, Game.Player.Character, 11))
                        )
                    )
                )
                );
            // The path is relative, so it resolves against the process's current working
            // directory. XDocument.Save creates the file or overwrites an existing one, which
            // means only the latest character is kept. Exceptions from the save, such as a missing
            // scripts folder or a locked file, are not caught here and pass to the caller.
            xDocument.Save("scripts\\CharacterData.xml");
        }
    }
}
