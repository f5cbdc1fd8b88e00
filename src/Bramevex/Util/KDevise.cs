/*
 * Holds the currency codes for the ariary, the US dollar and the euro as internal static strings
 * on an abstract class with a protected constructor.
 */
namespace Bramevex.Util
{
    public abstract class KDevise
    {
        protected KDevise ()
        {
        }
		
		internal static string DEVISE_ARIARY = "MON000001";
		internal static string DEVISE_USD = "MON000002";
		internal static string DEVISE_EURO = "MON000003";
    }
}
