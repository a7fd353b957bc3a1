/*
 * Wraps the game's streaming and animation natives: it loads texture dictionaries, particle-effect
 * assets and animation dictionaries on demand, starts effects and animations once their assets are
 * resident, and exposes synchronized-scene and entity-update calls. Loading works by polling: a
 * loader issues a request, then checks the loaded flag once per frame through Script.Wait(0) or
 * Script.Yield, so these methods block the script thread that calls them. Texture and
 * animation-dictionary loads have deadlines measured against Game.GameTime and throw an Exception
 * when the deadline passes; the particle and offset loaders poll without one. Some helpers release
 * what they loaded themselves, and others leave that to the caller's Remove calls.
 */
using GTA;
using GTA.Math;
using GTA.Native;
using System;
using System.Threading.Tasks;

namespace LanviTec.Core
{
    public class Streamings
    {
        public static void SetIslandEnabled(string name, bool toggle)
        {
            Function.Call(Hash.SET_ISLAND_ENABLED, name, toggle);
        }

        /// <summary>
        /// waterType goes straight to LOAD_GLOBAL_WATER_FILE; GetGlobalWaterFile below returns
        /// whatever value the game reports back.
        /// </summary>
        public static void LoadGlobalWaterFile(int waterType)
        {
            Function.Call(Hash.LOAD_GLOBAL_WATER_FILE, waterType);
        }

        public static int GetGlobalWaterFile()
        {
            return Function.Call<int>(Hash.GET_GLOBAL_WATER_FILE);
        }

        /// <summary>
        /// Waits by polling with Script.Wait(0), so it must run on a script thread. A time-out
        /// throws to the caller.
        /// </summary>
        public static void RequestStreamedTextureDict(string textureDict, int timeout = 120000)
        {
            // Deadline in game milliseconds, e.g. with GameTime 10000 and the default 120000 the
            // loop throws at the first poll after GameTime passes 130000.
            int timer = Game.GameTime + timeout;
            Function.Call(Hash.REQUEST_STREAMED_TEXTURE_DICT, textureDict);
            // The loaded check runs before any wait, so a dictionary that is already resident
            // returns without yielding a frame.
            while (!Function.Call<bool>(Hash.HAS_STREAMED_TEXTURE_DICT_LOADED, textureDict))
            {
                if (Game.GameTime > timer)
                {
                    throw new Exception("ERROR: Timed out while requesting streamed texture dict: " + textureDict + ".");
                }
                Script.Wait(0);
            }
        }

        public static void RemoveStreamedTextureDict(string TextureDict)
        {
            // For a name that does not report loaded, the method returns without marking anything
            // as no longer needed.
            if (!Function.Call<bool>(Hash.HAS_STREAMED_TEXTURE_DICT_LOADED, TextureDict))
            {
                return;
            }
            Function.Call(Hash.SET_STREAMED_TEXTURE_DICT_AS_NO_LONGER_NEEDED, TextureDict);
        }

        /// <summary>
        /// The body contains no await, so all of it, including the Script.Wait polling, runs
        /// synchronously on the calling thread before the completed Task is returned; it must be
        /// called from a script thread.
        /// </summary>
        public static async Task<int> StartParticleFXLoopedAtCoord(string fxName, string effectName, Vector3 position, Vector3 rotation, float scale)
        {
            // There is no deadline here: if fxName never loads, this loop keeps the script thread
            // waiting frame after frame.
            while (!Function.Call<bool>(Hash.HAS_NAMED_PTFX_ASSET_LOADED, fxName))
            {
                Function.Call(Hash.REQUEST_NAMED_PTFX_ASSET, fxName);
                Script.Wait(0);
            }
            Function.Call(Hash.REQUEST_NAMED_PTFX_ASSET, fxName);
            if (Function.Call<bool>(Hash.HAS_NAMED_PTFX_ASSET_LOADED, fxName))
            {
                Function.Call(Hash.REQUEST_NAMED_PTFX_ASSET, fxName);
                Function.Call(Hash.USE_PARTICLE_FX_ASSET, fxName);
                Function.Call(Hash.USE_PARTICLE_FX_ASSET, fxName);
                // The returned int is the only reference the caller gets to the started looped
                // effect.
                return Function.Call<int>(Hash.START_PARTICLE_FX_LOOPED_AT_COORD, effectName, position.X, position.Y, position.Z, rotation.X, rotation.Y, rotation.Z, scale, 0, 0, 0);
            }
            // Reached only when the asset does not report loaded on the check right after the
            // polling loop; the caller then gets -1 instead of a handle.
            return -1;
        }

