using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using GTA;
using LosSantosHeists.GlobalScripts;

namespace LosSantosHeists.Tests.Gooch
{
    /// <summary>A fresh world for the Gooch contact missions: a saved character (so the creator is skipped) and the save
    /// data Startup writes, with TheGoochEnterprises/Progress picking the mission that GoochLauncher starts.</summary>
    public static class GoochWorld
    {
        /// <summary>The input that starts the mission: Startup's setup has run, the player stands in the launcher's
        /// corona (its title card loads and its blip is made first) and presses Context.</summary>
        public static readonly string[] Start = { "wait 3000", "goto 428.07 -975.27 29.8", "wait 1000", "Context", "wait 500" };

        /// <summary>TestWorld.Fresh, the mod's static state as a fresh load of the scripts has it, and the save files.</summary>
        public static void Fresh(int progress)
        {
            TestWorld.Fresh();
            StandIn.FixedRandom = 0;

            TestWorld.SaveData(new[]
            {
                "[Intro]", "HeistIntroComplete=False", "[Profile]", "State=69",
                "[TheFleecaJob]", "ScopeOut=False", "Kuruma=False",
                "[ThePrisonBreak]", "PlaneSetup=False", "BusSetup=False", "StationSetup=False", "WetWorkSetup=False",
                "[TheGoochEnterprises]", "Progress=" + progress,
            });
            TestWorld.SavedCharacter();
        }

        /// <summary>Plays the start and then the mission's input through the example host.</summary>
        public static List<string> Play(params string[] mission) => TestWorld.Play(Start.Concat(mission).ToArray());

        /// <summary>Runs <paramref name="look"/> when a line starting with <paramref name="start"/> is printed (the first time),
        /// so a test sees the mod's state at that moment of the play.</summary>
        public static void When(string start, Action look)
        {
            var watch = StandIn.Output as Watch ?? new Watch();
            watch.Looks.Add((start, look));
            StandIn.Output = watch;
        }

        /// <summary>The mod's state when the launcher, once more in reach, offers the next mission (the mission has ended).</summary>
        public sealed class Ending
        {
            public bool Seen, OnMission, Snow;
            public MissionBase Current;
            /// <summary>Blips besides the global scripts' own (the launcher's Gerald, the intro's Lester).</summary>
            public int OtherBlips;
        }

        /// <summary>Looks at the mod's state when, after the shard titled <paramref name="shard"/>, the launcher's help
        /// offers <paramref name="next"/>.</summary>
        public static Ending WatchEnd(string shard, string next)
        {
            var end = new Ending();
            When("scaleform MIDSIZED_MESSAGE.SHOW_SHARD_MIDSIZED_MESSAGE(\"" + shard + "\"", () => When("help: Press ~INPUT_CONTEXT~ to start " + next + ".", () =>
            {
                end.Seen = true;
                end.OnMission = LanviTec.GameWorld.Mission.IsOnMission;
                end.Snow = Xmas.XmasSnow.Enabled;
                end.Current = MissionController.CurrentMission;
                end.OtherBlips = World.GetAllBlips().Count(b => b.Sprite != BlipSprite.Gerald && b.Sprite != BlipSprite.Lester);
            }));
            return end;
        }

        /// <summary>Asserts the end every mission has: ended and cleaned up (no mission, no snow, no blips of its own),
        /// the global scripts still running (the launcher offers the next mission) and no script aborted by an exception.</summary>
        public static void AssertEnded(Ending end, List<string> lines)
        {
            Xunit.Assert.True(end.Seen, "the launcher offers the next mission");
            Xunit.Assert.False(end.OnMission);
            Xunit.Assert.Null(end.Current);
            Xunit.Assert.False(end.Snow);
            Xunit.Assert.Equal(0, end.OtherBlips);
            Xunit.Assert.DoesNotContain(lines, l => l.StartsWith("host: ") && l.Contains(" threw "));
        }

        private sealed class Watch : TextWriter
        {
            internal readonly List<(string start, Action look)> Looks = new List<(string, Action)>();
            public override Encoding Encoding => Encoding.UTF8;
            public override void WriteLine(string line)
            {
                foreach (var due in Looks.Where(l => line.StartsWith(l.start)).ToList())
                {
                    Looks.Remove(due);
                    due.look();
                }
            }
        }

        /// <summary>TheGoochEnterprises/Progress as the save file holds it.</summary>
        public static int SavedProgress => ScriptSettings.Load(GlobalStats.SaveDataPath).GetValue("TheGoochEnterprises", "Progress", -1);
    }
}
