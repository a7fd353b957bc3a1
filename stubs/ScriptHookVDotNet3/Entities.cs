// Part of the stand-in for the game host (ScriptHookVDotNet v3 and the game), which can't be had here.
// Peds, vehicles, props, cameras and blips: plain objects in the stand-in's registry of handles
// (StandIn.Objects). The members and the natives that read or write them share this state.
using System;
using System.Collections.Generic;
using GTA.Math;

namespace GTA
{
	public abstract class PoolObject
	{
		public int Handle { get; protected set; }

		protected PoolObject() { Handle = StandIn.Register(this); }

		public bool Exists() => StandIn.Objects.TryGetValue(Handle, out var o) && ReferenceEquals(o, this);

		public virtual void Delete() => StandIn.Unregister(this);

		internal static bool Same(PoolObject left, PoolObject right) =>
			ReferenceEquals(left, null) ? ReferenceEquals(right, null) : !ReferenceEquals(right, null) && left.Handle == right.Handle;

		public override bool Equals(object obj) => obj is PoolObject o && o.GetType() == GetType() && o.Handle == Handle;
		public override int GetHashCode() => Handle;
	}

	public abstract class Entity : PoolObject
	{
		internal Model model;
		internal Vector3 position, rotation, attachOffset;
		internal int health = 1000, maxHealth = 1000;
		internal Entity attachedTo, damagedBy;
		internal Blip blip;

		protected Entity(Model model, Vector3 position, float heading)
		{
			this.model = model;
			this.position = position;
			rotation = new Vector3(0f, 0f, heading);
		}

		public Model Model => model;
		public virtual Vector3 Position
		{
			get => attachedTo != null ? attachedTo.Position + attachOffset : position;
			set { position = value; attachedTo = null; }
		}
		public Vector3 Rotation { get => rotation; set => rotation = value; }
		public float Heading { get => rotation.Z; set => rotation = new Vector3(rotation.X, rotation.Y, value); }
		public int Health { get => health; set => health = value; }
		public bool IsDead => health <= 0;
		public bool IsAlive => !IsDead;
		public bool IsVisible { get; set; } = true;
		public bool IsPositionFrozen { get; set; }
		public bool IsCollisionEnabled { get; set; } = true;
		public bool IsInvincible { get; set; }
		public bool HasGravity { get; set; } = true;
		public Blip AttachedBlip => blip != null && blip.Exists() ? blip : null;

		public Blip AddBlip() => new Blip(this, Position);

		/// <summary>
		/// The rotation is ignored here; in the game the attached entity also takes that rotation
		/// relative to its parent.
		/// </summary>
		public void AttachTo(Entity entity, Vector3 position = default, Vector3 rotation = default) { attachedTo = entity; attachOffset = position; }
		public void AttachTo(EntityBone entityBone, Vector3 position = default, Vector3 rotation = default) => AttachTo(entityBone.Owner, position, rotation);
		public void Detach() { position = Position; attachedTo = null; }
		public bool IsAttachedTo(Entity entity) => attachedTo != null && Same(attachedTo, entity);
		/// <summary>
		/// Only the heading turns the offset here, not pitch or roll as in the game: at heading 90
		/// an offset of (1, 0, 0) gives a point 1 m along +Y.
		/// </summary>
		public Vector3 GetOffsetPosition(Vector3 offset)
		{
			double h = Heading * System.Math.PI / 180.0, c = System.Math.Cos(h), s = System.Math.Sin(h);
			Vector3 p = Position;
			return new Vector3(p.X + (float)(offset.X * c - offset.Y * s), p.Y + (float)(offset.X * s + offset.Y * c), p.Z + offset.Z);
		}
		public bool HasBeenDamagedBy(Entity entity) => damagedBy != null && Same(damagedBy, entity);
		/// <summary>
		/// Both do nothing here, while the game hands the entity back to the engine or pushes it
		/// with the force.
		/// </summary>
		public void MarkAsNoLongerNeeded() { }
		public void ApplyRelativeForceCenterOfMass(Vector3 force, ForceType forceType, bool scaleByMass, bool applyToChildren = false) { }

		public override void Delete()
		{
			blip?.Delete();
			base.Delete();
		}

