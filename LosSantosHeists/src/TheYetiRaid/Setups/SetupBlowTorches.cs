/*
 * Runs a prep mission as a state machine: each Update call ticks the enemy pool, then acts on
 * MissionIndex, which moves from 0 to 4. The player is briefed, travels to a site, searches it,
 * picks up a randomly placed torch prop and then escapes. Step 0 spawns the torch and seven armed
 * guards, starts music and a scripted conversation, and shows a shard. Steps 1 to 3 each create
 * their blip on one call, configure it and test distances on later calls, and delete it before
 * advancing. On escape the progress value is written to the save file and CleanUp releases every
 * blip, the prop and the pool.
 */
using System;
using System.Drawing;

using LanviTec.Core;
using LanviTec.GameWorld;
using LanviTec.Entity;
using LanviTec.Scaleforms;
using LosSantosHeists.GlobalScripts;

using GTA;
using GTA.Math;
using GTA.Native;
using GTA.UI;

namespace LosSantosHeists.TheYetiRaid.Setups
{
    /// <summary>
    /// MissionIndex, GlobalMissionSettings and ShowSubtitle are used here without being declared in
    /// this class, so they come from MissionBase; the base Update and CleanUp run before this
    /// class's own work.
    /// </summary>
    public class SetupBlowTorches : MissionBase
    {
        MidsizedShard MidsizedShard;
        /// <summary>
        /// Each blip field stays null until its step's first Update call creates it; the step tests
        /// for null so the blip is created only once.
        /// </summary>
        Blip GoToSiteBlip;
        Blip SearchAreaBlip;
        Blip BlowTorchBlip;
        /// <summary>
        /// Created in step 0, used as the distance target in steps 2 and 3, and deleted once the
        /// player collects it.
        /// </summary>
        Prop BlowTorch;

        /// <summary>
        /// The same seven guards are also added to _pool, which Update ticks on every call.
        /// </summary>
        EnemyPed[] _peds;
        EnemyPool _pool;

        /// <summary>
        /// Serves as the route target in step 1, the centre of the 80-unit search radius in step 2,
        /// and the reference point for the 400-unit escape distance in step 4.
        /// </summary>
        Vector3 sitePosition = new Vector3(75.146f, -339.937f, 66.222f);
        /// <summary>
        /// The spawn loop reads indices 0 to 6 and pairs each position with the goonHeadings entry
        /// at the same index.
        /// </summary>
        Vector3[] goonPositions = new Vector3[]
        {
            new Vector3(55.913f, -342.865f, 67.192f),
            new Vector3(74.023f, -326.898f, 67.183f),
            new Vector3(94.919f, -345.337f, 67.182f),
            new Vector3(84.106f, -339.756f, 67.192f),
            new Vector3(88.849f, -357.056f, 67.181f),
            new Vector3(70.725f, -352.404f, 67.182f),
            new Vector3(66.338f, -327.238f, 67.183f),
            new Vector3(68.22f, -331.511f, 67.193f),
        };

        float[] goonHeadings = new float[]
        {
            -20.157f,
            69.769f,
            160.051f,
            -18.008f,
            160.196f,
            171.746f,
            -101.553f,
        };

        /// <summary>
        /// One entry is picked at random in step 0, and that same index is used for
        /// blowTorchRotations, so both arrays must keep the same length and order.
        /// </summary>
        Vector3[] blowTorchPositions = new Vector3[]
        {
            new Vector3(98.065f, -337.384f, 67.2975f),
            new Vector3(89.0613f, -358.4899f, 67.2566f),
            new Vector3(84.19f, -342.361f, 67.13f), // Outside building
        };

        Vector3[] blowTorchRotations = new Vector3[]
        {
            new Vector3(-90, -149.1f, 0),
            new Vector3(-90, 86.4525f, 0),
            new Vector3(-90, -74.7675f, 0), // Outside building
        };

        /// <summary>
        /// Every release uses a null-conditional call, so CleanUp can run at any step, even before
        /// step 0 has created anything. Nulling the fields afterwards makes a second call do
        /// nothing.
        /// </summary>
        public override void CleanUp()
        {
            base.CleanUp();

            MidsizedShard?.Dispose();
            MidsizedShard = null;

            GoToSiteBlip?.Delete();
            GoToSiteBlip = null;
            SearchAreaBlip?.Delete();
            SearchAreaBlip = null;

            BlowTorchBlip?.Delete();
            BlowTorchBlip = null;
            BlowTorch?.Delete();
            BlowTorch?.MarkAsNoLongerNeeded();
            BlowTorch = null;

            _pool?.Clear();
            _pool = null;
            _peds = null;
        }

