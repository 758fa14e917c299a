/*
 * Defines the fixed set of tournament states, each a single instance holding a one-letter code,
 * with ValueOf mapping a code back to its instance.
 */
using System;

namespace Bean
{
    public class TournamentState
    {
        public static readonly TournamentState PENDING = new TournamentState("p");
        public static readonly TournamentState READY = new TournamentState("r");
        public static readonly TournamentState FINISHED = new TournamentState("f");

        private TournamentState(string name)
        {
            this.name = name;
        }

        /// <summary>
        /// This is the code that ToString returns and that the is-methods compare.
        /// </summary>
        private readonly string name;

        public override string ToString()
        {
            return this.name;
        }

        public bool isPending()
        {
            return ToString().Equals(PENDING.ToString());
        }

        public bool isReady()
        {
            return ToString().Equals(READY.ToString());
        }

        public bool isFinished()
        {
            return ToString().Equals(FINISHED.ToString());
        }

        /// <summary>
        /// Lookup ignores case. Unlike ClientLevel.ValueOf, an unknown code throws, and s must not
        /// be null.
        /// </summary>
        public static TournamentState ValueOf(string s)
        {
            switch (s.ToLower())
            {
                case "p":
                    return PENDING;
                case "r":
                    return READY;
                case "f":
                    return FINISHED;
                default:
                    throw new Exception("Invalid Tournament State [" + s + "].");
            }
        }
    }

}