		public static bool operator ==(Entity left, Entity right) => Same(left, right);
		public static bool operator !=(Entity left, Entity right) => !Same(left, right);
	}

	public sealed class Ped : Entity
	{
		internal Vehicle vehicle;
		internal VehicleSeat seat;

		internal Ped(Model model, Vector3 position, float heading) : base(model, position, heading)
		{
			health = maxHealth = 200;
			Task = new TaskInvoker(this);
			Weapons = new WeaponCollection();
			Bones = new PedBoneCollection(this);
		}

		public override Vector3 Position
		{
			get => vehicle != null && vehicle.Exists() ? vehicle.Position : base.Position;
			set { vehicle = null; base.Position = value; }
		}
		/// <summary>
		/// These setters store nothing here, and IsShooting, TaskSequenceProgress and
		/// IsInCombatAgainst return fixed values instead of the ped's state as in the game.
		/// </summary>
		public bool AlwaysKeepTask { set { } }
		public bool BlockPermanentEvents { set { } }
		public PedBoneCollection Bones { get; }
		public bool CanBeTargetted { get; set; } = true;
		public bool CanSwitchWeapons { set { } }
		public Vehicle CurrentVehicle => vehicle != null && vehicle.Exists() ? vehicle : null;
		public Gender Gender => model.Hash == unchecked((int)PedHash.FreemodeFemale01) ? Gender.Female : Gender.Male;
		public bool IsPainAudioEnabled { set { } }
		public bool IsShooting => false;
		public int MaxHealth { get => maxHealth; set => maxHealth = value; }
		public RelationshipGroup RelationshipGroup { get; set; }
		public TaskInvoker Task { get; }
		public int TaskSequenceProgress => -1;
		public float VisualFieldPeripheralRange { get; set; }
		public WeaponCollection Weapons { get; }

		public bool IsInCombatAgainst(Ped target) => false;
		public bool IsInVehicle() => CurrentVehicle != null;
		public bool IsInVehicle(Vehicle vehicle) => CurrentVehicle != null && Same(CurrentVehicle, vehicle);
		public bool IsSittingInVehicle(Vehicle vehicle) => IsInVehicle(vehicle);
		public void Resurrect() => health = maxHealth;
		public void SetIntoVehicle(Vehicle vehicle, VehicleSeat seat) => StandIn.SetIntoVehicle(this, vehicle, seat);
	}

	public sealed class Vehicle : Entity
	{
		private bool driveable = true;

		internal Vehicle(Model model, Vector3 position, float heading) : base(model, position, heading) { Mods = new VehicleModCollection(); }

		public bool IsBeingBroughtToHalt { get; private set; }
		public bool IsConsideredDestroyed { get => IsDead; set { if (value) health = 0; } }
		public bool IsDriveable { get => driveable && !IsDead; set => driveable = value; }
		public bool IsEngineRunning { get; set; }
		public bool IsSirenActive { get; set; }
		public bool IsSirenSilent { set { } }
		public string LocalizedName => StandIn.ModelName(model.Hash);
		public VehicleLockStatus LockStatus { get; set; } = VehicleLockStatus.Unlocked;
		public VehicleModCollection Mods { get; }

		/// <summary>
		/// Only the flag changes here; the vehicle does not slow as it would in the game.
		/// </summary>
		public void BringToHalt(float stoppingDistance, int timeToStopFor = 1, bool controlVerticalVelocity = false) => IsBeingBroughtToHalt = true;
		public void StopBringingToHalt() => IsBeingBroughtToHalt = false;
		public void DropCargobobHook(CargobobHook hook) { }
		public void RetractCargobobHook() { }
		public Ped GetPedOnSeat(VehicleSeat seat) => StandIn.PedOnSeat(this, seat);
	}

	public class Prop : Entity
	{
		internal Prop(Model model, Vector3 position, Vector3 rotation) : base(model, position, rotation.Z) { this.rotation = rotation; }
	}

	public sealed class Camera : PoolObject
	{
		internal Camera(Vector3 position, Vector3 rotation, float fov) { Position = position; Rotation = rotation; FieldOfView = fov; }

		public Vector3 Position { get; set; }
		public Vector3 Rotation { get; set; }
		internal float FieldOfView { get; set; }
		public bool IsActive { get; set; }

