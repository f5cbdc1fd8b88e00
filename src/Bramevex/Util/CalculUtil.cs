/*
 * Integer round-up to a multiple, and a payout equal to the pot minus a percentage commission.
 */
namespace Bramevex.Util
{
    public class CalculUtil
    {
        /// <summary>
        /// Rounds x up to the next multiple of n, for example x=7 and n=5 gives 7+4=11, then
        /// 11-1=10. n must not be zero.
        /// </summary>
        public static int ceil_n(int x, int n)
        {
            x = x + (n - 1);
            return x - x % n;
        }

        public static double getWinAmount(double hisBet, double myBet, double conf_commission)
        {
            // For example bets of 50 and 50 with commission 5 give 100-5=95. The result is rounded
            // to two decimals by way of a string.
            return double.Parse((myBet + hisBet - conf_commission * (myBet + hisBet) / 100.0).ToString("F2"));
        }
    }
}
