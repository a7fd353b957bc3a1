using GTA;
using GTA.Native;
using System.Collections.Generic;
using System.Linq;

namespace LanviTec.Dialogue
{
    /// <summary>
    /// Plays one scripted conversation at a time through the game's conversation natives, and
    /// reports through _convStatus when it has ended.
    /// </summary>
    public static class DialogueController
    {
        /// <summary>
        /// The additional-text slot the game keeps mission dialogue in.
        /// </summary>
        private const int DialogueTextSlot = 2;

        private static eConvStatus convStatus = eConvStatus.Free;

        /// <summary>
        /// Free until the first RunDialogue, Active while its conversation is ongoing, and Ended
        /// from the first read after the game reports it no longer ongoing (finished, stopped, or
        /// never started because the root had no lines).
        /// </summary>
        public static eConvStatus _convStatus
        {
            get
            {
                if (convStatus == eConvStatus.Active && !Function.Call<bool>(Hash.IS_SCRIPTED_CONVERSATION_ONGOING))
                {
                    convStatus = eConvStatus.Ended;
                }
                return convStatus;
            }
        }

        /// <summary>
        /// Plays the conversation <paramref name="root"/> from the dialogue text block
        /// <paramref name="block"/>. Its lines are the labels root_1, root_2 … that exist in the
        /// block, each with the audio file the game gives for it, spoken by the first speaker in
        /// <paramref name="speakers"/> (speaker index → voice name). A speaker with a ped handle in
        /// <paramref name="speakerPeds"/> speaks from that ped; one without is heard as over a
        /// headset. The four flags go to START_SCRIPT_CONVERSATION. Waits up to 5 s of game time
        /// for the block to load, so it must run on a script thread.
        /// </summary>
        public static void RunDialogue(string block, Dictionary<int, string> speakers, string root, Dictionary<int, int> speakerPeds = null, bool displaySubtitles = false, bool addToBriefScreen = false, bool cloneConversation = false, bool interruptible = false)
        {
            Function.Call(Hash.REQUEST_ADDITIONAL_TEXT, block, DialogueTextSlot);
            int timeout = Game.GameTime + 5000;
            while (!Function.Call<bool>(Hash.HAS_THIS_ADDITIONAL_TEXT_LOADED, block, DialogueTextSlot) && Game.GameTime < timeout)
            {
                Script.Wait(0);
            }

            Function.Call(Hash.CREATE_NEW_SCRIPTED_CONVERSATION);
            foreach (KeyValuePair<int, string> speaker in speakers)
            {
                int ped = 0;
                speakerPeds?.TryGetValue(speaker.Key, out ped);
                Function.Call(Hash.ADD_PED_TO_CONVERSATION, speaker.Key, ped, speaker.Value);
            }

            int speakerIndex = speakers.Keys.First();
            int speakerPed = 0;
            speakerPeds?.TryGetValue(speakerIndex, out speakerPed);

            for (int line = 1; Function.Call<bool>(Hash.DOES_TEXT_LABEL_EXIST, root + "_" + line); line++)
            {
                string label = root + "_" + line;
                string audioFile = Function.Call<string>(Hash.GET_FILENAME_FOR_AUDIO_CONVERSATION, label);
                Function.Call(Hash.ADD_LINE_TO_CONVERSATION, speakerIndex, audioFile, label, 1, 1, 1, 1, 1, 0, 0, speakerPed == 0, 1, 1);
            }

            Function.Call(Hash.START_SCRIPT_CONVERSATION, displaySubtitles, addToBriefScreen, cloneConversation, interruptible);
            convStatus = eConvStatus.Active;
        }
    }
}
