namespace Bramevex.Enums
{
    public enum GameType
    {
        JEU_DE_POINT,
        FARITANY
    }

    /// <summary>
    /// The lobby window's view: the guest before and after joining, the host with and without a
    /// guest.
    /// </summary>
    public enum LobbyState
    {
        GUEST_VISITING,
        GUEST_WAITING_START_GAME,
        HOST_CAN_START_GAME,
        HOST_WAITING_SOMEONE
    }

    /// <summary>
    /// The chat channels, in the order of the chat tabs.
    /// </summary>
    public enum ChatState
    {
        PUBLIC,
        FRIEND,
        ROOM
    }
}
