/*
 * Places a frozen oil-wellhead prop with a green map blip. When the player is within 2.5 units and
 * presses the context control, it plays a paired valve-turn animation on the player and the prop.
 * Create must run before Update, as Update reads OilWellhead's position on each call. Update is
 * polled repeatedly, and after a successful turn it sets HasBeenTurned and returns at once from
 * then on. The sceneanim field is shared by Update and Dispose, so a scene still running at
 * disposal is handled in Dispose.
 */
using LanviTec.Core;
using LanviTec.Entity;
using LanviTec.GameWorld;
using GTA;
using GTA.Math;
using GTA.Native;
using GTA.UI;
using System;

namespace LanviTec.Anims
{
    public class ValveTurn : ISyncScene
    {
        #region Public Variables
        /// <summary>
        /// Whether this <see cref="ValveTurn"/> has been turned or not.
        /// </summary>
        public bool HasBeenTurned { get; private set; }

        /// <summary>
        /// The scene anim ID.
        /// </summary>
        public int sceneanim;

        /// <summary>
        /// The <see cref="Vector4"/> position of the oil wellhead.
        /// </summary>
        public Vector4 PositionAndHeading;

        /// <summary>
        /// The oil wellhead <see cref="Prop"/>.
        /// </summary>
        public Prop OilWellhead;

        /// <summary>
        /// The <see cref="Blip"/> for the <see cref="ValveTurn"/> <see cref="Prop"/>.
        /// </summary>
        public Blip Blip;
        #endregion

        /// <summary>
        /// Creates a new <see cref="ValveTurn"/>.
        /// </summary>
        /// <param name="positionAndHeading">The position and heading of the <see cref="ValveTurn"/>.</param>
        public ValveTurn(Vector4 positionAndHeading) 
            => (PositionAndHeading) = (positionAndHeading);

        /// <summary>
        /// Creates the valve prop and it's associated <see cref="Blip"/>.
        /// </summary>
        public void Create()
        {
            // The heading stored in PositionAndHeading becomes the Z (yaw) rotation of the prop,
            // while pitch and roll stay zero.
            OilWellhead = World.CreateProp(EntityBase.RequestModel("m23_2_prop_m32_oil_wellhead_01a"), PositionAndHeading.Position, new Vector3(0f, 0f, PositionAndHeading.Heading), false, false);
            OilWellhead.IsPositionFrozen = true;

            // The blip is attached to the prop entity rather than placed at fixed coordinates.
            Blip = OilWellhead.AddBlip();
            Blip.Sprite = BlipSprite.Standard;
            Blip.Color = BlipColor.Green;
            Blip.Name = "Oil Wellhead";
        }

