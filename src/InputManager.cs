/*
 * Handles battle touch input: picking an attack target among opponents, shortcut taps on the
 * player's own cards, picking a potion's target, and recording special attacks. Awake builds three
 * selectors, and EnableTargetSelection starts the attack and shortcut ones while no action is
 * pending. SelectPotionTarget sets _action to UsePotion, dims the screen and hands taps to the
 * potion selector. A chosen target goes to the onEnded callback, and EndSelection resets to
 * Actions.None. CancelAction runs the cancel callback, ends the selection and turns attack
 * selection back on.
 */
using System;
using System.Collections.Generic;

using Commons;

using UnityEngine;


public class InputManager : MonoBehaviour, IDisposable
{
    private Action _onCancelAction;
    private Action<SelectActionStep.InputInfo> _onSelectionEnded;

    private CharacterSelectorTester<CharacterState> _potionTargetSelector;
    private CharacterSelectorTester<CharacterState> _attackShortcut;
    private CharacterSelectorTester<CharacterState> _attackTargetSelector;

    public GameObject specialMoveInput;
    public Collider useSpecialMoveArea;

    public AudioClip specialMoveFX;
    private List<ParticleSystem> _specialParticles;

    public World world;
    public BattleState battle;

    public Action<CharacterState> onTargetChange;
    public Action<CharacterState> doAttackShortcut;

    public Func<CharacterState, bool> canDoSpecialAttack;
    public Action<CharacterState> doSpecialAttackShortcut;

    #region Selection Info

    private bool _isSelectingAction;

    private Actions _action;
    private CharacterState _currentAttackTarget;
    private CharacterState _attacker;

    private CharacterState _specialMoveUser;

    private CharacterState _target;
    private Potion _potion;

    private SelectionDisplayer _attackSpot;
    

    /// <summary>
    /// Flips the enabled flag that the potion selector checks for taps and for TrySelect.
    /// </summary>
    public bool potionTargetEnabled
    {
        get { return _potionTargetSelector.enabled; }
        set { _potionTargetSelector.enabled = value; }
    }

    public bool isSelectingAction { get { return _isSelectingAction; } }
    public Actions currentActionSelection { get { return _action; } }
    public CharacterState currentAttackTarget { get { return _currentAttackTarget; } }

    /// <summary>
    /// Queued action per character, keyed by CharacterState.ToString(); only SpecialAttack is
    /// written here.
    /// </summary>
    private Dictionary<string, Actions> _attacksConfig;
    
    #endregion

    #region Model Locator Instance

    private ModelLocator loc { get { return ModelLocator.instance; } }
    #endregion

    #region GetelementIds

    private void Awake()
    {
        _attacksConfig = new Dictionary<string, Actions>();

        _potionTargetSelector = new CharacterSelectorTester<CharacterState>(PotionTargetClicked);
        _attackTargetSelector = new CharacterSelectorTester<CharacterState>(AttackTargetClicked);

        _attackSpot = new SelectionDisplayer(gameObject);

        _attackShortcut = new CharacterSelectorTester<CharacterState>(AttackShortcut);

        _specialParticles = new List<ParticleSystem>();
        loc.FindParticles(specialMoveInput, _specialParticles, true);
    }
    #endregion

    #region Selection Methods

    public void AddSelectorIgnore(Collider collider)
    {
        // Taps on this collider are ignored by all three selectors.
        _potionTargetSelector.ignore.Add(collider);
        _attackTargetSelector.ignore.Add(collider);
        _attackShortcut.ignore.Add(collider);
    }

    public void EnableTargetSelection()
    {
        // Own cards go to the shortcut selector and opponents to the target selector; nothing
        // starts while a potion or other action is pending.
        if (battle != null && _action == Actions.None)
        {
            _attackShortcut.StartSelection(battle.userCards);
            _attackTargetSelector.StartSelection(battle.opponentCards);
        }
    }

    public void DisableTargetSelection()
    {
        _attackShortcut.EndSelection();
        _attackTargetSelector.EndSelection();
    }

    #endregion

    #region Character Selection Methods

    private void AttackShortcut(CharacterState character)
    {
        if (character == null || doAttackShortcut == null)
            return;

        doAttackShortcut(character);
    }

    public void AttackTargetClicked(CharacterState character)
    {
        if (character == null)
            return;

        // Tapping the current target again clears it, so the same tap toggles.
        if (character == _currentAttackTarget)
        {
            ClearAttackTarget();
            return;
        }

        // The old target loses its targetSpot reference before the shared _attackSpot moves to the
        // new one.
        TryClearCurrentCharacterTargetSpot();

        _currentAttackTarget = character;
        character.controller.targetSpot = _attackSpot;
        _attackSpot.ShowCurrent(character.controller);

        loc.tutorialManager.ListenEvent("targetSelected");

        if (onTargetChange != null)
            onTargetChange(character);
    }

    public void TryClearAttackTarget()
    {
        // Clears only a target that has died; a living one stays.
        if (_currentAttackTarget != null && !_currentAttackTarget.isAlive)
            ClearAttackTarget();
    }

    public void ClearAttackTarget()
    {
        TryClearCurrentCharacterTargetSpot();

        _attackSpot.HideCurrent();

        _currentAttackTarget = null;

        // Listeners get null to mean no target.
        if (onTargetChange != null)
            onTargetChange(null);
    }

    private void TryClearCurrentCharacterTargetSpot()
    {
        if (_currentAttackTarget != null)
            _currentAttackTarget.controller.targetSpot = null;
    }

    #endregion

    #region Battle Control Methods

