using GTA;
using GTA.Math;
using GTA.Native;
using System;
using System.Collections.Generic;
using System.Linq;

namespace LanviTec.Core
{
    public static class ValueExtensions
    {
        /// <summary>
        /// Converts layout units to screen-relative units, dividing by 1080 times the aspect ratio
        /// for X and by 1080 for Y.
        /// </summary>
        public static float ToXRelative(this float x) => x /= (1080f * GTA.UI.Screen.AspectRatio);
        public static float ToYRelative(this float y) => y /= 1080f;
        public static float ToFloat(this int value)
        {
            // Goes through the string form, so the result follows current culture number parsing.
            return float.Parse(value.ToString());
        }
        public static int Floor(this float value)
        {
            return Function.Call<int>(Hash.FLOOR, value);
        }

        public static float Clamp(this float value, float min, float max)
        {
            if (value < min)
                return min;
            if (value > max)
                return max;
            return value;
        }

        public static float Lerp(float start, float end, float t)
        {
            // t is clamped to 0..1, so Lerp never goes beyond start or end; Lerp(10, 20, 1.5)
            // gives 20.
            t = Clamp(t, 0.0f, 1.0f);
            return start + (end - start) * t;
        }

        public static void Dispose(this Prop prop)
        {
            if (prop.Exists())
            {
                prop.Delete();
                // Setting the parameter to null only changes the local copy; the caller's
                // reference is unchanged.
                prop = null;
                System.GC.Collect();
            }
        }

        public static void Dispose(this Ped ped)
        {
            // The player's own character is never deleted.
            if (ped.Exists() && ped != Game.Player.Character)
            {

                ped.Delete();
                ped = null;
                System.GC.Collect();
            }
        }

        public static void Dispose(this Vehicle vehicle)
        {
            if (vehicle.Exists())
            {
                vehicle.Delete();
                vehicle = null;
                System.GC.Collect();
            }
        }
    }

    #region Build & versioning
    public class Version
    {
        #region Builds
        public enum Builds
        {
            Other,
            GoochEnterprises
        }
        #endregion

        public int Number { get; set; } = 1;
    }
    #endregion

    #region Doors
    /// <summary>
    /// Class which creates a door in the game world.
    /// </summary>
    /// <param name="uniqueHash"></param>
    /// <param name="modelID"></param>
    /// <param name="position"></param>
    public class Door
    {
        public enum DoorStates
        {
            UNLOCKED,
            LOCKED,
            DOORSTATE_FORCE_LOCKED_UNTIL_OUT_OF_AREA,
            DOORSTATE_FORCE_UNLOCKED_THIS_FRAME,
            DOORSTATE_FORCE_LOCKED_THIS_FRAME,
            DOORSTATE_FORCE_OPEN_THIS_FRAME,
            DOORSTATE_FORCE_CLOSED_THIS_FRAME
        }
        #region Constructor
        public Door(string uniqueHash, int modelID, Vector3 position)
        {
            this.ModelID = modelID;
            this.UniqueHash = uniqueHash;
            this.Position = position;
        }
        #endregion

        #region Members
        public bool IsDoorClosed { get { return Function.Call<bool>(Hash.IS_DOOR_CLOSED, Game.GenerateHash(UniqueHash)); } }
        public int ModelID { get; set; }
        public string UniqueHash { get; set; }
        public Vector3 Position { get; set; }
        #endregion
    }
    /// <summary>
    /// Class useful in handling singular / multiple Door objects.
    /// </summary>
    public class DoorSystem
    {
        /// <summary>
        /// Shared static registry; Contains uses reference equality, so two Door objects with the
        /// same UniqueHash both register.
        /// </summary>
        public static List<Door> Doors = new List<Door>();

        #region Methods & Functions
        public static void Add(Door door)
        {
            if (Doors.Contains(door))
                return;

            // Registers the door with the game by the hash of its name (the door natives take a
            // hash, never text), model and position before it is tracked in Doors.
            Function.Call(Hash.ADD_DOOR_TO_SYSTEM, Game.GenerateHash(door.UniqueHash), door.ModelID, door.Position.X, door.Position.Y, door.Position.Z, 0, 1, 0);

            Doors.Add(door);
        }

        public static void Remove(Door door)
        {
            if (!Doors.Contains(door))
                return;

            Function.Call(Hash.REMOVE_DOOR_FROM_SYSTEM, Game.GenerateHash(door.UniqueHash));

            Doors.Remove(door);
        }

        /// <summary>
        /// This function is useful when you wish to hold the door open but this state can be reversed.
        /// </summary>
        /// <param name="door"></param>
        public static void SetHoldOpen(Door door)
        {
            // Does nothing for a door not registered with the system.
            if (Function.Call<bool>(Hash.IS_DOOR_REGISTERED_WITH_SYSTEM, Game.GenerateHash(door.UniqueHash)))
            {
                // If the door is not yet held open it is held open; otherwise the hold is
                // released, so each call toggles the state.
                if (!Function.Call<bool>((Hash)0xCB3C68ADB06195DF, Game.GenerateHash(door.UniqueHash)))
                {
                    Function.Call((Hash)0x870DDFD5A4A796E4, Game.GenerateHash(door.UniqueHash));
                } else
                {
                    Function.Call(Hash.DOOR_SYSTEM_SET_HOLD_OPEN, Game.GenerateHash(door.UniqueHash), 0);
                }
            }
        }
        /// <summary>
        /// The SetDoorState function sets the state of a specific door in the game world.
        /// </summary>
        /// <param name="door">The door for which the state is to be set.</param>
        /// <param name="state">The state to be set for the door.</param>
        /// <param name="requestDoor">Determines whether the function should request the door to be unlocked first.</param>
        /// <param name="forceUpdate">Determines whether the function should force an immediate state update.</param>
        public static void SetDoorState(Door door, Door.DoorStates state, bool requestDoor = false, bool forceUpdate = true)
            => Function.Call(Hash.DOOR_SYSTEM_SET_DOOR_STATE, Game.GenerateHash(door.UniqueHash), ((int)state), requestDoor, forceUpdate);
        #endregion
    }
    #endregion

    #region Controller usage
    /// <summary>
    /// Class which handles pads / controls. Useful for controllers on client-side when using many states of controlls.
    /// </summary>
    public class Pads
    {
        /// <summary>
        /// Sets if the specified control/input should be disabled.
        /// </summary>
        /// <param name="padIndex"></param>
        /// <param name="control"></param>
        /// <param name="disable"></param>
        public static void DisableControlAction(int padIndex, int control, bool disable) => Function.Call(Hash.DISABLE_CONTROL_ACTION, padIndex, control, disable);
        public static void AllowAlternativeScriptControlsLayout(int control) => Function.Call(Hash.ALLOW_ALTERNATIVE_SCRIPT_CONTROLS_LAYOUT, control);

        public static bool IsUsingCursor(int control)
        {
            return Function.Call<bool>(Hash.IS_USING_CURSOR, control);
        }
        public static float GetControlUnboundNormal(int control, int action)
        {
            return Function.Call<float>(Hash.GET_CONTROL_UNBOUND_NORMAL, control, action);
        }
        public static bool IsControlJustPressed(int control, int action)
        {
            return Function.Call<bool>(Hash.IS_CONTROL_JUST_PRESSED, control, action);
        }
        public static float GetControlNormal(int control, int action)
        {
            return Function.Call<float>(Hash.GET_CONTROL_NORMAL, control, action);
        }
    }
    #endregion
}
