using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using GTA;
using GTA.Native;
using LosSantosHeists.GlobalScripts;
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
            LosSantosHeists.GlobalScripts.HeistIntroCutscene.Stage = -1;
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

        /// <summary>Plays the input as Play does, with the MissionWatch among the scripts; returns what was printed.</summary>
        public static List<string> PlayWatched(IEnumerable<string> input)
        {
            MissionWatch.Reset();
            try { ScriptHost.Host.Run(input.ToArray(), ScriptAssemblies.Concat(new[] { typeof(MissionWatch).Assembly })); }
            finally { MissionWatch.On = false; }
            return StandIn.Lines;
        }
    }

    /// <summary>A script of the tests' own, created by the host beside the mod's (in PlayWatched): prints
    /// "test: mission NAME" whenever MissionController.CurrentMission changes ("test: mission none" once it is cleared, after
    /// "test: blips left: none", or the blips made since the mission began that are still there, but the apartment's),
    /// "test: wanted N" whenever the player's wanted level changes,
    /// and, as the game keeps its prison script (re_prison) running, starts it again each tick and prints
    /// "test: re_prison ended" / "test: re_prison running" when something has ended it since its last tick or no longer does.</summary>
    public class MissionWatch : Script
    {
        internal static bool On;
        private static string mission, prisonScript;
        private static int wanted;
        private static HashSet<int> blipsBefore = new HashSet<int>();

        internal static void Reset()
        {
            On = true;
            mission = "none";
            prisonScript = null;
            wanted = 0;
        }

        public MissionWatch()
        {
            Tick += (s, e) =>
            {
                if (!On) return;
                string now = MissionController.CurrentMission?.GetType().Name ?? "none";
                if (now != mission)
                {
                    if (now == "none")
                    {
                        var left = World.GetAllBlips().Where(b => !blipsBefore.Contains(b.Handle) && b.Sprite != BlipSprite.Heist && b.Sprite != BlipSprite.Safehouse)
                            .Select(b => (b.Sprite + " " + b.Name).Trim()).ToList();
                        StandIn.Print("test: blips left: " + (left.Count == 0 ? "none" : string.Join(", ", left)));
                    }
                    else if (mission == "none") blipsBefore = new HashSet<int>(World.GetAllBlips().Select(b => b.Handle));
                    StandIn.Print("test: mission " + (mission = now));
                }
                if (Game.Player.WantedLevel != wanted) StandIn.Print("test: wanted " + (wanted = Game.Player.WantedLevel));
                string script = Function.Call<bool>(Hash.HAS_SCRIPT_LOADED, "re_prison") ? "running" : "ended";
                if (prisonScript != null && script != prisonScript) StandIn.Print("test: re_prison " + script);
                prisonScript = script;
                Function.Call(Hash.REQUEST_SCRIPT, "re_prison");
            };
        }
    }
}

