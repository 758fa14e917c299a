/*
 * Spawns status-effect visuals under a character's state anchor and keeps a registry of the
 * persistent ones. Persistent states go through CreateState(character, state), which records one
 * StateData per character and state type and refuses duplicates. StopState, StopAllStates and
 * Dispose destroy the spawned object and drop its record. One-shot effects use the same prefab
 * switch but are never registered; when given a nonzero duration they are destroyed through
 * timersManager, so that property must be set before a timed one-shot. Start-of-state banners use
 * one generic prefab showing an icon and an optional name, and sounds come from the startStates
 * entry whose id matches the lowercased state.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class StatesVisualEffectsManager : MonoBehaviour, IDisposable
{
    /// <summary>
    /// Searched by GetStartStateSkin with an exact comparison against lowercased state names, so an
    /// id containing capitals never matches.
    /// </summary>
    public List<StartStateSkin> startStates;

    /// <summary>
    /// Shared prefab for every start-of-state banner; its StateDisplayer component chooses the icon
    /// to show.
    /// </summary>
    public GameObject stateGenericInitPrefab;

    public GameObject ConfusionPrefab;
    public GameObject ResurrectionPrefab;
    public AudioClip resurrectionFX;
    public GameObject SpecialPrefab;
    public GameObject WeaknessPrefab;
    public GameObject StrongPrefab;
    public GameObject FrailityPrefab;
    public GameObject BlindnessPrefab;

    public GameObject HealPrefab;
    public GameObject StunPrefab;
    public GameObject ArmorPrefab;
    public GameObject CleansingPrefab;
    public GameObject PoisonPrefab;
    public GameObject AntidotePrefab;
    public GameObject DivineCleansingPrefab;
    public GameObject SpecialMoveDefenderPrefab;
    public GameObject FocusPrefab;
    public GameObject HastePrefab;
    public GameObject ArcanePrefab;
    public GameObject SlowPrefab;

    /// <summary>
    /// These lowercase keys are compared with state.ToLower() in the prefab switch;
    /// "specialdefender" and "arcane" are matched there as literals with no constant.
    /// </summary>
    public const string FOCUS = "focus";
    public const string WEAK = "weak";
    public const string STRONG = "strong";
    public const string HEAL = "heal";
    public const string STUN = "stun";
    public const string ARMOR = "armor";
    public const string CLEANSING = "cleansing";
    public const string POISON = "poison";
    public const string ANTIDOTE = "antidote";
    public const string DIVINE_CLEANSING = "divinecleansing";
    public const string FRAILTY = "frailty";
    public const string HASTE = "haste";
    public const string CONFUSION = "confusion";
    public const string BLIND = "blind";
    public const string SLOW = "slow";
    public const string RESURRECTION = "resurrection";
    public const string SPECIAL_MOVE = "special";
    /// <summary>
    /// Registry of persistent states, holding at most one entry per character and exact type string
    /// because CreateState checks IsActive first.
    /// </summary>
    private List<StateData> _states = new List<StateData>();

    private static readonly TimeSpan ZERO = TimeSpan.Zero;
    /// <summary>
    /// Lifetime of a timed one-shot, used when CreateStateOneShot is called with useTimer true.
    /// </summary>
    private static readonly TimeSpan STATE_DURATION = TimeSpan.FromSeconds(1.75);

    public Commons.TimersManager timersManager
    {
        get;
        set;
    }

    /// <summary>
    /// With useTimer true the effect is destroyed after 1.75 seconds; with false it stays alive
    /// and, being unregistered, is not removed by any method of this class.
    /// </summary>
    public void CreateStateOneShot(CardCharacterController c, string state, bool useTimer)
    {
        CreateStateOneShot(c, state, useTimer ? STATE_DURATION : ZERO);
    }

    private void CreateStateOneShot(CardCharacterController c, string state, TimeSpan duration)
    {
        var tmpObj = CreateState(c.modelData.StatesCenteredPositon, state);
        var statusFX = GetStartStateSkin(state.ToLower());
        // The sound comes from the startStates entry for the lowercased name, and a missing entry
        // means silence; resurrection additionally plays resurrectionFX inside CreateState.
        TryPlaySound(statusFX);
        if (duration > ZERO)
        {
            timersManager.Wait(duration, () =>
            {
                Destroy(tmpObj);
            });
        }
    }

    public void CreateState(CardCharacterController character, string state)
    {
        // The duplicate check uses the exact state string while spawning lowercases it, so "Stun"
        // and "stun" become two records even though both spawn the stun prefab.
        if (IsActive(character, state)) return;

        var sData = new StateData();
        sData.side = character.side.side;
        sData.position = character.position;
        sData.character = character;
        sData.type = state;
        _states.Add(sData);
        sData.stateObj = CreateState(character.modelData.StatesCenteredPositon, state);
        // Compared before any lowercasing, so only the exact string "special" notifies the
        // tutorial manager.
        if (state == SPECIAL_MOVE)
            ModelLocator.instance.tutorialManager.ListenEvent("specialAttackCharged");
    }

    public void CreateStartStateFX(CardCharacterController character, string state, bool showName)
    {
        CreateStartStateFX(character.modelData.StatesCenteredPositon, state, showName);
    }

    /// <summary>
    /// Parents a new banner under the anchor at zero local offset; the returned object is not
    /// tracked by this class.
    /// </summary>
    private GameObject CreateStartStateFX(Transform position, string state, bool showName)
    {
        var spawnPosition = position;
        var obj = Instantiate(stateGenericInitPrefab) as GameObject;
        obj.transform.parent = spawnPosition;
        obj.transform.localPosition = Vector3.zero;

        var stateDisplayer = obj.GetComponent<StateDisplayer>();
        TryChangeStateIcon(stateDisplayer, state.ToLower(), showName);
        return obj;
    }

    private GameObject CreateState(Transform position, string state)
    {
        GameObject obj = null;
        var spawnPosition = position;

        // Names with no matching case only log an error, and no prefab is chosen for them.
        switch (state.ToLower())
        {
            case FOCUS:
                obj = Instantiate(FocusPrefab) as GameObject;
                break;
            case WEAK:
                obj = Instantiate(WeaknessPrefab) as GameObject;
                break;
            case SPECIAL_MOVE:
                obj = Instantiate(SpecialPrefab) as GameObject;
                break;
            case "specialdefender":
                obj = Instantiate(SpecialMoveDefenderPrefab) as GameObject;
                break;
            case STRONG:
                obj = Instantiate(StrongPrefab) as GameObject;
                break;
            case HEAL:
                obj = Instantiate(HealPrefab) as GameObject;
                break;
            case STUN:
                obj = Instantiate(StunPrefab) as GameObject;
                break;
            case ARMOR:
                obj = Instantiate(ArmorPrefab) as GameObject;
                break;
            case CLEANSING:
                obj = Instantiate(CleansingPrefab) as GameObject;
                break;
            case POISON:
                obj = Instantiate(PoisonPrefab) as GameObject;
                break;
            case ANTIDOTE:
                obj = Instantiate(AntidotePrefab) as GameObject;
                break;
            case DIVINE_CLEANSING:
                obj = Instantiate(DivineCleansingPrefab) as GameObject;
                break;
            case FRAILTY:
                obj = Instantiate(FrailityPrefab) as GameObject;
                break;
            case HASTE:
                obj = Instantiate(HastePrefab) as GameObject;
                break;
            case RESURRECTION:
                obj = Instantiate(ResurrectionPrefab) as GameObject;
                ModelLocator.instance.audioManager.Play(resurrectionFX);
                break;
            case "arcane":
                obj = Instantiate(ArcanePrefab) as GameObject;
                break;
            case CONFUSION:
                obj = Instantiate(ConfusionPrefab) as GameObject;
                break;
            case BLIND:
                obj = Instantiate(BlindnessPrefab) as GameObject;
                break;
            case SLOW:
                obj = Instantiate(SlowPrefab) as GameObject;
                break;
            default:
                Debug.LogError("StatesVisualEffectsManager: " + state.ToLower() + " not implemented");
                break;
        }

        // Parenting first and then zeroing the local position places the effect exactly on the
        // anchor.
        obj.transform.parent = spawnPosition as Transform;
        obj.transform.localPosition = Vector3.zero;
        return obj;
    }

    /// <summary>
    /// StateDisplayer handles the icon and the name display; this method adds the matching start
    /// sound.
    /// </summary>
    private void TryChangeStateIcon(StateDisplayer anim, string state, bool showName)
    {
        var startStateSkin = GetStartStateSkin(state);
        anim.TryShowState(state, showName);
        TryPlaySound(startStateSkin);
    }

    private void TryPlaySound(StartStateSkin data)
    {
        if (data != null && data.soundFX != null)
        {
            ModelLocator.instance.audioManager.Play(data.soundFX);
        }
    }

    /// <summary>
    /// Linear scan that returns the first entry with an exactly equal id, or null when none
    /// matches.
    /// </summary>
    private StartStateSkin GetStartStateSkin(string id)
    {
        foreach (var item in startStates)
        {
            if (item.id == id) return item;
        }
        return null;
    }

    /// <summary>
    /// A state that was never registered for this character is ignored without error.
    /// </summary>
    public void StopState(CardCharacterController c, string state)
    {
        var data = GetState(c, state);
        if (data != null) StopState(data);
    }

    private void StopState(StateData state)
    {
        Destroy(state.stateObj);
        _states.Remove(state);
    }

    public void StopAllStates(CardCharacterController c)
    {
        // Walking backwards means removing an entry does not shift the entries still to be
        // visited.
        for (var i = _states.Count - 1; i >= 0; i--)
        {
            var data = _states[i];
            if (data.character == c)
            {
                Destroy(data.stateObj);
                _states.Remove(data);
            }
        }
    }

    private bool IsActive(CardCharacterController c, string state)
    {
        return GetState(c, state) != null;
    }

    private StateData GetState(CardCharacterController c, string state)
    {
        foreach (var data in _states)
        {
            // Matches on reference equality for the character and exact string equality for the
            // type.
            if (data.character == c && data.type == state)
            {
                return data;
            }
        }

        return null;
    }

    public void Dispose()
    {
        // The null check makes a second Dispose call harmless, since the list is set to null at
        // the end.
        if (_states != null)
        {
            // Each pass removes index 0 through StopState, so the loop ends once every record's
            // object has been destroyed.
            while (_states.Count > 0)
            {
                _states[0].character = null;
                StopState(_states[0]);
            }
        }
        _states = null;
    }
}
