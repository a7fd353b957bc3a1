namespace LosSantosHeists.Apartments
{
    /// <summary>
    /// Represents the method that will handle the MissionSelected event raised by the
    /// <see cref="HeistPlanningController"/> when a mission has been chosen.
    /// </summary>
    public delegate void MissionSelectedEventHandler(object sender, MissionSelectedArgs e);
}
