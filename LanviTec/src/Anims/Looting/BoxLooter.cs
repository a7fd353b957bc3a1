/*
 * Runs an interactive lockbox-drilling sequence around one spawned cabinet prop, advancing one
 * step per Update call through a small state machine held in Index. Create spawns the cabinet.
 * Update then waits for the player to come close and press the context key. It plays enter,
 * drilling, idle, reward or no-reward, and exit synchronized scenes on the player, a bag, a drill,
 * the cabinet and a scripted camera. Each rewarding box adds a random cash amount to Value, and
 * four lockboxes are drilled in turn before IsLooted is set. Delete removes the props and
 * dictionaries and resets the counters.
 */
using LanviTec.Core;
using LanviTec.Entity;
using GTA;
using GTA.Math;
using GTA.Native;

using System;

namespace LanviTec.Anims.Looting
{
	/// <summary>
	/// Create must run before Update, because Update reads Box without a null check. Delete tears
	/// everything down again.
	/// </summary>
	public class BoxLooter : ILooter
	{
		/// <summary>
		/// Bag, Drill and Loot are spawned at the player's position and placed only by the
		/// synchronized scenes they join. Each is set to null once deleted, so later null checks
		/// skip it.
		/// </summary>
		public Prop Drill;
		public Prop Bag;
		public Prop Loot;
		/// <summary>
		/// Plays the *_cam clips and replaces the gameplay view from the enter step until case 4
		/// hands rendering back.
		/// </summary>
		public Camera DefaultAnimatedCamera;

		/// <summary>
		/// Scene driving the player, bag, drill, camera and money bag. It is replaced by a fresh
		/// scene at every stage change, and its phase decides when cases 1, 3 and 4 move on.
		/// </summary>
		public int syncanim;
		/// <summary>
		/// Separate scene used for the cabinet in the reward and no-reward clips. This lets the box
		/// be frozen at its final pose (rate 0, phase 0.999) while the player scene is rebuilt for
		/// the next lockbox.
		/// </summary>
		public int syncanim2;
		/// <summary>
		/// Built from current_lockbox. Values 1 to 4 give the suffixes lockbox_01 to lockbox_04,
		/// the four dictionaries that Delete unloads.
		/// </summary>
		private string anim_dict;

		/// <summary>
		/// Checked for existence before every stop, since it is only set once the spark asset has
		/// loaded.
		/// </summary>
		private int drillEffect;
		private int drillSoundId;

		private int rewardRoll;

		/// <summary>
		/// Backing values used while no cabinet exists, so the constructor can set a location
		/// before Create spawns anything.
		/// </summary>
		private Vector3 position;
		private float heading;

		/// <summary>
		/// Reads from the cabinet once it exists, so a moved prop reports its live location.
		/// Setting the property updates both the field and the prop.
		/// </summary>
		public Vector3 Position
		{
			get => Box != null ? Box.Position : position;
			set
			{
				position = value;
				if (Box != null) Box.Position = value;
			}
		}

		public float Heading
		{
			get => Box != null ? Box.Heading : heading;
			set
			{
				heading = value;
				if (Box != null) Box.Heading = value;
			}
		}

		private Prop Box { get; set; }

		/// <summary>
		/// True only between an Attack press and its release, an exit request or a finished box.
		/// Progress grows only while it is set.
		/// </summary>
		public bool IsDrilling { get; private set; }
		public bool IsLooted { get; private set; } = false;

		/// <summary>
		/// Drilling progress for the current lockbox. It rises by 0.001 per Update call while
		/// drilling and is reset to 0 once it passes 0.7, so a box takes about 700 drilling calls.
		/// </summary>
		public float Progress { get; private set; } = 0f;
		public float Multi { get; set; } = 0f;
		/// <summary>
		/// Total cash gathered across all rewarding lockboxes; only Delete resets it.
		/// </summary>
		public int Value { get; private set; } = 0;

