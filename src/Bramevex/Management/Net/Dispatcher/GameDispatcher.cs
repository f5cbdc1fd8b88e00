namespace Bramevex.Management.Net.Dispatcher
{
    /// <summary>
    /// The game scene's dispatcher, added by GameManager.Start.
    /// </summary>
    public class GameDispatcher : Dispatcher
    {
    }
}
