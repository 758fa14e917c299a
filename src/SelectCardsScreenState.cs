/*
 * Holds the battle configuration this selection screen edits and forwards.
 */
using DorviLor;

public class SelectCardsScreenState
{
    public SinglePlayerGameData battleConfig;
}
