using System.IO;
using System.Linq;
using System.Xml.Linq;
using GTA;
using GTA.Math;
using LosSantosHeists.CharacterCreation;
using Xunit;

namespace LosSantosHeists.Tests.CharacterCreation
{
    /// <summary>The character creator's three jobs, run as the program starts them: create (no saved character),
    /// restore (Startup applies scripts\CharacterData.xml), edit (the interaction menu's Change Appearance).</summary>
    public class CharacterCreatorTests
    {
        private const string SavedFile = "scripts\\CharacterData.xml";

        /// <summary>From the start with no saved character to the main menu (about 11 s of game time).</summary>
        private static readonly string[] ToMainMenu = { "wait 14000" };

        /// <summary>From the main menu: female; heritage Mom 2, Dad 3, resemblance 49, skin tone 51; features eyes
        /// preset 1, then brow preset 1; appearance hair 2 of colour 1, eyebrows 1 at opacity 1, skin blemishes 1;
        /// back to the main menu. (Inputs are spaced: entering a menu and the colour panel take their time.)</summary>
        private static readonly string[] Choices =
        {
            "FrontendRight", "wait 2000",
            "FrontendDown", "wait 1000", "FrontendAccept", "wait 3000",
            "FrontendRight", "wait 500", "FrontendRight", "wait 500",
            "FrontendDown", "wait 500", "FrontendRight", "wait 500", "FrontendRight", "wait 500", "FrontendRight", "wait 500",
            "FrontendDown", "wait 500", "FrontendLeft", "wait 500",
            "FrontendDown", "wait 500", "FrontendRight", "wait 500",
            "FrontendCancel", "wait 2000",
            "FrontendDown", "wait 500", "FrontendDown", "wait 500", "FrontendAccept", "wait 3000",
            "FrontendDown", "wait 500", "FrontendRight", "wait 500",
            "FrontendUp", "wait 500", "FrontendRight", "wait 500",
            "FrontendCancel", "wait 2000",
            "FrontendDown", "wait 500", "FrontendDown", "wait 500", "FrontendDown", "wait 500", "FrontendAccept", "wait 3000",
            "FrontendRight", "wait 3000", "FrontendRight", "wait 3000", "ScriptedFlyZDown", "wait 500",
            "FrontendDown", "wait 500", "FrontendRight", "wait 3000", "Attack", "wait 500",
            "FrontendDown", "wait 500", "FrontendDown", "wait 500", "FrontendRight", "wait 3000",
            "FrontendCancel", "wait 2000",
        };

        /// <summary>From the main menu: row 4 (the photo), then accepted: saved.</summary>
        private static readonly string[] Save =
        {
            "FrontendDown", "wait 500", "FrontendDown", "wait 500", "FrontendDown", "wait 500", "FrontendDown", "wait 500",
            "FrontendAccept", "wait 3000", "FrontendAccept", "wait 9000",
        };

        private static string[] Inputs(params string[][] parts) => parts.SelectMany(p => p).ToArray();

        private static XElement Saved(string folder) => XDocument.Parse(File.ReadAllText(Path.Combine(folder, SavedFile))).Root;

        private static string Value(XElement root, string path) => path.Split('/').Aggregate(root, (e, name) => e.Element(name)).Value;

