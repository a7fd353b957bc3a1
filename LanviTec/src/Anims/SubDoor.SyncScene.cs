using LanviTec.Core;
using LanviTec.Entity;
using GTA;
using GTA.Math;
using GTA.Native;

namespace LanviTec.Anims
{
    public partial class SubDoor
    {
        private const string BlowTorchAnimDict = "anim@scripted@freemode@ig10_blow_torch_open@male@";

        /// <summary>
        /// Cuts the door open: the player slides to the "action_a" start point, then the player,
        /// the door and a blowtorch play the scene from the door's position and rotation while the
        /// torch throws sparks. Blocks the calling script until the scene ends, as ValveTurn does.
        /// The door holds the last frame of the scene, so it stays open.
        /// </summary>
        public unsafe void PlaySyncScene()
        {
            // The marker goes as soon as the key is pressed, and weapons stay holstered until
            // Dispose turns switching back on.
            Blip?.Delete();
            Blip = null;
            Game.Player.Character.CanSwitchWeapons = false;

            Streamings.RequestAnimDict(BlowTorchAnimDict, 5000);
            // Update already worked out where the player starts the scene (IntialOffset).
            var pedStartRotation = Function.Call<Vector3>(Hash.GET_ANIM_INITIAL_OFFSET_ROTATION, BlowTorchAnimDict, "action_a", Handle.Position.X, Handle.Position.Y, Handle.Position.Z, Handle.Rotation.X, Handle.Rotation.Y, Handle.Rotation.Z, 0f, 2);

            int sequence = 0;
            Function.Call(Hash.OPEN_SEQUENCE_TASK, (void*)&sequence);
            Function.Call(Hash.TASK_PED_SLIDE_TO_COORD, 0, IntialOffset.X, IntialOffset.Y, IntialOffset.Z, pedStartRotation.Z, 1f);
            Function.Call(Hash.CLOSE_SEQUENCE_TASK, sequence);
            Function.Call(Hash.TASK_PERFORM_SEQUENCE, Game.Player.Character, sequence);
            Function.Call(Hash.CLEAR_SEQUENCE_TASK, (void*)&sequence);
            Script.Wait(500);

            // Same settling wait as ValveTurn: the slide has ended and at least 3000 ms have
            // passed.
            int timer = Game.GameTime + 3000;
            while (Function.Call<int>(Hash.GET_SEQUENCE_PROGRESS, Game.Player.Character) != -1 || Game.GameTime < timer)
                Script.Wait(0);

            Game.Player.Character.Weapons.Select(WeaponHash.Unarmed);
            BlowTorch = World.CreateProp(EntityBase.RequestModel("prop_tool_blowtorch"), Game.Player.Character.Position, false, false);

            sceneanim = Function.Call<int>(Hash.CREATE_SYNCHRONIZED_SCENE, Handle.Position.X, Handle.Position.Y, Handle.Position.Z, Handle.Rotation.X, Handle.Rotation.Y, Handle.Rotation.Z, 2);
            Function.Call(Hash.SET_SYNCHRONIZED_SCENE_HOLD_LAST_FRAME, sceneanim, true);
            Function.Call(Hash.TASK_SYNCHRONIZED_SCENE, Game.Player.Character, sceneanim, BlowTorchAnimDict, "action_a", -4f, -2f, 0, 0, -4f, 8192);
            Function.Call(Hash.PLAY_SYNCHRONIZED_ENTITY_ANIM, Handle, sceneanim, "action_a_door", BlowTorchAnimDict, 8f, 8f, 0, 1000f);
            Function.Call(Hash.PLAY_SYNCHRONIZED_ENTITY_ANIM, BlowTorch, sceneanim, "action_a_blowtorch", BlowTorchAnimDict, 8f, 8f, 0, 1000f);
            Function.Call(Hash.FORCE_PED_AI_AND_ANIMATION_UPDATE, Game.Player.Character, true, true);
            Function.Call(Hash.FORCE_ENTITY_AI_AND_ANIMATION_UPDATE, Handle, true, true);

            // The sparks come from the torch's root for the whole cut.
            int sparks = Streamings.StartParticleFXLoopedOnEntityBone("scr_sv_rob_sub", "scr_sv_rob_sub_blowtorch_sparks", BlowTorch, 0, Vector3.Zero, Vector3.Zero, 1f).Result;

            while (Function.Call<float>(Hash.GET_SYNCHRONIZED_SCENE_PHASE, sceneanim) < 0.999f)
                Script.Wait(0);

            if (Function.Call<bool>(Hash.DOES_PARTICLE_FX_LOOPED_EXIST, sparks))
            {
                Function.Call(Hash.STOP_PARTICLE_FX_LOOPED, sparks, false);
            }
            BlowTorch?.Delete();
            BlowTorch = null;

            // The player leaves the scene; the door keeps holding its last (open) frame.
            Game.Player.Character.Task.ClearAll();
            IsOpened = true;
        }
    }
}
