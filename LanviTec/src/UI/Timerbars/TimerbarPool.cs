/*
 * Holds the active timer bars and draws them each frame, stacked upward in insertion order. It
 * draws only while the player is alive, no cutscene is playing and the HUD is visible. Draw must
 * be called every frame, because the HUD hiding it does lasts for one frame only.
 */
using GTA;
using GTA.Native;
using GTA.UI;
using System.Collections.Generic;
using System.Linq;

namespace LanviTec.UI.Timerbars
{
    public class TimerbarPool
    {
        private List<TimerbarBase> _bars = new List<TimerbarBase>();

        public TimerbarPool()
        {
            _bars = new List<TimerbarBase>();
        }

        public void Add(TimerbarBase progress)
        {
            // A bar that is already in the list is ignored, so adding it twice does not draw it
            // twice.
            if (!_bars.Contains(progress))
            {
                _bars.Add(progress);
            }
        }

        public void Remove(TimerbarBase progress) => _bars.Remove(progress);

        public void Dispose()
        {
            if (_bars.Count > 0)
            {
                _bars.Clear();
            }
        }

        public void ToList() => _bars.ToList();

        public void Draw()
        {
            if (Game.Player.Character.IsAlive && !Function.Call<bool>(Hash.IS_CUTSCENE_PLAYING))
            {
                if (Hud.IsVisible)
                {
                    var ShouldDrawAddition = 0;

                    // Moves every bar up one row while the loading prompt is shown, so bar 0 gets
                    // interval 10.
                    if (LoadingPrompt.IsActive)
                    {
                        ShouldDrawAddition = 10;
                    }

                    if (_bars.Count > 0)
                    {
                        for (int i = 0; i < _bars.Count; i++)
                        {
                            // Four HUD components are hidden for this frame only. The calls repeat
                            // for every bar, so they run at least once whenever the list has bars.
                            Function.Call(Hash.HIDE_HUD_COMPONENT_THIS_FRAME, 6);
                            Function.Call(Hash.HIDE_HUD_COMPONENT_THIS_FRAME, 7);
                            Function.Call(Hash.HIDE_HUD_COMPONENT_THIS_FRAME, 8);
                            Function.Call(Hash.HIDE_HUD_COMPONENT_THIS_FRAME, 9);

                            // Each bar is 10 steps above the one before it. A step is 4 units in
                            // the bar's own maths, so bar 2 sits 80 units higher. A hidden bar keeps
                            // its place but draws nothing.
                            if (_bars[i].Visible) _bars[i].Draw(i * 10 + ShouldDrawAddition);
                        }
                    }
                }
            }
        }
    }
}
