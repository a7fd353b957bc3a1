namespace LanviTec.Core
{
    /// <summary>
    /// Values returned by GET_SCRIPT_TASK_STATUS; compare with the native's result cast to int.
    /// </summary>
    public enum TaskStatus
    {
        Performing = 1
    }
}
