using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using GTA;

namespace LosSantosHeists.Tests.ModStart
{
    /// <summary>What the tests of the mod's start files write before playing: a saved character
    /// (so the creator is skipped) and save data of their own.</summary>
    public static class ModWorld
    {
        private static readonly string[] CharacterPaths =
        {
            "Gender", "Heritage/Mom", "Heritage/Dad", "Heritage/Resemblance", "Heritage/SkinTone",
            "Features/Nose/NarrowWide", "Features/Nose/UpDown", "Features/Nose/TipUpDown", "Features/Nose/BrokenLeftRight",
            "Features/Nose/ShortLong", "Features/Nose/CrookedCurved", "Features/Brow/UpDown", "Features/Brow/InOut",
            "Features/Cheeks/Cheekbones/InOut", "Features/Cheeks/Cheekbones/UpDown", "Features/Cheeks/GauntPuffed",
            "Features/Eyes", "Features/Lips/ThinFat", "Features/Jaw/NarrowWide", "Features/Jaw/RoundSquare",
            "Features/Chin/Profile/UpDown", "Features/Chin/Profile/InOut", "Features/Chin/Shape/RoundedBum", "Features/Chin/Shape/SquarePointed",
            "Appearance/Hair/Selection", "Appearance/Hair/Color", "Appearance/EyeColor/Selection",
        };

        private static readonly string[] Overlays = { "Eyebrows", "FacialHair", "SkinBlemishes", "SkinAging", "SkinComplexion", "MolesFreckles", "SkinDamage", "EyeMakeup", "Lipstick" };
        private static readonly string[] PedComps = { "Head", "Beard", "Hair", "Torso", "Legs", "Hands", "Foot", "Neck", "Accessories1", "Accessories2", "Decals", "Tops" };

        /// <summary>TestWorld.Fresh, and the mod's static state as a fresh load of the scripts has it
        /// (the host loads the DLLs anew; here they stay loaded between tests).</summary>
        public static string Fresh()
        {
            string folder = TestWorld.Fresh();
            LosSantosHeists.CharacterCreation.CharacterCreator.scriptRunning = false;
            LosSantosHeists.CharacterCreation.CharacterCreator.isEditingExistingCharacter = false;
            LosSantosHeists.GlobalScripts.HeistIntroCutscene.iParam0 = -1;
            LosSantosHeists.GlobalScripts.HeistIntroCutscene.IsComplete = false;
            LosSantosHeists.GlobalScripts.GlobalStats.GoochEnterprisesProgress = 0;
            LosSantosHeists.GlobalScripts.MissionController.CurrentMission = null;
            LosSantosHeists.Apartments.ApartmentPool.CurrentPlayersApartment = null;
            LosSantosHeists.Xmas.XmasSnow.Enabled = false;
            LanviTec.GameWorld.Mission.IsOnMission = false;
            LanviTec.GameWorld.Mission.Name = null;
            LosSantosHeists.Apartments.EclipseTowers3.PlayersApartmentTheme = LosSantosHeists.Apartments.EclipseTowers3.ApartmentTheme.Modern;
            LosSantosHeists.Apartments.EclipseTowers3.apa_prop_ss1_mpint_door_l = LosSantosHeists.Apartments.EclipseTowers3.apa_prop_ss1_mpint_door_r = null;
            return folder;
        }

        /// <summary>Writes scripts\CharacterData.xml with every value the creator saves set to 0.</summary>
        public static void SavedCharacter()
        {
            var paths = CharacterPaths
                .Concat(Overlays.SelectMany(o => new[] { "Appearance/" + o + "/Selection", "Appearance/" + o + "/Opacity", "Appearance/" + o + "/Color" }))
                .Concat(PedComps.SelectMany(c => new[] { "PedComps/" + c + "/Drawable", "PedComps/" + c + "/Texture" }));
            var root = new XElement("CharacterData");
            foreach (string path in paths)
            {
                XElement at = root;
                foreach (string name in path.Split('/')) at = at.Element(name) ?? Add(at, new XElement(name));
                at.Value = "0";
            }
            File.WriteAllText("scripts\\CharacterData.xml", new XDocument(root).ToString());
        }

        private static XElement Add(XElement parent, XElement child) { parent.Add(child); return child; }

        /// <summary>Plays the input as TestWorld.Play does, with the Hook script beside the mod's scripts;
        /// each action runs in the hook's first tick at or after its game time (ms).</summary>
        public static List<string> Play(IEnumerable<(int ms, Action act)> actions, params string[] input)
        {
            Hook.Actions.Clear();
            Hook.Actions.AddRange(actions);
            ScriptHost.Host.Run(input, TestWorld.ScriptAssemblies.Concat(new[] { typeof(Hook).Assembly }));
            return StandIn.Lines;
        }

        /// <summary>Input from the start: to the Eclipse Towers door, in (the entry scenes take about 16 s), and up to the
        /// planning board, whose view the context control opens.</summary>
        public static readonly string[] ToTheBoard =
        {
            "wait 3000", "goto -777.28 312.86 84.72", "wait 300", "Context", "wait 17000",
            "goto -760.95 331.0 195.73", "wait 500", "Context", "wait 500",
        };

        /// <summary>The apartment of the pool (the save data has the intro complete).</summary>
        public static LosSantosHeists.Apartments.EclipseTowers3 Apartment => (LosSantosHeists.Apartments.EclipseTowers3)LosSantosHeists.Apartments.ApartmentPool._pool[0];

        /// <summary>Writes scripts\SaveData.ini with the given lines.</summary>
        public static void SaveData(params string[] lines) => File.WriteAllLines("scripts\\SaveData.ini", lines);

        /// <summary>A value of the save data as the mod wrote it.</summary>
        public static T Saved<T>(string section, string key, T fallback) => GTA.ScriptSettings.Load("scripts\\SaveData.ini").GetValue(section, key, fallback);
    }

    /// <summary>A script of the tests' own: acts on the mod's state at a game time, as the mod's own
    /// code would (a reward, a mission's end). Created by the host only in ModWorld.Play.</summary>
    public class Hook : Script
    {
        public static readonly List<(int ms, Action act)> Actions = new List<(int ms, Action act)>();

        public Hook()
        {
            Tick += (s, e) =>
            {
                foreach (var due in Actions.Where(a => a.ms <= Game.GameTime).ToList())
                {
                    Actions.Remove(due);
                    due.act();
                }
            };
        }
    }
}
