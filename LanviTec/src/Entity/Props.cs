/*
 * Wraps a spawned Prop, loading its model by name. Position, rotation, heading, visibility,
 * collision and freezing are exposed as properties that pass straight through to the live prop.
 * The constructor chooses between two spawn calls. Dispose deletes the prop and clears the
 * reference, after which the pass-through properties dereference null.
 */
using GTA;
using GTA.Math;
using GTA.Native;

namespace LanviTec.Entity
{
    public class Props : EntityBase
    {
        public Prop Handle;

        public Props(string modelID, Vector3 position, float heading, bool noOffset = true, bool dynamic = false, bool placeGround = false)
        {
            // With noOffset true, the prop spawns through CreateProp, which takes heading as the Z
            // rotation and uses placeGround. Otherwise CreatePropNoOffset is used, placeGround is
            // ignored and heading is applied afterwards.
            if (noOffset)
            {
                Handle = World.CreateProp(EntityBase.RequestModel(modelID), position, new Vector3(0.0f, 0.0f, heading), dynamic, placeGround);
            }
            else
            {
                Handle = World.CreatePropNoOffset(EntityBase.RequestModel(modelID), position, dynamic);
                Handle.Heading = heading;
            }
        }

        public Vector3 Position
        {
            get { return Handle.Position; }
            set
            {
                Handle.Position = value;
            }
        }
        public Vector3 Rotation
        {
            get { return Handle.Rotation; }
            set
            {
                Handle.Rotation = value;
            }
        }
        public float Heading
        {
            get { return Handle.Heading; }
            set
            {
                Handle.Heading = value;
            }
        }
        public bool Visible
        {
            get { return Handle.IsVisible; }
            set
            {
                Handle.IsVisible = value;
            }
        }
        public bool Collision
        {
            get { return Handle.IsCollisionEnabled; }
            set
            {
                Handle.IsCollisionEnabled = value;
            }
        }
        /// <summary>
        /// Asks the game directly instead of checking the field, so the result also reflects a prop
        /// the game has removed.
        /// </summary>
        public bool DoesPropExist { get { return Function.Call<bool>(Hash.DOES_ENTITY_EXIST, Handle); } }
        public bool IsPositionFrozen
        {
            get
            {
                return Handle.IsPositionFrozen;
            }
            set
            {
                Handle.IsPositionFrozen = value;
            }
        }
        public void Dispose()
        {
            Handle?.Delete();
            Handle?.MarkAsNoLongerNeeded();
            Handle = null;
        }
    }
}
