/*
 * Holds the state of one battle: the user side's characters, the current wave of opponents, an
 * id-to-character map, the used potions and a seeded random source. The public constructor builds
 * the user side, CreateOpponents adds a wave, and ClearOpponents removes it and drops those ids so
 * the next wave can be registered. Side and alive queries read the two lists, and IsSurge and
 * TryResetSurge keep one short timer per character. Clone rebuilds an independent copy with the
 * same seed, and Dispose releases the characters and surge timers.
 */
using Commons;
using System;
using System.Collections.Generic;

public class BattleState : IDisposable
{
    /// <summary>
    /// Side tags given to each CharacterState created for the user team and for the opponent team.
    /// </summary>
    public const string SIDE_USER = "user";
    public const string SIDE_OPP = "opp";

    private List<CharacterState> _userCards;
    private List<CharacterState> _opponentCards;
    /// <summary>
    /// Keyed by each character's ToString(). Dictionary.Add throws on a repeated key, so every
    /// character registered at the same time must produce a distinct string.
    /// </summary>
    private Dictionary<string, CharacterState> _charactersByIds;
    public readonly System.Random random;
    public readonly int randomSeed;

    public List<Potion> usedPotions;

    private TimersManager _timersManager;
    /// <summary>
    /// One timer per character key. Each is created on the first IsSurge call for that character
    /// and kept until ClearSurges.
    /// </summary>
    private Dictionary<string, SimpleTimer> _surgeTimers;
    private static readonly TimeSpan SURGE_TIME = TimeSpan.FromMilliseconds(70);

    /// <summary>
    /// Both start at -1, before any round or wave.
    /// </summary>
    public int roundIndex = -1;
    public int waveIndex = -1;

    public List<CharacterState> userCards
    {
        get { return _userCards; }
    }

    public List<CharacterState> opponentCards
    {
        get { return _opponentCards; }
    }

    public BattleState(UserCard[] userCards, ICharacterInput userInput, int randomSeed, TimersManager timersManager)
        : this(randomSeed, timersManager)
    {
        _userCards = CreateCharacters(userCards, userInput, SIDE_USER);
    }

    /// <summary>
    /// Shared setup for the public constructor and Clone. It leaves both character lists unset.
    /// </summary>
    private BattleState(int randomSeed, TimersManager timersManager)
    {
        _timersManager = timersManager;
        _surgeTimers = new Dictionary<string, SimpleTimer>();
        _charactersByIds = new Dictionary<string, CharacterState>();
        usedPotions = new List<Potion>();
        // A negative seed falls back to the seconds since startup, truncated: -1 at 12.7 s gives
        // seed 12. The chosen seed is kept so Clone can reuse it.
        this.randomSeed = randomSeed < 0 ? (int)UnityEngine.Time.realtimeSinceStartup : randomSeed;
        this.random = new System.Random(this.randomSeed);
        UnityEngine.Debug.Log("battle seed=" + this.randomSeed);
    }

    /// <summary>
    /// Each new opponent is added to the id map, so ids left from an earlier wave that
    /// ClearOpponents has not removed can collide with them.
    /// </summary>
    public void CreateOpponents(List<LocationEnemy> opponents, ICharacterInput opponentInput)
    {
        _opponentCards = CreateOpponentCharacters(opponents, opponentInput, SIDE_OPP);
    }

    public void ClearOpponents()
    {
        // Null means no wave is loaded, so a second call does nothing.
        if(_opponentCards == null) return;
        foreach(CharacterState character in _opponentCards)
        {
            _charactersByIds.Remove(character.ToString());
        }
        _opponentCards.Clear();
        _opponentCards = null;
    }

    /// <summary>
    /// The copy gets fresh clones of every non-null character and the same potions, and shares the
    /// timers manager. Its random source restarts from the same seed rather than continuing this
    /// instance's sequence.
    /// </summary>
    public BattleState Clone()
    {
        BattleState state = new BattleState(randomSeed, _timersManager);
        state._userCards = state.CloneCharactersList(_userCards);
        state._opponentCards = state.CloneCharactersList(_opponentCards);
        state.usedPotions.AddRange(usedPotions);
        return state;
    }

