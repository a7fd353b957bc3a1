using LosSantosHeists.GlobalScripts;

namespace LosSantosHeists.Apartments
{
    /// <summary>
    /// The mission chosen on the planning board, and whether it opens with a cutscene.
    /// </summary>
    public class MissionSelectedArgs
    {
        public MissionBase Mission { get; }

        public bool BeginsWithCutscene { get; }

        public MissionSelectedArgs(MissionBase mission, bool beginsWithCutscene)
        {
            Mission = mission;
            BeginsWithCutscene = beginsWithCutscene;
        }
    }
}
