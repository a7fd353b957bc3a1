using System;
using System.Drawing;
using LanviTec.Core;
using LanviTec.GameWorld;
using LanviTec.UI.Elements;
using GTA;
using Alignment = GTA.UI.Alignment;
using Font = GTA.UI.Font;

namespace LanviTec.UI
{
    /// <summary>
    /// The voltage puzzle. Three numbers on the left (Left1..3) must each be wired to one of three
    /// multipliers on the right (Target1..3, x1 x2 x10) so that the sum of number times multiplier
    /// equals the target that RNG picked (1: 31, 2: 96, 3: 19). Set Active to start it; it ends
    /// with Done (total equals the target) or Fail (another total, the time ran out, or the player
    /// backed out), and Active goes false.
    /// </summary>
    public partial class Voltlab
    {
        /// <summary>
        /// Game milliseconds the player has to wire all three numbers.
        /// </summary>
        private const int TimeLimit = 60000;

        /// <summary>
        /// The result flashes this many times (on and off counted apart), 250 ms each.
        /// </summary>
        private const int ResultFlashes = 6;

        /// <summary>
        /// Every frame while Active. VoltlabSwitch: 0 sets up a new puzzle, 1 takes the player's
        /// choices, 2 flashes the total and ends the game in Done or Fail.
        /// </summary>
        private void OnTick(object sender, EventArgs e)
        {
            if (!Active)
                return;

            switch (VoltlabSwitch)
            {
                case 0:
                    // Each puzzle has exactly one wiring that reaches its target: 31 = 1x1 + 5x2 +
                    // 2x10, 96 = 8x10 + 7x2 + 2x1, 19 = 1x10 + 5x1 + 2x2.
                    RNG = Maths.GetRandomIntInRange(1, 4);
                    SetVoltage(1, 2, 10);
                    if (RNG == 2)
                        SetLeft(8, 7, 2);
                    else
                        SetLeft(1, 5, 2);

                    x = 0;
                    y = 0;
                    CurrentNode = 0;
                    SelectedNode = 0;
                    PickedOnNode1 = PickedOnNode2 = PickedOnNode3 = -1;
                    GrabResult1 = GrabResult2 = GrabResult3 = 0;
                    FakeResult1 = FakeResult2 = FakeResult3 = 0;
                    Done = false;
                    Fail = false;
                    SetTimer(TimeLimit);
                    VoltlabSwitch = 1;
                    break;

                case 1:
                    if (Game.GameTime > Timer)
                    {
                        StartResultFlash();
                        break;
                    }
                    TakeInput();
                    break;

                case 2:
                    if (Game.GameTime > FlashTimer)
                    {
                        FlashNodes = FlashNodes == 255 ? 0 : 255;
                        FlashNum++;
                        FlashTimer = Game.GameTime + 250;
                    }
                    if (FlashNum >= ResultFlashes)
                    {
                        Done = CurrentNode == 3 && TotalNumber == TargetTotal();
                        Fail = !Done;
                        Audios.Audios.PlaySoundFrontend(-1, Done ? "HACKING_SUCCESS" : "HACKING_FAILURE");
                        Active = false;
                        VoltlabSwitch = 0;
                        return;
                    }
                    break;
            }

            // The total shows the wired voltage plus the preview (y) of the highlighted choice.
            WorkOutTotal();
            ColorController();
            Draw();
        }