        public static void RemovePTFXAsset()
        {
            Function.Call(Hash.REMOVE_PTFX_ASSET);
        }

        public static void RemoveNamedPTFXAsset(string fxName)
        {
            Function.Call(Hash.REMOVE_NAMED_PTFX_ASSET, fxName);
        }

        public static void HasNamedPTFXAssetLoaded(string fxName)
        {
            Function.Call<bool>(Hash.HAS_NAMED_PTFX_ASSET_LOADED, fxName);
        }

        /// <summary>
        /// Uses the same loading sequence as the looped coordinate version but starts a one-shot
        /// effect at position, returning the int read from the native unchanged.
        /// </summary>
        public static async Task<int> StartParticleFXNonLoopedAtCoord(string fxName, string effectName, Vector3 position, Vector3 rotation, float scale)
        {
            while (!Function.Call<bool>(Hash.HAS_NAMED_PTFX_ASSET_LOADED, fxName))
            {
                Function.Call(Hash.REQUEST_NAMED_PTFX_ASSET, fxName);
                Script.Wait(0);
            }
            Function.Call(Hash.REQUEST_NAMED_PTFX_ASSET, fxName);
            if (Function.Call<bool>(Hash.HAS_NAMED_PTFX_ASSET_LOADED, fxName))
            {
                Function.Call(Hash.REQUEST_NAMED_PTFX_ASSET, fxName);
                Function.Call(Hash.USE_PARTICLE_FX_ASSET, fxName);
                Function.Call(Hash.USE_PARTICLE_FX_ASSET, fxName);
                return Function.Call<int>(Hash.START_PARTICLE_FX_NON_LOOPED_AT_COORD, effectName, position.X, position.Y, position.Z, rotation.X, rotation.Y, rotation.Z, scale, 0, 0, 0);
            }
            return -1;
        }

        /// <summary>
        /// The three LoopedOnEntityBone overloads differ only in whether a Ped, Prop or Vehicle is
        /// sent as the entity argument.
        /// </summary>
        public static async Task<int> StartParticleFXLoopedOnEntityBone(string fxName, string effectName, Ped ped, int bone, Vector3 offset, Vector3 rotation, float scale)
        {
            while (!Function.Call<bool>(Hash.HAS_NAMED_PTFX_ASSET_LOADED, fxName))
            {
                Function.Call(Hash.REQUEST_NAMED_PTFX_ASSET, fxName);
                Script.Wait(0);
            }
            Function.Call(Hash.REQUEST_NAMED_PTFX_ASSET, fxName);
            if (Function.Call<bool>(Hash.HAS_NAMED_PTFX_ASSET_LOADED, fxName))
            {
                Function.Call(Hash.REQUEST_NAMED_PTFX_ASSET, fxName);
                Function.Call(Hash.USE_PARTICLE_FX_ASSET, fxName);
                Function.Call(Hash.USE_PARTICLE_FX_ASSET, fxName);
                // bone is sent after the rotation values, so reordering these arguments changes
                // which value the native reads as the bone.
                return Function.Call<int>(Hash.START_PARTICLE_FX_LOOPED_ON_ENTITY_BONE, effectName, ped, offset.X, offset.Y, offset.Z, rotation.X, rotation.Y, rotation.Z, bone, scale, 0, 0, 0);
            }
            return -1;
        }

        public static async Task<int> StartParticleFXLoopedOnEntityBone(string fxName, string effectName, Prop prop, int bone, Vector3 offset, Vector3 rotation, float scale)
        {
            while (!Function.Call<bool>(Hash.HAS_NAMED_PTFX_ASSET_LOADED, fxName))
            {
                Function.Call(Hash.REQUEST_NAMED_PTFX_ASSET, fxName);
                Script.Wait(0);
            }
            Function.Call(Hash.REQUEST_NAMED_PTFX_ASSET, fxName);
            if (Function.Call<bool>(Hash.HAS_NAMED_PTFX_ASSET_LOADED, fxName))
            {
                Function.Call(Hash.REQUEST_NAMED_PTFX_ASSET, fxName);
                Function.Call(Hash.USE_PARTICLE_FX_ASSET, fxName);
                Function.Call(Hash.USE_PARTICLE_FX_ASSET, fxName);
                return Function.Call<int>(Hash.START_PARTICLE_FX_LOOPED_ON_ENTITY_BONE, effectName, prop, offset.X, offset.Y, offset.Z, rotation.X, rotation.Y, rotation.Z, bone, scale, 0, 0, 0);
            }
            return -1;
        }