        /// <summary>A saved character: female, Mom 2, Dad 3, resemblance 49, skin tone 51, brow up 0.9, hair 2 of colour 1,
        /// beard 3 (opacity 60, colour 4), no lipstick, eye colour 5, tops 32.</summary>
        private static XDocument GivenCharacter()
        {
            XElement Part(string name, params object[] content) => new XElement(name, content);
            XElement Overlay(string name, int selection, float opacity, int? color = null) =>
                Part(name, Part("Selection", selection), Part("Opacity", opacity), color.HasValue ? Part("Color", color.Value) : null);
            XElement Comp(string name, int drawable, int texture) => Part(name, Part("Drawable", drawable), Part("Texture", texture));
            return new XDocument(Part("CharacterData",
                Part("Gender", 1),
                Part("Heritage", Part("Mom", 2), Part("Dad", 3), Part("Resemblance", 49), Part("SkinTone", 51)),
                Part("Features",
                    Part("Brow", Part("InOut", 0.6), Part("UpDown", 0.9)),
                    Part("Eyes", 0.1),
                    Part("Nose", Part("NarrowWide", 0.2), Part("UpDown", 0.3), Part("ShortLong", 0.4), Part("CrookedCurved", 0.5), Part("BrokenLeftRight", 0.15), Part("TipUpDown", 0.25)),
                    Part("Cheeks", Part("Cheekbones", Part("InOut", 0.7), Part("UpDown", 0.3)), Part("GauntPuffed", 0.9)),
                    Part("Lips", Part("ThinFat", 0.1)),
                    Part("Jaw", Part("NarrowWide", 0.5), Part("RoundSquare", 0.9)),
                    Part("Chin", Part("Profile", Part("InOut", 0.8), Part("UpDown", 0.9)), Part("Shape", Part("SquarePointed", 0.2), Part("RoundedBum", 0.3)))),
                Part("Appearance",
                    Part("Hair", Part("Selection", 2), Part("Color", 1)),
                    Overlay("Eyebrows", 4, 80, 2), Overlay("FacialHair", 3, 60, 4),
                    Overlay("SkinBlemishes", 255, 100), Overlay("SkinAging", 2, 50), Overlay("SkinComplexion", 255, 100),
                    Overlay("MolesFreckles", 1, 30), Overlay("SkinDamage", 255, 100),
                    Part("EyeColor", Part("Selection", 5)),
                    Overlay("EyeMakeup", 255, 100), Overlay("Lipstick", 255, 100, 0)),
                Part("PedComps", Comp("Head", 0, 0), Comp("Beard", 0, 0), Comp("Hair", 2, 0), Comp("Torso", 4, 0), Comp("Legs", 3, 8),
                    Comp("Hands", 0, 0), Comp("Foot", 4, 2), Comp("Neck", 1, 0), Comp("Accessories1", 3, 0), Comp("Accessories2", 0, 0),
                    Comp("Decals", 0, 0), Comp("Tops", 32, 0))));
        }

        [Fact]
        public void Create_the_choices_made_with_the_controls_are_saved_and_the_player_is_placed_in_the_world()
        {
            string folder = TestWorld.Fresh();

            TestWorld.Play(Inputs(ToMainMenu, Choices, Save));

            XElement saved = Saved(folder);
            Assert.Equal("1", Value(saved, "Gender"));
            Assert.Equal(new[] { "2", "3", "49", "51" }, new[] { "Mom", "Dad", "Resemblance", "SkinTone" }.Select(v => Value(saved, "Heritage/" + v)));
            Assert.Equal(new[] { "0.9", "0.6", "0.9" }, new[] { "Brow/UpDown", "Brow/InOut", "Eyes" }.Select(v => Value(saved, "Features/" + v)));
            Assert.Equal(new[] { "2", "1", "1", "1", "255" }, new[] { "Hair/Selection", "Hair/Color", "Eyebrows/Selection", "Eyebrows/Opacity", "FacialHair/Selection" }.Select(v => Value(saved, "Appearance/" + v)));
            Assert.Equal("1", Value(saved, "Appearance/SkinBlemishes/Selection"));
            Assert.Equal("32", Value(saved, "PedComps/Tops/Drawable"));
            Assert.False(CharacterCreator.scriptRunning);
            Assert.Equal(new Vector3(427.9473f, -981.4736f, 30.7101f), Game.Player.Character.Position);
        }

