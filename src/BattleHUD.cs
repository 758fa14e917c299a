/*
 * Drives the player's side of the battle screen: a row of character tiles built from the battle's
 * cards, a row of five potion slots, the auto-battle toggle and a right-swipe gesture that fires
 * every waiting character's normal attack. Init(world) must run first, because it wires the
 * auto-battle button and builds the inventory that UpdateInteractivity uses. InitHud then builds
 * the character tiles, and InitAutoBattle and SetGameplay attach the battle state. Each round,
 * StartRound re-arms the tiles and, in auto mode, starts a timer that attacks with one waiting
 * tile per tick; EndRound stops that timer. Whether tiles, inventory and target selection accept
 * input is recomputed from the lock, enable, animation and auto-battle flags whenever any of them
 * changes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using IxvoDex.Commons;

public class BattleHUD : MonoBehaviour, IDisposable
{
    /// <summary>
    /// Number of potion slots that InitIventory builds; potions past this count get no slot.
    /// </summary>
    private const int MAX_POTIONS_LENGHT = 5;

    public GameObject tilesLayer;
    public Vector3 tilesSpacing;
    public Texture2D picsTexture;
    public InputManager inputManager;
    public GameObject inventoryLayer;
    public Vector3 inventorySpacing;
    /// <summary>
    /// Area that the all-attack swipe must both start and end in, tested by raycast in
    /// IsInAllAttackCollider.
    /// </summary>
    public BoxCollider allAttackCollider;

    private TilesCreator<BattleHUDCharacterTile> _cardsTiles;
    /// <summary>
    /// True from the moment a potion is chosen until it is used or cancelled; exposed as
    /// isSelectingPotionTarget.
    /// </summary>
    private bool selectedPotionState;
    public TilesCreator<PotionTile> _inventoryTiles;
    /// <summary>
    /// Invoked by GetPotionsList before each recount, with the _usedPotions list that the
    /// per-potion amounts are then computed from.
    /// </summary>
    public Action<List<Potion>> updateUsedPotions;
    private World _world;
    private List<Potion> _userPotions;
    private bool _enabled;
    private bool _animating;
    private bool _locked;
    private GameplayManager _gameplay;
    private BattleState _battle;
    private UserAI _userAI;
    private ICharacterInput _autoBattleAI;
    private Commons.SimpleTimer _autoBattleTimer;
    private bool _autoBattleEnabled;
    private bool _isInUserRound;
    /// <summary>
    /// Armed at drag start when the swipe may become an all-attack. It is re-armed only while the
    /// drag stays in the collider as a sideways swipe below the distance limit.
    /// </summary>
    private bool _canDoAllAttack;
    /// <summary>
    /// Together with potionFlag, lets a second click on the same potion cancel its target
    /// selection; see PotionClicked.
    /// </summary>
    private Potion lastPotionClicked;
    private bool potionFlag;

    /// <summary>
    /// Lower bound on the number of character tiles, so the row keeps its size when there are fewer
    /// cards; the extra tiles are shown empty.
    /// </summary>
    public int minTilesAmount = 6;
    public float autoBattleDelay = 1f;
    /// <summary>
    /// Rightward drag distance, in inches, that a swipe over allAttackCollider must exceed to
    /// trigger DoAllAttack.
    /// </summary>
    public float allAttackInchesLimit = 2f;

    /// <summary>
    /// Top bar buttons (auto battle, pause, info), looked up in Start and disabled while a potion
    /// target is being chosen.
    /// </summary>
    private ButtonComponent[] buttonsToBlock = new ButtonComponent[3];
    /// <summary>
    /// Potions spent this battle, with one entry per use; GetUsedAmount counts the matches here.
    /// </summary>
    private List<Potion> _usedPotions = new List<Potion>();

    private ModelLocator loc
    {
        get { return ModelLocator.instance; }
    }

    private int cardTilesCount
    {
        // The tiles form a single row, so the column count equals the tile count.
        get { return _cardsTiles.cols; }
    }

    public bool isSelectingPotionTarget
    {
        get { return selectedPotionState; }
    }

    public bool locked
    {
        get { return _locked; }
        // Setting the lock recomputes interactivity at once, so the tiles and target selection
        // follow it.
        set
        {
            _locked = value;
            UpdateInteractivity();
        }
    }

    public void AnimationEnded()
    {
        _animating = false;
        UpdateInteractivity();
    }

    private void Start()
    {
        // The HUD root is two levels up the hierarchy, and the three top bar buttons are looked up
        // by path under it.
        GameObject hudRoot = transform.parent.parent.gameObject;
        buttonsToBlock[0] = RalvoNo.AbstractComponent.Find<ButtonComponent>("TopSprites/leftItems/btnAutoBattle", hudRoot);
        buttonsToBlock[1] = RalvoNo.AbstractComponent.Find<ButtonComponent>("TopSprites/rightItems/btnPause", hudRoot);
        buttonsToBlock[2] = RalvoNo.AbstractComponent.Find<ButtonComponent>("TopSprites/rightItems/btnInfo", hudRoot);

        _canDoAllAttack = false;
        // EasyTouch events are static, so Dispose removes these handlers again.
        EasyTouch.On_DragStart += TryStartCheckingAllAttack;
        EasyTouch.On_Drag += TryDoAllAttack;

        // Lets the input manager drive per-character shortcuts and target feedback through this
        // HUD's tiles.
        inputManager.onTargetChange = OnTargetChange;
        inputManager.doAttackShortcut = DoAttackShortcut;
        inputManager.doSpecialAttackShortcut = DoSpecialAttackShortcut;
        inputManager.canDoSpecialAttack = CanDoSpecialAttack;

        // The auto-battle button is hidden for the whole tutorial. The basic tutorial also waits
        // for the special attack event before starting the first tile's tutorial.
        buttonsToBlock[0].gameObject.SetActive(!loc.tutorialManager.isDoingTutorial);

        if (loc.tutorialManager.isDoingTutorial && loc.tutorialManager.currentTutorial == "basic")
        {
            loc.tutorialManager.onWaitingEventStart += TryStartSpecialMoveTutorial;
        }
    }

    /// <summary>
    /// Reacts only to the activateSpecialAttack tutorial event, and then starts the special move
    /// tutorial on the first tile.
    /// </summary>
    private void TryStartSpecialMoveTutorial(string eventName)
    {
        if (eventName == "activateSpecialAttack")
        {
            GetTile(0).StartTutorial();
        }
    }

    public void Init(World world)
    {
        _world = world;
        // The auto-battle button is locked while auto battle is off. A tap on the locked button
        // turns auto battle on, and a tap on the unlocked button turns it off.
        _world.btnAutoBattle.Button.onTap = DisableAutoBattle;
        _world.btnAutoBattle.Button.onTapLocked = EnableAutoBattle;
        InitIventory();
    }

    /// <summary>
    /// Runs at drag start. The all-attack stays possible only when the HUD is unlocked, auto battle
    /// and the tutorial are off, buttons accept events, and the touch began over allAttackCollider.
    /// </summary>
    private void TryStartCheckingAllAttack(Gesture input)
    {
        _canDoAllAttack = !locked
            && !_autoBattleEnabled
            && !loc.tutorialManager.isDoingTutorial
            && loc.buttonsManager.canListenEvents
            && IsInAllAttackCollider(input.position);
    }

    /// <summary>
    /// Casts a ray from the main camera through the screen point and checks every hit, so colliders
    /// in front do not hide the all-attack area.
    /// </summary>
    private bool IsInAllAttackCollider(Vector2 position)
    {
        RaycastHit[] hits = Physics.RaycastAll(Camera.main.ScreenPointToRay(position));
        foreach (RaycastHit hit in hits)
        {
            if (hit.collider == allAttackCollider)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Handles each drag event after an armed start. The flag is cleared first so that a failed
    /// check stops the gesture; it is re-armed only for a sideways swipe that is still in the
    /// collider and has not yet gone far enough. Distance is horizontal pixels divided by screen
    /// dpi, with 72 used when dpi is unknown. At 160 dpi with the 2 inch limit, the finger must be
    /// more than 320 pixels right of its start. A leftward drag gives a negative distance, so it
    /// never triggers but keeps the check armed.
    /// </summary>
    private void TryDoAllAttack(Gesture input)
    {
        if (!_canDoAllAttack)
        {
            return;
        }
        _canDoAllAttack = false;

        if (!IsInAllAttackCollider(input.position))
        {
            return;
        }

        if (input.swipe == EasyTouch.SwipeType.Left || input.swipe == EasyTouch.SwipeType.Right)
        {
            float dpi = Screen.dpi <= 0f ? 72f : Screen.dpi;
            if ((input.position.x - input.startPosition.x) / dpi > allAttackInchesLimit)
            {
                DoAllAttack();
            }
            else
            {
                _canDoAllAttack = true;
            }
        }
    }

    /// <summary>
    /// Fires a normal attack for every filled tile still waiting for input; tiles that have already
    /// acted this round are skipped.
    /// </summary>
    private void DoAllAttack()
    {
        for (int i = 0; i < cardTilesCount; i++)
        {
            BattleHUDCharacterTile tile = GetTile(i);
            if (!tile.isEmpty && tile.isWaitingInput)
            {
                tile.DoNormalAttack();
            }
        }
    }

    /// <summary>
    /// Sets up both input sources and the auto-battle timer. _autoBattleEnabled is set true first
    /// so that DisableAutoBattle passes its guard. The battle therefore starts with user input,
    /// button states for manual play and the timer stopped.
    /// </summary>
    public void InitAutoBattle(BattleState battle, Commons.TimersManager timersManager)
    {
        _battle = battle;
        _userAI = new UserAI(inputManager);
        _autoBattleAI = new AutoBattleAI();
        _autoBattleTimer = timersManager.CreateTimer(TryDoNextAttack);
        _autoBattleEnabled = true;
        DisableAutoBattle();
    }

    /// <summary>
    /// Timer callback: attacks with the first tile still waiting for input, then restarts the timer
    /// for the next tile. While the HUD is locked the attack is skipped but the timer still
    /// restarts, so it retries after the delay. When no tile is waiting, the timer stays stopped
    /// until StartRound or EnableAutoBattle restarts it.
    /// </summary>
    private void TryDoNextAttack()
    {
        for (int i = 0; i < cardTilesCount; i++)
        {
            BattleHUDCharacterTile tile = GetTile(i);
            if (!tile.isEmpty && tile.isWaitingInput)
            {
                if (!locked)
                {
                    tile.DoAttack();
                }
                ResetAutoBattleTimer();
                return;
            }
        }
    }

    private void ResetAutoBattleTimer()
    {
        _autoBattleTimer.Start(TimeSpan.FromSeconds(autoBattleDelay));
    }

    /// <summary>
    /// Switches the battle to the auto AI, unlocks the auto-battle button so it can be tapped back,
    /// locks pause and blocks manual input. The timer starts at once only inside the user's round;
    /// otherwise StartRound starts it.
    /// </summary>
    private void EnableAutoBattle()
    {
        _autoBattleEnabled = true;
        _battle.ChangeUserInput(_autoBattleAI);
        _world.btnAutoBattle.Button.locked = false;
        _world.btnPause.Button.locked = true;
        UpdateInteractivity();
        if (_isInUserRound)
        {
            ResetAutoBattleTimer();
        }
    }

    public void DisableAutoBattle()
    {
        // Returns early when auto battle is already off, so repeated taps do nothing.
        if (!_autoBattleEnabled)
        {
            return;
        }
        _autoBattleEnabled = false;
        _battle.ChangeUserInput(_userAI);
        _world.btnAutoBattle.Button.locked = true;
        _world.btnPause.Button.locked = false;
        _autoBattleTimer.Stop();
        UpdateInteractivity();
    }

    /// <summary>
    /// Begins the user's round. Stale input actions are cleared and living tiles return to their
    /// alive state; if auto battle is on, it then schedules its first attack.
    /// </summary>
    public void StartRound()
    {
        _isInUserRound = true;
        inputManager.ClearInvalidActions();
        ShowTilesOn();
        if (_autoBattleEnabled)
        {
            ResetAutoBattleTimer();
        }
    }

    public void EndRound()
    {
        // Stops auto attacks first, then closes any special move overlay still open on a living
        // tile so it does not stay open after the round.
        _autoBattleTimer.Stop();
        _isInUserRound = false;
        inputManager.ClearInvalidActions();
        for (int i = 0; i < cardTilesCount; i++)
        {
            BattleHUDCharacterTile tile = GetTile(i);
            if (!tile.isEmpty && tile.character.isAlive)
            {
                tile.TryCancelSpecialMove();
            }
        }
    }

    /// <summary>
    /// Builds the five potion slots, starting each one empty and ignored by the target selector. It
    /// then fills the first slots from the battle inventory with their computed amounts and hides
    /// both stock counters.
    /// </summary>
    private void InitIventory()
    {
        _userPotions = loc.UserInfo.ItemsInventoryForBattle;
        PotionDisplayerInfo[] potions = GetPotionsList();
        _inventoryTiles = CreateTiles<PotionTile>(MAX_POTIONS_LENGHT, "PotionTile", "Prefabs/Ingame/BattlePotionTile", inventoryLayer, inventorySpacing);
        for (int i = 0; i < _inventoryTiles.cols; i++)
        {
            PotionTile tile = _inventoryTiles.GetTile(0, i);
            tile.onSelectClicked = PotionClicked;
            inputManager.AddSelectorIgnore(tile.btnSelect.collider);
            tile.ShowNoPotion();
            if (i < potions.Count())
            {
                _inventoryTiles.GetTile(0, i).Fill(potions[i], false, false);
                _inventoryTiles.GetTile(0, i).stockAmount.SetActive(false);
                _inventoryTiles.GetTile(0, i).noStockAmount.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Recomputes the amounts from the used list and refills the occupied slots after a potion use.
    /// </summary>
    private void RefreshPotions()
    {
        PotionDisplayerInfo[] potions = GetPotionsList();
        // Loops over the potion list, stopping at the last slot, so only the first five potions
        // are shown, matching InitIventory.
        for (int i = 0; i < potions.Count() && i < _inventoryTiles.cols; i++)
        {
            _inventoryTiles.GetTile(0, i).Fill(potions[i], false, false);
            _inventoryTiles.GetTile(0, i).stockAmount.SetActive(false);
            _inventoryTiles.GetTile(0, i).noStockAmount.SetActive(false);
        }
    }

    /// <summary>
    /// Toggles target selection per potion. The first click on a potion selects a target if any of
    /// that potion is left. A second click on the same potion cancels and sets potionFlag, and a
    /// third click selects again: clicks A, A, A give select, cancel, select. Clicking a different
    /// potion always goes to the selection branch. A potion with amount 0 is remembered but not
    /// selected.
    /// </summary>
    private void PotionClicked(PotionDisplayerInfo data)
    {
        if (lastPotionClicked == data.data && !potionFlag)
        {
            CancelUsePotion();
            potionFlag = true;
        }
        else
        {
            if (data.amount > 0)
            {
                SelectPotionTarget(data.data);
            }
            lastPotionClicked = data.data;
            potionFlag = false;
        }
    }

    /// <summary>
    /// Cancels any pending selection, shows the potion's remaining amount, blocks the top bar
    /// buttons and swaps each living character's action button for its potion button. The input
    /// manager then calls UsePotion or UsePotionCanceled.
    /// </summary>
    private void SelectPotionTarget(Potion potion)
    {
        CancelUsePotion();
        Debug.Log("SelectedPotion: " + potion.ToString());
        _world.UpdatePotionAmount(GetPotionAmount(potion));
        SetButtonsEnabled(false);
        SetUsePotionInCharacters(true);
        selectedPotionState = true;
        inputManager.SelectPotionTarget(potion, UsePotion, UsePotionCanceled);
    }

    /// <summary>
    /// Leaves potion mode before applying the potion. When the gameplay accepts the use, the first
    /// slot holding that potion is marked used; the slots are refreshed either way.
    /// </summary>
    private void UsePotion(SelectActionStep.InputInfo info)
    {
        Debug.Log("PotionTarget: " + info.target.ToString());
        HidePotionInButton();
        if (_gameplay.UsePotion(info))
        {
            for (int i = 0; i < _inventoryTiles.cols; i++)
            {
                PotionDisplayerInfo potionInfo = _inventoryTiles.GetTile(0, i).potionInfo;
                if (potionInfo.data == info.potion)
                {
                    _inventoryTiles.GetTile(0, i).IsUsed();
                    break;
                }
            }
        }
        RefreshPotions();
    }

    /// <summary>
    /// Returns the amount stored in the first slot that holds the potion, or -1 when no slot holds
    /// it.
    /// </summary>
    private int GetPotionAmount(Potion potion)
    {
        for (int i = 0; i < _inventoryTiles.cols; i++)
        {
            PotionDisplayerInfo potionInfo = _inventoryTiles.GetTile(0, i).potionInfo;
            if (potionInfo.data == potion)
            {
                return potionInfo.amount;
            }
        }
        return -1;
    }

    public void CancelUsePotion()
    {
        inputManager.CancelPotion();
    }

    private void UsePotionCanceled()
    {
        Debug.Log("UsePotionCanceled!");
        HidePotionInButton();
    }

    /// <summary>
    /// Undoes what SelectPotionTarget set up, on both the used path and the cancelled path.
    /// </summary>
    private void HidePotionInButton()
    {
        SetUsePotionInCharacters(false);
        selectedPotionState = false;
        SetButtonsEnabled(true);
    }

    private void SetButtonsEnabled(bool enabled)
    {
        foreach (ButtonComponent button in buttonsToBlock)
        {
            button.Button.buttonEnabled = enabled;
        }
    }

    /// <summary>
    /// Each inventory potion's amount is 1 minus its uses in _usedPotions. A potion listed once and
    /// used once therefore shows 0, and PotionClicked will not select it. The delegate runs first
    /// so the used list is current.
    /// </summary>
    private PotionDisplayerInfo[] GetPotionsList()
    {
        if (updateUsedPotions != null)
        {
            updateUsedPotions(_usedPotions);
        }

        PotionDisplayerInfo[] potions = new PotionDisplayerInfo[_userPotions.Count];
        for (int i = 0; i < _userPotions.Count; i++)
        {
            int amount = 1;
            amount -= GetUsedAmount(_userPotions[i]);
            potions[i] = new PotionDisplayerInfo(_userPotions[i], amount);
        }
        return potions;
    }

    private int GetUsedAmount(Potion potion)
    {
        int used = 0;
        foreach (Potion usedPotion in _usedPotions)
        {
            if (usedPotion == potion)
            {
                used++;
            }
        }
        return used;
    }

    public void SetInteractivity(bool enabled)
    {
        _enabled = enabled;
        UpdateInteractivity();
    }

    /// <summary>
    /// One flag gates the tiles, inventory and target selection: input needs the HUD enabled,
    /// unlocked, not animating and not in auto battle. _enabled starts false, so nothing is
    /// interactive until SetInteractivity(true). While anyone is attacking, the info button stays
    /// locked and the final call leaves the inventory disabled even when interactive. Because
    /// _world and the inventory are used here, Init must run before this.
    /// </summary>
    private void UpdateInteractivity()
    {
        bool interactive = !_locked && _enabled && !_animating && !_autoBattleEnabled;

        if (_cardsTiles != null)
        {
            _cardsTiles.SetInteractivity(interactive);
        }
        if (_inventoryTiles != null)
        {
            _inventoryTiles.SetInteractivity(interactive);
        }

        inputManager.potionTargetEnabled = interactive;
        if (interactive)
        {
            inputManager.EnableTargetSelection();
        }
        else
        {
            inputManager.DisableTargetSelection();
        }

        bool anyoneAttacking = _gameplay != null && _gameplay.IsAnyoneAttacking;
        _world.btnCharactersInfo.Button.locked = !interactive || anyoneAttacking;
        SetInventoryEnabled(interactive && !anyoneAttacking);
    }

    public void SetInventoryEnabled(bool enabled)
    {
        _inventoryTiles.SetInteractivity(enabled);
    }

    /// <summary>
    /// Builds one row of tiles and moves the layer left by half the measured row width; a row 600
    /// wide puts the layer at x = -300.
    /// </summary>
    private TilesCreator<Tile> CreateTiles<Tile>(int amount, string tileId, string tilePath, GameObject layer, Vector3 spacing) where Tile : DorviLor.Section
    {
        TilesCreator<Tile> tiles = new TilesCreator<Tile>(1, amount, tileId, tilePath, layer, spacing, new Vector2(0.5f, 0f), false, true, null);
        Vector3 position = layer.transform.localPosition;
        position.x = tiles.GetBounds(false, true).size.x * -0.5f;
        layer.transform.localPosition = position;
        return tiles;
    }

    /// <summary>
    /// Removes the static EasyTouch handlers and the tutorial handler, then disposes the input
    /// manager and both tile rows. Removing a handler that was never added has no effect.
    /// </summary>
    public void Dispose()
    {
        EasyTouch.On_DragStart -= TryStartCheckingAllAttack;
        EasyTouch.On_Drag -= TryDoAllAttack;
        loc.tutorialManager.onWaitingEventStart -= TryStartSpecialMoveTutorial;

        if (inputManager != null)
        {
            inputManager.Dispose();
        }
        if (_inventoryTiles != null)
        {
            _inventoryTiles.Dispose();
        }
        if (_cardsTiles != null)
        {
            _cardsTiles.Dispose();
        }
        _inventoryTiles = null;
        _cardsTiles = null;
    }

    /// <summary>
    /// Passes the gameplay manager to every character tile, so InitHud must have built the tiles
    /// first.
    /// </summary>
    public void SetGameplay(GameplayManager gameplay)
    {
        _gameplay = gameplay;
        for (int i = 0; i < cardTilesCount; i++)
        {
            GetTile(i).gameplayManager = gameplay;
        }
    }

    /// <summary>
    /// Builds max(cards, minTilesAmount) tiles: 4 cards with the default 6 gives 6 tiles. Each tile
    /// gets its own atlas sprite by index and shares the input manager, and its two buttons go on
    /// the selector's ignore list.
    /// </summary>
    private void CreateCharacterTiles(List<CharacterState> cards)
    {
        _cardsTiles = CreateTiles<BattleHUDCharacterTile>(Mathf.Max(cards.Count, minTilesAmount), "HUDTile", "Prefabs/Ingame/BattleHUDTile", tilesLayer, tilesSpacing);
        for (int i = 0; i < cardTilesCount; i++)
        {
            BattleHUDCharacterTile tile = GetTile(i);
            tile.ChangePic(i);
            tile.input = inputManager;
            inputManager.AddSelectorIgnore(tile.btnAction.collider);
            inputManager.AddSelectorIgnore(tile.btnUsePotion.collider);
        }
    }

    private BattleHUDCharacterTile GetTile(int index)
    {
        return _cardsTiles.GetTile(0, index);
    }

    /// <summary>
    /// Fills the first tiles from the cards in order and marks the rest empty. Each card's portrait
    /// is written into picsTexture at the tile sprite's UV rect, so the tile's atlas sprite shows
    /// that card.
    /// </summary>
    public void InitHud(List<CharacterState> cards)
    {
        CreateCharacterTiles(cards);

        int i = 0;
        for (; i < cards.Count; i++)
        {
            CharacterState card = cards[i];
            BattleHUDCharacterTile tile = GetTile(i);
            tile.Fill(card);
            tile.status.SetLevel(card.userCard.Level);
            if (card.isAlive)
            {
                tile.StateAlive();
            }
            else
            {
                tile.StateDead();
            }

            tk2dSprite pic = tile.characterPic;
            Rect uvRect = loc.GetUVRect(pic.CurrentSprite, picsTexture);
            string picName = TilePicCardScreen.GetPicName(card.userCard);
            Texture2D colorTexture = loc.bundlesManager.storage.GetObject<Texture2D>(picName, "UI/Pics");
            Texture2D alphaTexture = loc.bundlesManager.storage.GetObject<Texture2D>(picName + "a", "UI/Pics");
            // The portrait comes as a color texture plus a second texture named with an a suffix,
            // whose alpha is copied pixel by pixel. Both textures must have the same pixel count,
            // and the rect must match their size.
            Color[] colors = colorTexture.GetPixels();
            Color[] alphas = alphaTexture.GetPixels();
            for (int p = 0; p < colors.Length; p++)
            {
                colors[p].a = alphas[p].a;
            }
            picsTexture.SetPixels((int)uvRect.xMin, (int)uvRect.yMin, (int)uvRect.width, (int)uvRect.height, colors);

            // Links the character's controller to this tile so hit point and special energy
            // changes show on the tile's status bar.
            card.controller.hudItem = tile;
            card.controller.SetStatusBar(tile.status);
            card.controller.UpdateHitpoints(card);
            card.controller.UpdateSpecial(card);
        }

        for (; i < cardTilesCount; i++)
        {
            GetTile(i).StateEmpty();
        }

        // Uploads all portrait writes once after the loop, then unloads loaded assets that are no
        // longer in use.
        picsTexture.Apply();
        Resources.UnloadUnusedAssets();
    }

    /// <summary>
    /// Resets every living tile to its alive state; dead and empty tiles are left as they are.
    /// </summary>
    public void ShowTilesOn()
    {
        for (int i = 0; i < cardTilesCount; i++)
        {
            BattleHUDCharacterTile tile = GetTile(i);
            if (!tile.isEmpty && tile.character.isAlive)
            {
                tile.StateAlive();
            }
        }
    }

    /// <summary>
    /// Returns the living characters whose tiles have not acted this round.
    /// </summary>
    public List<CharacterState> GetRemainingCharacters()
    {
        List<CharacterState> remaining = new List<CharacterState>();
        for (int i = 0; i < cardTilesCount; i++)
        {
            BattleHUDCharacterTile tile = GetTile(i);
            if (!tile.isEmpty && tile.character.isAlive && tile.isWaitingInput)
            {
                remaining.Add(tile.character);
            }
        }
        return remaining;
    }

    /// <summary>
    /// Finds the character's tile. A special attack is possible only while that tile still waits
    /// for input, and never for a character without a tile.
    /// </summary>
    private bool CanDoSpecialAttack(CharacterState character)
    {
        for (int i = 0; i < cardTilesCount; i++)
        {
            BattleHUDCharacterTile tile = GetTile(i);
            if (!tile.isEmpty && tile.character == character)
            {
                return tile.isWaitingInput;
            }
        }
        return false;
    }

    /// <summary>
    /// Runs the special attack for the character's tile only if that tile still waits for input;
    /// the search stops at the first matching tile.
    /// </summary>
    private void DoSpecialAttackShortcut(CharacterState character)
    {
        for (int i = 0; i < cardTilesCount; i++)
        {
            BattleHUDCharacterTile tile = GetTile(i);
            if (!tile.isEmpty && tile.character == character)
            {
                if (tile.isWaitingInput)
                {
                    tile.DoSpecialAttack();
                }
                return;
            }
        }
    }

    /// <summary>
    /// Uses the same lookup as DoSpecialAttackShortcut but runs a normal attack, which the tile
    /// skips during its tutorial.
    /// </summary>
    private void DoAttackShortcut(CharacterState character)
    {
        for (int i = 0; i < cardTilesCount; i++)
        {
            BattleHUDCharacterTile tile = GetTile(i);
            if (!tile.isEmpty && tile.character == character)
            {
                if (tile.isWaitingInput)
                {
                    tile.DoNormalAttack();
                }
                return;
            }
        }
    }

    /// <summary>
    /// Shows each living tile's elemental damage ratio against the new target; a null target or a
    /// dead character hides the marker.
    /// </summary>
    private void OnTargetChange(CharacterState character)
    {
        for (int i = 0; i < cardTilesCount; i++)
        {
            BattleHUDCharacterTile tile = GetTile(i);
            if (tile.isEmpty)
            {
                continue;
            }
            if (character != null && tile.character.isAlive)
            {
                tile.ShowAttackRelation(tile.character.card.GetElementsRelationDamageRation(character.card));
            }
            else
            {
                tile.HideAttackRelation();
            }
        }
    }

    /// <summary>
    /// Only living tiles switch between the action and potion buttons; dead and empty tiles keep
    /// their buttons as they are.
    /// </summary>
    private void SetUsePotionInCharacters(bool enabled)
    {
        for (int i = 0; i < cardTilesCount; i++)
        {
            BattleHUDCharacterTile tile = GetTile(i);
            if (!tile.isEmpty && tile.character.isAlive)
            {
                tile.SetUsePotionButton(enabled);
            }
        }
    }
}