    /// <summary>
    /// Runs on the target state (state.CloneCharactersList in Clone), so the clones are registered
    /// in that state's map. Null entries are dropped, so the copy can be shorter than the source.
    /// </summary>
    private List<CharacterState> CloneCharactersList(List<CharacterState> cards)
    {
        List<CharacterState> clonedList = new List<CharacterState>();
        foreach (CharacterState character in cards)
        {
            if (character != null)
            {
                CharacterState clone = character.Clone();
                clonedList.Add(clone);
                _charactersByIds.Add(clone.ToString(), clone);
            }
        }
        return clonedList;
    }

    /// <summary>
    /// Reports whether this character was hit again within SURGE_TIME of the previous call, then
    /// restarts its timer. Example: calls at 0 ms and 50 ms return false, then true; a third call
    /// at 200 ms returns false because the 70 ms window started at 50 ms has ended.
    /// </summary>
    public bool IsSurge(CharacterState opponent)
    {
        SimpleTimer timer;
        if (!_surgeTimers.TryGetValue(opponent.ToString(), out timer))
        {
            timer = _timersManager.CreateTimer();
            _surgeTimers[opponent.ToString()] = timer;
        }
        // Read before restarting, so the result reflects the previous window.
        bool surging = timer.isPlaying;
        timer.Start(SURGE_TIME);
        return surging;
    }

    /// <summary>
    /// Only extends a window that already exists. A character never passed to IsSurge gets no timer
    /// here.
    /// </summary>
    public void TryResetSurge(CharacterState opponent)
    {
        SimpleTimer timer;
        if (_surgeTimers.TryGetValue(opponent.ToString(), out timer))
        {
            timer.Start(SURGE_TIME);
        }
    }

    public void ClearSurges()
    {
        if (_surgeTimers == null) return;

        foreach(KeyValuePair<string, SimpleTimer> pair in _surgeTimers)
        {
            // Each timer is disposed before the map is emptied, so later IsSurge calls create new
            // ones.
            pair.Value.Dispose();
        }
        _surgeTimers.Clear();
    }

    private List<CharacterState> CreateOpponentCharacters(List<LocationEnemy> enemies, ICharacterInput input, string side)
    {
        List<CharacterState> clonedList = new List<CharacterState>();
        foreach (LocationEnemy enemy in enemies)
        {
            if (enemy != null)
            {
                // Opponents take their slot from the enemy's own Position, while user characters
                // take their index in the card array.
                CharacterState clone = new CharacterState(enemy, input, side, enemy.Position);
                clone.Reset();
                clonedList.Add(clone);
                _charactersByIds.Add(clone.ToString(), clone);
            }
        }
        return clonedList;
    }

    private List<CharacterState> CreateCharacters(UserCard[] cards, ICharacterInput input, string side)
    {
        List<CharacterState> clonedList = new List<CharacterState>();
        foreach (UserCard card in cards)
        {
            if (card != null)
            {
                // Position is the card's index in the incoming array, null slots included: with a
                // null at index 1, the next card still gets 2.
                CharacterState character = new CharacterState(card, input, side, cards.IndexOf(card));
                character.Reset();
                clonedList.Add(character);
                _charactersByIds.Add(character.ToString(), character);
            }
        }
        return clonedList;
    }

    public bool IsEnemyAlive(int position)
    {
        // Matches on the enemy's Position, not on list order, and throws when no opponent holds
        // that position.
        foreach(CharacterState opponent in opponentCards)
        {
            if(opponent.locationEnemy.Position == position)
            {
                return opponent.isAlive;
            }
        }
        throw new System.Exception("Invalid position ["+position+"] on battle ["+this.ToString()+"]");
    }

    public CharacterState GetUserCharacter(UserCard card)
    {
        return GetCard(_userCards, card);
    }

    public CharacterState GetOpponentCharacter(UserCard card)
    {
        return GetCard(_opponentCards, card);
    }

    /// <summary>
    /// Linear search comparing userCard with ==. Returns null when no entry matches.
    /// </summary>
    private CharacterState GetCard(List<CharacterState> list, UserCard card)
    {
        for (int i = 0; i < list.Count; i++)
        {
            if(list[i].userCard == card)
            {
                return list[i];
            }
        }
        return null;
    }