		/// <summary>
		/// Step of the state machine in Update: 0 waits for the player, 1 plays the enter clip, 2
		/// is drilling, 3 plays the result clip, and 4 handles exit and cleanup.
		/// </summary>
		public int Index = 0;
		/// <summary>
		/// Which of the four lockboxes is next, starting at 1. Passing 4 ends the run.
		/// </summary>
		private int current_lockbox = 1;
		private string mode = "action";
		/// <summary>
		/// Set when the roll picked the money-bag branch, so case 3 pays out once and then clears
		/// it.
		/// </summary>
		private bool IsReward { get; set; } = false;
		/// <summary>
		/// Only stores the location; no prop exists until Create is called.
		/// </summary>
		public BoxLooter(Vector3 position, float heading)
		{
			Position = position;
			Heading = heading;
		}

		/// <summary>
		/// Spawns the cabinet at the stored location, with Heading as its Z rotation. From then on
		/// Position and Heading track the prop.
		/// </summary>
		public void Create()
		{
			Box = World.CreateProp(EntityBase.RequestModel("m23_2_prop_m32_sec_cabinet_01a"), Position, new Vector3(0f, 0f, Heading), false, false);
		}

		/// <summary>
		/// Each call runs at most one step. The Script.Wait(0) loops inside block until
		/// dictionaries or particle assets have loaded, letting the game advance frames meanwhile.
		/// </summary>
		public async void Update()
		{
			switch (Index)
			{
				case 0:
					// The IsLooted guard keeps the prompt away once all four boxes are done.
					if (Game.Player.Character.Position.DistanceTo(Box.Position) < 1.5 && !IsLooted)
					{
						GTA.UI.Screen.ShowHelpTextThisFrame("Press ~INPUT_CONTEXT~ to start drilling the Box.");
						if (Game.IsControlJustPressed(Control.Context))
						{
							// HUD and radar stay hidden until case 4 restores them.
							HudHandler.DisplayRadar = false;
							HudHandler.DisplayHUD = false;
							anim_dict = "anim@scripted@cbr5@ig3_drill_box@pattern_01@lockbox_0" + current_lockbox + "@male@";
							Function.Call(Hash.REQUEST_ANIM_DICT, anim_dict);
							while (!Function.Call<bool>(Hash.HAS_ANIM_DICT_LOADED, anim_dict))
							{
								Script.Wait(0);
							}
							// Zero offsets leave both props at the player's feet; the enter scene
							// then moves them into place.
							Bag = World.CreateProp(EntityBase.RequestModel("hei_p_m_bag_var22_arm_s"), Game.Player.Character.Position - new Vector3(0f, 0f, 0f), false, false);
							Drill = World.CreateProp(EntityBase.RequestModel("ch_prop_vault_drill_01a"), Game.Player.Character.Position - new Vector3(0f, 0f, 0f), false, false);
							DefaultAnimatedCamera = Function.Call<Camera>(Hash.CREATE_CAM, "DEFAULT_ANIMATED_CAMERA", false);
							Function.Call(Hash.RELEASE_NAMED_SCRIPT_AUDIO_BANK, "DLC_HEIST3/CASINO_HEIST_FINALE_GENERAL_01");
							Function.Call(Hash.REQUEST_SCRIPT_AUDIO_BANK, "DLC_HEIST3/CASINO_HEIST_FINALE_GENERAL_01", false, -1);
							// Every scene is anchored at the cabinet's position and heading, so
							// all clips line up with the box wherever it was placed.
							syncanim = Function.Call<int>(Hash.CREATE_SYNCHRONIZED_SCENE, Box.Position.X, Box.Position.Y, Box.Position.Z, 0f, 0f, Box.Heading);
							Function.Call(Hash.TASK_SYNCHRONIZED_SCENE, Game.Player.Character, syncanim, anim_dict, "enter", 1f, -1f, 3341, 16, 1148846080, 0);
							Function.Call(Hash.PLAY_SYNCHRONIZED_ENTITY_ANIM, Bag, syncanim, "enter_p_m_bag_var22_arm_s", anim_dict, 1f, -1f, 0, 1148846080);
							Function.Call(Hash.PLAY_SYNCHRONIZED_ENTITY_ANIM, Drill, syncanim, "enter_ch_prop_vault_drill_01a", anim_dict, 1f, -1f, 0, 1148846080);
							Function.Call(Hash.PLAY_SYNCHRONIZED_CAM_ANIM, DefaultAnimatedCamera, syncanim, "enter_cam", anim_dict, 1f, -1f, 0, 1148846080);
							World.RenderingCamera = DefaultAnimatedCamera;
							Index = 1;
						}
					}
					break;
				case 1:
					// A phase above 0.999 is treated as the enter clip having finished.
					if (Function.Call<float>(Hash.GET_SYNCHRONIZED_SCENE_PHASE, syncanim) > 0.999f)
					{
						Index = 2;
					}
					break;
				case 2:
					GTA.UI.Screen.ShowHelpTextThisFrame("Hold ~INPUT_ATTACK~ to drill into the safety deposit ~n~boxes.~n~Press ~INPUT_RELOAD~ to stop drilling into the safety deposit boxes.");
					// The !IsDrilling guard stops a repeated press from stacking another spark
					// effect and sound.
					if (Game.IsControlJustPressed(Control.Attack) && !IsDrilling)
					{
						while (!Function.Call<bool>(Hash.HAS_NAMED_PTFX_ASSET_LOADED, "scr_ch_finale"))
						{
							Function.Call(Hash.REQUEST_NAMED_PTFX_ASSET, "scr_ch_finale");
							Script.Wait(0);
						}
						Function.Call(Hash.REQUEST_NAMED_PTFX_ASSET, "scr_ch_finale");
						if (Function.Call<bool>(Hash.HAS_NAMED_PTFX_ASSET_LOADED, "scr_ch_finale"))
						{
							Function.Call(Hash.REQUEST_NAMED_PTFX_ASSET, "scr_ch_finale");
							Function.Call(Hash.USE_PARTICLE_FX_ASSET, "scr_ch_finale");
							Function.Call(Hash.USE_PARTICLE_FX_ASSET, "scr_ch_finale");
							// Sparks are attached to the drill's Tip_01 bone so they follow the
							// drill through the looping action clip.
							drillEffect = Function.Call<int>(Hash.START_PARTICLE_FX_LOOPED_ON_ENTITY_BONE, "scr_ch_finale_drill_sparks_nodecal", Drill, 0f, 0f, 0f, 0f, 90f, 0f, Function.Call<int>(Hash.GET_ENTITY_BONE_INDEX_BY_NAME, Drill, "Tip_01"), 1f, false, false, false);
							Function.Call(Hash.SET_PARTICLE_FX_LOOPED_EVOLUTION, drillEffect, "power", 0.2f, 1f, false);
						}
						drillSoundId = Function.Call<int>(Hash.GET_SOUND_ID);
						Function.Call<int>(Hash.PLAY_SOUND_FROM_ENTITY, drillSoundId, "drill", Game.Player.Character, "dlc_ch_heist_finale_lockbox_drill_sounds", 0, 1);
						syncanim = Function.Call<int>(Hash.CREATE_SYNCHRONIZED_SCENE, Box.Position.X, Box.Position.Y, Box.Position.Z, 0f, 0f, Box.Heading);
						Function.Call(Hash.TASK_SYNCHRONIZED_SCENE, Game.Player.Character, syncanim, anim_dict, "action", 1f, -1f, 3341, 16, 1148846080, 0);
						Function.Call(Hash.PLAY_SYNCHRONIZED_ENTITY_ANIM, Bag, syncanim, "action_p_m_bag_var22_arm_s", anim_dict, 1f, -1f, 0, 1148846080);
						Function.Call(Hash.PLAY_SYNCHRONIZED_ENTITY_ANIM, Drill, syncanim, "action_ch_prop_vault_drill_01a", anim_dict, 1f, -1f, 0, 1148846080);
						Function.Call(Hash.PLAY_SYNCHRONIZED_ENTITY_ANIM, Box, syncanim, "action_ch_prop_ch_sec_cabinet_01abc", anim_dict, 1f, -1f, 0, 1148846080);
						Function.Call(Hash.PLAY_SYNCHRONIZED_CAM_ANIM, DefaultAnimatedCamera, syncanim, "action_cam", anim_dict, 1f, -1f, 0, 1148846080);
						Function.Call(Hash.SET_SYNCHRONIZED_SCENE_LOOPED, syncanim, true);
						IsDrilling = true;
					}
					else if (IsDrilling && Game.IsControlJustReleased(Control.Attack))
					{
						// On release the effect and sound stop and the player drops into the
						// looping idle clip, with Progress kept where it was.
						if (Function.Call<bool>(Hash.DOES_PARTICLE_FX_LOOPED_EXIST, drillEffect))
						{
							Function.Call(Hash.STOP_PARTICLE_FX_LOOPED, drillEffect);
						}
						Function.Call(Hash.STOP_SOUND, drillSoundId);
						Function.Call(Hash.RELEASE_SOUND_ID, drillSoundId);
						Function.Call(Hash.REQUEST_SCRIPT_AUDIO_BANK, "DLC_HEIST3/CASINO_HEIST_FINALE_GENERAL_01", false, -1);
						syncanim = Function.Call<int>(Hash.CREATE_SYNCHRONIZED_SCENE, Box.Position.X, Box.Position.Y, Box.Position.Z, 0f, 0f, Box.Heading);
						Function.Call(Hash.TASK_SYNCHRONIZED_SCENE, Game.Player.Character, syncanim, anim_dict, "idle", 1f, -1f, 3341, 16, 1148846080, 0);
						Function.Call(Hash.PLAY_SYNCHRONIZED_ENTITY_ANIM, Bag, syncanim, "idle_p_m_bag_var22_arm_s", anim_dict, 1f, -1f, 0, 1148846080);
						Function.Call(Hash.PLAY_SYNCHRONIZED_ENTITY_ANIM, Drill, syncanim, "idle_ch_prop_vault_drill_01a", anim_dict, 1f, -1f, 0, 1148846080);
						Function.Call(Hash.PLAY_SYNCHRONIZED_ENTITY_ANIM, Box, syncanim, "idle_ch_prop_ch_sec_cabinet_01abc", anim_dict, 1f, -1f, 0, 1148846080);
						Function.Call(Hash.PLAY_SYNCHRONIZED_CAM_ANIM, DefaultAnimatedCamera, syncanim, "idle_cam", anim_dict, 1f, -1f, 0, 1148846080);
						Function.Call(Hash.SET_SYNCHRONIZED_SCENE_LOOPED, syncanim, true);
						IsDrilling = false;
					}

					// Reload leaves drilling at any moment and plays the exit clip before case 4.
					// It does not touch current_lockbox or Progress, so the next approach resumes
					// at the same box.
					if (Game.IsControlJustPressed(Control.Reload))
					{
						// Freezes the cabinet's own scene at its end pose, as case 3 does, before
						// the player scene is replaced.
						Function.Call(Hash.SET_SYNCHRONIZED_SCENE_RATE, syncanim2, 0f);
						Function.Call(Hash.SET_SYNCHRONIZED_SCENE_PHASE, syncanim2, 0.999f);
						if (Function.Call<bool>(Hash.DOES_PARTICLE_FX_LOOPED_EXIST, drillEffect))
						{
							Function.Call(Hash.STOP_PARTICLE_FX_LOOPED, drillEffect);
						}
						Function.Call(Hash.STOP_SOUND, drillSoundId);
						Function.Call(Hash.RELEASE_SOUND_ID, drillSoundId);
						Function.Call(Hash.RELEASE_NAMED_SCRIPT_AUDIO_BANK, "DLC_HEIST3/CASINO_HEIST_FINALE_GENERAL_01");
						syncanim = Function.Call<int>(Hash.CREATE_SYNCHRONIZED_SCENE, Box.Position.X, Box.Position.Y, Box.Position.Z, 0f, 0f, Box.Heading);
						Function.Call(Hash.TASK_SYNCHRONIZED_SCENE, Game.Player.Character, syncanim, anim_dict, "exit", 1f, -1f, 3341, 16, 1148846080, 0);
						Function.Call(Hash.PLAY_SYNCHRONIZED_ENTITY_ANIM, Bag, syncanim, "exit_p_m_bag_var22_arm_s", anim_dict, 1f, -1f, 0, 1148846080);
						Function.Call(Hash.PLAY_SYNCHRONIZED_ENTITY_ANIM, Drill, syncanim, "exit_ch_prop_vault_drill_01a", anim_dict, 1f, -1f, 0, 1148846080);
						Function.Call(Hash.PLAY_SYNCHRONIZED_ENTITY_ANIM, Box, syncanim, "exit_ch_prop_ch_sec_cabinet_01abc", anim_dict, 1f, -1f, 0, 1148846080);
						Function.Call(Hash.PLAY_SYNCHRONIZED_CAM_ANIM, DefaultAnimatedCamera, syncanim, "exit_cam", anim_dict, 1f, -1f, 0, 1148846080);
						Function.Call(Hash.SET_SYNCHRONIZED_SCENE_LOOPED, syncanim, false);
						IsDrilling = false;
						Index = 4;
					}
					if (IsDrilling)
					{
						Progress += 0.001f;
					}
					// For example, after about 700 drilling calls Progress passes 0.7. Sparks,
					// sound and Progress are then reset before the result clip starts.
					if (Progress > 0.7f)
					{
						if (Function.Call<bool>(Hash.DOES_PARTICLE_FX_LOOPED_EXIST, drillEffect))
						{
							Function.Call(Hash.STOP_PARTICLE_FX_LOOPED, drillEffect);
						}
						Function.Call(Hash.STOP_SOUND, drillSoundId);
						Function.Call(Hash.RELEASE_SOUND_ID, drillSoundId);
						Function.Call(Hash.RELEASE_NAMED_SCRIPT_AUDIO_BANK, "DLC_HEIST3/CASINO_HEIST_FINALE_GENERAL_01");
						Function.Call(Hash.REQUEST_SCRIPT_AUDIO_BANK, "DLC_HEIST3/CASINO_HEIST_FINALE_GENERAL_01", false, -1);
						IsDrilling = false;
						Progress = 0f;

						// Rolls 0 and 1 take the empty branch; any other value takes the money-bag
						// branch.
						rewardRoll = Function.Call<int>(Hash.GET_RANDOM_INT_IN_RANGE, 0, 3);
						if (rewardRoll == 0 || rewardRoll == 1)
						{
							syncanim = Function.Call<int>(Hash.CREATE_SYNCHRONIZED_SCENE, Box.Position.X, Box.Position.Y, Box.Position.Z, 0f, 0f, Box.Heading);
							// The cabinet gets its own scene so case 3 can freeze it independently
							// of the player scene.
							syncanim2 = Function.Call<int>(Hash.CREATE_SYNCHRONIZED_SCENE, Box.Position.X, Box.Position.Y, Box.Position.Z, 0f, 0f, Box.Heading);
							Function.Call(Hash.SET_SYNCHRONIZED_SCENE_RATE, syncanim2, 1f);
							Function.Call(Hash.TASK_SYNCHRONIZED_SCENE, Game.Player.Character, syncanim, anim_dict, "no_reward", 1f, -1f, 3341, 16, 1148846080, 0);
							Function.Call(Hash.PLAY_SYNCHRONIZED_ENTITY_ANIM, Bag, syncanim, "no_reward_p_m_bag_var22_arm_s", anim_dict, 1f, -1f, 0, 1148846080);
							Function.Call(Hash.PLAY_SYNCHRONIZED_ENTITY_ANIM, Drill, syncanim, "no_reward_ch_prop_vault_drill_01a", anim_dict, 1f, -1f, 0, 1148846080);
							Function.Call(Hash.PLAY_SYNCHRONIZED_ENTITY_ANIM, Box, syncanim2, "no_reward_ch_prop_ch_sec_cabinet_01abc", anim_dict, 1f, -1f, 0, 1148846080);
							Function.Call(Hash.PLAY_SYNCHRONIZED_CAM_ANIM, DefaultAnimatedCamera, syncanim, "no_reward_cam", anim_dict, 1f, -1f, 0, 1148846080);
							Function.Call(Hash.SET_SYNCHRONIZED_SCENE_LOOPED, syncanim, false);
							Index = 3;
						}
						else
						{
							// The money bag exists only on this branch. It rides the player scene
							// and is removed in case 3 after payout.
							Loot = World.CreateProp(EntityBase.RequestModel("ch_prop_ch_moneybag_01a"), Game.Player.Character.Position, false, false);
							syncanim = Function.Call<int>(Hash.CREATE_SYNCHRONIZED_SCENE, Box.Position.X, Box.Position.Y, Box.Position.Z, 0f, 0f, Box.Heading);
							Function.Call(Hash.SET_SYNCHRONIZED_SCENE_RATE, syncanim2, 1f);
							syncanim2 = Function.Call<int>(Hash.CREATE_SYNCHRONIZED_SCENE, Box.Position.X, Box.Position.Y, Box.Position.Z, 0f, 0f, Box.Heading);
							Function.Call(Hash.TASK_SYNCHRONIZED_SCENE, Game.Player.Character, syncanim, anim_dict, "reward", 1f, -1f, 3341, 16, 1148846080, 0);
							Function.Call(Hash.PLAY_SYNCHRONIZED_ENTITY_ANIM, Bag, syncanim, "reward_p_m_bag_var22_arm_s", anim_dict, 1f, -1f, 0, 1148846080);
							Function.Call(Hash.PLAY_SYNCHRONIZED_ENTITY_ANIM, Drill, syncanim, "reward_ch_prop_vault_drill_01a", anim_dict, 1f, -1f, 0, 1148846080);
							Function.Call(Hash.PLAY_SYNCHRONIZED_ENTITY_ANIM, Box, syncanim2, "reward_ch_prop_ch_sec_cabinet_01abc", anim_dict, 1f, -1f, 0, 1148846080);
							Function.Call(Hash.PLAY_SYNCHRONIZED_ENTITY_ANIM, Loot, syncanim, "reward_ch_prop_ch_moneybag_01a", anim_dict, 1f, -1f, 0, 1148846080);
							Function.Call(Hash.PLAY_SYNCHRONIZED_CAM_ANIM, DefaultAnimatedCamera, syncanim, "reward_cam", anim_dict, 1f, -1f, 0, 1148846080);
							Function.Call(Hash.SET_SYNCHRONIZED_SCENE_LOOPED, syncanim, false);
							IsReward = true;
							Index = 3;
						}
					}

					break;
				case 3:
					// Both scenes must finish, so the player clip and the cabinet clip have both
					// ended before the next box starts.
					if (Function.Call<float>(Hash.GET_SYNCHRONIZED_SCENE_PHASE, syncanim) > 0.999f && Function.Call<float>(Hash.GET_SYNCHRONIZED_SCENE_PHASE, syncanim2) > 0.999f)
					{
						Function.Call(Hash.SET_SYNCHRONIZED_SCENE_RATE, syncanim2, 0f);
						Function.Call(Hash.SET_SYNCHRONIZED_SCENE_PHASE, syncanim2, 0.999f);
						// For example, after the fourth box current_lockbox becomes 5, which leads
						// to case 4 instead of loading a lockbox_05 dictionary.
						current_lockbox++;
						anim_dict = "anim@scripted@cbr5@ig3_drill_box@pattern_01@lockbox_0" + current_lockbox + "@male@";
						if (IsReward)
						{
							// Each rewarding box adds a random amount from this range to Value.
							int take = Function.Call<int>(Hash.GET_RANDOM_INT_IN_RANGE, 200000, 800000);
							Value += take;
							IsReward = false;
							if (Loot != null)
							{
								Loot.Delete();
								Loot = null;
							}
						}
						if (current_lockbox > 4)
						{
							IsLooted = true;
							Index = 4;
						}
						else
						{
							// The next box's dictionary must be loaded before case 2 plays its
							// action or idle clips.
							anim_dict = "anim@scripted@cbr5@ig3_drill_box@pattern_01@lockbox_0" + current_lockbox + "@male@";
							Function.Call(Hash.REQUEST_ANIM_DICT, anim_dict);
							while (!Function.Call<bool>(Hash.HAS_ANIM_DICT_LOADED, anim_dict))
							{
								Script.Wait(0);
							}
							Index = 2;
						}
					}
					break;
				case 4:
					// Moves on either when the exit clip from Reload has finished, or when all
					// four boxes are done and no exit clip was played.
					if (Function.Call<float>(Hash.GET_SYNCHRONIZED_SCENE_PHASE, syncanim) > 0.999f || current_lockbox > 4)
					{
						HudHandler.DisplayRadar = true;
						HudHandler.DisplayHUD = true;
						if (Bag != null)
						{
							Bag.Delete();
							Bag.MarkAsNoLongerNeeded();
							Bag = null;
						}
						if (Drill != null)
						{
							Drill.Delete();
							Drill.MarkAsNoLongerNeeded();
							Drill = null;
						}
						if (Loot != null)
						{
							Loot.Delete();
							Loot.MarkAsNoLongerNeeded();
							Loot = null;
						}

						// Returns to the gameplay camera and clears the player's scene task before
						// the scripted camera is deleted.
						World.RenderingCamera = null;
						Game.Player.Character.Task.ClearAll();
						if (DefaultAnimatedCamera != null)
						{
							DefaultAnimatedCamera.Delete();
							DefaultAnimatedCamera = null;
						}
						// Back to waiting. With IsLooted set, the prompt in case 0 no longer
						// shows.
						Index = 0;
					}
					break;
			}
		}

