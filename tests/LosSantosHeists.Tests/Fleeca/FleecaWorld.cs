using System.Collections.Generic;
using System.IO;
using GTA;
using System.Linq;
using System.Xml.Linq;
using LosSantosHeists.GlobalScripts;

namespace LosSantosHeists.Tests.Fleeca
{
    /// <summary>The Fleeca tests' world: a fresh stand-in world with a saved character (so the creator is skipped)
    /// and the save data of a player who owns the apartment, and the input that plays the program from there.</summary>
    public static class FleecaWorld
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

        /// <summary>A fresh world and the mod's static state as a fresh load of the scripts has it, a saved character,
        /// and save data: the intro done, the apartment owned, the Fleeca strand chosen, these Fleeca setups done.</summary>
        public static void Fresh(bool scopeOut, bool kuruma)
        {
            TestWorld.Fresh();
            LosSantosHeists.CharacterCreation.CharacterCreator.scriptRunning = false;
            HeistIntroCutscene.iParam0 = -1;
            HeistIntroCutscene.IsComplete = false;
            MissionController.CurrentMission = null;
            LosSantosHeists.Apartments.ApartmentPool.CurrentPlayersApartment = null;
            LosSantosHeists.Xmas.XmasSnow.Enabled = false;
            LanviTec.GameWorld.Mission.IsOnMission = false;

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
            File.WriteAllLines("scripts\\SaveData.ini", new[]
            {
                "[Intro]", "HeistIntroComplete=True", "[EclipseTowers3]", "Owns=True", "Theme=1", "[Profile]", "State=0",
                "[TheFleecaJob]", "ScopeOut=" + scopeOut, "Kuruma=" + kuruma,
            });
        }

        /// <summary>A value of the save data as the mod wrote it.</summary>
        public static T Saved<T>(string section, string key, T fallback) => GTA.ScriptSettings.Load("scripts\\SaveData.ini").GetValue(section, key, fallback);

        /// <summary>Plays the input as TestWorld.Play does, with MissionWatch beside the mod's scripts; returns what was printed.</summary>
        public static List<string> Play(params string[] input)
        {
            MissionWatch.Seen.Clear();
            MissionWatch.On = true;
            try { ScriptHost.Host.Run(input, TestWorld.ScriptAssemblies.Concat(new[] { typeof(MissionWatch).Assembly })); }
            finally { MissionWatch.On = false; }
            return StandIn.Lines;
        }

        /// <summary>The input that enters the apartment, goes to the planning board and looks at it.</summary>
        public static readonly string[] ToTheBoard =
        {
            "wait 3000", "goto -777.28 312.86 84.72", "wait 500", "Context", "wait 15000",
            "goto -762.4 332.2 196", "wait 500", "Context", "wait 500",
        };

        /// <summary>The input that confirms the highlighted board slot and plays it from the lobby (Confirm Settings &amp; Play),
        /// and waits until the mission has begun outside the apartment.</summary>
        public static readonly string[] Confirm = { "FrontendAccept", "wait 5000", "FrontendDown", "wait 200", "FrontendAccept", "wait 18000" };
    }

    /// <summary>Records, while On, each change of MissionController.CurrentMission as the program runs: the mission's
    /// type name (or "none") and the blips that exist at that moment. Created by the host only in FleecaWorld.Play's runs
    /// (and in other tests' runs that load this assembly, where it stays off).</summary>
    public class MissionWatch : Script
    {
        public static bool On;
        public static readonly List<(string mission, string[] blips)> Seen = new List<(string, string[])>();

        public MissionWatch()
        {
            Tick += (s, e) =>
            {
                if (!On) return;
                string name = MissionController.CurrentMission?.GetType().Name ?? "none";
                if (Seen.Count > 0 && Seen[Seen.Count - 1].mission == name) return;
                Seen.Add((name, World.GetAllBlips().Select(b => (b.Sprite + " " + b.Name).Trim()).ToArray()));
            };
        }
    }
}
