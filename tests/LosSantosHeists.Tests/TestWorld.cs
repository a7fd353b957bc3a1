using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using GTA;
using Xunit;

// The tests share the stand-in's world and the mod's static state, so they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace LosSantosHeists.Tests
{
    /// <summary>
    /// Runs the program as the host joins it: a fresh stand-in world in a working folder of its own,
    /// the scripts of both DLLs created by the example host, the player's input played through.
    /// </summary>
    public static class TestWorld
    {
        public static readonly Assembly[] ScriptAssemblies =
        {
            typeof(LanviTec.UI.Voltlab).Assembly,
            typeof(LosSantosHeists.Startup).Assembly,
        };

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

        /// <summary>A fresh world (nothing printed to the console) and a new empty working folder,
        /// where the mod keeps scripts\SaveData.ini and scripts\CharacterData.xml; and the mod's static
        /// state as a fresh load of the scripts has it (the host loads the DLLs anew; here they stay loaded
        /// between tests).</summary>
        public static string Fresh()
        {
            string folder = Path.Combine(Path.GetTempPath(), "lsh-test-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            Directory.SetCurrentDirectory(folder);
            StandIn.Reset();
            StandIn.Output = null;
            LosSantosHeists.CharacterCreation.CharacterCreator.scriptRunning = false;
            LosSantosHeists.CharacterCreation.CharacterCreator.isEditingExistingCharacter = false;
            LosSantosHeists.GlobalScripts.HeistIntroCutscene.iParam0 = -1;
            LosSantosHeists.GlobalScripts.HeistIntroCutscene.IsComplete = false;
            LosSantosHeists.GlobalScripts.GlobalStats.GoochEnterprisesProgress = 0;
            LosSantosHeists.GlobalScripts.GlobalStats.TheFleecaJobMultiplier = LosSantosHeists.GlobalScripts.GlobalStats.ThePrisonBreakMultiplier = 1f;
            LosSantosHeists.GlobalScripts.MissionController.CurrentMission = null;
            LosSantosHeists.Apartments.ApartmentPool.CurrentPlayersApartment = null;
            LosSantosHeists.Xmas.XmasSnow.Enabled = false;
            LanviTec.GameWorld.Mission.IsOnMission = false;
            LanviTec.GameWorld.Mission.Name = null;
            LosSantosHeists.Apartments.EclipseTowers3.PlayersApartmentTheme = LosSantosHeists.Apartments.EclipseTowers3.ApartmentTheme.Modern;
            LosSantosHeists.Apartments.EclipseTowers3.apa_prop_ss1_mpint_door_l = LosSantosHeists.Apartments.EclipseTowers3.apa_prop_ss1_mpint_door_r = null;
            return folder;
        }

        /// <summary>Writes scripts\CharacterData.xml with every value the creator saves set to 0, so the creator is skipped.</summary>
        public static void SavedCharacter()
        {
            var root = new XElement("CharacterData");
            foreach (string path in CharacterPaths
                .Concat(Overlays.SelectMany(o => new[] { "Appearance/" + o + "/Selection", "Appearance/" + o + "/Opacity", "Appearance/" + o + "/Color" }))
                .Concat(PedComps.SelectMany(c => new[] { "PedComps/" + c + "/Drawable", "PedComps/" + c + "/Texture" })))
            {
                XElement at = root;
                foreach (string name in path.Split('/'))
                {
                    XElement next = at.Element(name);
                    if (next == null) at.Add(next = new XElement(name));
                    at = next;
                }
                at.Value = "0";
            }
            File.WriteAllText("scripts\\CharacterData.xml", root.ToString());
        }

        /// <summary>Writes scripts\SaveData.ini with the given lines.</summary>
        public static void SaveData(params string[] lines) => File.WriteAllLines("scripts\\SaveData.ini", lines);

        /// <summary>A value of the save data as the mod wrote it.</summary>
        public static T Saved<T>(string section, string key, T fallback) => ScriptSettings.Load("scripts\\SaveData.ini").GetValue(section, key, fallback);

        /// <summary>Creates the scripts, plays the input until it has ended and aborts every script,
        /// as the example host does; returns what was printed.</summary>
        public static List<string> Play(params string[] input)
        {
            ScriptHost.Host.Run(input, ScriptAssemblies);
            return StandIn.Lines;
        }
    }
}
