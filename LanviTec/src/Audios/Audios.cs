/*
 * Static one-line wrappers that forward each call straight to a game native through Function.Call,
 * covering alarms, frontend sounds, audio scenes and mission or script audio banks. Nothing is
 * stored here, so callers keep their own sound IDs, scene names and bank names and must pass the
 * same value to the matching start, stop or release call.
 */
using GTA;
using GTA.Native;

namespace LanviTec.Audios
{
	public class Audios
	{
		public static void StartAlarm(string alarmName) => Function.Call(Hash.START_ALARM, alarmName);
		public static void StopAlarm(string alarmName) => Function.Call(Hash.STOP_ALARM, alarmName);
		public static void StopAllAlarms(string alarmName) => Function.Call(Hash.STOP_ALL_ALARMS);

		/// <summary>
		/// audioRef defaults to null and p3 to false, and both go to the native unchanged; soundId
		/// is usually a value taken from GetSoundID.
		/// </summary>
		public static void PlaySoundFrontend(int soundId, string audioName, string audioRef = null, bool p3 = false) => Function.Call(Hash.PLAY_SOUND_FRONTEND, soundId, audioName, audioRef, p3);
		public static bool HasSoundFinished(int soundId) => Function.Call<bool>(Hash.HAS_SOUND_FINISHED, soundId);
		public static void StopSound(int soundId) => Function.Call(Hash.STOP_SOUND, soundId);
		public static void ReleaseSoundID(int soundId) => Function.Call(Hash.RELEASE_SOUND_ID, soundId);
		/// <summary>
		/// Gets an ID from the game that callers then pass to PlaySoundFrontend, HasSoundFinished,
		/// StopSound and finally ReleaseSoundID.
		/// </summary>
		public static int GetSoundID()
		{
			return Function.Call<int>(Hash.GET_SOUND_ID);
		}
		public static bool IsAudioSceneActive(string audioScene) => Function.Call<bool>(Hash.IS_AUDIO_SCENE_ACTIVE, audioScene);
		public static void StartAudioScene(string audioScene) => Function.Call(Hash.START_AUDIO_SCENE, audioScene);
		public static void StopAudioScene(string audioScene) => Function.Call(Hash.STOP_AUDIO_SCENE, audioScene);

		/// <summary>
		/// The two trailing ints default to 0 and go to the native unchanged, as in the other bank
		/// methods below.
		/// </summary>
		public static void RequestMissionAudioBank(string audioBank, int value = 0, int value2 = 0) => Function.Call(Hash.REQUEST_MISSION_AUDIO_BANK, audioBank, value, value2);
		public static void ReleaseNamedMissionAudioBank(string audioBank, int value = 0, int value2 = 0) => Function.Call(Hash.RELEASE_NAMED_SCRIPT_AUDIO_BANK, audioBank, value, value2);
		public static void RequestScriptAudioBank(string audioBank, int value = 0, int value2 = 0) => Function.Call(Hash.REQUEST_SCRIPT_AUDIO_BANK, audioBank, value, value2);
		public static void ReleaseScriptAudioBank(string audioBank, int value = 0, int value2 = 0) => Function.Call(Hash.RELEASE_SCRIPT_AUDIO_BANK, audioBank, value, value2);
	}
}