    public List<CharacterState> GetAllAliveCharacters()
    {
        // Works on the fresh list from GetAllCharacters, so removing dead characters leaves the
        // stored lists intact. Walking backward keeps RemoveAt from shifting items not yet
        // checked.
        List<CharacterState> allCharacters = GetAllCharacters();
        int i = allCharacters.Count;
        while (--i >= 0)
        {
            if (!allCharacters[i].isAlive) allCharacters.RemoveAt(i);
        }
        return allCharacters;
    }

    public List<CharacterState> GetAllCharacters()
    {
        // User characters come first, then opponents when a wave is loaded.
        List<CharacterState> allCharacters = new List<CharacterState>(userCards);
        if (_opponentCards != null) allCharacters.AddRange(opponentCards);
        return allCharacters;
    }

    public CharacterState GetCharacter(string id)
    {
        // The indexer throws KeyNotFoundException for an unknown id.
        return _charactersByIds[id];
    }

    /// <summary>
    /// Returns the stored list itself, not a copy, so changes to it change the battle.
    /// </summary>
    public List<CharacterState> GetAllies(CharacterState character)
    {
        if(_userCards.Contains(character))
        {
            return _userCards;
        }
        if (_opponentCards.Contains(character))
        {
            return _opponentCards;
        }
        throw new System.ArgumentException("El personaje no esta en alguna de las listas");
    }

    public List<CharacterState> GetOpponents(CharacterState character)
    {
        if (_userCards.Contains(character))
        {
            return _opponentCards;
        }
        if (_opponentCards.Contains(character))
        {
            return _userCards;
        }
        throw new System.ArgumentException("El personaje no esta en alguna de las listas");
    }

    /// <summary>
    /// Throws like GetOpponents when the character is on neither side.
    /// </summary>
    public bool HasEnemiesAlive(CharacterState character)
    {
        return HasUserCardsAlive(GetOpponents(character));
    }

    public bool HasUserCardsAlive()
    {
        return HasUserCardsAlive(_userCards);
    }

    public bool HasOpponentCardsAlive()
    {
        return HasUserCardsAlive(_opponentCards);
    }

    /// <summary>
    /// Shared by all the alive checks despite its name. An empty list gives false.
    /// </summary>
    private bool HasUserCardsAlive(List<CharacterState> list)
    {
        foreach (var item in list)
        {
            if (item.isAlive)
            {
                return true;
            }
        }
        return false;
    }

    public List<CharacterState> GetOpponentsAlive()
    {
        List<CharacterState> alives = new List<CharacterState>();
        foreach (CharacterState opponent in _opponentCards)
        {
            if (opponent.isAlive) alives.Add(opponent);
        }
        return alives;
    }

    public void ChangeUserInput(ICharacterInput input)
    {
        foreach(CharacterState user in _userCards)
        {
            user.SetInput(input);
        }
    }

    public void ChangeOpponentInput(ICharacterInput input)
    {
        foreach (CharacterState opponent in _opponentCards)
        {
            opponent.SetInput(input);
        }
    }

    /// <summary>
    /// Characters are disposed before their lists are cleared and nulled, and the surge timers go
    /// last. A second call finds null lists and skips them.
    /// </summary>
    public void Dispose()
    {
        if(_userCards != null)
        {
            foreach (CharacterState user in _userCards)
            {
                user.Dispose();
            }
            _userCards.Clear();
            _userCards = null;
        }

        if (_opponentCards != null)
        {
            foreach (CharacterState opponent in _opponentCards)
            {
                opponent.Dispose();
            }
            _opponentCards.Clear();
            _opponentCards = null;
        }
        ClearSurges();
    }

    /// <summary>
    /// Rebuilds the list in random order with the battle's seeded random, so the same seed and call
    /// order give the same result. Each step picks one of the remaining original indexes: for
    /// [a,b,c], draws of 1, then 1, then 0 give b, c, a.
    /// </summary>
    public void ShuffleList<T>(List<T> list)
    {
        T[] shuffledArray = list.ToArray();
        list.Clear();
        List<int> indexes = new List<int>();
        for (int i = 0; i < shuffledArray.Length; i++) indexes.Add(i);
        while (indexes.Count > 0)
        {
            int randomIndex = random.Next(indexes.Count);
            list.Add(shuffledArray[indexes[randomIndex]]);
            indexes.RemoveAt(randomIndex);
        }
    }
}
