/*
 * Holds shared settings for the whole app: session cookie, commission values, timeout and delay
 * values, a fixed frame rate, game codes and server endpoints.
 */
using Bramevex.Util;

namespace Bramevex
{
    static class Conf
    {
        static internal string cookie;
        static internal double commission;
        static internal double IAPPpari;
        static internal double IAPP = 20;

        static internal float deviseTimeOut = 5f;
        static internal float socketTimeOut = 3f;
        static internal float SocketDelay = 0.02f;

        static public int FPS { get { return 120; } }

        /// <summary>
        /// Constants, so Room.getGameNameById can use them as switch case labels.
        /// </summary>
        public static class GameName
        {
            internal const string GAME_JDP = "JEU000001";
            internal const string GAME_FTN = "JEU000002";
        }

        /// <summary>
        /// Worked out on every read from DataStore.mySelf, so it follows that field as soon as it
        /// is set or cleared.
        /// </summary>
        internal static bool isConnected { get { return DataStore.mySelf != null; } }
        internal const string REGISTRATION_URL = "https://www.portal.example/user/utilisateur.jsp";
        internal static string notif_root = "http://203.0.113.10:19090/";

        
        internal static string route = "https://m.api.example/";
        internal static string ws_route = "wss://m.api.example/web";
    }
}
