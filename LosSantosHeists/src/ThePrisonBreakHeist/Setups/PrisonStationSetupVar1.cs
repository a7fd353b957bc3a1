/*
 * Runs one heist setup mission as a per-frame state machine keyed on MissionIndex. Update is
 * called repeatedly, and each case does one frame's worth of work, then advances the index when
 * its goal is met. The player steals a Police3 cruiser and drives it to the station, grabs a bus
 * schedule prop in a synchronized scene, drives that same cruiser to an underpass and destroys it.
 * They then walk to the apartment entrance, which plays a cutscene, saves a completion flag and
 * pays randomized rewards. Entities, blips, the camera and the scene handle live in fields shared
 * across cases, so later steps reuse what earlier ones found, and CleanUp deletes and resets them.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Xml.Linq;
using LanviTec.Core;
using LanviTec.Dialogue;
using LanviTec.Entity;
using LanviTec.GameWorld;
using LanviTec.Scaleforms;
using DiscordRPC;
using DiscordRPC.Message;
using GTA;
using GTA.Math;
using GTA.Native;
using GTA.UI;
using LosSantosHeists.Apartments;
using LosSantosHeists.GlobalScripts;
using Screen = GTA.UI.Screen;

namespace LosSantosHeists.ThePrisonBreakHeist.Setups;

public class PrisonStationSetupVar1 : MissionBase
{
	/// <summary>
	/// Held only for the Call in case 0 and cleared straight after it.
	/// </summary>
	private MissionStartWall IntroWallScaleform;

	/// <summary>
	/// Set only while the pass screen is shown at the end of case 5, then cleared.
	/// </summary>
	private HeistCeleb SetupScaleform;

	/// <summary>
	/// Arrival point for the cruiser in case 1: the marker is drawn within 200 units and the step
	/// completes within 3.
	/// </summary>
	public Vector3 StationPosition = new Vector3(408.0535f, -979.621f, 28.2885f);

	/// <summary>
	/// Both the search centre for the schedule prop (2-unit radius) and the spot the player must
	/// stand within 2 units of to grab it.
	/// </summary>
	public Vector3 TimetablePosition = new Vector3(438.0322f, -995.6794f, 30.595f);

	/// <summary>
	/// Goal of case 3; the cruiser must come within 9 units of it.
	/// </summary>
	public Vector3 UnderpassPosition = new Vector3(1112.978f, -1236.145f, 19.627f);

	/// <summary>
	/// Spawn points for the peds placed in case 0; each is also the scenario position passed to
	/// TASK_START_SCENARIO_AT_POSITION.
	/// </summary>
	public Vector3 HookerPosition = new Vector3(442.096f, -981.226f, 29.69f);

	public Vector3 CopCoffeePosition = new Vector3(437.0661f, -986.3209f, 30.6854f);

	public Vector3 CopDeskPosition = new Vector3(441.6675f, -978.1397f, 30.694f);

	public Vector3 Cop2DeskPosition = new Vector3(440.4483f, -975.8435f, 30.6938f);

	private Blip StationBlip;

	private Blip TimetableBlip;

	private Blip CruiserBlip;

	private Blip UnderpassBlip;

	private Blip ApartmentBlip;

	/// <summary>
	/// Found by a model search near TimetablePosition rather than spawned, and deleted once the
	/// pickup scene ends.
	/// </summary>
	private Prop PoliceTimetable;

	private Prop BedroomDoor;

	private Ped Hooker;

	private Ped CopCoffee;

	private Ped CopDesk;

	private Ped Cop2Desk;

	/// <summary>
	/// The vehicle the player arrives at the station in, which must be a Police3; cases 3 and 4
	/// track this exact vehicle.
	/// </summary>
	private Vehicle PoliceCruiser;

	/// <summary>
	/// Shared by both synchronized scenes; it renders only while a scene plays and is deleted
	/// afterwards.
	/// </summary>
	private Camera DefaultAnimatedCamera;

	private int GameTimer;

	private int SpeechTimer;

	/// <summary>
	/// Either 0 or 1, recording which music cue case 1 sent last, so each switch between action and
	/// suspense fires once rather than every frame.
	/// </summary>
	private int WantedLevelActionScore;

	/// <summary>
	/// Handle of the current synchronized scene, reused for the schedule pickup and for the door
	/// walk.
	/// </summary>
	private int sceneanim;

	private int DialogueStep;

	/// <summary>
	/// Tears down whatever Update created, at whatever step it stopped: each entity, blip and
	/// camera is null-checked, and counters return to 0 so a later run starts from the same state
	/// as a fresh one.
	/// </summary>
	public override void CleanUp()
	{
		base.CleanUp();
		GlobalMissionSettings?.StopAndClear();
		GlobalMissionSettings = null;
		IntroWallScaleform?.DeleteScaleforms();
		IntroWallScaleform = null;
		SetupScaleform?.DeleteScaleforms();
		SetupScaleform = null;
		WantedLevelActionScore = 0;
		sceneanim = 0;
		DialogueStep = 0;
		// Undoes the invincibility set on reaching the apartment in case 5.
		Game.Player.Character.IsInvincible = false;
		if (Function.Call<bool>(Hash.IS_SCRIPTED_CONVERSATION_ONGOING))
		{
			Function.Call(Hash.STOP_SCRIPTED_CONVERSATION);
		}
		DefaultAnimatedCamera?.Delete();
		DefaultAnimatedCamera = null;
		// Setting null hands rendering back to the gameplay camera if a scene camera was active.
		World.RenderingCamera = null;
		StationBlip?.Delete();
		StationBlip = null;
		TimetableBlip?.Delete();
		TimetableBlip = null;
		UnderpassBlip?.Delete();
		UnderpassBlip = null;
		CruiserBlip?.Delete();
		CruiserBlip = null;
		ApartmentBlip?.Delete();
		ApartmentBlip = null;
		PoliceTimetable?.Delete();
		PoliceTimetable?.MarkAsNoLongerNeeded();
		PoliceTimetable = null;
		Hooker?.Delete();
		Hooker?.MarkAsNoLongerNeeded();
		Hooker = null;
		CopCoffee?.Delete();
		CopCoffee?.MarkAsNoLongerNeeded();
		CopCoffee = null;
		CopDesk?.Delete();
		CopDesk?.MarkAsNoLongerNeeded();
		CopDesk = null;
		Cop2Desk?.Delete();
		Cop2Desk?.MarkAsNoLongerNeeded();
		Cop2Desk = null;
		PoliceCruiser?.Delete();
		PoliceCruiser?.MarkAsNoLongerNeeded();
		PoliceCruiser = null;
		base.CleanUp();
	}

	public override void Update()
	{
		base.Update();
		switch (MissionIndex)
		{
		case 0:
			// Case 0 runs for a single frame: it starts the music, clears any wanted level, shows
			// the intro shard and spawns the station peds, then moves to case 1.
			GlobalMissionSettings = new Mission(5, "Prison Break - Station", 1f, 1f);
			GlobalMissionSettings.TriggerMusicEvent("MP_MC_START_HEIST_PREP_NEW");
			GlobalMissionSettings.TriggerMusicEvent("MP_MC_SUSPENSE_HPREP");
			Game.Player.WantedLevel = 0;
			IntroWallScaleform = new MissionStartWall();
			IntroWallScaleform.Call("Prison Break - Station", "FMMC_RSTAR_HP", "HUD_COLOUR_HSHARD", MissionStartWall.TextureID.SHARD_TEXTURE);
			IntroWallScaleform = null;
			Hooker = World.CreatePed(EntityBase.RequestModel(PedHash.Hooker02SFY), HookerPosition, 0f);
			// All four peds get a scenario the same way; only position, heading and scenario name
			// differ.
			Function.Call(Hash.TASK_START_SCENARIO_AT_POSITION, Hooker, "WORLD_HUMAN_STAND_IMPATIENT", HookerPosition.X, HookerPosition.Y, HookerPosition.Z, 0f, -1, false, true);
			CopCoffee = World.CreatePed(EntityBase.RequestModel(PedHash.Cop01SMY), CopCoffeePosition, -36.5945f);
			Function.Call(Hash.TASK_START_SCENARIO_AT_POSITION, CopCoffee, "WORLD_HUMAN_AA_COFFEE", CopCoffeePosition.X, CopCoffeePosition.Y, CopCoffeePosition.Z, -36.5945f, -1, false, true);
			CopDesk = World.CreatePed(EntityBase.RequestModel(PedHash.Cop01SMY), CopDeskPosition, 180f);
			Function.Call(Hash.TASK_START_SCENARIO_AT_POSITION, CopDesk, "WORLD_HUMAN_COP_IDLES", CopDeskPosition.X, CopDeskPosition.Y, CopDeskPosition.Z, 180f, -1, false, true);
			Cop2Desk = World.CreatePed(EntityBase.RequestModel(PedHash.Cop01SFY), Cop2DeskPosition, 3.267f);
			Function.Call(Hash.TASK_START_SCENARIO_AT_POSITION, Cop2Desk, "WORLD_HUMAN_COP_IDLES", Cop2DeskPosition.X, Cop2DeskPosition.Y, Cop2DeskPosition.Z, 3.267f, -1, false, true);
			SpeechTimer = Game.GameTime + 15000;
			MissionIndex = 1;
			break;
		case 1:
			// Blips are created on one frame and styled on the next: the break after creation
			// means sprite and colour are set from the following Update on, then reapplied every
			// frame.
			if (StationBlip == null)
			{
				StationBlip = World.CreateBlip(StationPosition);
				break;
			}
			StationBlip.Sprite = BlipSprite.Standard;
			StationBlip.Color = BlipColor.Yellow;
			// Branch order matters: a Police3 with a wanted level hides the blip and route, a
			// Police3 with none shows them, and any other vehicle only gets prompts. On foot the
			// blip is hidden.
			if (Game.Player.Character.IsInVehicle())
			{
				if (Game.Player.Character.CurrentVehicle.Model == VehicleHash.Police3 && Game.Player.WantedLevel != 0)
				{
					StationBlip.Alpha = 0;
					if (StationBlip.ShowRoute)
					{
						StationBlip.ShowRoute = false;
					}
					// Example: gaining stars sends the action cue and sets 1, losing them sends
					// suspense and sets 0, and frames in between send nothing.
					if (WantedLevelActionScore == 0)
					{
						GlobalMissionSettings?.TriggerMusicEvent("MP_MC_ACTION_HPREP");
						WantedLevelActionScore = 1;
					}
					ShowSubtitle("Lose the Cops.", 2500);
				}
				else if (Game.Player.Character.CurrentVehicle.Model == VehicleHash.Police3 && Game.Player.WantedLevel == 0)
				{
					StationBlip.Alpha = byte.MaxValue;
					if (!StationBlip.ShowRoute)
					{
						StationBlip.ShowRoute = true;
					}
					if (WantedLevelActionScore == 1)
					{
						GlobalMissionSettings?.TriggerMusicEvent("MP_MC_SUSPENSE_HPREP");
						WantedLevelActionScore = 0;
					}
					ShowSubtitle("Go to the ~y~Police Station.", 2500);
					// Example: at 150 units the marker is drawn but nothing else happens; at 2.5
					// units the vehicle is stored and halted and the step ends.
					if (Game.Player.Character.CurrentVehicle.Position.DistanceTo(StationPosition) > 200f)
					{
						break;
					}
					World.DrawMarker(MarkerType.VerticalCylinder, StationPosition, Vector3.Zero, Vector3.Zero, new Vector3(0.5f, 0.5f, 0.7f), Color.FromArgb(189, 156, 9));
					if (Game.Player.Character.CurrentVehicle.Position.DistanceTo(StationPosition) > 3f)
					{
						break;
					}
					// Stored here so that later cases refer to this same cruiser even after the
					// player leaves it.
					PoliceCruiser = Game.Player.Character.CurrentVehicle;
					// The halt holds while the player is inside the station and is released with
					// StopBringingToHalt after the pickup.
					Game.Player.Character.CurrentVehicle.BringToHalt(2f);
					StationBlip?.Delete();
					StationBlip = null;
					Function.Call(Hash.PLAY_SOUND_FRONTEND, -1, "CHECKPOINT_PERFECT", "HUD_MINI_GAME_SOUNDSET");
					// Blocks the script until a timetable prop is found within 2 units of
					// TimetablePosition. If none ever spawns there, this loop never exits and the game
					// script hangs here.
					while (PoliceTimetable == null)
					{
						Prop[] nearbyProps = World.GetNearbyProps(TimetablePosition, 2f, "hei_prop_hei_timetable");
						if (nearbyProps.Length != 0)
						{
							// Loops over every match without breaking, so the last matching prop
							// found is kept.
							foreach (Prop prop in nearbyProps)
							{
								if (prop.Model == "hei_prop_hei_timetable")
								{
									PoliceTimetable = prop;
								}
							}
						}
						Script.Wait(0);
					}
					MissionIndex = 2;
				}
				else if (Game.Player.Character.CurrentVehicle.Position.DistanceTo(StationPosition) < 500f)
				{
					Screen.ShowHelpTextThisFrame("You can't enter the Police Station without a cop car. TIP: Steal one by getting a Wanted Level.");
					ShowSubtitle("Steal a Police Cruiser.", 2500);
				}
				else if (Game.Player.Character.CurrentVehicle.Model != VehicleHash.Police3)
				{
					ShowSubtitle("Steal a Police Cruiser.", 2500);
				}
			}
			else
			{
				StationBlip.Alpha = 0;
				if (StationBlip.ShowRoute)
				{
					StationBlip.ShowRoute = false;
				}
				ShowSubtitle("Steal a Police Cruiser.", 2500);
			}
			// DialogueStep sequences the dialogue: 0 waits for SpeechTimer, which is 15 seconds after
			// setup, 1 waits for the first conversation to end, and 2 means both have played.
			if (DialogueStep == 0 && Game.GameTime > SpeechTimer)
			{
				DialogueController.RunDialogue("pbst", new Dictionary<int, string> { 
				{
					4,
					"AGENT14"
				} }, "PBST_TWOT");
				DialogueStep = 1;
			}
			// _convStatus is polled each frame, so the second conversation starts on the first
			// frame the first one has ended.
			if (DialogueStep == 1 && DialogueController._convStatus == eConvStatus.Ended)
			{
				DialogueController.RunDialogue("pbst", new Dictionary<int, string> { 
				{
					4,
					"AGENT14"
				} }, "PBST_SLEAVE");
				DialogueStep = 2;
			}
			break;
		case 2:
			if (TimetableBlip == null)
			{
				TimetableBlip = World.CreateBlip(TimetablePosition);
				break;
			}
			TimetableBlip.Sprite = BlipSprite.Standard;
			TimetableBlip.Color = BlipColor.Green;
			TimetableBlip.Name = "Police Schedule";
			ShowSubtitle("Steal the ~g~prison bus schedule.", 2500);
			// The grab prompt appears only within 2 units of TimetablePosition, measured from the
			// player ped.
			if (Game.Player.Character.Position.DistanceTo(TimetablePosition) > 2f)
			{
				break;
			}
			Screen.ShowHelpTextThisFrame("Press ~INPUT_CONTEXT~ to grab the schedule.");
			if (Game.IsControlJustPressed(GTA.Control.Context))
			{
				GlobalMissionSettings?.TriggerMusicEvent("MP_MC_ACTION_HPREP");
				// The dictionary is requested with a 5000 timeout before the scene uses it, and
				// removed once the scene ends.
				Streamings.RequestAnimDict("ANIM@HEISTS@PRISON_HEISTSTATION@", 5000);
				DefaultAnimatedCamera = Function.Call<Camera>(Hash.CREATE_CAM, "DEFAULT_ANIMATED_CAMERA", 0);
				// Scene origin and rotation are fixed world values; the player, prop and camera
				// clips all play against this one scene so they stay in step.
				sceneanim = Function.Call<int>(Hash.CREATE_SYNCHRONIZED_SCENE, 436.7415f, -996.3113f, 29.6912f, 0f, 0f, 155f);
				Function.Call(Hash.TASK_SYNCHRONIZED_SCENE, Game.Player.Character, sceneanim, "ANIM@HEISTS@PRISON_HEISTSTATION@", "pickup_bus_schedule", 1f, -1f, 3341, 16, 1148846080, 0);
				Function.Call(Hash.PLAY_SYNCHRONIZED_ENTITY_ANIM, PoliceTimetable, sceneanim, "pickup_bus_schedule_schedule", "ANIM@HEISTS@PRISON_HEISTSTATION@", 1f, -1f, 0, 1148846080);
				Function.Call(Hash.PLAY_SYNCHRONIZED_CAM_ANIM, DefaultAnimatedCamera.Handle, sceneanim, "pickup_bus_schedule_cam", "ANIM@HEISTS@PRISON_HEISTSTATION@", 1f, -1f, 0, 1148846080);
				World.RenderingCamera = DefaultAnimatedCamera;
				// These blocking loops run the whole pickup inside one Update call; Script.Wait(0)
				// yields a frame on each pass, and the HUD must be hidden again every frame.
				while (Streamings.GetSyncScenePhase(sceneanim) < 0.7f)
				{
					Function.Call(Hash.HIDE_HUD_AND_RADAR_THIS_FRAME);
					Script.Wait(0);
				}
				// At 70% phase the prop is attached to the player's bone 28422 with zero offset,
				// so it moves with the ped for the rest of the clip.
				Function.Call(Hash.ATTACH_ENTITY_TO_ENTITY, PoliceTimetable, Game.Player.Character, Function.Call<int>(Hash.GET_PED_BONE_INDEX, Game.Player.Character, 28422), 0f, 0f, 0f, 0f, 0f, 0f, false, false, false, false, 0, true);
				while (Streamings.GetSyncScenePhase(sceneanim) < 0.999f)
				{
					Function.Call(Hash.HIDE_HUD_AND_RADAR_THIS_FRAME);
					Script.Wait(0);
				}
				Streamings.RemoveAnimDict("ANIM@HEISTS@PRISON_HEISTSTATION@");
				PoliceTimetable?.Delete();
				PoliceTimetable = null;
				TimetableBlip?.Delete();
				TimetableBlip = null;
				World.RenderingCamera = null;
				// Releases the player from the scene task so normal control resumes.
				Game.Player.Character.Task.ClearAll();
				Function.Call(Hash.PLAY_SOUND_FRONTEND, -1, "MP_RANK_UP", "HUD_FRONTEND_DEFAULT_SOUNDSET");
				DefaultAnimatedCamera?.Delete();
				DefaultAnimatedCamera = null;
				// Releases the halt set on arrival so the cruiser can be driven in case 3.
				PoliceCruiser?.StopBringingToHalt();
				MissionIndex = 3;
			}
			break;
		case 3:
			// Case 3 builds its two blips over two frames, one break each, before any checks run.
			if (CruiserBlip == null)
			{
				CruiserBlip = PoliceCruiser.AddBlip();
				break;
			}
			CruiserBlip.Sprite = BlipSprite.Standard;
			CruiserBlip.Scale = 1f;
			CruiserBlip.Color = BlipColor.BlueDark;
			CruiserBlip.Name = "Police Crusiser";
			if (UnderpassBlip == null)
			{
				UnderpassBlip = World.CreateBlip(UnderpassPosition);
				break;
			}
			UnderpassBlip.Sprite = BlipSprite.Standard;
			UnderpassBlip.Color = BlipColor.Yellow;
			// The player must be in the stored cruiser itself; any other vehicle counts as being
			// on foot here, which shows the cruiser blip and hides the route.
			if (!Game.Player.Character.IsInVehicle(PoliceCruiser))
			{
				CruiserBlip.Alpha = byte.MaxValue;
				UnderpassBlip.Alpha = 0;
				if (UnderpassBlip.ShowRoute)
				{
					UnderpassBlip.ShowRoute = false;
				}
				Screen.ShowSubtitle("Get in the ~d~Police Cruiser.", 2500);
				break;
			}
			CruiserBlip.Alpha = 0;
			UnderpassBlip.Alpha = byte.MaxValue;
			if (!UnderpassBlip.ShowRoute)
			{
				UnderpassBlip.ShowRoute = true;
			}
			ShowSubtitle("Take the ~d~Police Cruiser ~w~to the ~y~underpass.", 2500);
			// CurrentVehicle is the cruiser here, since the check above passed. Example: at 100
			// units the corona is drawn; at 8 units the underpass blip goes and the cruiser blip
			// turns red for the next step.
			if (!(Game.Player.Character.CurrentVehicle.Position.DistanceTo(UnderpassPosition) > 200f))
			{
				DrawCorona(UnderpassPosition, new Vector3(0.5f, 0.5f, 0.7f));
				if (!(PoliceCruiser.Position.DistanceTo(UnderpassPosition) > 9f))
				{
					UnderpassBlip?.Delete();
					UnderpassBlip = null;
					CruiserBlip.Color = BlipColor.Red;
					CruiserBlip.Alpha = byte.MaxValue;
					PoliceCruiser.StopBringingToHalt();
					MissionIndex = 4;
				}
			}
			break;
		case 4:
			ShowSubtitle("Destroy the ~r~Police Cruiser.", 2500);
			// Only IsConsideredDestroyed is checked, so any way of wrecking the vehicle completes
			// the step.
			if (PoliceCruiser.IsConsideredDestroyed)
			{
				CruiserBlip?.Delete();
				CruiserBlip = null;
				MissionIndex = 5;
			}
			break;
		case 5:
			if (ApartmentBlip == null)
			{
				ApartmentBlip = World.CreateBlip(EclipseTowers3.EntrancePosition);
				break;
			}
			ApartmentBlip.Sprite = BlipSprite.Standard;
			ApartmentBlip.Color = BlipColor.Yellow;
			ApartmentBlip.Name = "Apartment";
			// The route is shown only while the player is in a vehicle, and it is toggled only
			// when it differs, so it is not reset every frame.
			if (Game.Player.Character.IsInVehicle() && !ApartmentBlip.ShowRoute)
			{
				ApartmentBlip.ShowRoute = true;
			}
			else if (!Game.Player.Character.IsInVehicle() && ApartmentBlip.ShowRoute)
			{
				ApartmentBlip.ShowRoute = false;
			}
			ShowSubtitle("Take the ~g~schedule ~w~to the ~y~planning room.", 2500);
			// Within 2 units of the entrance, the rest of the mission runs in this single Update
			// call through blocking waits.
			if (!(Game.Player.Character.Position.DistanceTo(EclipseTowers3.EntrancePosition) > 2f))
			{
				GlobalMissionSettings?.StopAndClear();
				GlobalMissionSettings = null;
				// Keeps the player from taking damage during the scripted walk-in and cutscene;
				// CleanUp turns it back off.
				Game.Player.Character.IsInvincible = true;
				// Waits until the door prop is found within 0.5 units of the fixed point, then
				// stores it on EclipseTowers3 with its position frozen, for the door scene to use.
				while (EclipseTowers3.apa_prop_ss1_mpint_door_r == null)
				{
					Prop[] nearbyDoors = World.GetNearbyProps(new Vector3(-776.1967f, 313.5395f, 86.1433f), 0.5f, new Model("apa_prop_ss1_mpint_door_r"));
					if (nearbyDoors.Length != 0)
					{
						for (int j = 0; j < nearbyDoors.Length; j++)
						{
							if (nearbyDoors[j].Model == new Model("apa_prop_ss1_mpint_door_r"))
							{
								EclipseTowers3.apa_prop_ss1_mpint_door_r = nearbyDoors[j];
								EclipseTowers3.apa_prop_ss1_mpint_door_r.IsPositionFrozen = true;
							}
						}
					}
					Script.Wait(0);
				}
				Streamings.RequestAnimDict("anim@door_trans@hinge_l@", 5000);
				DefaultAnimatedCamera = Function.Call<Camera>(Hash.CREATE_CAM, "DEFAULT_ANIMATED_CAMERA", 0);
				// The door scene uses a fixed origin near the door; the player, door and camera
				// clips share it.
				sceneanim = Function.Call<int>(Hash.CREATE_SYNCHRONIZED_SCENE, -778.3578f, 313.5395f, 86.14334f, 0f, 0f, 0f);
				Function.Call(Hash.TASK_SYNCHRONIZED_SCENE, Game.Player.Character, sceneanim, "anim@door_trans@hinge_l@", "walk_player1", 1f, -1f, 3341, 16, 1148846080, 0);
				Function.Call(Hash.PLAY_SYNCHRONIZED_ENTITY_ANIM, EclipseTowers3.apa_prop_ss1_mpint_door_r, sceneanim, "walk_door", "anim@door_trans@hinge_l@", 1f, -1f, 0, 1148846080);
				Function.Call(Hash.PLAY_SYNCHRONIZED_CAM_ANIM, DefaultAnimatedCamera.Handle, sceneanim, "walk_cam_left", "anim@door_trans@hinge_l@", 1f, -1f, 0, 1148846080);
				World.RenderingCamera = DefaultAnimatedCamera;
				// Only 70% of the walk plays before the cutscene starts, and no HUD hiding is done
				// during this wait.
				while (Streamings.GetSyncScenePhase(sceneanim) < 0.7f)
				{
					Script.Wait(0);
				}
				// The apartment was unloaded while the player was out (no current one), so, as Wet Work
				// does, it is taken from the pool and loaded for the cutscene.
				if (ApartmentPool.CurrentPlayersApartment == null)
				{
					// The loop assigns every entry in turn, so the last apartment in the pool is
					// kept. With an empty pool it stays null, and both the load and the cutscene
					// calls are skipped.
					foreach (IApartment apartment in ApartmentPool._pool)
					{
						ApartmentPool.CurrentPlayersApartment = apartment;
					}
					ApartmentPool.CurrentPlayersApartment?.LoadApartment();
				}
				ApartmentPool.CurrentPlayersApartment?.PlayHeistCutscene("mph_pri_sta_ext");
				Streamings.RemoveAnimDict("anim@door_trans@hinge_l@");
				// Waits until 500 ms before the cutscene's total duration, so the reward screen
				// follows straight on.
				while (Function.Call<int>(Hash.GET_CUTSCENE_TIME) < Function.Call<int>(Hash.GET_CUTSCENE_TOTAL_DURATION) - 500)
				{
					Script.Wait(0);
				}
				// The completion flag is written to the save file, under section ThePrisonBreak
				// and key StationSetup, before any rewards are given.
				ScriptSettings scriptSettings = ScriptSettings.Load(GlobalStats.SaveDataPath);
				scriptSettings.SetValue("ThePrisonBreak", "StationSetup", true);
				scriptSettings.Save();
				// Rewards are drawn fresh on each run: cash from 5000 to 9000, RP from 2000 to
				// 4000 and points from 5 to 10. Whether the top value can occur is up to
				// GetRandomIntInRange.
				int totalCash = Maths.GetRandomIntInRange(5000, 9000);
				int rpEarned = Maths.GetRandomIntInRange(2000, 4000);
				int pointsEarned = Maths.GetRandomIntInRange(5, 10);
				SetupScaleform = new HeistCeleb("SETUP", "PASSED");
				// The RP and level figures are read before the AddBank and AddRP calls below, so
				// the pass screen gets the values from before this reward.
				SetupScaleform.Call(rpEarned, pointsEarned, GlobalScriptController.ProgressionHandler.PreviousRP, GlobalScriptController.ProgressionHandler.RPStartLimit, GlobalScriptController.ProgressionHandler.RPEndLimit, GlobalScriptController.ProgressionHandler.PlayerLevel, new HeistCelebStep[] { new HeistCelebCashStep(0, totalCash, "TOTAL CASH EARNED") });
				SetupScaleform = null;
				GlobalScriptController.ProgressionHandler.AddBank(totalCash);
				GlobalScriptController.ProgressionHandler.AddRP(rpEarned);
				World.RenderingCamera = null;
				// CleanUp resets invincibility and deletes the remaining entities. Setting -1
				// afterwards matches no case, so later Update calls do nothing in the switch.
				CleanUp();
				MissionIndex = -1;
			}
			break;
		}
	}
}
