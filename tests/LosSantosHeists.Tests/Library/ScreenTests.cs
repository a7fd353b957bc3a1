/*
 * Calls the LanviTec UI elements straight from the test thread through Lib and checks what StandIn
 * printed or drew. It covers feed and award notifications, text, rectangles, sprites and help
 * text, render target and headshot registration, and the on-screen keyboard, which opens and then
 * closes once typed input arrives.
 */
using System.Drawing;
using GTA;
using GTA.Native;
using LanviTec.UI;
using LanviTec.UI.Elements;
using Xunit;
using Alignment = GTA.UI.Alignment;

namespace LosSantosHeists.Tests.Library
{
    public class ScreenTests
    {
        [Fact]
        public void FeedAndAwardNotificationsArePosted()
        {
            Lib.Fresh();
            var feed = new FeedNotification("The crew is ready.");
            var award = new AwardNotification("Platinum Heist", "", "mpawards", "award_heist", 500, HudColors.Green);

            feed.Show();
            award.Show();

            // The award prints as its amount, a colon, then its title.
            Assert.Equal(new[] { "notification: The crew is ready.", "notification: 500: Platinum Heist" }, Lib.Starting("notification: "));
        }

        [Fact]
        public void TextRectAndSpriteAreDrawnAtTheirScreenPlaces()
        {
            Lib.Fresh();
            new CoreText("Vault open", new PointF(960, 540), Alignment.Center, 0.5f).Draw();
            new CoreRect(new PointF(0, 0), new SizeF(192, 108), Color.Red, 200).Draw();
            new CoreSprite("timerbars", "all_black_bg", new PointF(960, 540), new SizeF(192, 108), 0f, Color.White).Draw();
            CoreScreen.ShowHelpTextThisFrame("Press ~INPUT_CONTEXT~ to loot.");

            Assert.True(Lib.Printed("text: Vault open"));
            Assert.True(Lib.Printed("help: Press ~INPUT_CONTEXT~ to loot."));
            // A 192 x 108 rectangle at the corner of the 1920 x 1080 layout: centre (0.05, 0.05), size 0.1 x 0.1.
            Assert.Contains("rect 0.05 0.05 0.1 0.1 255 0 0 200", StandIn.Drawn);
            // The sprite is given by its top-left corner in the 1920 x 1080 layout and drawn by
            // its centre: 960/1920 + 0.1/2 = 0.55 on each axis.
            Assert.Contains("sprite timerbars all_black_bg 0.55 0.55 0.1 0.1", StandIn.Drawn);
        }

        [Fact]
        public void RenderTargetAndHeadshotAreRegisteredAndReleased()
        {
            Lib.Fresh();
            var target = new RenderTarget("heist_brd", Game.GenerateHash("prop_heist_board"));
            Assert.NotEqual(0, target.Handle);
            target.Release();
            // Once released, the named target is no longer registered.
            Assert.False(Function.Call<bool>(Hash.IS_NAMED_RENDERTARGET_REGISTERED, "heist_brd"));

            var headshot = new PedHeadshot(Game.Player.Character);
            string txd = headshot.Register();
            Assert.Equal(txd, headshot.TxdString);
        }

        [Fact]
        public void KeyboardGivesTheEnteredText()
        {
            Lib.Fresh();
            var keyboard = new OnScreenKeyboard();
            OnScreenKeyboard.OpenInputWindow();
            // Two frames without input leave the window open.
            Lib.Frames(2, keyboard.RaiseTick);
            Assert.True(OnScreenKeyboard.IsWindowOpen()); // still being edited

            StandIn.Input("type Lester Crest");
            // The typed input closes the window on the next tick, and GetString returns the text.
            Lib.Frames(1, keyboard.RaiseTick);

            Assert.False(OnScreenKeyboard.IsWindowOpen());
            Assert.Equal("Lester Crest", OnScreenKeyboard.GetString());
        }
    }
}