        public static async Task<int> StartParticleFXLoopedOnEntityBone(string fxName, string effectName, Vehicle vehicle, int bone, Vector3 offset, Vector3 rotation, float scale)
        {
            while (!Function.Call<bool>(Hash.HAS_NAMED_PTFX_ASSET_LOADED, fxName))
            {
                Function.Call(Hash.REQUEST_NAMED_PTFX_ASSET, fxName);
                Script.Wait(0);
            }
            Function.Call(Hash.REQUEST_NAMED_PTFX_ASSET, fxName);
            if (Function.Call<bool>(Hash.HAS_NAMED_PTFX_ASSET_LOADED, fxName))
            {
                Function.Call(Hash.REQUEST_NAMED_PTFX_ASSET, fxName);
                Function.Call(Hash.USE_PARTICLE_FX_ASSET, fxName);
                Function.Call(Hash.USE_PARTICLE_FX_ASSET, fxName);
                return Function.Call<int>(Hash.START_PARTICLE_FX_LOOPED_ON_ENTITY_BONE, effectName, vehicle, offset.X, offset.Y, offset.Z, rotation.X, rotation.Y, rotation.Z, bone, scale, 0, 0, 0);
            }
            return -1;
        }

        /// <summary>
        /// Same load sequence and argument order as the looped bone overloads, but starts a
        /// one-shot effect on the ped's bone.
        /// </summary>
        public static async Task<int> StartParticleFXNonLoopedOnEntityBone(string fxName, string effectName, Ped ped, int bone, Vector3 offset, Vector3 rotation, float scale)
        {
            while (!Function.Call<bool>(Hash.HAS_NAMED_PTFX_ASSET_LOADED, fxName))
            {
                Function.Call(Hash.REQUEST_NAMED_PTFX_ASSET, fxName);
                Script.Wait(0);
            }
            Function.Call(Hash.REQUEST_NAMED_PTFX_ASSET, fxName);
            if (Function.Call<bool>(Hash.HAS_NAMED_PTFX_ASSET_LOADED, fxName))
            {
                Function.Call(Hash.REQUEST_NAMED_PTFX_ASSET, fxName);
                Function.Call(Hash.USE_PARTICLE_FX_ASSET, fxName);
                Function.Call(Hash.USE_PARTICLE_FX_ASSET, fxName);
                return Function.Call<int>(Hash.START_PARTICLE_FX_NON_LOOPED_ON_ENTITY_BONE, effectName, ped, offset.X, offset.Y, offset.Z, rotation.X, rotation.Y, rotation.Z, bone, scale, 0, 0, 0);
            }
            return -1;
        }


        /// <summary>
        /// Unlike its sibling overloads this one is not async and returns the int directly, so
        /// callers use the value without awaiting a Task.
        /// </summary>
        public static int StartParticleFXNonLoopedOnEntityBone(string fxName, string effectName, Prop prop, int bone, Vector3 offset, Vector3 rotation, float scale)
        {
            while (!Function.Call<bool>(Hash.HAS_NAMED_PTFX_ASSET_LOADED, fxName))
            {
                Function.Call(Hash.REQUEST_NAMED_PTFX_ASSET, fxName);
                Script.Wait(0);
            }
            Function.Call(Hash.REQUEST_NAMED_PTFX_ASSET, fxName);
            if (Function.Call<bool>(Hash.HAS_NAMED_PTFX_ASSET_LOADED, fxName))
            {
                Function.Call(Hash.REQUEST_NAMED_PTFX_ASSET, fxName);
                Function.Call(Hash.USE_PARTICLE_FX_ASSET, fxName);
                Function.Call(Hash.USE_PARTICLE_FX_ASSET, fxName);
                return Function.Call<int>(Hash.START_PARTICLE_FX_NON_LOOPED_ON_ENTITY_BONE, effectName, prop, offset.X, offset.Y, offset.Z, rotation.X, rotation.Y, rotation.Z, bone, scale, 0, 0, 0);
            }
            else
            {
                return -1;
            }
        }
      

