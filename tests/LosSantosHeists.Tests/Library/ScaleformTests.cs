/*
 * Checks the scaleform helpers and the screens built on them by the scaleform calls, sounds and
 * music they print. The helpers format their arguments into method calls on a named movie, on a
 * numbered HUD component or on the frontend. The screen tests call each screen's Call, which has
 * run to its end by the time it returns. They then check the printed lines, the game time that
 * passed, and that the movie handle is 0 and the HUD is visible afterwards.
 */
using System.Linq;
using GTA;
using GTA.Native;
using LanviTec.Scaleforms;
using Xunit;
using ScaleformMovie = LanviTec.Scaleforms.Scaleforms;

namespace LosSantosHeists.Tests.Library
{
    public class ScaleformTests
    {
        [Fact]
        public void HelpersCallMethodsWithTheirArguments()
        {
            Lib.Fresh();
            var movie = new ScaleformMovie("MP_BIG_MESSAGE_FREEMODE");
            // Ints, floats, doubles, bools and strings print as arguments, and the char prints as
            // a quoted string; the plain object does not appear in the printed call.
            movie.CallFunction("SHOW_SHARD", 3, 2.5f, 0.25, true, "Vault", 'X', new object());
            // The HUD component number 19 prints as the movie name HUD19.
            ScaleformMovie.CallFunctionHud(19, "SET_TEXT", "Hud");
            ScaleformMovie.CallFunctionFrontend("SET_DATA_SLOT", 0);

            Assert.True(Lib.Printed("scaleform MP_BIG_MESSAGE_FREEMODE.SHOW_SHARD(3, 2.5, 0.25, true, \"Vault\", \"X\")"));
            Assert.True(Lib.Printed("scaleform HUD19.SET_TEXT(\"Hud\")"));
            Assert.True(Lib.Printed("scaleform FRONTEND.SET_DATA_SLOT(0)"));
            ScaleformMovie.CallFunctionReturnInt(movie.Handle, "GET_CURRENT_SELECTION", 1);
            Assert.True(Lib.Printed("scaleform MP_BIG_MESSAGE_FREEMODE.GET_CURRENT_SELECTION(1)"));

            int handle = movie.Handle;
            // Dispose unloads the movie and sets Handle to 0.
            movie.Dispose();
            Assert.False(ScaleformMovie.HasScaleformMovieLoaded(handle));
            Assert.Equal(0, movie.Handle);
        }

        [Fact]
        public void HeistCelebrationShowsItsStepsThenRestoresTheHud()
        {
            Lib.Fresh();
            var celeb = new HeistCeleb("THE FLEECA JOB", "PASSED");

            // Of the leading numbers, 1000, 0, 0, 800 and 2 reappear in the rank bar line.
            celeb.Call(1000, 50, 0, 0, 800, 2, new HeistCelebCashStep(0, 50000, "Take"), new HeistCelebEliteChallengeStep(50000, 60000, "Under 5 minutes", true));

            Assert.True(Lib.Printed("music: HEIST_STATS_SCREEN_START"));
            Assert.True(Lib.Printed("scaleform HEIST_CELEBRATION.ADD_MISSION_RESULT_TO_WALL(\"CELEB_HEIST\", \"THE FLEECA JOB\", \"PASSED\", \"\", true, true, true)"));
            Assert.True(Lib.Printed("scaleform HEIST_CELEBRATION_BG.ADD_INCREMENTAL_CASH_WON_STEP(\"CELEB_HEIST\", \"SUMMARY\", 0, 50000, \"Take\", \"\", \"\", \"\", 3, 3)"));
            // The elite challenge step is printed to all three movies, with the label "ELITE
            // CHALLENGE" and its own text as the detail; the cash step is checked only on the
            // background movie.
            foreach (string movie in new[] { "HEIST_CELEBRATION_BG", "HEIST_CELEBRATION_FG", "HEIST_CELEBRATION" })
                Assert.True(Lib.Printed("scaleform " + movie + ".ADD_INCREMENTAL_CASH_WON_STEP(\"CELEB_HEIST\", \"SUMMARY\", 50000, 60000, \"ELITE CHALLENGE\", \"Under 5 minutes\", \"\", 1)"), movie);
            Assert.True(Lib.Printed("scaleform HEIST_CELEBRATION.ADD_REP_POINTS_AND_RANK_BAR_TO_WALL(\"CELEB_HEIST\", 1000, 0, 0, 800, 2, 3, \"Rank\", \"Up\")"));
            Assert.True(Lib.Printed("scaleform HEIST_CELEBRATION.SHOW_STAT_WALL(\"CELEB_HEIST\")"));
            // 1 s of setup, then 17 s plus 5 s a step on screen.
            Assert.InRange(Game.GameTime, 28000, 28200);
            Assert.Equal(0, celeb.Handle);
            Assert.True(GTA.UI.Hud.IsVisible);
        }

