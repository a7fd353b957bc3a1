// Part of the stand-in for the game host (ScriptHookVDotNet v3 and the game), which can't be had here.
// The game enums the code uses, with the game's ids; only the members that are used. Names that no
// release has are declared as they are called: Control.Cellphone* (the game's ids of the phone controls,
// aliases of Phone*), BlipSprite.HumaneLabs (no id known: an unused one).
namespace GTA
{
	[System.Flags] public enum AnimationFlags { None = 0, Loop = 1 }
	public enum AudioFlags { DisableFlightMusic = 14, LoadMPData = 25, WantedMusicDisabled = 33 }
	public enum BlipColor { Red = 1, Green = 2, Blue = 3, BlueLight = 53, BlueDark = 54, Yellow = 66 }
	public enum BlipSprite
	{
		Standard = 1, Safehouse = 40, Lester = 77, Enemy = 270, Friend = 280, Garage = 357,
		HelicopterAnimated = 422, Plane = 423, Heist = 428, TurretStation = 606, Gerald = 738, Minisub = 746,
		Kosatka = 760, HumaneLabs = 900,
	}
	public enum Bone { PHLeftHand = 60309 }
	public enum CamFrameInterpolatorCurveType { SinAccelDecel = 1 }
	public enum CameraShake { Hand = 0 }
	public enum CargobobHook { Magnet = 1 }
	public enum Control
	{
		LookLeftRight = 1, LookUpDown = 2, LookLeftOnly = 5, LookRightOnly = 6, ScriptedFlyZUp = 10, ScriptedFlyZDown = 11, Jump = 22, Attack = 24,
		Aim = 25, Phone = 27, MoveUpOnly = 32, MoveDownOnly = 33, MoveLeftOnly = 34, MoveRightOnly = 35,
		Reload = 45, Detonate = 47, Context = 51, ContextSecondary = 52, VehicleExit = 75, MeleeAttackLight = 140,
		PhoneUp = 172, CellphoneUp = 172, PhoneDown = 173, CellphoneDown = 173, PhoneLeft = 174,
		CellphoneLeft = 174, PhoneRight = 175, CellphoneRight = 175, CellphoneSelect = 176, CellphoneCancel = 177,
		CellphoneScrollForward = 180, CellphoneScrollBackward = 181, FrontendDown = 187, FrontendUp = 188,
		FrontendLeft = 189, FrontendRight = 190, FrontendPause = 199, FrontendPauseAlternate = 200,
		FrontendAccept = 201, FrontendCancel = 202, FrontendDelete = 214, CursorScrollUp = 241,
		CursorScrollDown = 242, InteractionMenu = 244, MoveRight = 267, MoveDown = 269,
	}
	public enum EulerRotationOrder { YXZ = 2 }
	public enum ExplosionType { Steam = 11 }
	public enum ForceType { InternalForce = 0 }
	public enum Gender { Male = 0, Female = 1 }
	public enum InputMethod { MouseAndKeyboard = 0, GamePad = 2 }
	[System.Flags] public enum LeaveVehicleFlags { None = 0 }
	public enum MarkerType { VerticalCylinder = 1, VerticleCircle = 6 }
	public enum PedHash : uint
	{
		Michael = 225514697, Hooker02SFY = 348382215, Paige = 357551935, Cop01SFY = 368603149,
		Korean01GMY = 611648169, EdToh = 712602007, MexGoon02GMY = 832784782, Rashkovsky = 940330470,
		LesterCrest = 1302784073, Tourist01AFY = 1446741360, Prisguard01SMM = 1456041926, Vagos01GFY = 1520708641,
		Cop01SMY = 1581098148, FreemodeMale01 = 1885233650, YetiUMM = 2363925622, Swat01SMY = 2374966032,
		Tourist02AFY = 2435054400, Hipster02AFY = 2549481101, Busicas01AMY = 2597531625, Franklin = 2602752943,
		Trevor = 2608926626, FreemodeFemale01 = 2627665880, Business01AMY = 3382649284,
	}
	public enum Relationship { Dislike = 4 }
	public enum VehicleColor { MetallicBlack = 0, MetallicBlue = 64, MetallicLavaRed = 150 }
	[System.Flags] public enum VehicleDrivingFlags : uint { StopAtTrafficLights = 128 }
	public enum VehicleHash : uint
	{
		Kuruma2 = 410882957, Buzzard = 788747387, Casco = 941800958, Velum2 = 1077420264, FBI = 1127131465,
		Kosatka = 1336872304, Cargobob3 = 1394036463, Deveste = 1591739866, Fugitive = 1909141499,
		Police3 = 1912215274, Benson = 2053223216, PBus = 2287941233, Asea = 2485144969, Granger = 2519238556,
		Avisa = 2588363614, Velum = 2621610858, Chino2 = 2933279331, Schafter2 = 3039514899, Riot = 3089277354,
		Minivan2 = 3168702960, Baller = 3486135912, Emperor = 3609690755,
	}
	public enum VehicleLockStatus { Unlocked = 1, CannotEnter = 2 }
	public enum VehicleMissionType { GoTo = 4 }
	public enum VehicleSeat { Any = -2, Driver = -1, Passenger = 0, LeftRear = 1, RightRear = 2 }
	public enum WeaponHash : uint
	{
		SnowballLauncher = 62870901, MicroSMG = 324215364, Pistol = 453432689, APPistol = 584646201,
		SMG = 736523883, Unarmed = 2725352035, SpecialCarbine = 3231910285, Parachute = 4222310262,
	}
	public enum Weather { ExtraSunny = 0 }
}
namespace GTA.UI
{
	public enum Alignment { Center = 0, Left = 1, Right = 2 }
	public enum Font { ChaletLondon = 0, HouseScript = 1, ChaletComprimeCologne = 4 }
	public enum LoadingSpinnerType { SocialClubSaving = 4, RegularClockwise = 5 }
}