        /// <summary>
        /// Disposes all contstruted script types and resets the default properties of this instance.
        /// </summary>
        public void Dispose()
        {
            // Only a scene that is still running is acted on; after a completed turn, Update has
            // already set sceneanim back to zero.
            if (Function.Call<bool>(Hash.IS_SYNCHRONIZED_SCENE_RUNNING, sceneanim))
                Function.Call(Hash.TAKE_OWNERSHIP_OF_SYNCHRONIZED_SCENE, sceneanim);
            sceneanim = 0;
            HasBeenTurned = false;
            // PositionAndHeading is reset as well, so Create would spawn the prop at the default
            // vector unless a new value is assigned first.
            PositionAndHeading = default;

            OilWellhead?.Dispose();
            OilWellhead = null;

            Blip?.Delete();
            Blip = null;

            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Performs turning of the <see cref="Prop"/> when the <see cref="Ped"/> gets close enough to it.
        /// </summary>
        public unsafe void Update()
        {
            // Once turned, the wellhead ignores the player until Dispose clears this flag.
            if (HasBeenTurned)
                return;

            // The help text has to be shown on every frame the player stays within 2.5 world units
            // of the prop's origin.
            if (Game.Player.Character.Position.DistanceTo(OilWellhead.Position) < 2.5)
            {
                Screen.ShowHelpTextThisFrame("Press ~INPUT_CONTEXT~ to turn the valve.");
                // Everything below runs inside this one Update call, because Script.Wait yields to
                // the game between steps, so Update returns only after the animation has finished.
                if (Game.IsControlJustPressed(GTA.Control.Context))
                {
                    Blip?.Delete();
                    Blip = null;

                    // The dictionary must be loaded before the offset queries and scene calls
                    // below can read its clips.
                    Streamings.RequestAnimDict("anim@scripted@freemode@ig11_valve_turn@heeled@", 5000);
                    // These four queries give the phase-0 start pose of the player ('action') and
                    // of the prop ('action_oilwellhead') for a scene rooted at the wellhead's
                    // current position and rotation. The ped values steer the slide, and the prop
                    // values become the scene origin.
                    var pedStartPosition = Function.Call<Vector3>(Hash.GET_ANIM_INITIAL_OFFSET_POSITION, "anim@scripted@freemode@ig11_valve_turn@heeled@", "action", OilWellhead.Position.X, OilWellhead.Position.Y, OilWellhead.Position.Z, OilWellhead.Rotation.X, OilWellhead.Rotation.Y, OilWellhead.Rotation.Z, 0f, 2);
                    var pedStartRotation = Function.Call<Vector3>(Hash.GET_ANIM_INITIAL_OFFSET_ROTATION, "anim@scripted@freemode@ig11_valve_turn@heeled@", "action", OilWellhead.Position.X, OilWellhead.Position.Y, OilWellhead.Position.Z, OilWellhead.Rotation.X, OilWellhead.Rotation.Y, OilWellhead.Rotation.Z, 0f, 2);
                    var wellheadStartPosition = Function.Call<Vector3>(Hash.GET_ANIM_INITIAL_OFFSET_POSITION, "anim@scripted@freemode@ig11_valve_turn@heeled@", "action_oilwellhead", OilWellhead.Position.X, OilWellhead.Position.Y, OilWellhead.Position.Z, OilWellhead.Rotation.X, OilWellhead.Rotation.Y, OilWellhead.Rotation.Z, 0f, 2);
                    var wellheadStartRotation = Function.Call<Vector3>(Hash.GET_ANIM_INITIAL_OFFSET_ROTATION, "anim@scripted@freemode@ig11_valve_turn@heeled@", "action_oilwellhead", OilWellhead.Position.X, OilWellhead.Position.Y, OilWellhead.Position.Z, OilWellhead.Rotation.X, OilWellhead.Rotation.Y, OilWellhead.Rotation.Z, 0f, 2);

                    // OPEN_SEQUENCE_TASK writes the sequence handle through this pointer, and ped
                    // 0 in the slide call adds that task to the open sequence.
                    int sequence = 0;
                    Function.Call(Hash.OPEN_SEQUENCE_TASK, (void*)&sequence);
                    // Only the Z component of the start rotation is used, as the target heading,
                    // with a slide speed of 1.
                    Function.Call(Hash.TASK_PED_SLIDE_TO_COORD, 0, pedStartPosition.X, pedStartPosition.Y, pedStartPosition.Z, pedStartRotation.Z, 1f);
                    Function.Call(Hash.CLOSE_SEQUENCE_TASK, sequence);
                    Function.Call(Hash.TASK_PERFORM_SEQUENCE, Game.Player.Character, sequence);
                    Function.Call(Hash.CLEAR_SEQUENCE_TASK, (void*)&sequence);
                    Script.Wait(500);

                    // The loop ends only when GET_SEQUENCE_PROGRESS returns -1 and at least 3000
                    // ms of game time have passed. For example, if the slide finishes after 1 s,
                    // waiting still continues until the 3 s mark.
                    int timer = Game.GameTime + 3000;
                    while (Function.Call<int>(Hash.GET_SEQUENCE_PROGRESS, Game.Player.Character) != -1 || Game.GameTime < timer)
                        Script.Wait(0);
                    
                    Game.Player.Character.Weapons.Select(WeaponHash.Unarmed);

                    // The scene is rooted at the prop's start offset, and rotation order 2 matches
                    // the order used in the offset queries.
                    sceneanim = Function.Call<int>(Hash.CREATE_SYNCHRONIZED_SCENE, wellheadStartPosition.X, wellheadStartPosition.Y, wellheadStartPosition.Z, wellheadStartRotation.X, wellheadStartRotation.Y, wellheadStartRotation.Z, 2);
                    // The player and the wellhead play their clips in this same scene, so both
                    // animations advance together.
                    Function.Call(Hash.TASK_SYNCHRONIZED_SCENE, Game.Player.Character, sceneanim, "anim@scripted@freemode@ig11_valve_turn@heeled@", "action", -4f, -2f, 0, 0, -4f, 8192);
                    Function.Call(Hash.PLAY_SYNCHRONIZED_ENTITY_ANIM, OilWellhead, sceneanim, "action_oilwellhead", "anim@scripted@freemode@ig11_valve_turn@heeled@", 8f, 8f, 0, 1000f);
                    // Forcing an AI and animation update on both entities applies the scene's
                    // first pose right away.
                    Function.Call(Hash.FORCE_PED_AI_AND_ANIMATION_UPDATE, Game.Player.Character, true, true);
                    Function.Call(Hash.FORCE_ENTITY_AI_AND_ANIMATION_UPDATE, OilWellhead, true, true);

                    // Scene phase runs from 0 to 1, and the loop stops once it reaches 0.999.
                    while (Function.Call<float>(Hash.GET_SYNCHRONIZED_SCENE_PHASE, sceneanim) < 0.999f)
                        Script.Wait(0);

                    // sceneanim is zeroed so that Dispose later checks handle 0 instead of this
                    // finished scene.
                    Function.Call(Hash.TAKE_OWNERSHIP_OF_SYNCHRONIZED_SCENE, sceneanim);
                    sceneanim = 0;
                    Streamings.RemoveAnimDict("anim@scripted@freemode@ig11_valve_turn@heeled@");

                    // The player's tasks are cleared, the prop is re-frozen, and the flag is set
                    // so that later Update calls return immediately.
                    Game.Player.Character.Task.ClearAll();
                    OilWellhead.IsPositionFrozen = true;
                    HasBeenTurned = true;
                }
            }
        }
    }
}