		/// <summary>
		/// The target camera just turns active at once here, with no movement over the duration as
		/// in the game.
		/// </summary>
		public void InterpTo(Camera to, int duration, int easePosition, int easeRotation) => to.IsActive = true;
		public void InterpTo(Camera to, int duration, CamFrameInterpolatorCurveType graphTypePos = CamFrameInterpolatorCurveType.SinAccelDecel,
			CamFrameInterpolatorCurveType graphTypeRot = CamFrameInterpolatorCurveType.SinAccelDecel, EulerRotationOrder rotationOrder = EulerRotationOrder.YXZ) => to.IsActive = true;
		public void PointAt(Vector3 target) { }
		public void Shake(CameraShake shakeType, float amplitude) { }

		public override void Delete()
		{
			if (Same(StandIn.RenderingCamera, this)) StandIn.RenderingCamera = null;
			base.Delete();
		}

		public static bool operator ==(Camera left, Camera right) => Same(left, right);
		public static bool operator !=(Camera left, Camera right) => !Same(left, right);
	}

	public sealed class Blip : PoolObject
	{
		internal readonly Entity entity;
		private Vector3 position;

		internal Blip(Entity entity, Vector3 position)
		{
			this.entity = entity;
			this.position = position;
			if (entity != null) entity.blip = this;
			StandIn.BlipAdded(this);
		}

		public int Alpha { get; set; } = 255;
		public BlipColor Color { get; set; }
		public int FlashTimeLeft { get; set; }
		public bool IsFlashing { get; set; }
		public bool IsShortRange { get; set; }
		public string Name { get; set; }
		public Vector3 Position { get => entity != null && entity.Exists() ? entity.Position : position; set => position = value; }
		public float Scale { get; set; } = 1f;
		public bool ShowRoute { get; set; }
		public BlipSprite Sprite { get; set; } = BlipSprite.Standard;

		public override void Delete()
		{
			if (!Exists()) return;
			if (entity != null && ReferenceEquals(entity.blip, this)) entity.blip = null;
			base.Delete();
			StandIn.BlipRemoved(this);
		}

		public static bool operator ==(Blip left, Blip right) => Same(left, right);
		public static bool operator !=(Blip left, Blip right) => !Same(left, right);
	}

	public class EntityBone
	{
		internal EntityBone(Entity owner) { Owner = owner; }
		internal Entity Owner { get; }
	}

	public class PedBone : EntityBone
	{
		internal PedBone(Ped owner) : base(owner) { }
	}

	public class PedBoneCollection
	{
		private readonly Ped owner;
		internal PedBoneCollection(Ped owner) { this.owner = owner; }
		/// <summary>
		/// The bone id is ignored: every bone resolves to the ped itself.
		/// </summary>
		public PedBone this[Bone boneId] => new PedBone(owner);
	}

	public class TaskInvoker
	{
		private readonly Ped ped;
		internal TaskInvoker(Ped ped) { this.ped = ped; }

		public void ClearAll() => StandIn.StopTask(ped);
		public void ClearAllImmediately() => StandIn.StopTask(ped);
		public void FightAgainst(Ped target) { }
		public void GuardCurrentPosition() { }
		/// <summary>Out at once, standing where the vehicle is.</summary>
		public void LeaveVehicle(LeaveVehicleFlags flags = LeaveVehicleFlags.None)
		{
			StandIn.StopTask(ped);
			if (ped.CurrentVehicle != null) ped.Position = ped.CurrentVehicle.Position;
			ped.vehicle = null;
		}
		public void PlayAnimation(string animDict, string animName, float blendInSpeed, int duration, AnimationFlags flags) { }
		/// <summary>
		/// Speed, flags and distances are not passed on here, unlike in the game, which drives by
		/// them.
		/// </summary>
		public void StartVehicleMission(Vehicle vehicle, Vector3 target, VehicleMissionType missionType, float cruiseSpeed, VehicleDrivingFlags drivingFlags,
			float targetReachedDist, float straightLineDist, bool driveAgainstTraffic = true) => StandIn.GoTo(ped, "SCRIPT_TASK_VEHICLE_MISSION", vehicle, target);
		public void VehicleFollow(Vehicle vehicle, Entity followEntity, float cruiseSpeed, VehicleDrivingFlags drivingFlags, int followDistance = 20) =>
			StandIn.GoTo(ped, "SCRIPT_TASK_VEHICLE_FOLLOW", vehicle, Vector3.Zero, followEntity);
		public void WanderAround(Vector3 position, float radius) { }
	}