        public override void Update()
        {
            base.Update();

            // Runs before the switch, so the guards are managed in every step, including after the
            // torch is taken.
            _pool?.Update();

            switch (MissionIndex)
            {
                case 0: // Init Mission
                    GlobalMissionSettings = new Mission(0, "The Yeti Raid - Blow Torches", 1f, 1f);
                    GlobalMissionSettings?.TriggerMusicEvent("MP_MC_242_START_MUSIC_STA");
                    GlobalMissionSettings?.TriggerMusicEvent("MP_MC_242_SUSPENSE");

                    Xmas.XmasSnow.Setup();

                    // A single index chooses both the torch position and its rotation.
                    int index = Maths.GetRandomIntInRange(0, 3);
                    BlowTorch = World.CreateProp(EntityBase.RequestModel("m23_2_prop_m32_blowtorch_01a"), blowTorchPositions[index], blowTorchRotations[index], false, false);
                    // Freezing the prop keeps it at the chosen spot, so the distance checks in
                    // steps 2 and 3 measure against a fixed point.
                    BlowTorch.IsPositionFrozen = true;

                    _peds = new EnemyPed[7];
                    // Seven guards are spawned; each one immediately starts a patrol scenario in
                    // place.
                    for (int i = 0; i < 7; i++)
                    {
                        _peds[i] = new EnemyPed((PedHash)EntityBase.RequestModel("g_m_m_armgoon_01"), goonPositions[i], goonHeadings[i], 7, 7, 7, 0.7f, BlipSprite.Enemy, BlipColor.Red, true, WeaponHash.Pistol);
                        Function.Call(Hash.TASK_START_SCENARIO_IN_PLACE, _peds[i].Handle, "WORLD_HUMAN_GUARD_PATROL", 0, false);
                    }

                    _pool = new EnemyPool();
                    _pool.AddRange(_peds);

                    MidsizedShard = new MidsizedShard();
                    MidsizedShard?.ShardIn("PREP WORK: BLOW TORCHES", "Acquire a Blow Torch for the Raid.", 2, 0.5f, 1);
                    MidsizedShard = null;

                    // The conversation must be created, given its speaker and lines, and only then
                    // started; step 4 repeats the same sequence with different lines.
                    Function.Call(Hash.CREATE_NEW_SCRIPTED_CONVERSATION);
                    Function.Call(Hash.ADD_PED_TO_CONVERSATION, 0, Game.Player.Character, "lsh24josh");
                    Function.Call(Hash.ADD_LINE_TO_CONVERSATION, 0, "yrbt_aaaa", "lsh24josh", 0, 0, false, 0, 0, 0, 0, true, 0, true);
                    Function.Call(Hash.ADD_LINE_TO_CONVERSATION, 0, "yrbt_aaab", "lsh24josh", 0, 0, false, 0, 0, 0, 0, true, 0, true);
                    Function.Call(Hash.ADD_LINE_TO_CONVERSATION, 0, "yrbt_aaaf", "lsh24josh", 0, 0, false, 0, 0, 0, 0, true, 0, true);
                    Function.Call(Hash.START_SCRIPT_CONVERSATION, 0, 0);

                    MissionIndex = 1;
                    break;

                case 1: // Go to site

                    // On the first call the blip is only created; its sprite, colour and route are
                    // set from the next call onward.
                    if (GoToSiteBlip == null) { GoToSiteBlip = World.CreateBlip(sitePosition); }
                    else
                    {
                        GoToSiteBlip.Sprite = BlipSprite.Standard;
                        GoToSiteBlip.Color = BlipColor.Yellow;

                        // The GPS route is shown only while the player is in a vehicle, and the
                        // property is changed only when it differs from the wanted state.
                        if (Game.Player.Character.IsInVehicle() && !GoToSiteBlip.ShowRoute) { GoToSiteBlip.ShowRoute = true; }
                        else if (!Game.Player.Character.IsInVehicle() && GoToSiteBlip.ShowRoute) { GoToSiteBlip.ShowRoute = false; }

                        ShowSubtitle("Go to the ~y~construction site.", 2500);

                        // Coming within 100 units of the site removes the route blip and moves on
                        // to the search step.
                        if (Game.Player.Character.Position.DistanceTo(sitePosition) < 100)
                        {
                            GoToSiteBlip?.Delete();
                            GoToSiteBlip = null;

                            MissionIndex = 2;
                        }
                    }

                    break;

                case 2: // Search area

                    // The radius blip covers 80 units around the site; an alpha of 155 makes it
                    // partly transparent.
                    if (SearchAreaBlip == null) { SearchAreaBlip = World.CreateBlip(sitePosition, 80); }
                    else
                    {
                        SearchAreaBlip.Color = BlipColor.Yellow;
                        SearchAreaBlip.Alpha = 155;

                        ShowSubtitle("Search the ~y~area ~w~for the blow torch.", 2500);

                        // The search ends when the player is within 10 units of the torch,
                        // wherever the random pick placed it.
                        if (Game.Player.Character.Position.DistanceTo(BlowTorch.Position) < 10)
                        {
                            SearchAreaBlip?.Delete();
                            SearchAreaBlip = null;

                            Notification.Show("You found the blow torch.");

                            MissionIndex = 3;
                        }
                    }

                    break;

                case 3: // Collect blow torch

                    // The torch blip is attached to the prop itself, not to a fixed position.
                    if (BlowTorchBlip == null) { BlowTorchBlip = BlowTorch.AddBlip(); }
                    else
                    {
                        BlowTorchBlip.Sprite = BlipSprite.Standard;
                        BlowTorchBlip.Color = BlipColor.Green;
                        BlowTorchBlip.Name = "Blow Torch";

                        ShowSubtitle("Collect the ~g~blow torch.", 2500);

                        // The interaction point sits 0.5 units to the prop's left and 1 unit
                        // behind it, in the prop's own frame; the player must be within 2.5 units
                        // of that point.
                        if (Game.Player.Character.Position.DistanceTo(BlowTorch.GetOffsetPosition(new Vector3(-0.5f, -1, 0))) < 2.5)
                        {
                            // The help text lasts only one frame, so it is shown again on every
                            // call while the player is in range.
                            Screen.ShowHelpTextThisFrame("Press ~INPUT_CONTEXT~ to collect the Blow Torch.");
                            if (Game.IsControlJustPressed(Control.Context))
                            {
                                BlowTorchBlip?.Delete();
                                BlowTorchBlip = null;

                                // The player is switched to unarmed before the grab animation
                                // starts.
                                Game.Player.Character.Weapons.Select(WeaponHash.Unarmed);

                                Streamings.TaskPlayAnim(Game.Player.Character, "anim@scripted@player@freemode@tun_prep_grab_midd_ig3@heeled@", "tun_prep_grab_midd_ig3", 1f, -1, -1, AnimationFlags.None, 0.275f, true, true, false);
                                Streamings.ForcePedAIAndAnimUpdate(Game.Player.Character);

                                BlowTorch?.Delete();
                                BlowTorch?.MarkAsNoLongerNeeded();
                                BlowTorch = null;

                                Notification.Show("You collected the blow torch.");

                                // Collecting the torch sets the wanted level to 3, capped at 5,
                                // which step 4 then waits to see cleared.
                                Mission.MaxWantedLevel = 5;
                                Mission.WantedLevel = 3;

                                GlobalMissionSettings?.TriggerMusicEvent("MP_MC_242_ACTION");

                                MissionIndex = 4;
                            }
                        }
                    }
                    break;

                case 4: // Wait for exit area

                    // Success needs both a zero wanted level and distance; while wanted, only the
                    // "Lose the cops" subtitle appears.
                    if (Mission.WantedLevel == 0)
                    {
                        // Success
                        if (Game.Player.Character.Position.DistanceTo(sitePosition) > 400)
                        {
                            Function.Call(Hash.CREATE_NEW_SCRIPTED_CONVERSATION);
                            Function.Call(Hash.ADD_PED_TO_CONVERSATION, 0, Game.Player.Character, "lsh24josh");
                            Function.Call(Hash.ADD_LINE_TO_CONVERSATION, 0, "yrbt_aaad", "lsh24josh", 0, 0, false, 0, 0, 0, 0, true, 0, true);
                            Function.Call(Hash.ADD_LINE_TO_CONVERSATION, 0, "yrbt_aaae", "lsh24josh", 0, 0, false, 0, 0, 0, 0, true, 0, true);
                            Function.Call(Hash.START_SCRIPT_CONVERSATION, 0, 0);
                            MidsizedShard = new MidsizedShard();
                            MidsizedShard?.ShardIn("PREP WORK COMPLETE", "You acquired a Blow Torch for the Raid.", 2, 0.5f, 1);
                            MidsizedShard = null;

                            // Progress 1 is stored under the TheGoochEnterprises section of the
                            // save file and mirrored in GlobalStats.
                            ScriptSettings sData = ScriptSettings.Load(GlobalStats.SaveDataPath);
                            sData.SetValue<int>("TheGoochEnterprises", "Progress", 1);
                            sData.Save();
                            GlobalStats.GoochEnterprisesProgress = 1;

                            // CleanUp runs only on success; MissionIndex itself is left at 4 by
                            // this class.
                            CleanUp();
                        }
                        else if (Game.Player.Character.Position.DistanceTo(sitePosition) < 400)
                        {
                            ShowSubtitle("Leave the area.", 2500);
                        }
                    }
                    else
                    {
                        ShowSubtitle("Lose the cops.", 2500);
                    }

                    break;
            }
        }
    }
}
