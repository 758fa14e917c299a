/*
 * Interns tournament type codes: ValueOf looks a code up in a static registry and creates and
 * stores an instance only on its first request, so later calls with that code return the stored
 * instance.
 */
using System.Collections.Generic;

namespace Bean
{
    /// <summary>
    /// String-backed tournament type; ValueOf gives one instance per code, so types compare and
    /// hash by reference.
    /// </summary>
    public sealed class BasicTournamentType
    {
        private static readonly Dictionary<string, BasicTournamentType> _types = new Dictionary<string, BasicTournamentType>();

        private readonly string _code;

        private BasicTournamentType(string code)
        {
            _code = code;
        }

        public string GetCode()
        {
            return _code;
        }

        public override string ToString()
        {
            return _code;
        }

        public static BasicTournamentType ValueOf(string code)
        {
            BasicTournamentType type;
            // A null code throws ArgumentNullException here, and codes match case-sensitively, so
            // "a" and "A" give two distinct types.
            if (!_types.TryGetValue(code, out type))
            {
                type = new BasicTournamentType(code);
                _types.Add(code, type);
            }
            return type;
        }
    }
}