        /// <summary>
        /// Up and down move the highlight over the multipliers, accept wires the current number to
        /// the highlighted multiplier if it is free, cancel takes the last wire off again (or,
        /// with none wired, gives up).
        /// </summary>
        private void TakeInput()
        {
            if (Game.IsControlJustPressed(Control.FrontendUp))
            {
                SelectedNode = SelectedNode == 0 ? 2 : SelectedNode - 1;
                Audios.Audios.PlaySoundFrontend(-1, "NAV_UP_DOWN", "HUD_FRONTEND_DEFAULT_SOUNDSET");
            }
            if (Game.IsControlJustPressed(Control.FrontendDown))
            {
                SelectedNode = SelectedNode == 2 ? 0 : SelectedNode + 1;
                Audios.Audios.PlaySoundFrontend(-1, "NAV_UP_DOWN", "HUD_FRONTEND_DEFAULT_SOUNDSET");
            }

            currentValue = GetLeft(CurrentNode);
            bool selectedIsFree = !IsTargetTaken(SelectedNode);
            int fakeResult = selectedIsFree ? currentValue * GetTarget(SelectedNode) : 0;
            SetFakeResult(CurrentNode, fakeResult);
            y = fakeResult;

            if (Game.IsControlJustPressed(Control.FrontendAccept))
            {
                if (!selectedIsFree)
                {
                    Audios.Audios.PlaySoundFrontend(-1, "HACKING_CLICK_BAD");
                    return;
                }
                Audios.Audios.PlaySoundFrontend(-1, "HACKING_CLICK");
                SetPickedOn(CurrentNode, SelectedNode);
                SetGrabResult(CurrentNode, fakeResult);
                AddVoltage(fakeResult);
                SetFakeResult(CurrentNode, 0);
                y = 0;
                CurrentNode++;
                if (CurrentNode == 3)
                {
                    StartResultFlash();
                }
                return;
            }

            if (Game.IsControlJustPressed(Control.FrontendCancel))
            {
                if (CurrentNode == 0)
                {
                    StartResultFlash();
                    return;
                }
                SetFakeResult(CurrentNode, 0);
                y = 0;
                CurrentNode--;
                TakeVoltage(GetGrabResult(CurrentNode));
                SetGrabResult(CurrentNode, 0);
                SetPickedOn(CurrentNode, -1);
                Audios.Audios.PlaySoundFrontend(-1, "HACKING_CLICK");
            }
        }

        private void StartResultFlash()
        {
            y = 0;
            FlashNum = 0;
            FlashNodes = 255;
            FlashTimer = Game.GameTime + 250;
            VoltlabSwitch = 2;
        }

