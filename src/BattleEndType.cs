/*
 * Closed set of three battle-ending reasons held as shared instances. ValueOf matches
 * case-insensitively and throws on anything else, and ToString returns the lowercase name that
 * ValueOf accepts.
 */
using System;

public class BattleEndType {
    private readonly string name;
    
    private BattleEndType(string name) {
        this.name = name;
    }
    
    public static readonly BattleEndType DEATH  = new BattleEndType("death");
    public static readonly BattleEndType ESCAPE = new BattleEndType("escape");
    public static readonly BattleEndType STUN   = new BattleEndType("stun");
    
    public override string ToString() { return name; }
    public static BattleEndType ValueOf(string s) { 
        switch (s.ToLower()) {
            case "death": return DEATH;
            case "escape": return ESCAPE;
            case "stun": return STUN;
            default: throw new Exception("Invalid Battle End Type [" + s + "].");
        }
    }
}