	public sealed class Weapon
	{
		internal Weapon(WeaponHash hash) { Hash = hash; }
		public WeaponHash Hash { get; }
		public static implicit operator WeaponHash(Weapon weapon) => weapon.Hash;
	}

	public sealed class WeaponCollection
	{
		internal readonly HashSet<WeaponHash> owned = new HashSet<WeaponHash> { WeaponHash.Unarmed };
		internal WeaponHash current = WeaponHash.Unarmed;

		public Weapon Current => new Weapon(current);
		public Weapon Give(WeaponHash weaponHash, int ammoCount, bool equipNow, bool isAmmoLoaded)
		{
			owned.Add(weaponHash);
			if (equipNow) current = weaponHash;
			return new Weapon(weaponHash);
		}
		public bool HasWeapon(WeaponHash weaponHash) => owned.Contains(weaponHash);
		public bool Select(WeaponHash weaponHash)
		{
			if (!owned.Contains(weaponHash)) return false;
			current = weaponHash;
			return true;
		}
	}

	public sealed class VehicleModCollection
	{
		public VehicleColor PrimaryColor { get; set; }
		public VehicleColor SecondaryColor { get; set; }
		public void InstallModKit() { }
	}

	public struct Model : IEquatable<Model>
	{
		public Model(int hash) { Hash = hash; }
		public Model(string name) : this(Game.GenerateHash(name)) { }
		public Model(PedHash hash) : this(unchecked((int)hash)) { }
		public Model(VehicleHash hash) : this(unchecked((int)hash)) { }

		public int Hash { get; }
		public bool IsValid => Hash != 0;
		/// <summary>
		/// Any non-zero hash counts as present here, while the game checks for the model in its
		/// files.
		/// </summary>
		public bool IsInCdImage => Hash != 0;
		public bool IsLoaded => StandIn.Loaded.Contains("model:" + Hash);
		/// <summary>
		/// Loads at once and returns true here; the game loads over time and can return false when
		/// the timeout passes.
		/// </summary>
		public bool Request(int timeout) { StandIn.Loaded.Add("model:" + Hash); return true; }
		public void MarkAsNoLongerNeeded() { }

		public static implicit operator Model(string source) => new Model(source);
		public static implicit operator Model(PedHash source) => new Model(source);
		public static implicit operator Model(VehicleHash source) => new Model(source);
		public static implicit operator PedHash(Model source) => unchecked((PedHash)source.Hash);
		public static bool operator ==(Model left, Model right) => left.Hash == right.Hash;
		public static bool operator !=(Model left, Model right) => left.Hash != right.Hash;
		public bool Equals(Model other) => Hash == other.Hash;
		public override bool Equals(object obj) => obj is Model m && m.Hash == Hash;
		public override int GetHashCode() => Hash;
		public override string ToString() => StandIn.ModelName(Hash);
	}

	public struct RelationshipGroup
	{
		/// <summary>
		/// Every name converts to one default group and this call does nothing here, while the game
		/// gives each name its own group.
		/// </summary>
		public void SetRelationshipBetweenGroups(RelationshipGroup targetGroup, Relationship relationship, bool bidirectionally = false) { }
		public static implicit operator RelationshipGroup(string source) => default;
	}

	public sealed class Player
	{
		internal Player() { }
		public Ped Character => StandIn.PlayerPed;
		public bool CanControlCharacter { get; set; } = true;
		public bool IsDead => StandIn.PlayerPed.IsDead;
		public string Name => "Player";
		public int WantedLevel { get; set; }

		/// <summary>Replaces the player's ped with a new one of this model at the same place.</summary>
		public bool ChangeModel(Model model)
		{
			// This stub always returns true, even for a model that is not a ped, where the game
			// returns false.
			Ped old = StandIn.PlayerPed;
			StandIn.PlayerPed = new Ped(model, old.Position, old.Heading);
			old.Delete();
			return true;
		}
	}
}
