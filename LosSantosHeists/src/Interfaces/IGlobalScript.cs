namespace LosSantosHeists.Interfaces
{
    /// <summary>
    /// A script that <see cref="GlobalScripts.GlobalScriptController"/> runs every tick and tells
    /// when the host aborts the scripts.
    /// </summary>
    public interface IGlobalScript
    {
        void Run();

        void Aborted();
    }
}