        [Fact]
        public void Restore_a_saved_character_is_applied_to_the_players_ped_at_the_start()
        {
            string folder = TestWorld.Fresh();
            GivenCharacter().Save(Path.Combine(folder, SavedFile));

            TestWorld.Play("wait 4000");

            Ped ped = Game.Player.Character;
            Assert.Equal(new Model(PedHash.FreemodeFemale01), ped.Model);
            Assert.Equal("2 3 0 2 3 0 0.49 0.51 0 0", StandIn.Look(ped, "head blend"));
            Assert.Equal("0.9", StandIn.Look(ped, "micro morph 6"));
            Assert.Equal("0.9", StandIn.Look(ped, "micro morph 15"));
            Assert.Equal("4 80", StandIn.Look(ped, "overlay 2"));
            Assert.Equal("1 2 0", StandIn.Look(ped, "overlay tint 2"));
            Assert.Equal("2 60", StandIn.Look(ped, "overlay 1"));
            Assert.Equal("5", StandIn.Look(ped, "eye colour"));
            Assert.Equal("32 0 0", StandIn.Look(ped, "component 11"));
            Assert.False(CharacterCreator.scriptRunning);
        }

        /// <summary>The rewritten file is the given one (Dad the first special father) with Mom one on: every other value is loaded and saved as it
        /// was ("none" overlays, 255, included).</summary>
        [Fact]
        public void Edit_change_appearance_loads_the_saved_character_and_saving_rewrites_it()
        {
            string folder = TestWorld.Fresh();
            XDocument given = GivenCharacter();
            given.Root.Element("Heritage").Element("Dad").Value = "21"; // the first of the special fathers
            given.Save(Path.Combine(folder, SavedFile));

            var lines = TestWorld.Play(Inputs(new[] { "wait 4000", "InteractionMenu", "wait 500", "FrontendAccept" }, ToMainMenu,
                new[] { "FrontendDown", "wait 1000", "FrontendAccept", "wait 3000", "FrontendRight", "wait 500", "FrontendCancel", "wait 2000" }, Save));

            given.Root.Element("Heritage").Element("Mom").Value = "3";
            Assert.Equal(given.Root.ToString(), Saved(folder).ToString());
            Assert.Contains("scaleform FRONTEND.SET_DATA_SLOT(2, 2, 0, 2, 2, 0, 1, \"FACE_DADS\", \"Special_Male_0 1\", true)", lines);
            Assert.False(CharacterCreator.scriptRunning);
            Assert.False(CharacterCreator.isEditingExistingCharacter);
        }

        /// <summary>What the natives set on a ped's look (see StandIn.Look).</summary>
        private static readonly string[] LookParts = new[] { "head blend", "hair tint", "eye colour" }
            .Concat(Enumerable.Range(0, 20).Select(i => "micro morph " + i))
            .Concat(Enumerable.Range(0, 13).SelectMany(i => new[] { "overlay " + i, "overlay tint " + i }))
            .Concat(Enumerable.Range(0, 12).Select(i => "component " + i)).ToArray();

        /// <summary>The round trip through the saved file: every part of the ped's look that the creator set (head blend,
        /// face features, overlays and tints, components) is the same once the file is restored.</summary>
        [Fact]
        public void The_restored_ped_looks_as_the_creator_left_it()
        {
            string folder = TestWorld.Fresh();
            TestWorld.Play(Inputs(ToMainMenu, Choices, Save));
            Ped created = Game.Player.Character;
            var looks = LookParts.Where(part => StandIn.Look(created, part) != null).ToDictionary(part => part, part => StandIn.Look(created, part));
            string saved = File.ReadAllText(Path.Combine(folder, SavedFile));

            folder = TestWorld.Fresh();
            File.WriteAllText(Path.Combine(folder, SavedFile), saved);
            TestWorld.Play("wait 4000");

            Ped restored = Game.Player.Character;
            Assert.Equal(created.Model, restored.Model);
            Assert.Equal(looks, looks.Keys.ToDictionary(part => part, part => StandIn.Look(restored, part)));
        }
    }
}
