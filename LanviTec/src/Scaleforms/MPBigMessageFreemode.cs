/*
 * Wraps the "MP_BIG_MESSAGE_FREEMODE" movie. RequestScaleform loads it into Handle, the show and
 * transition methods send it commands, Draw renders it fullscreen, and Dispose releases it.
 */
using System;
using GTA;
using GTA.Math;
using GTA.Native;
namespace LanviTec.Scaleforms;

public class MPBigMessageFreemode : IScaleform {
    public int Handle { get; set; } = 0;

    public void RequestScaleform() => Handle = Scaleforms.RequestScaleformMovie("MP_BIG_MESSAGE_FREEMODE", 5000);
    
    public void Dispose() {
        Scaleforms.DisposeScaleformMovie(Handle);
        // Resetting to 0 marks that no movie is held.
        Handle = 0;
        
        GC.SuppressFinalize(this);
    }

    public void ShowShardWastedMPMessage(string bigTxt, string msgTxt, int colId, bool someUnusedBoolean, bool darkenBackground) => Scaleforms.CallFunction(Handle, "SHOW_SHARD_WASTED_MP_MESSAGE", bigTxt, msgTxt, colId, someUnusedBoolean, darkenBackground);

    public void TransitionUp(float duration = 0.15f) => Scaleforms.CallFunction(Handle, "TRANSITION_UP", duration, true);
    
    public void Draw() => Scaleforms.DrawScaleformMovieFullscreen(Handle);
}
