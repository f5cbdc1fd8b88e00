/*
 * A serializable currency record that carries only its id.
 */
using System;

namespace Bramevex.Core
{
    [Serializable]
    public class Monnaie
    {
        public string id;
    }
}
