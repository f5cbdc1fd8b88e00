using Bramevex.Util;

namespace Bramevex.Interface
{
    public interface IRoom
    {
        void OnView();
    }

    public interface IGameConf
    {
        /// <summary>
        /// The setup's public properties, name to value, in declaration order.
        /// </summary>
        XDictionary<string, object> GetNamedParams();
    }
}
