/*
 * Rebuilds the player's character from the saved file scripts\CharacterData.xml. The Gender value
 * picks the freemode male or female model, and that model is swapped in before anything else,
 * because every later call targets Game.Player.Character as it stands after the swap. The method
 * then works in this order: the head blend, nineteen facial micro-morphs, hair and head overlays,
 * eye colour, and the twelve clothing components. Each value is stored in a static field of
 * CharacterCreator and also passed to a native. At the end, any overlay or hair selection holding
 * 255 is rewritten to 0 in its field.
 */
using System;
using System.Security.Permissions;
using System.Xml.Linq;
using System.Drawing;
using GTA;
using GTA.Native;
using GTA.Math;
using GTA.UI;

namespace LosSantosHeists.CharacterCreation
{
    public partial class CharacterCreator : Script
    {
        /// <summary>
        /// Static, and meant to run from a script context, because it calls Script.Wait while
        /// waiting for the model to load. It returns nothing. It either applies the whole saved
        /// look or throws part way through. A throw leaves whatever was already applied on the ped
        /// and in the fields.
        /// </summary>
        public static void setCharacterData()
        {
            // The relative path resolves against the game's working directory. This load sits
            // outside the try block, so a missing or malformed file surfaces as the raw XML or IO
            // exception. The file is read as a path, as File.Exists and Save use it.
            XDocument doc = XDocument.Parse(System.IO.File.ReadAllText("scripts\\CharacterData.xml"));

            // Parsed outside the try block. A missing Gender element gives a
            // NullReferenceException, and a non-numeric value gives a FormatException, both
            // unwrapped. Any value other than 1 keeps the male model. For example, 0, 2 and -1 all
            // give FreemodeMale01.
            GenderSelection = Int32.Parse(doc.Element("CharacterData").Element("Gender").Value);
            PedHash model = PedHash.FreemodeMale01;
            if (GenderSelection == 1)
            {
                model = PedHash.FreemodeFemale01;
            }

            // Game.GameTime is in milliseconds, so the model gets about one second of game time to
            // load. If GameTime reads 50000 now, the loop gives up once it passes 51000.
            int timeout = Game.GameTime + 1000;
            // ChangeModel returns false while the model cannot yet be applied, so the loop retries
            // it once per frame until it succeeds or the deadline passes.
            while (!Game.Player.ChangeModel(model))
            {
                if (Game.GameTime > timeout) throw new Exception($"CHARACTER CREATOR ERROR: Timed out while changing the player's model to: {(int)model}");
                // Wait(0) yields for one frame so the game can stream the model in. Without it,
                // the loop would spin inside a single frame and GameTime would never advance.
                Script.Wait(0);
            }

            // Resets the new ped's components to defaults first. Any component the saved data does
            // not set afterwards starts from a known state.
            Function.Call(Hash.SET_PED_DEFAULT_COMPONENT_VARIATION, Game.Player.Character);

            // Everything from here on is inside the try block. A missing element anywhere in the
            // path gives a NullReferenceException, and a bad number gives a FormatException.
            // Either one is rethrown below with only its message kept.
            try
            {
                // Mom and Dad serve as both the shape parents and the skin parents of the blend.
                // The third parent slots are 0 with a mix of 0f, so they have no effect.
                Mom = Int32.Parse(doc.Element("CharacterData").Element("Heritage").Element("Mom").Value);
                Dad = Int32.Parse(doc.Element("CharacterData").Element("Heritage").Element("Dad").Value);

                // float.Parse uses the current culture, so the saved decimals must be written in
                // that culture's number format. Resemblance and SkinTone are stored on a 0 to 100
                // scale.
                Resemblance = float.Parse(doc.Element("CharacterData").Element("Heritage").Element("Resemblance").Value);
                SkinTone = float.Parse(doc.Element("CharacterData").Element("Heritage").Element("SkinTone").Value);
                // The division maps the stored percentages to the 0 to 1 mix the native takes. For
                // example, Resemblance 75 becomes 0.75 shape mix and SkinTone 20 becomes 0.2 skin
                // mix. The final false is the native's parent flag.
                Function.Call(Hash.SET_PED_HEAD_BLEND_DATA, Game.Player.Character, Mom, Dad, 0, Mom, Dad, 0, Resemblance / 100f, SkinTone / 100f, 0f, false);

                // The nose, brow, cheek, eye, lip, jaw and chin values are read as stored and
                // passed unscaled to the micro-morph calls below. They are not divided by 100 like
                // the heritage values.
                NoseNarrowWide = float.Parse(doc.Element("CharacterData").Element("Features").Element("Nose").Element("NarrowWide").Value);
                NoseUpDown = float.Parse(doc.Element("CharacterData").Element("Features").Element("Nose").Element("UpDown").Value);
                NoseTip = float.Parse(doc.Element("CharacterData").Element("Features").Element("Nose").Element("TipUpDown").Value);
                NoseBoneTwist = float.Parse(doc.Element("CharacterData").Element("Features").Element("Nose").Element("BrokenLeftRight").Value);
                NoseLength = float.Parse(doc.Element("CharacterData").Element("Features").Element("Nose").Element("ShortLong").Value);
                NoseCurve = float.Parse(doc.Element("CharacterData").Element("Features").Element("Nose").Element("CrookedCurved").Value);

                BrowUpDown = float.Parse(doc.Element("CharacterData").Element("Features").Element("Brow").Element("UpDown").Value);
                BrowInOut = float.Parse(doc.Element("CharacterData").Element("Features").Element("Brow").Element("InOut").Value);

                CheekbonesInOut = float.Parse(doc.Element("CharacterData").Element("Features").Element("Cheeks").Element("Cheekbones").Element("InOut").Value);
                CheekbonesUpDown = float.Parse(doc.Element("CharacterData").Element("Features").Element("Cheeks").Element("Cheekbones").Element("UpDown").Value);
                Cheeks = float.Parse(doc.Element("CharacterData").Element("Features").Element("Cheeks").Element("GauntPuffed").Value);

                Eyes = float.Parse(doc.Element("CharacterData").Element("Features").Element("Eyes").Value);

                Lips = float.Parse(doc.Element("CharacterData").Element("Features").Element("Lips").Element("ThinFat").Value);

                JawNarrowWide = float.Parse(doc.Element("CharacterData").Element("Features").Element("Jaw").Element("NarrowWide").Value);
                JawRoundSquare = float.Parse(doc.Element("CharacterData").Element("Features").Element("Jaw").Element("RoundSquare").Value);

                ChinProfileUpDown = float.Parse(doc.Element("CharacterData").Element("Features").Element("Chin").Element("Profile").Element("UpDown").Value);
                ChinProfileInOut = float.Parse(doc.Element("CharacterData").Element("Features").Element("Chin").Element("Profile").Element("InOut").Value);
                ChinRoundedBum = float.Parse(doc.Element("CharacterData").Element("Features").Element("Chin").Element("Shape").Element("RoundedBum").Value);
                ChinSquarePointed = float.Parse(doc.Element("CharacterData").Element("Features").Element("Chin").Element("Shape").Element("SquarePointed").Value);

                // Each call sets one face-feature slot, numbered 0 to 18, to the stored value. The
                // slot number decides which feature moves, so each field must stay paired with its
                // slot. This is why NoseLength sits at 2 and NoseTip at 4, even though they are
                // read in a different order above.
                Function.Call(Hash.SET_PED_MICRO_MORPH, Game.Player.Character, 0, NoseNarrowWide);
                Function.Call(Hash.SET_PED_MICRO_MORPH, Game.Player.Character, 1, NoseUpDown);
                Function.Call(Hash.SET_PED_MICRO_MORPH, Game.Player.Character, 2, NoseLength);
                Function.Call(Hash.SET_PED_MICRO_MORPH, Game.Player.Character, 3, NoseCurve);
                Function.Call(Hash.SET_PED_MICRO_MORPH, Game.Player.Character, 4, NoseTip);
                Function.Call(Hash.SET_PED_MICRO_MORPH, Game.Player.Character, 5, NoseBoneTwist);
                Function.Call(Hash.SET_PED_MICRO_MORPH, Game.Player.Character, 6, BrowUpDown);
                Function.Call(Hash.SET_PED_MICRO_MORPH, Game.Player.Character, 7, BrowInOut);
                Function.Call(Hash.SET_PED_MICRO_MORPH, Game.Player.Character, 8, CheekbonesInOut);
                Function.Call(Hash.SET_PED_MICRO_MORPH, Game.Player.Character, 9, CheekbonesUpDown);
                Function.Call(Hash.SET_PED_MICRO_MORPH, Game.Player.Character, 10, Cheeks);
                Function.Call(Hash.SET_PED_MICRO_MORPH, Game.Player.Character, 11, Eyes);
                Function.Call(Hash.SET_PED_MICRO_MORPH, Game.Player.Character, 12, Lips);
                Function.Call(Hash.SET_PED_MICRO_MORPH, Game.Player.Character, 13, JawNarrowWide);
                Function.Call(Hash.SET_PED_MICRO_MORPH, Game.Player.Character, 14, JawRoundSquare);
                Function.Call(Hash.SET_PED_MICRO_MORPH, Game.Player.Character, 15, ChinProfileUpDown);
                Function.Call(Hash.SET_PED_MICRO_MORPH, Game.Player.Character, 16, ChinProfileInOut);
                // Slot 18 receives ChinRoundedBum and slot 17 receives ChinSquarePointed. Only the
                // slot numbers decide which one is applied where, not the order of the calls.
                Function.Call(Hash.SET_PED_MICRO_MORPH, Game.Player.Character, 18, ChinRoundedBum);
                Function.Call(Hash.SET_PED_MICRO_MORPH, Game.Player.Character, 17, ChinSquarePointed);

                // Hair, eyebrow and facial hair colours are integer palette indices. Opacities are
                // floats passed to the overlay native as read.
                HairSelection = Int32.Parse(doc.Element("CharacterData").Element("Appearance").Element("Hair").Element("Selection").Value);
                HairColor = Int32.Parse(doc.Element("CharacterData").Element("Appearance").Element("Hair").Element("Color").Value);

                EyeBrowSelection = Int32.Parse(doc.Element("CharacterData").Element("Appearance").Element("Eyebrows").Element("Selection").Value);
                EyeBrowOpacity = float.Parse(doc.Element("CharacterData").Element("Appearance").Element("Eyebrows").Element("Opacity").Value);
                EyeBrowColor = Int32.Parse(doc.Element("CharacterData").Element("Appearance").Element("Eyebrows").Element("Color").Value);

                FacialHairSelection = Int32.Parse(doc.Element("CharacterData").Element("Appearance").Element("FacialHair").Element("Selection").Value);
                FacialHairOpacity = float.Parse(doc.Element("CharacterData").Element("Appearance").Element("FacialHair").Element("Opacity").Value);
                FacialHairColor = Int32.Parse(doc.Element("CharacterData").Element("Appearance").Element("FacialHair").Element("Color").Value);

                SkinBlemishesSelection = Int32.Parse(doc.Element("CharacterData").Element("Appearance").Element("SkinBlemishes").Element("Selection").Value);
                SkinBlemishesOpacity = float.Parse(doc.Element("CharacterData").Element("Appearance").Element("SkinBlemishes").Element("Opacity").Value);

                SkinAgingSelection = Int32.Parse(doc.Element("CharacterData").Element("Appearance").Element("SkinAging").Element("Selection").Value);
                SkinAgingOpacity = float.Parse(doc.Element("CharacterData").Element("Appearance").Element("SkinAging").Element("Opacity").Value);

                SkinCompSelection = Int32.Parse(doc.Element("CharacterData").Element("Appearance").Element("SkinComplexion").Element("Selection").Value);
                SkinCompOpacity = float.Parse(doc.Element("CharacterData").Element("Appearance").Element("SkinComplexion").Element("Opacity").Value);

                MoleFrecklesSelection = Int32.Parse(doc.Element("CharacterData").Element("Appearance").Element("MolesFreckles").Element("Selection").Value);
                MoleFrecklesOpacity = float.Parse(doc.Element("CharacterData").Element("Appearance").Element("MolesFreckles").Element("Opacity").Value);

                SkinDamageSelection = Int32.Parse(doc.Element("CharacterData").Element("Appearance").Element("SkinDamage").Element("Selection").Value);
                SkinDamageOpacity = float.Parse(doc.Element("CharacterData").Element("Appearance").Element("SkinDamage").Element("Opacity").Value);

                EyeMakeupSelection = Int32.Parse(doc.Element("CharacterData").Element("Appearance").Element("EyeMakeup").Element("Selection").Value);
                EyeMakeupOpacity = float.Parse(doc.Element("CharacterData").Element("Appearance").Element("EyeMakeup").Element("Opacity").Value);

                EyeColorSelection = Int32.Parse(doc.Element("CharacterData").Element("Appearance").Element("EyeColor").Element("Selection").Value);

                LipstickSelection = Int32.Parse(doc.Element("CharacterData").Element("Appearance").Element("Lipstick").Element("Selection").Value);
                LipstickOpacity = float.Parse(doc.Element("CharacterData").Element("Appearance").Element("Lipstick").Element("Opacity").Value);
                LipstickColor = Int32.Parse(doc.Element("CharacterData").Element("Appearance").Element("Lipstick").Element("Color").Value);

                // Sets component 2 from the Appearance hair selection with texture 0. The PedComps
                // Hair entry applied later also writes component 2, so on the ped the later
                // drawable and texture are the ones that remain.
                Function.Call(Hash.SET_PED_COMPONENT_VARIATION, Game.Player.Character, 2, HairSelection, 0, 0);
                // The tint takes the stored colour as the main colour and 0 as the highlight
                // colour.
                Function.Call(Hash.SET_PED_HAIR_TINT, Game.Player.Character, HairColor, 0);
                // The overlay index selects the head region and the opacity is passed through as
                // read. The SET_PED_HEAD_OVERLAY_TINT calls that follow must use the same overlay
                // index as the overlay they colour. As in the creator's preview, every overlay but
                // the eyebrows applies its selection minus one (255 stays none).
                int OverlayIndex(int selection) => selection == 255 ? 255 : selection - 1;
                // The eyebrow selection goes to overlay 2 unchanged. A stored 4 is applied as 4,
                // not 3 as the other overlays would be.
                Function.Call(Hash.SET_PED_HEAD_OVERLAY, Game.Player.Character, 2, EyeBrowSelection, EyeBrowOpacity);
                // The second argument is the colour type: 1 here and for facial hair, 2 for
                // lipstick. The 0 after the colour is the secondary colour.
                Function.Call(Hash.SET_PED_HEAD_OVERLAY_TINT, Game.Player.Character, 2, 1, EyeBrowColor, 0);
                // OverlayIndex shifts each stored selection down by one. For example, a stored 1
                // applies overlay variant 0, a stored 5 applies variant 4, and 255 passes through
                // as 255. A stored 0 would become -1.
                Function.Call(Hash.SET_PED_HEAD_OVERLAY, Game.Player.Character, 1, OverlayIndex(FacialHairSelection), FacialHairOpacity);
                Function.Call(Hash.SET_PED_HEAD_OVERLAY_TINT, Game.Player.Character, 1, 1, FacialHairColor, 0);
                // Blemishes, ageing, complexion, moles and freckles, damage and eye makeup get no
                // tint call, only a variant and an opacity.
                Function.Call(Hash.SET_PED_HEAD_OVERLAY, Game.Player.Character, 0, OverlayIndex(SkinBlemishesSelection), SkinBlemishesOpacity);
                Function.Call(Hash.SET_PED_HEAD_OVERLAY, Game.Player.Character, 3, OverlayIndex(SkinAgingSelection), SkinAgingOpacity);
                Function.Call(Hash.SET_PED_HEAD_OVERLAY, Game.Player.Character, 6, OverlayIndex(SkinCompSelection), SkinCompOpacity);
                Function.Call(Hash.SET_PED_HEAD_OVERLAY, Game.Player.Character, 9, OverlayIndex(MoleFrecklesSelection), MoleFrecklesOpacity);
                Function.Call(Hash.SET_PED_HEAD_OVERLAY, Game.Player.Character, 7, OverlayIndex(SkinDamageSelection), SkinDamageOpacity);
                Function.Call(Hash.SET_PED_HEAD_OVERLAY, Game.Player.Character, 4, OverlayIndex(EyeMakeupSelection), EyeMakeupOpacity);
                Function.Call(Hash.SET_PED_HEAD_OVERLAY, Game.Player.Character, 8, OverlayIndex(LipstickSelection), LipstickOpacity);
                // Lipstick is tinted on overlay 8, the same index its overlay was set on just
                // above.
                Function.Call(Hash.SET_PED_HEAD_OVERLAY_TINT, Game.Player.Character, 8, 2, LipstickColor, 0);
                // The eye colour index is applied directly, with no shift and no 255 check.
                Function.Call(Hash.SET_HEAD_BLEND_EYE_COLOR, Game.Player.Character, EyeColorSelection);

                // The PedComps section holds a drawable and a texture for each component slot from
                // 0 to 11. Each pair is parsed and applied at once, so a parse failure in a later
                // slot leaves the earlier slots already applied to the ped.
                int HeadPedComp = Int32.Parse(doc.Element("CharacterData").Element("PedComps").Element("Head").Element("Drawable").Value);
                int HeadPedTexture = Int32.Parse(doc.Element("CharacterData").Element("PedComps").Element("Head").Element("Texture").Value);
                // The final 0 is the palette argument, which is the same for every component here.
                Function.Call(Hash.SET_PED_COMPONENT_VARIATION, Game.Player.Character, 0, HeadPedComp, HeadPedTexture, 0);

                int BeardPedComp = Int32.Parse(doc.Element("CharacterData").Element("PedComps").Element("Beard").Element("Drawable").Value);
                int BeardPedTexture = Int32.Parse(doc.Element("CharacterData").Element("PedComps").Element("Beard").Element("Texture").Value);
                Function.Call(Hash.SET_PED_COMPONENT_VARIATION, Game.Player.Character, 1, BeardPedComp, BeardPedTexture, 0);

                int HairPedComp = Int32.Parse(doc.Element("CharacterData").Element("PedComps").Element("Hair").Element("Drawable").Value);
                int HairPedTexture = Int32.Parse(doc.Element("CharacterData").Element("PedComps").Element("Hair").Element("Texture").Value);
                // This second write to component 2 replaces the hair set from HairSelection above.
                Function.Call(Hash.SET_PED_COMPONENT_VARIATION, Game.Player.Character, 2, HairPedComp, HairPedTexture, 0);

                int TorsoPedComp = Int32.Parse(doc.Element("CharacterData").Element("PedComps").Element("Torso").Element("Drawable").Value);
                int TorsoPedTexture = Int32.Parse(doc.Element("CharacterData").Element("PedComps").Element("Torso").Element("Texture").Value);
                Function.Call(Hash.SET_PED_COMPONENT_VARIATION, Game.Player.Character, 3, TorsoPedComp, TorsoPedTexture, 0);

                int LegsPedComp = Int32.Parse(doc.Element("CharacterData").Element("PedComps").Element("Legs").Element("Drawable").Value);
                int LegsPedTexture = Int32.Parse(doc.Element("CharacterData").Element("PedComps").Element("Legs").Element("Texture").Value);
                Function.Call(Hash.SET_PED_COMPONENT_VARIATION, Game.Player.Character, 4, LegsPedComp, LegsPedTexture, 0);

                int HandsPedComp = Int32.Parse(doc.Element("CharacterData").Element("PedComps").Element("Hands").Element("Drawable").Value);
                int HandsPedTexture = Int32.Parse(doc.Element("CharacterData").Element("PedComps").Element("Hands").Element("Texture").Value);
                Function.Call(Hash.SET_PED_COMPONENT_VARIATION, Game.Player.Character, 5, HandsPedComp, HandsPedTexture, 0);

                int FootPedComp = Int32.Parse(doc.Element("CharacterData").Element("PedComps").Element("Foot").Element("Drawable").Value);
                int FootPedTexture = Int32.Parse(doc.Element("CharacterData").Element("PedComps").Element("Foot").Element("Texture").Value);
                Function.Call(Hash.SET_PED_COMPONENT_VARIATION, Game.Player.Character, 6, FootPedComp, FootPedTexture, 0);

                int NeckPedComp = Int32.Parse(doc.Element("CharacterData").Element("PedComps").Element("Neck").Element("Drawable").Value);
                int NeckPedTexture = Int32.Parse(doc.Element("CharacterData").Element("PedComps").Element("Neck").Element("Texture").Value);
                Function.Call(Hash.SET_PED_COMPONENT_VARIATION, Game.Player.Character, 7, NeckPedComp, NeckPedTexture, 0);

                int Accessories1PedComp = Int32.Parse(doc.Element("CharacterData").Element("PedComps").Element("Accessories1").Element("Drawable").Value);
                int Accessories1PedTexture = Int32.Parse(doc.Element("CharacterData").Element("PedComps").Element("Accessories1").Element("Texture").Value);
                Function.Call(Hash.SET_PED_COMPONENT_VARIATION, Game.Player.Character, 8, Accessories1PedComp, Accessories1PedTexture, 0);

                int Accessories2PedComp = Int32.Parse(doc.Element("CharacterData").Element("PedComps").Element("Accessories2").Element("Drawable").Value);
                int Accessories2PedTexture = Int32.Parse(doc.Element("CharacterData").Element("PedComps").Element("Accessories2").Element("Texture").Value);
                Function.Call(Hash.SET_PED_COMPONENT_VARIATION, Game.Player.Character, 9, Accessories2PedComp, Accessories2PedTexture, 0);

                int DecalsPedComp = Int32.Parse(doc.Element("CharacterData").Element("PedComps").Element("Decals").Element("Drawable").Value);
                int DecalsPedTexture = Int32.Parse(doc.Element("CharacterData").Element("PedComps").Element("Decals").Element("Texture").Value);
                Function.Call(Hash.SET_PED_COMPONENT_VARIATION, Game.Player.Character, 10, DecalsPedComp, DecalsPedTexture, 0);

                int TopsPedComp = Int32.Parse(doc.Element("CharacterData").Element("PedComps").Element("Tops").Element("Drawable").Value);
                int TopsPedTexture = Int32.Parse(doc.Element("CharacterData").Element("PedComps").Element("Tops").Element("Texture").Value);
                // Component 11 is the last slot written. After this, the ped reflects the saved
                // file in full.
                Function.Call(Hash.SET_PED_COMPONENT_VARIATION, Game.Player.Character, 11, TopsPedComp, TopsPedTexture, 0);

                // These resets run after all the native calls, so a 255 selection still reached
                // the game as 255. Only the stored fields change, so afterwards they hold 0
                // wherever the file held 255.
                if (HairSelection == 255) HairSelection = 0;
                if (EyeBrowSelection == 255) EyeBrowSelection = 0;
                if (FacialHairSelection == 255) FacialHairSelection = 0;
                if (SkinBlemishesSelection == 255) SkinBlemishesSelection = 0;
                if (SkinAgingSelection == 255) SkinAgingSelection = 0;
                if (SkinCompSelection == 255) SkinCompSelection = 0;
                if (MoleFrecklesSelection == 255) MoleFrecklesSelection = 0;
                if (SkinDamageSelection == 255) SkinDamageSelection = 0;
                if (EyeMakeupSelection == 255) EyeMakeupSelection = 0;
                if (LipstickSelection == 255) LipstickSelection = 0;
            }
            catch (Exception ex)
            {
                // Wraps the failure in a new Exception whose message is "ERROR: " plus the
                // original message. The original exception type and stack trace are not carried
                // over, so callers can only tell failures apart by their text.
                throw new Exception("ERROR: " + ex.Message);
            }
        }
    }
}
