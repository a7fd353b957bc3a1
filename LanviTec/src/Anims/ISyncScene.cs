namespace LanviTec.Anims
{
    /// <summary>
    /// Marks the props the player works on through a synchronized scene (<see cref="SubDoor"/>,
    /// <see cref="ValveTurn"/>).
    /// </summary>
    public interface ISyncScene
    {
    }
}