        /// <summary>
        /// Requests animDict once and then polls each frame with no deadline; the offset comes from
        /// animName at the given phase, 0 by default, relative to position and rotation.
        /// </summary>
        public static async Task<Vector3> GetAnimIntialOffsetPosition(string animDict, string animName, Vector3 position, Vector3 rotation, float phase = 0f)
        {
            Function.Call(Hash.REQUEST_ANIM_DICT, animDict);
            while (!Function.Call<bool>(Hash.HAS_ANIM_DICT_LOADED, animDict))
            {
                Script.Wait(0);
            }
            Vector3 returnValue = Function.Call<Vector3>(Hash.GET_ANIM_INITIAL_OFFSET_POSITION, animDict, animName, position.X, position.Y, position.Z, rotation.X, rotation.Y, rotation.Z, phase, 2);
            // The dictionary is removed right after the query, so a caller that then plays this
            // animation has to load it again, for example through RequestAnimDict.
            Function.Call(Hash.REMOVE_ANIM_DICT, animDict);
            return returnValue;
        }

        /// <summary>
        /// Follows the same load, query and release sequence as GetAnimIntialOffsetPosition but
        /// returns the rotation.
        /// </summary>
        public static async Task<Vector3> GetAnimIntialOffsetRotation(string animDict, string animName, Vector3 position, Vector3 rotation, float phase = 0f)
        {
            Function.Call(Hash.REQUEST_ANIM_DICT, animDict);
            while (!Function.Call<bool>(Hash.HAS_ANIM_DICT_LOADED, animDict))
            {
                Script.Wait(0);
            }
            Vector3 returnValue = Function.Call<Vector3>(Hash.GET_ANIM_INITIAL_OFFSET_ROTATION, animDict, animName, position.X, position.Y, position.Z, rotation.X, rotation.Y, rotation.Z, phase, 2);
            Function.Call(Hash.REMOVE_ANIM_DICT, animDict);
            return returnValue;
        }

        /// <summary>
        /// Throws for a null or empty dictionary before touching the ped; a dictionary that isn't
        /// loaded is loaded with a 5000 ms deadline, and a timeout from RequestAnimDict propagates
        /// before any task is issued.
        /// </summary>
        public static void TaskPlayAnim(Ped ped, string animDict, string animName, float blendInSpeed, float blendOutSpeed, int duration, AnimationFlags animationFlags, float playbackRate, bool lockX, bool lockY, bool lockZ)
        {
            if (!string.IsNullOrEmpty(animDict))
            {
                if (!HasAnimDictLoaded(animDict))
                {
                    RequestAnimDict(animDict, 5000);
                }
                // The enum is cast to its integer value because the flags go to the native as a
                // plain int.
                Function.Call(Hash.TASK_PLAY_ANIM, ped, animDict, animName, blendInSpeed, blendOutSpeed, duration, (int)animationFlags, playbackRate, lockX, lockY, lockZ);
                // Marks the dictionary as no longer needed right after the task is issued; the
                // int-flags overload below does not do this.
                RemoveAnimDict(animDict);
                return;
            }
            else
            {
                throw new Exception("ERROR: Animation Dict is null or empty.");
            }
        }

        /// <summary>
        /// Performs the same checks and loading as the AnimationFlags overload, but the dictionary
        /// stays loaded afterwards, so releasing it through RemoveAnimDict is up to the caller.
        /// </summary>
        public static void TaskPlayAnim(Ped ped, string animDict, string animName, float blendInSpeed, float blendOutSpeed, int duration, int animationFlags, float playbackRate, bool lockX, bool lockY, bool lockZ)
        {
            if (!string.IsNullOrEmpty(animDict))
            {
                if (!HasAnimDictLoaded(animDict))
                {
                    RequestAnimDict(animDict, 5000);
                }
                Function.Call(Hash.TASK_PLAY_ANIM, ped, animDict, animName, blendInSpeed, blendOutSpeed, duration, animationFlags, playbackRate, lockX, lockY, lockZ);
                return;
            }
            else
            {
                throw new Exception("ERROR: Animation Dict is null or empty.");
            }
        }
        
        public static float GetAnimDuration(string animDict, string animName)
        {
            return Function.Call<float>(Hash.GET_ANIM_DURATION, animDict, animName);
        }

        public static float GetSyncScenePhase(int sceneID)
        {
            return Function.Call<float>(Hash.GET_SYNCHRONIZED_SCENE_PHASE, sceneID);
        }

