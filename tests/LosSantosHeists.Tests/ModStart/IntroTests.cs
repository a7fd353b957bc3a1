using System.Linq;
using LosSantosHeists.Apartments;
using Xunit;

namespace LosSantosHeists.Tests.ModStart
{
    /// <summary>Job 4: the Lester blip; within 4 m the heist_int cutscene plays; at its end the intro
    /// is saved as complete and the apartment becomes available, in the session the save data is made.</summary>
    public class IntroTests
    {
        [Fact]
        public void NewPlayer_ReachesTheIntro_AndItsEndSavesIt_AndOffersTheApartment()
        {
            TestWorld.Fresh();
            TestWorld.SavedCharacter();
            string apartment = null;
            bool playedAt5m = true;
            var lines = ModWorld.Play(new (int, System.Action)[]
            {
                (3900, () => playedAt5m = GTA.StandIn.Lines.Contains("cutscene started: heist_int")),
                (37500, () => apartment = ApartmentPool._pool?.Single().GetType().Name),
            }, "wait 3000", "goto 714.98 -963.53 30.54", "wait 1000", "goto 709.98 -963.53 30.54", "wait 35000");

            Assert.Contains("blip added: Standard at 709.98 -963.53 30.55", lines);
            Assert.False(playedAt5m);
            int started = lines.IndexOf("cutscene started: heist_int"), ended = lines.IndexOf("cutscene ended: heist_int");
            Assert.True(started >= 0 && ended > started);
            Assert.True(TestWorld.Saved("Intro", "HeistIntroComplete", false));
            Assert.Equal("EclipseTowers3", apartment);
            Assert.Contains(lines.Skip(ended), l => l.StartsWith("blip removed: Lester"));
        }
    }
}
