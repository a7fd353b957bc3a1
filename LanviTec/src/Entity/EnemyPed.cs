/*
 * Spawns a hostile ped that stays passive until it is alerted and shows a vision cone on its map
 * blip while it is calm. The constructors create the ped, place it in the "GOON" relationship
 * group, set that group and the player's group to Dislike each other, block permanent events, arm
 * it, add a blip and then set its detection ranges through the property setters. Setting IsAlerted
 * to true turns that passive ped into an attacker, and setting it to false turns the cone back on.
 * Dispose deletes the ped and its blip and nulls both references, so the Handle-based members must
 * not be used after it.
 */
using GTA;
using GTA.Math;
using GTA.Native;
using System;
using static LanviTec.Entity.EntityBase;

namespace LanviTec.Entity
{
	public class EnemyPed
	{
		private bool _pedConeEnabled;
		private float _seeingRange;
		private float _hearingRange;
		private float _peripheralRange;
		private bool _isAlerted;
		/// <summary>
		/// Each of these setters stores the value and pushes it to the game at once, so the getters
		/// return the last value set here rather than reading it back, and Handle must already be
		/// set before any setter runs.
		/// </summary>
		public bool PedConeEnabled { get => _pedConeEnabled; set { _pedConeEnabled = value; Function.Call(Hash.SET_BLIP_SHOW_CONE, Handle.AttachedBlip, value, 11); } }
		public float SeeingRange { get => _seeingRange; set { _seeingRange = value; Function.Call(Hash.SET_PED_SEEING_RANGE, Handle, value); } }
		public float HearingRange { get => _hearingRange; set { _hearingRange = value; Function.Call(Hash.SET_PED_HEARING_RANGE, Handle, value); } }
		public float PeripheralRange { get => _peripheralRange; set { _peripheralRange = value; Function.Call(Hash.SET_PED_VISUAL_FIELD_PERIPHERAL_RANGE, Handle, value); } }
		public bool IsAlerted
		{
			get => _isAlerted;
			set
			{
				// Alerting an already alerted ped changes nothing, so its fight task isn't restarted.
				if (value && _isAlerted) return;
				_isAlerted = value;
				// Alerting hides the cone, sets the combat attributes, lifts the event blocking
				// set in the constructor and sends the ped to fight the player's character.
				if (value == true)
				{
					if (Blip != null)
						PedConeEnabled = false;
					if (Handle != null)
					{
						Function.Call(Hash.SET_PED_COMBAT_ATTRIBUTES, Handle, 5, true); // SET_PED_COMBAT_ATTRIBUTES
						Function.Call(Hash.SET_PED_COMBAT_ATTRIBUTES, Handle, 13, true);
						Function.Call(Hash.SET_PED_COMBAT_ATTRIBUTES, Handle, 16, true);
						Function.Call(Hash.SET_PED_COMBAT_ATTRIBUTES, Handle, 17, false);
						Function.Call(Hash.SET_PED_COMBAT_ATTRIBUTES, Handle, 30, true);
						Function.Call(Hash.SET_PED_COMBAT_ATTRIBUTES, Handle, 39, true);
						Function.Call(Hash.SET_PED_COMBAT_ATTRIBUTES, Handle, 46, true); // SET_PED_COMBAT_ATTRIBUTES

						Function.Call(Hash.SET_BLOCKING_OF_NON_TEMPORARY_EVENTS, Handle, false); // SET_BLOCKING_OF_NON_TEMPORARY_EVENTS

						Handle.Task.FightAgainst(Game.Player.Character);

					}
				}
				else
				{
					// Calming a ped only turns the cone back on and leaves its combat attributes,
					// event setting and fight task as they are.
					if (Blip != null)
						PedConeEnabled = true;
				}
			}
		} // Set combat settings
		/// <summary>
		/// Reads straight from Handle, so it fails with a NullReferenceException after Dispose has
		/// set Handle to null, as do the other members that use Handle.
		/// </summary>
		public bool IsDead 
		{
			get
			{
				return Handle.IsDead;
			}
		}
		public WeaponHash CurrentWeapon
		{
			get
			{
				return Handle.Weapons.Current.Hash;
			}
			set
			{
				Handle.Weapons.Select(value);
			}
		}
		public void GiveWeapon(WeaponHash weapon, int ammoCount) => Handle.Weapons.Give(weapon, ammoCount, true, true);
		public void SelectWeapon(WeaponHash weapon) => Handle.Weapons.Select(weapon);
		public bool HasWeapon(WeaponHash weapon) => Handle.Weapons.HasWeapon(weapon);
		public Vector3 Position 
		{
			get => Handle.Position;
			set => Handle.Position = value;
		}
		public float Heading 
		{
			get => Handle.Heading; 
			set => Handle.Heading = value;
		}
		public int TaskSequenceProgress => Handle.TaskSequenceProgress; // Keeps track of the task that the peds won't do the same task everytime
		public bool DoesExist => Handle.Exists();
		public Ped Handle;
		public Blip Blip;
		/// <summary>
		/// The order matters: the ped must exist before the range setters call natives on Handle,
		/// and the blip must exist before PedConeEnabled uses Handle.AttachedBlip.
		/// </summary>
		public EnemyPed(PedHash pedHash, Vector3 positon, float heading = 0.0f, float seeingRange = 7.0f, float hearingRange = 7.0f, float peripheralRange = 7.0f, float blipScale = 0.7f, BlipSprite blipSprite = BlipSprite.Enemy, BlipColor blipColor = BlipColor.Red, bool isShortRange = true, WeaponHash weaponHash = WeaponHash.Pistol)
		{
			// Set Ped and Addblip
			Handle = World.CreatePed(pedHash, positon, heading);
			Handle.RelationshipGroup = "GOON";
			Handle.RelationshipGroup.SetRelationshipBetweenGroups(Game.Player.Character.RelationshipGroup, Relationship.Dislike, false);
			Game.Player.Character.RelationshipGroup.SetRelationshipBetweenGroups(Handle.RelationshipGroup, Relationship.Dislike, false);
			Handle.BlockPermanentEvents = true;
			// The ped gets 10000 rounds of the chosen weapon, which defaults to the pistol, and
			// has that weapon selected.
			Handle.Weapons.Give(weaponHash, 10000, true, true);
			Handle.Weapons.Select(weaponHash);
			Blip = Handle.AddBlip();
			Blip.Scale = blipScale;
			Blip.Sprite = blipSprite;
			Blip.Color = blipColor;
			Blip.IsShortRange = isShortRange;
			// Set Ped Detection Range
			SeeingRange = seeingRange;
			HearingRange = hearingRange;
			PeripheralRange = peripheralRange;
			Handle.VisualFieldPeripheralRange = 0.0f;
			Function.Call(Hash.SET_PED_VISUAL_FIELD_CENTER_ANGLE, Handle, 50.5f);
			Function.Call(Hash.SET_PED_VISUAL_FIELD_MIN_ANGLE, Handle, -90.0f);
			Function.Call(Hash.SET_PED_VISUAL_FIELD_MAX_ANGLE, Handle, 90.0f);
			// Done last because the cone setter needs the blip added above.
			PedConeEnabled = true;
		}
		/// <summary>
		/// Follows exactly the same steps as the PedHash constructor, but the model is given by its
		/// name string.
		/// </summary>
		public EnemyPed(string modelID, Vector3 positon, float heading = 0.0f, float seeingRange = 7.0f, float hearingRange = 7.0f, float peripheralRange = 7.0f, float blipScale = 0.7f, BlipSprite blipSprite = BlipSprite.Enemy, BlipColor blipColor = BlipColor.Red, bool isShortRange = true, WeaponHash weaponHash = WeaponHash.Pistol)
		{
			// Set Ped and Addblip
			Handle = World.CreatePed(modelID, positon, heading);
			Handle.RelationshipGroup = "GOON";
			Handle.RelationshipGroup.SetRelationshipBetweenGroups(Game.Player.Character.RelationshipGroup, Relationship.Dislike, false);
			Game.Player.Character.RelationshipGroup.SetRelationshipBetweenGroups(Handle.RelationshipGroup, Relationship.Dislike, false);
			Handle.BlockPermanentEvents = true;
			Handle.Weapons.Give(weaponHash, 10000, true, true);
			Handle.Weapons.Select(weaponHash);
			Blip = Handle.AddBlip();
			Blip.Scale = blipScale;
			Blip.Sprite = blipSprite;
			Blip.Color = blipColor;
			Blip.IsShortRange = isShortRange;
			// Set Ped Detection Range
			SeeingRange = seeingRange;
			HearingRange = hearingRange;
			PeripheralRange = peripheralRange;
			Handle.VisualFieldPeripheralRange = 0.0f;
			Function.Call(Hash.SET_PED_VISUAL_FIELD_CENTER_ANGLE, Handle, 50.5f);
			Function.Call(Hash.SET_PED_VISUAL_FIELD_MIN_ANGLE, Handle, -90.0f);
			Function.Call(Hash.SET_PED_VISUAL_FIELD_MAX_ANGLE, Handle, 90.0f);
			PedConeEnabled = true;
		}
		/// <summary>
		/// The null-conditional calls and the nulling of both fields let a second Dispose call pass
		/// without error.
		/// </summary>
		public void Dispose()
		{
			Handle?.Delete();
			Handle?.MarkAsNoLongerNeeded();
			Handle = null;
			Blip?.Delete();
			Blip = null;
		}
	}
}
