/*
 * Gives the player character a duffel bag in one of two ways: as a separate prop spawned at the
 * player's position, or by switching a clothing component on the current player model. AddDuffel
 * and DeleteDuffel work as a pair. For each model they touch the same component slot, with
 * AddDuffel setting the bag drawable and DeleteDuffel resetting that slot to drawable 0. Models
 * other than the five checked ones are left unchanged by both.
 */
using GTA;
using GTA.Math;
using GTA.Native;

namespace LanviTec.Entity
{
    public class DuffelBags
    {
        /// <summary>
        /// Blocks until the bag model loads, then spawns it at the player's current position;
        /// nothing here attaches the returned Prop to the player or removes it later.
        /// </summary>
        public static Prop CreateDuffelBag() => World.CreateProp(EntityBase.RequestModel("ch_p_m_bag_var02_arm_s"), Game.Player.Character.Position, false, false);
        public static void AddDuffel()
        {
            var playercharacter = Game.Player.Character;

            // The arguments follow the native's order: ped, component slot, drawable, texture,
            // palette. The three story characters use slot 9 with drawable 1.
            if (Game.Player.Character.Model == PedHash.Michael)
            {
                Function.Call(Hash.SET_PED_COMPONENT_VARIATION, new InputArgument[] { playercharacter, 9, 1, 0, 2 });
            }
            if (Game.Player.Character.Model == PedHash.Franklin)
            {
                Function.Call(Hash.SET_PED_COMPONENT_VARIATION, new InputArgument[] { playercharacter, 9, 1, 0, 2 });
            }
            if (Game.Player.Character.Model == PedHash.Trevor)
            {
                Function.Call(Hash.SET_PED_COMPONENT_VARIATION, new InputArgument[] { playercharacter, 9, 1, 0, 2 });
            }
            // Both freemode models use slot 5 with drawable 45 instead, so the same call shape
            // changes a different slot.
            if (Game.Player.Character.Model == PedHash.FreemodeMale01)
            {
                Function.Call(Hash.SET_PED_COMPONENT_VARIATION, new InputArgument[] { playercharacter, 5, 45, 0, 2 });
            }
            if (Game.Player.Character.Model == PedHash.FreemodeFemale01)
            {
                Function.Call(Hash.SET_PED_COMPONENT_VARIATION, new InputArgument[] { playercharacter, 5, 45, 0, 2 });
            }
        }
        public static void DeleteDuffel()
        {
            var playercharacter = Game.Player.Character;

            // Resets the slot that AddDuffel uses for this model to drawable 0, keeping texture 0
            // and palette 2. Calling it without an earlier AddDuffel still overwrites that slot.
            if (Game.Player.Character.Model == PedHash.Michael)
            {
                Function.Call(Hash.SET_PED_COMPONENT_VARIATION, new InputArgument[] { playercharacter, 9, 0, 0, 2 });
            }
            if (Game.Player.Character.Model == PedHash.Franklin)
            {
                Function.Call(Hash.SET_PED_COMPONENT_VARIATION, new InputArgument[] { playercharacter, 9, 0, 0, 2 });
            }
            if (Game.Player.Character.Model == PedHash.Trevor)
            {
                Function.Call(Hash.SET_PED_COMPONENT_VARIATION, new InputArgument[] { playercharacter, 9, 0, 0, 2 });
            }
            if (Game.Player.Character.Model == PedHash.FreemodeMale01)
            {
                Function.Call(Hash.SET_PED_COMPONENT_VARIATION, new InputArgument[] { playercharacter, 5, 0, 0, 2 });
            }
            if (Game.Player.Character.Model == PedHash.FreemodeFemale01)
            {
                Function.Call(Hash.SET_PED_COMPONENT_VARIATION, new InputArgument[] { playercharacter, 5, 0, 0, 2 });
            }
        }
    }
}