        /// <summary>
        /// Draws the puzzle in the 1080-high layout, centred: the total (coloured by
        /// ColorController) and target on top, the numbers in the left column, the multipliers in
        /// the right one, the time left below. The current number and the highlighted multiplier
        /// are white, used ones dimmed; while the result flashes every node blinks.
        /// </summary>
        private void Draw()
        {
            HudHandler.HideHudAndRadarThisFrame();

            SizeF res = SafezoneTools.ResolutionMaintainRatio;
            float cx = res.Width / 2f;
            float cy = res.Height / 2f;

            Bar1Color1 = Bar2Color1 = Bar3Color1 = Bar4Color1 = Bar5Color1 = Bar6Color1 = 82;
            Bar1Color2 = Bar2Color2 = Bar3Color2 = Bar4Color2 = Bar5Color2 = Bar6Color2 = 179;
            Bar1Color3 = Bar2Color3 = Bar3Color3 = Bar4Color3 = Bar5Color3 = Bar6Color3 = 125;
            if (VoltlabSwitch == 1)
            {
                if (CurrentNode == 0) { Bar1Color1 = Bar1Color2 = Bar1Color3 = 255; }
                if (CurrentNode == 1) { Bar2Color1 = Bar2Color2 = Bar2Color3 = 255; }
                if (CurrentNode == 2) { Bar3Color1 = Bar3Color2 = Bar3Color3 = 255; }
                if (SelectedNode == 0) { Bar4Color1 = Bar4Color2 = Bar4Color3 = 255; }
                if (SelectedNode == 1) { Bar5Color1 = Bar5Color2 = Bar5Color3 = 255; }
                if (SelectedNode == 2) { Bar6Color1 = Bar6Color2 = Bar6Color3 = 255; }
            }
            int flash = VoltlabSwitch == 2 ? FlashNodes : 255;
            Bar1 = PickedOnNode1 == -1 ? flash : Math.Min(flash, 100);
            Bar2 = PickedOnNode2 == -1 ? flash : Math.Min(flash, 100);
            Bar3 = PickedOnNode3 == -1 ? flash : Math.Min(flash, 100);
            Bar4 = IsTargetTaken(0) ? Math.Min(flash, 100) : flash;
            Bar5 = IsTargetTaken(1) ? Math.Min(flash, 100) : flash;
            Bar6 = IsTargetTaken(2) ? Math.Min(flash, 100) : flash;

            new CoreRect(new PointF(cx - 400, cy - 300), new SizeF(800, 600), Color.Black, 200).Draw();

            new CoreText(TotalNumberString, new PointF(cx, cy - 280), Alignment.Center, 1.2f, Color.FromArgb(ResultColor1, ResultColor2, ResultColor3), Font.ChaletComprimeCologne, ResultColor4).Draw();
            new CoreText("TARGET " + TargetTotal().ToString().PadLeft(3, '0'), new PointF(cx, cy - 170), Alignment.Center, 0.4f, Color.White, Font.ChaletLondon).Draw();

            DrawNode(cx - 300, cy - 100, Left1.ToString(), Bar1Color1, Bar1Color2, Bar1Color3, Bar1);
            DrawNode(cx - 300, cy, Left2.ToString(), Bar2Color1, Bar2Color2, Bar2Color3, Bar2);
            DrawNode(cx - 300, cy + 100, Left3.ToString(), Bar3Color1, Bar3Color2, Bar3Color3, Bar3);
            DrawNode(cx + 180, cy - 100, "x" + Target1, Bar4Color1, Bar4Color2, Bar4Color3, Bar4);
            DrawNode(cx + 180, cy, "x" + Target2, Bar5Color1, Bar5Color2, Bar5Color3, Bar5);
            DrawNode(cx + 180, cy + 100, "x" + Target3, Bar6Color1, Bar6Color2, Bar6Color3, Bar6);

            // A wired number shows the multiplier it went to beside it.
            for (int node = 0; node < 3; node++)
            {
                int picked = GetPickedOn(node);
                if (picked != -1)
                {
                    new CoreText("> x" + GetTarget(picked), new PointF(cx - 160, cy - 85 + node * 100), Alignment.Left, 0.4f, Color.White, Font.ChaletLondon).Draw();
                }
            }

            TimeSpan left = TimeSpan.FromMilliseconds(Math.Max(0, Timer - Game.GameTime));
            new CoreText($"{left.Minutes:00}:{left.Seconds:00}", new PointF(cx, cy + 220), Alignment.Center, 0.5f, Color.White, Font.ChaletLondon).Draw();
        }

        private void DrawNode(float left, float top, string text, int r, int g, int b, int alpha)
        {
            new CoreRect(new PointF(left, top), new SizeF(120, 60), Color.FromArgb(r, g, b), alpha).Draw();
            new CoreText(text, new PointF(left + 60, top + 12), Alignment.Center, 0.5f, Color.Black, Font.ChaletLondon, alpha).Draw();
        }

        private int TargetTotal() => RNG == 1 ? 31 : RNG == 2 ? 96 : 19;

        private int GetLeft(int node) => node == 0 ? Left1 : node == 1 ? Left2 : Left3;

        private int GetTarget(int target) => target == 0 ? Target1 : target == 1 ? Target2 : Target3;

        private static bool IsTargetTaken(int target) => PickedOnNode1 == target || PickedOnNode2 == target || PickedOnNode3 == target;

        private static int GetPickedOn(int node) => node == 0 ? PickedOnNode1 : node == 1 ? PickedOnNode2 : PickedOnNode3;

        private static void SetPickedOn(int node, int target)
        {
            if (node == 0) PickedOnNode1 = target;
            if (node == 1) PickedOnNode2 = target;
            if (node == 2) PickedOnNode3 = target;
        }

        private static int GetGrabResult(int node) => node == 0 ? GrabResult1 : node == 1 ? GrabResult2 : GrabResult3;

        private static void SetGrabResult(int node, int value)
        {
            if (node == 0) GrabResult1 = value;
            if (node == 1) GrabResult2 = value;
            if (node == 2) GrabResult3 = value;
        }

        private static void SetFakeResult(int node, int value)
        {
            if (node == 0) FakeResult1 = value;
            if (node == 1) FakeResult2 = value;
            if (node == 2) FakeResult3 = value;
        }
    }
}