        [Fact]
        public void MissionStartWallShowsTheIntroThenRestoresTheHud()
        {
            Lib.Fresh();
            var wall = new MissionStartWall();

            // The colour name goes straight into CREATE_STAT_WALL, while the intro text is printed
            // in pure white.
            wall.Call("The Prison Break", "HEIST", "HUD_COLOUR_BLUE");

            Assert.True(Lib.Printed("scaleform MP_CELEBRATION.CREATE_STAT_WALL(\"intro\", \"HUD_COLOUR_BLUE\", -1)"));
            Assert.True(Lib.Printed("scaleform MP_CELEBRATION.ADD_INTRO_TO_WALL(\"intro\", \"HEIST\", \"The Prison Break\", \"\", \"\", \"\", \"\", \"\", 1, \"HUD_COLOUR_PURE_WHITE\")"));
            Assert.True(Lib.Printed("sound: Mission_Pass_Notify DLC_HEISTS_GENERAL_FRONTEND_SOUNDS"));
            // Handle3 is 0 once Call returns.
            Assert.Equal(0, wall.Handle3);
            Assert.True(GTA.UI.Hud.IsVisible);
        }

        [Fact]
        public void ShardsShowTheirMessages()
        {
            Lib.Fresh();
            // The midsized shard plays Shard_Appear, shows its two texts with the 2 passed on, and
            // then animates out.
            new MidsizedShard().ShardIn("HEIST PASSED", "The Fleeca Job", 2);
            var wasted = new MPBigMessageFreemode();
            // RequestScaleform comes before the wasted message is sent to the movie.
            wasted.RequestScaleform();
            wasted.ShowShardWastedMPMessage("WASTED", "You died.", 6, false, true);

            Assert.True(Lib.Printed("sound: Shard_Appear GTAO_FM_Events_Soundset"));
            Assert.True(Lib.Printed("scaleform MIDSIZED_MESSAGE.SHOW_SHARD_MIDSIZED_MESSAGE(\"HEIST PASSED\", \"The Fleeca Job\", 2, false, true)"));
            Assert.True(Lib.Printed("scaleform MIDSIZED_MESSAGE.SHARD_ANIM_OUT(1, 0.3)"));
            Assert.True(Lib.Printed("scaleform MP_BIG_MESSAGE_FREEMODE.SHOW_SHARD_WASTED_MP_MESSAGE(\"WASTED\", \"You died.\", 6, false, true)"));
        }

        [Fact]
        public void BigFeedFadesInItsStoryAndOut()
        {
            Lib.Fresh();
            var feed = new BigFeed("Bank robbed", "Fleeca", "Four masked men ...", "");

            // The feed prints its fade-in, fade-out and end lines once each, in that order.
            feed.Call(1000);

            // The body goes second, the second constructor text sixth and the headline last.
            Assert.True(Lib.Printed("scaleform GTAV_ONLINE.SET_BIGFEED_INFO(\"\", \"Four masked men ...\", 0, \"\", \"\", \"Fleeca\", \"\", \"Bank robbed\")"));
            Assert.Equal(new[] { "scaleform GTAV_ONLINE.FADE_IN_BIGFEED()", "scaleform GTAV_ONLINE.FADE_OUT_BIGFEED()", "scaleform GTAV_ONLINE.END_BIGFEED()" },
                Lib.Starting("scaleform GTAV_ONLINE.FADE_IN").Concat(Lib.Starting("scaleform GTAV_ONLINE.FADE_OUT")).Concat(Lib.Starting("scaleform GTAV_ONLINE.END_")));
            Assert.Equal(0, feed.Handle);
        }

        [Fact]
        public void CountdownCountsThreeTwoOneGo()
        {
            Lib.Fresh();
            new Countdown().Call();

            // The first argument of each SET_MESSAGE line is taken by splitting at "(" and ",";
            // numbers print bare and GO prints as a quoted string, with one beep for each of the
            // four.
            Assert.Equal(new[] { "3", "2", "1", "\"GO\"" }, System.Array.ConvertAll(Lib.Starting("scaleform COUNTDOWN.SET_MESSAGE("), l => l.Split('(', ',')[1]));
            Assert.Equal(4, Lib.Count("sound: 3_2_1 HUD_MINI_GAME_SOUNDSET"));
        }

        [Fact]
        public void CctvShowsTheClockLocationAndCamera()
        {
            Lib.Fresh();
            // 15:05 prints as hour 15, minute 5 and "PM".
            World.CurrentTimeOfDay = new System.TimeSpan(15, 5, 0);
            var cctv = new CCTV();
            cctv.Request();
            cctv.Call("VAULT", "CAM 2");

            Assert.True(Lib.Printed("scaleform SECURITY_CAM.SET_TIME(15, 5, \"\", \"PM\")"));
            Assert.True(Lib.Printed("scaleform SECURITY_CAM.SET_LOCATION(\"VAULT\")"));
            Assert.True(Lib.Printed("scaleform SECURITY_CAM.SET_DETAILS(\"CAM 2\")"));
        }

        [Fact]
        public void InstructionalButtonsShowTheirControls()
        {
            Lib.Fresh();
            var buttons = new InstructionalButtonsGroup();
            buttons.Request();
            // Each button's slot index and label are passed through, with a button name taken from
            // its control.
            buttons.AddItem(new InstructionalButton(0, Control.FrontendAccept, "Select"));
            buttons.AddItem(new InstructionalButton(1, Control.FrontendCancel, "Back"));
            buttons.Draw();

            Assert.True(Lib.Printed("scaleform INSTRUCTIONAL_BUTTONS.SET_DATA_SLOT(0, \"b_201\", \"Select\")"));
            Assert.True(Lib.Printed("scaleform INSTRUCTIONAL_BUTTONS.SET_DATA_SLOT(1, \"b_202\", \"Back\")"));
            Assert.True(Lib.Printed("scaleform INSTRUCTIONAL_BUTTONS.DRAW_INSTRUCTIONAL_BUTTONS(-1)"));
        }
    }
}