        public static float GetSyncSceneRate(int sceneID)
        {
            return Function.Call<float>(Hash.GET_SYNCHRONIZED_SCENE_RATE, sceneID);
        }

        public static void SetSyncScenePhase(int sceneID, float phase)
        {
            Function.Call(Hash.SET_SYNCHRONIZED_SCENE_PHASE, sceneID, phase);
        }

        /// <summary>
        /// The value in the parameter named phase is sent as the scene's rate.
        /// </summary>
        public static void SetSyncSceneRate(int sceneID, float phase)
        {
            Function.Call(Hash.SET_SYNCHRONIZED_SCENE_RATE, sceneID, phase);
        }

        /// <summary>
        /// Always passes true, so this method can turn looping on but not off;
        /// SetSyncSceneHoldLastFrame below works the same way.
        /// </summary>
        public static void SetSyncSceneLooped(int sceneID)
        {
            Function.Call(Hash.SET_SYNCHRONIZED_SCENE_LOOPED, sceneID, true);
        }

        public static void SetSyncSceneHoldLastFrame(int sceneID)
        {
            Function.Call(Hash.SET_SYNCHRONIZED_SCENE_HOLD_LAST_FRAME, sceneID, true);
        }

        public static bool HasAnimDictLoaded(string animDict)
        {
            return Function.Call<bool>(Hash.HAS_ANIM_DICT_LOADED, animDict);
        }

        public static bool DoesAnimDictExist(string animDict) => Function.Call<bool>(Hash.DOES_ANIM_DICT_EXIST, animDict);

        /// <summary>
        /// Throws for null or empty names; otherwise it re-sends REQUEST_ANIM_DICT each frame until
        /// the dictionary loads or Game.GameTime passes the start time plus timeout, e.g. a start
        /// of 2000 with 5000 gives a deadline of 7000.
        /// </summary>
        public static void RequestAnimDict(string animDict, int timeout = 5000)
        {
            if (string.IsNullOrEmpty(animDict))
            {
                throw new Exception("ERROR: Animation Dict is null or empty.");
            }
            int deadline = Game.GameTime + timeout;
            while (!Function.Call<bool>(Hash.HAS_ANIM_DICT_LOADED, animDict))
            {
                if (Game.GameTime > deadline)
                {
                    throw new Exception("ERROR: Timed out while loading the Animation Dict: " + animDict + ".");
                }
                Function.Call(Hash.REQUEST_ANIM_DICT, animDict);
                // Hands control back to the game between polls so that streaming can progress
                // while this loop waits.
                Script.Yield();
            }
        }

        /// <summary>
        /// Removes only when the dictionary reports loaded, so calling this twice, or on a name
        /// that isn't loaded, does nothing.
        /// </summary>
        public static void RemoveAnimDict(string animDict)
        {
            if (HasAnimDictLoaded(animDict))
            {
                Function.Call(Hash.REMOVE_ANIM_DICT, animDict);
            }
        }

        public static void ForcePedAIAndAnimUpdate(Ped ped)
        {
            Function.Call(Hash.FORCE_PED_AI_AND_ANIMATION_UPDATE, ped);
        }

        /// <summary>
        /// The Prop and Vehicle overloads send the same request through the entity version of the
        /// native, while peds use the ped-specific one above.
        /// </summary>
        public static void ForceEntityAIAndAnimUpdate(Prop prop)
        {
            Function.Call(Hash.FORCE_ENTITY_AI_AND_ANIMATION_UPDATE, prop);
        }

        public static void ForceEntityAIAndAnimUpdate(Vehicle vehicle)
        {
            Function.Call(Hash.FORCE_ENTITY_AI_AND_ANIMATION_UPDATE, vehicle);
        }

        public static void TakeOwnershipOfSynchronizedScene(int sceneID) => Function.Call(Hash.TAKE_OWNERSHIP_OF_SYNCHRONIZED_SCENE, sceneID);

        /// <summary>
        /// Forwards unchanged to TakeOwnershipOfSynchronizedScene; the Obsolete attribute points
        /// callers to that method.
        /// </summary>
        [Obsolete("Use the TakeOwnershipOfSynchronizedScene instead.")]
        public static void _DisposeSynchronizedScene(int sceneID) => TakeOwnershipOfSynchronizedScene(sceneID);
    }
}