		/// <summary>
		/// Unloads all four lockbox dictionaries, deletes the cabinet, bag and drill, and returns
		/// the counters to their starting values so Create can be called again.
		/// </summary>
		public void Delete()
		{
			if (Function.Call<bool>(Hash.DOES_ANIM_DICT_EXIST, "anim@scripted@cbr5@ig3_drill_box@pattern_01@lockbox_01@male@"))
			{
				Function.Call(Hash.REMOVE_ANIM_DICT, "anim@scripted@cbr5@ig3_drill_box@pattern_01@lockbox_01@male@");
			}

			if (Function.Call<bool>(Hash.DOES_ANIM_DICT_EXIST, "anim@scripted@cbr5@ig3_drill_box@pattern_01@lockbox_02@male@"))
			{
				Function.Call(Hash.REMOVE_ANIM_DICT, "anim@scripted@cbr5@ig3_drill_box@pattern_01@lockbox_02@male@");
			}

			if (Function.Call<bool>(Hash.DOES_ANIM_DICT_EXIST, "anim@scripted@cbr5@ig3_drill_box@pattern_01@lockbox_03@male@"))
			{
				Function.Call(Hash.REMOVE_ANIM_DICT, "anim@scripted@cbr5@ig3_drill_box@pattern_01@lockbox_03@male@");
			}

			if (Function.Call<bool>(Hash.DOES_ANIM_DICT_EXIST, "anim@scripted@cbr5@ig3_drill_box@pattern_01@lockbox_04@male@"))
			{
				Function.Call(Hash.REMOVE_ANIM_DICT, "anim@scripted@cbr5@ig3_drill_box@pattern_01@lockbox_04@male@");
			}

			if (Box != null)
			{
				Box.Delete();
				Box.MarkAsNoLongerNeeded();
				Box = null;
			}
			if (Bag != null)
			{
				Bag.Delete();
				Bag.MarkAsNoLongerNeeded();
				Bag = null;
			}
			if (Drill != null)
			{
				Drill.Delete();
				Drill.MarkAsNoLongerNeeded();
				Drill = null;
			}

			// With Box already null this only sets the stored heading, so a later Create spawns
			// the cabinet at the stored position with heading 0.
			Heading = 0f;
			IsDrilling = false;
			IsLooted = false;
			Progress = 0f;
			Multi = 0f;
			Value = 0;
			current_lockbox = 1;
			rewardRoll = 0;
			IsReward = false;

			Index = 0;
		}
	}
}
