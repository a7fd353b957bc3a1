/*
 * Wraps a native camera handle so callers can read and set its existence, active state, position
 * and rotation through properties. Each property makes a direct native call, and the handle is the
 * only value kept. RenderingCamera switches rendering between a script camera and the gameplay
 * view, and TransitionToGameplayCamera makes the same switch back spread over a given time.
 */
using GTA;
using GTA.Math;
using GTA.Native;
using System;

namespace LanviTec.Entity
{
    public class Cameras
    {
        public int Handle { get; set; }
        public bool DoesExist { get { return Function.Call<bool>(Hash.DOES_CAM_EXIST, Handle); } }
        public bool IsActive
        {
            get
            {
                return Function.Call<bool>(Hash.IS_CAM_ACTIVE, Handle);
            }
            set
            {
                Function.Call(Hash.SET_CAM_ACTIVE, Handle, value);
            }
        }
        /// <summary>
        /// The setter activates the given camera and renders with the first argument true, and
        /// null sends the render call with its first argument false and its second flag off.
        /// </summary>
        public Cameras RenderingCamera
        {
            get
            {
                // Each read builds a new wrapper around whichever camera is rendering now, so two
                // reads give separate objects that hold equal handles.
                return new Cameras(Function.Call<int>(Hash.GET_RENDERING_CAM));
            }
            set
            {
                if (value != null)
                {
                    value.IsActive = true;
                    Function.Call(Hash.RENDER_SCRIPT_CAMS, true, true, 0, false, 0, 0);
                }
                else
                {
                    Function.Call(Hash.RENDER_SCRIPT_CAMS, false, false, 0, false, 0, 0);
                }
            }
        }
        public Vector3 Position
        {
            get
            {
                return Function.Call<Vector3>(Hash.GET_CAM_COORD, Handle);
            }
            set
            {
                Function.Call(Hash.SET_CAM_COORD, Handle, value.X, value.Y, value.Z);
            }
        }
        public Vector3 Rotation
        {
            get
            {
                return Function.Call<Vector3>(Hash.GET_CAM_ROT, Handle);
            }
            set
            {
                Function.Call(Hash.SET_CAM_ROT, Handle, value.X, value.Y, value.Z);
            }
        }
        public Cameras(int handle)
        {
            Handle = handle;
        }
        public void Delete()
        {
            // Only an existing camera is destroyed and its Handle zeroed; for a missing camera the
            // method returns before the finalizer suppression runs.
            if (DoesExist) 
            { Function.Call(Hash.DESTROY_CAM, Handle, false);
                Handle = 0;
            }
            else
            {
                return;
            }
            System.GC.SuppressFinalize(this);
        }
        /// <summary>
        /// Unlike the null branch of RenderingCamera, this turns the second flag (ease) on and
        /// passes time as the third argument, so the return to gameplay is spread over that time
        /// instead of being instant.
        /// </summary>
        public void TransitionToGameplayCamera(int time) => Function.Call(Hash.RENDER_SCRIPT_CAMS, false, true, time, false, 0, 0);
    }
}
