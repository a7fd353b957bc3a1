/*
 * Places a replacement submarine door prop and lets the player cut it open with a blowtorch sync
 * scene. Update is meant to be called every frame. Its first call spawns the prop through Create
 * and stores the animation's start offset. Later calls show a prompt when the player stands within
 * 1.1 units of that offset and start PlaySyncScene when the context control is pressed. Dispose
 * deletes the spawned entities and blip, unloads the animation dictionary and particle asset, and
 * resets state so the door can be created again.
 */
using LanviTec.Entity;
using GTA;
using GTA.Math;
using GTA.Native;
using LanviTec.Core;
using System;
using LanviTec.GameWorld;
using GTA.UI;
namespace LanviTec.Anims
{
    public partial class SubDoor : ISyncScene
    {
        public Vector4 WorldPositionAndHeading { get; set; }
        public Vector3 IntialOffset { get; set; }
        public int sceneanim { get; set; }
        public Prop Handle { get; set; }
        public Prop BlowTorch { get; set; }
        public Blip Blip { get; set; }
        public bool IsOpened { get; set; } = false;
        public SubDoor(Vector4 worldPositionAndHeading)
        {
            WorldPositionAndHeading = worldPositionAndHeading;

        }

        /// <summary>
        /// The body has no await, so the whole method runs synchronously. Handle is therefore set
        /// before Update reads its position just after calling it.
        /// </summary>
        public async void Create()
        {
            // Any stock left or right door within 30 units is deleted first, so the spawned prop
            // does not overlap one.
            var doors = World.GetNearbyProps(WorldPositionAndHeading.Position, 30,
            new[] { new Model("h4_int_lev_sub_doorr"), new Model("h4_int_lev_sub_doorl") });
            foreach(var door in doors)
            {
                if (door.Model == new Model("h4_int_lev_sub_doorr") || door.Model == new Model("h4_int_lev_sub_doorl"))
                {
                    door?.Delete();
                    door?.MarkAsNoLongerNeeded();
                }
            }
            string modelID = "m23_2_prop_m32_sub_doorl";
             // Only the heading is used for rotation, as a yaw about Z.
             Handle = World.CreatePropNoOffset(EntityBase.RequestModel(modelID), WorldPositionAndHeading.Position,
            new Vector3(0, 0, WorldPositionAndHeading.Heading), false);
           
            
            // Adding the blip is retried once per frame until one is returned.
            while (Blip == null)
            {
                Blip = Handle.AddBlip();
                Script.Wait(0);
            }
            Blip.Sprite = BlipSprite.Standard;
            Blip.Scale = 0.7f;
            Blip.Color = BlipColor.Red;
            Blip.Name = "Sub Door";
        }

        public void Update()
        {
            if (IsOpened) return;
            if (Handle == null)
            {
                Create();
                // IntialOffset is the point where the action_a animation starts, relative to the
                // door. It becomes the spot the player must stand near.
                IntialOffset = Streamings.GetAnimIntialOffsetPosition(BlowTorchAnimDict, "action_a", Handle.Position, Handle.Rotation, 0f).Result;
                return;
            }
            // Until the player is close to the offset, nothing is shown and no input is read.
            if (Game.Player.Character.Position.DistanceTo(IntialOffset) > 1.1) return;
            Screen.ShowHelpTextThisFrame("Press ~INPUT_CONTEXT~ to cut open the door.");
            if (Game.IsControlJustPressed(GTA.Control.Context))
            {
                PlaySyncScene();
            }
        }
        public void Dispose() 
        {
            // IsOpened is cleared so a later Update is not stopped by the early return and spawns
            // the door again.
            IsOpened = false;
            sceneanim = 0;
            Handle?.Delete();
            Handle?.MarkAsNoLongerNeeded();
            Handle = null;
            BlowTorch?.Delete();
            BlowTorch?.MarkAsNoLongerNeeded();
            BlowTorch = null;
            Blip?.Delete();
            Blip = null;
            // Each asset is only removed if it is currently loaded.
            if (Function.Call<bool>(Hash.HAS_ANIM_DICT_LOADED, BlowTorchAnimDict))
            {
                Function.Call(Hash.REMOVE_ANIM_DICT, BlowTorchAnimDict);
            }
            if (Function.Call<bool>(Hash.HAS_NAMED_PTFX_ASSET_LOADED, "scr_sv_rob_sub"))
            {
                Function.Call(Hash.REMOVE_PTFX_ASSET, "scr_sv_rob_sub");
            }
           
            // Weapon switching is turned back on for the player.
            Game.Player.Character.CanSwitchWeapons = true;
            GC.SuppressFinalize(this);
        }
    }
}