    public void ClearInvalidActions()
    {
        TryClearAttackTarget();

        // Keys are gathered first because a Dictionary cannot be changed while it is enumerated;
        // every SpecialAttack entry is dropped.
        if (_attacksConfig.Count <= 0)
            return;

        List<string> toRemove = new List<string>();

        foreach (var pair in _attacksConfig)
            if (pair.Value == Actions.SpecialAttack)
                toRemove.Add(pair.Key);

        foreach (string key in toRemove)
            _attacksConfig.Remove(key);
    }

    public Actions GetInputInfo(CharacterState character)
    {
        // Same key as DoSpecialAttack, so both overloads reach the same entry; unknown ids give
        // Actions.None.
        return GetInputInfo(character.ToString());
    }
    public Actions GetInputInfo(string characterId)
    {

        if (_attacksConfig.ContainsKey(characterId))
            return _attacksConfig[characterId];
        else
            return Actions.None;

    }

    #endregion

    #region Potions


    public void TryCancelUsePotion()
    {
        if (_action != Actions.UsePotion)
            return;

        CancelAction();
    }

    private void CancelAction()
    {
        // EndSelection sets _action back to None, which EnableTargetSelection needs, so this order
        // matters.
        if (_onCancelAction != null)
            _onCancelAction();

        EndSelection();
        EnableTargetSelection();
    }
    #endregion
    #region Special Moves

    public void DoSpecialAttack(CharacterState attacker)
    {
        // Any pending selection is cancelled before the special attack is queued.
        if (_action != Actions.None)
            CancelAction();

        _attacksConfig[attacker.ToString()] = Actions.SpecialAttack;
    }

    private void OnApplicationPause(bool pauseStatus)
    {
        // Going to the background hides the special move input.
        if (pauseStatus && specialMoveInput.activeSelf)
            specialMoveInput.SetActive(false);
    }

    public bool IsUseSpecialMoveInput()
    {
        return specialMoveInput.activeSelf;
    }

    #endregion

    public void SelectPotionTarget(Potion potion, Action<SelectActionStep.InputInfo> onEnded, Action onCancel)
    {
        _attacker = null;
        _onSelectionEnded = onEnded;
        _onCancelAction = onCancel;

        _action = Actions.UsePotion;
        _potion = potion;

        // The target kind is compared lowercased: "Ally" selects among own cards, "Enemy" among
        // opponents; any other value starts no selection, leaving _action at UsePotion.
        switch (potion.AffectedTarget.ToLower())
        {
            case "ally": StartPotionTargetSelection(battle.userCards); break;
            case "enemy": StartPotionTargetSelection(battle.opponentCards); break;
        }
    }

    public void CancelPotion()
    {
        if (_action == Actions.UsePotion)
            CancelAction();
    }

    private void StartPotionTargetSelection(List<CharacterState> list)
    {
        // Only living characters are passed to the dark screen and shown as targets; the selector
        // gets the whole list, but its matching skips dead ones.
        List<CardCharacterController> cards = new List<CardCharacterController>();
        foreach (var character in list)
        {
            if (character.isAlive)
                cards.Add(character.controller);
        }

        _attackSpot.HideCurrent();
        world.darkScreen.CharsAlphaIn(cards, 0.5f, 0.6f);

        ShowTargets(list);
        _potionTargetSelector.StartSelection(list);
        // Attack selectors stop so taps reach only the potion selector until the selection ends.
        DisableTargetSelection();
    }

    private void ShowTargets(List<CharacterState> list)
    {
        foreach (var character in list)
            if (character.isAlive)
                character.controller.selectionDisplayer.Show(false);
    }

    private void HideTargets()
    {
        foreach (var character in battle.GetAllCharacters())
            character.controller.selectionDisplayer.Hide();
    }

    public void TryUsePotionIn(CharacterState character)
    {
        if (_action != Actions.UsePotion)
            return;

        // Selects without a tap; a dead or unlisted character, or a disabled selector, cancels the
        // potion.
        if (!_potionTargetSelector.TrySelect(character))
            CancelAction();
    }

    #region Click Methods

    private void PotionTargetClicked(CharacterState character)
    {
        // A tap on nothing yields null and cancels the potion.
        if (character == null)
        {
            CancelAction();
            return;
        }

        // Must come before EndSelection, which clears the _action, _target, _potion and
        // _onSelectionEnded that CallSelectionEnded reads.
        TargetSelected(character);
        EndSelection();
    }

    #endregion

    private void EndSelection()
    {
        // Puts the attack marker back on the target that StartPotionTargetSelection hid it from.
        if (_currentAttackTarget != null)
            _attackSpot.ShowCurrent(_currentAttackTarget.controller);

        if (_attacker != null)
            _attacker.controller.selectionDisplayer.Hide();

        // Undoes the dimming that a potion selection starts.
        if (_action == Actions.UsePotion)
            world.darkScreen.CharsAlphaOut(0.5f);

        _attacker = null;
        _potionTargetSelector.EndSelection();
        HideTargets();

        _action = Actions.None;
        _target = null;
        _potion = null;

        _onCancelAction = null;
        _onSelectionEnded = null;
    }

    private void TargetSelected(CharacterState character)
    {
        _target = character;
        CallSelectionEnded();
    }

    private void CallSelectionEnded()
    {
        // Packs the action, chosen target and potion for the listener.
        SelectActionStep.InputInfo info = new SelectActionStep.InputInfo(_action, _target, _potion);
        _isSelectingAction = false;
        if (_onSelectionEnded != null)
            _onSelectionEnded(info);
    }
    public void Dispose()
    {
        if (_attackSpot != null)
            _attackSpot.Dispose();

        _attackSpot = null;

        if (_potionTargetSelector != null)
            _potionTargetSelector.Dispose();

        _potionTargetSelector = null;
        _target = null;
        _onSelectionEnded = null;
        battle = null;
    }
}
