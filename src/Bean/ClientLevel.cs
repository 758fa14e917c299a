/*
 * Defines a fixed set of client spending levels, each a single instance holding a short code.
 * ToString returns the code, the is-methods compare codes, and ValueOf maps a code back to its
 * instance.
 */
using System;

namespace Bean
{
    public class ClientLevel
    {
        public static readonly ClientLevel UNKNOWN = new ClientLevel("u");
        public static readonly ClientLevel NON_PAYER = new ClientLevel("np");
        public static readonly ClientLevel MINNOW = new ClientLevel("m");
        public static readonly ClientLevel DOLPHIN = new ClientLevel("d");
        public static readonly ClientLevel WHALE = new ClientLevel("w");

        private ClientLevel(string name)
        {
            this.name = name;
        }

        private readonly string name;

        public override string ToString()
        {
            return this.name;
        }

        /// <summary>
        /// Compares codes rather than references; because the constructor is private, these five
        /// fields are the only instances.
        /// </summary>
        public bool isUnknown()
        {
            return ToString().Equals(UNKNOWN.ToString());
        }

        public bool isNonPayer()
        {
            return ToString().Equals(NON_PAYER.ToString());
        }
        
        public bool isMinnow()
        {
            return ToString().Equals(MINNOW.ToString());
        }
        
        public bool isDolphin()
        {
            return ToString().Equals(DOLPHIN.ToString());
        }
        
        public bool isWhale()
        {
            return ToString().Equals(WHALE.ToString());
        }

        /// <summary>
        /// Lookup ignores case. Null or an unrecognised code yields UNKNOWN instead of throwing, so
        /// "NP" gives NON_PAYER and "x" gives UNKNOWN.
        /// </summary>
        public static ClientLevel ValueOf(string s)
        {
            switch (s == null ? s : s.ToLower())
            {
                case "u":
                    return UNKNOWN;
                case "np":
                    return NON_PAYER;
                case "m":
                    return MINNOW;
                case "d":
                    return DOLPHIN;
                case "w":
                    return WHALE;
                default:
                    return UNKNOWN;
            }
        }
    }
}
