/// <summary>
/// The grid of the game's own UI framework: NGUI's UIGrid under the framework's name.
/// </summary>
public class ZeusUIGrid : UIGrid
{
}
