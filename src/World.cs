/*
 * The battle screen section: it holds the scene references, passes the battle's timer manager to
 * its child managers, and runs the HUD buttons, pause, the special-move intro and floating damage
 * numbers. Initialize finds the buttons and hides the intro animation. StartGame then sets buttons
 * for replay or tutorial, shows each living character's initial states and creates the
 * special-move description popup. Pausing broadcasts Pause, pauses both this battle's timers and
 * the global timers, and disables input; resuming reverses each step. Dispose tears down the child
 * managers and the background and resumes the global timers.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using P31RestKit;

public class World : DorviLor.Section
{
    private bool _isDisposed = false;
    private Commons.TimersManager _timersManager;

    public SideData leftSide;
    public SideData rightSide;

    public Transform backgroundContainer;
    public GameObject shadowsContainer;
    public GameObject rightTopHudItems;
    public GameObject waveTxtTopHudItems;
    public GameObject leftTopHudItems;
    public BattleHUD hud;
    public CollectablesManager collectables;
    public CameraAnchorShaker cameraShaker;
    public VisualEffectsManager effectManager;
    public StatesVisualEffectsManager statesFXManager;
    public AlphaObjectFader darkScreen;
    public AnimationEventListener specialMoveAnimation;
    public AudioClip chargeSpecialMoveFX;
    public GameObject characterDisplayer;
    private Action _onSpecialMoveEnded;

    public DorviLor.Button btnSkip;
    public ButtonComponent btnElements;
    public ButtonComponent btnAutoBattle;
    public ButtonComponent btnPause;
    public ButtonComponent btnCharactersInfo;
    public GameObject replayUI;
    public AudioClip selectUnitFx;
    public GameObject bgShadow;

    public GameObject eventBarContainer;
    public BossHud bossHud;

    private ModelLocator loc
    {
        get
        {
            return ModelLocator.instance;
        }
    }

    /// <summary>
    /// The setter passes the same manager to collectables, the states manager and the camera
    /// shaker, so it must be assigned before any timed effect or shake.
    /// </summary>
    public Commons.TimersManager timersManager
    {
        get
        {
            return _timersManager;
        }
        set
        {
            _timersManager = value;
            collectables.timersManager = value;
            statesFXManager.timersManager = value;
            cameraShaker.Init(timersManager);
        }
    }

    public bool userCardCanCelebrate { get; set; }
    public GameObject background { get; set; }
    public IngameSession ingame { get; set; }

    public override void Reset() { }

    private BattleState _battle;


    private int _potionAmount;
    private int _waveIndex;
    private int _totalWave;
    private CharacterState currentAttackTarget;

    public void UpdatePotionAmount(int amount)
    {
        _potionAmount = amount;
        ForceUpdateTexts();
    }

    public void SetWaveInfo(int waveIndex, int totalWave)
    {
        _waveIndex = waveIndex;
        _totalWave = totalWave;

        ForceUpdateTexts();
    }

    /// <summary>
    /// Adds the potion, wave, special-move and boss-name values used when dynamic texts refresh,
    /// which is why each setter above calls ForceUpdateTexts.
    /// </summary>
    protected override void FillDynamicTextsParameters(Dictionary<string, object> target)
    {
        base.FillDynamicTextsParameters(target);

        target["potionAmount"] = _potionAmount;
        target["wave"] = _waveIndex;
        target["totalWaves"] = _totalWave;
        target["specialMove"] = _specialMoveName;
        target["eventBossName"] = bossHud.BossName;
    }

    public override void Initialize()
    {
        // Looked up by hierarchy path under this object, replacing any references assigned in the
        // inspector.
        btnAutoBattle = RalvoNo.AbstractComponent.Find<ButtonComponent>("TopSprites/leftItems/btnAutoBattle", gameObject);
        btnPause = RalvoNo.AbstractComponent.Find<ButtonComponent>("TopSprites/rightItems/btnPause", gameObject);
        btnCharactersInfo = RalvoNo.AbstractComponent.Find<ButtonComponent>("TopSprites/rightItems/btnInfo", gameObject);
        btnElements = RalvoNo.AbstractComponent.Find<ButtonComponent>("TopSprites/rightItems/btnElements", gameObject);
        btnElements.Button.IsAnAnimatedButton = false;
        SetEventStatesTopHudGameObject(false);
        base.Initialize();
        hud.Init(this);

        specialMoveAnimation.gameObject.SetActive(false);
        // When the animation ends, SpecialMoveAnimationEnded runs the stored callback and restores
        // input.
        specialMoveAnimation.onAnimationEnded = SpecialMoveAnimationEnded;
    }

    public void RefreshBossBarEvent()
    {
        bossHud.RefreshStatusBar();
    }

    public void InitializeWaveState(SinglePlayerGameData gameData)
    {

    }

    public void DisposeStatusBarBossCardEvent(SinglePlayerGameData gameData)
    {

    }

    /// <summary>
    /// Passing true shows the event bar and hides the wave text and left items; passing false does
    /// the reverse.
    /// </summary>
    private void SetEventStatesTopHudGameObject(bool value)
    {
        eventBarContainer.SetActive(value);
        waveTxtTopHudItems.SetActive(!value);
        leftTopHudItems.SetActive(!value);
    }

    /// <summary>
    /// Stores onEnded for SpecialMoveAnimationEnded, blocks input until the animation ends, and
    /// refreshes texts so the new move name shows.
    /// </summary>
    public void ShowSpecialMoveIntro(Action onEnded, UserCard card)
    {
        _onSpecialMoveEnded = onEnded;
        _specialMoveName = GetSpecialMoveName(card);
        loc.ChangePicture(characterDisplayer, CardDetailTile.GetCharacterImageName(card), "UI/Details");
        SetInteractivity(false);
        specialMoveAnimation.gameObject.SetActive(true);
        specialMoveAnimation.animation.Play();
        loc.audioManager.Play(chargeSpecialMoveFX);
        ForceUpdateTexts();

    }

    private string _specialMoveName = string.Empty;
    /// <summary>
    /// Every space in the title becomes a line break followed by an indent, so "Fire Storm" shows
    /// as "FIRE" with an indented "STORM" on the next line.
    /// </summary>
    private readonly string SPECIAL_MOVE_NEW_LINE = Environment.NewLine + "          ";

    private string GetSpecialMoveName(UserCard card)
    {
        string title;
        string description;
        CardDetailTile.UpdateSpecialMoveInfo(card, out title, out description);
        title = title.Replace(" ", SPECIAL_MOVE_NEW_LINE);

        return title.ToUpper();
    }

    private void SpecialMoveAnimationEnded()
    {
        if (_onSpecialMoveEnded != null)
        {
            _onSpecialMoveEnded();
            // Cleared after the call, so a later animation end without a new intro does not run it
            // again.
            _onSpecialMoveEnded = null;
        }
        SetInteractivity(true);
        specialMoveAnimation.gameObject.SetActive(false);
    }

    public override void SetInteractivity(bool enabled)
    {
        base.SetInteractivity(enabled);
        hud.SetInteractivity(enabled);
    }

    protected override void RegisterButtons()
    {
        base.RegisterButtons();
        RegisterButton(btnPause.Button, ShowPause);
        RegisterButton(btnAutoBattle.Button, null);
        RegisterButton(btnCharactersInfo.Button, () => { ShowCharactersInfo(); });
        RegisterButton(btnSkip, DoQuit);
        RegisterButton(btnElements.Button, () => { ShowElementsInfo(); });

        // The character info button starts out locked once it is registered.
        btnCharactersInfo.Button.locked = true;
    }

    private void ShowElementsInfo()
    {
        if (hud.isSelectingPotionTarget)
        {
            hud.CancelUsePotion();
        }
        else
        {
            // Saves the current attack target and clears it while the overlay is shown;
            // OnElementsInfoClose selects it again.
            currentAttackTarget = hud.inputManager.currentAttackTarget;
            hud.inputManager.ClearAttackTarget();
            bgShadow.SetActive(true);
            SetInteractivity(false);
            // Any tap closes the overlay, and the handler unsubscribes itself on that first tap.
            EasyTouch.On_SimpleTap += OnElementsInfoClose;
            Debug.Log("Show Elements");
        }
    }

    private void OnElementsInfoClose(Gesture gesture)
    {
        EasyTouch.On_SimpleTap -= OnElementsInfoClose;
        SetInteractivity(true);
        bgShadow.SetActive(false);
        hud.inputManager.AttackTargetClicked(currentAttackTarget);
    }

    private void ShowCharactersInfo()
    {
        if (hud.isSelectingPotionTarget)
        {
            hud.CancelUsePotion();
        }
        else
        {
            ingame.ShowCharacterInfoPopUp();
        }
    }

    public void StartGame(BattleState battle, bool isReplay)
    {
        replayUI.SetActive(isReplay);
        if (isReplay)
        {
            btnSkip.Show();
            btnPause.Button.Hide();
        }
        else
        {
            btnSkip.Hide();
            btnPause.Button.Show();
        }

        // The tutorial check overrides the replay choice for the pause button: hidden during a
        // tutorial, shown otherwise, even in replays.
        if (loc.tutorialManager.isDoingTutorial)
        {
            btnPause.Button.Hide();
            btnCharactersInfo.Button.Hide();
            btnElements.Button.Hide();
        }
        else
        {
            btnPause.Button.Show();
            btnCharactersInfo.Button.Show();
            btnElements.Button.Show();
        }
        _battle = battle;
        hud.inputManager.battle = _battle;
        ShowInitialStatFXs(_battle.GetAllCharacters());
        TryPlayMusic();

        // The popup is created here, so ViewSpecialMoveDescription needs StartGame to have run
        // first.
        specialMoveDescription = loc.CreateSection(gameObject, "SpecialMoveDescription", "Prefabs/SpecialMoveDescription");
        ViewSpecialMoveDescription(false, null);
    }
    public DorviLor.SectionDefinition specialMoveDescription;
    public void ViewSpecialMoveDescription(bool show, UserCard card)
    {
        // Set to z -1200 on every call, before either opening or closing.
        specialMoveDescription.Section.gameObject.transform.localPosition = new Vector3(0, 0, -1200);
        if (show)
        {
            specialMoveDescription.Section.Open();
            (specialMoveDescription.Section as SpecialMoveDescriptionPopUp).Fill(card);

        }
        else
        {
            specialMoveDescription.Section.Close();
        }


    }

    private void TryPlayMusic()
    {
        var setting = background.GetComponent<DorviLor.MusicSetting>();
        if (setting != null)
        {
            loc.musicPlayer.ChangeMusic(setting);
        }
    }



    private void ShowInitialStatFXs(List<CharacterState> characters)
    {
        foreach (var c in characters)
        {
            if (c.isAlive)
            {
                c.controller.RefreshVisualStates(statesFXManager, c.GetActiveStates(), c.energyBarFilled);
            }
        }

    }

    private void ShowFloatingNumber(GameObject prefab, string text, Transform target, Vector3 position)
    {
        var go = Instantiate(prefab) as GameObject;
        var floatingText = go.GetComponent<DamageTextAnim>();
        floatingText.Create(text, target, position);
    }

    public void ShowHPParticle(CardCharacterController target, int hp, float attackRatio)
    {
        var position = target.fxPosition.position;
        // Adds a horizontal jitter within half the collider width; for a size.x of 2 the offset
        // falls between -1 and 1.
        float range = target.boxCollider.size.x * 0.5f;
        position.x += UnityEngine.Random.Range(-range, range);
        // The format "+#;-#;0" turns 25 into "+25", -7 into "-7" and 0 into "0".
        ShowFloatingNumber(GlobalPrefabRegistry.Instance.GetDamageText(attackRatio), hp.ToString("+#;-#;0"), target.fxPosition, position);
    }

    private void ShowPause()
    {
        if (hud.isSelectingPotionTarget)
        {
            hud.CancelUsePotion();
        }
        else if (ingame.ShowPause(PauseClosed))
        {
            PauseGameplay();
        }
    }

    private void Update()
    {
        bool isDoingTutorial = ModelLocator.instance.tutorialManager.isDoingTutorial;
        bool interactivityEnabled = this.interactivityEnabled;
        bool canListenEvents = _buttonsManager.canListenEvents;
        bool pressedEscape = Input.GetKeyUp(KeyCode.Escape);
        bool isLocked = btnPause.Button.locked;

        // Escape opens pause only outside the tutorial, with input enabled, buttons listening and
        // the pause button unlocked.
        if (!isDoingTutorial && interactivityEnabled && canListenEvents && pressedEscape && !isLocked)
        {
            ShowPause();
        }
    }

    private void PauseClosed(bool quit)
    {
        if (!quit)
        {
            ResumeGameplay();
        }
        else
        {
            DoQuit();
        }
    }

    private void DoQuit()
    {
        ingame.Quit();
    }

    private void PauseGameplay()
    {
        // DontRequireReceiver keeps children that have no Pause method from raising errors.
        BroadcastMessage("Pause", SendMessageOptions.DontRequireReceiver);
        timersManager.Pause();
        loc.timersManager.Pause();
        SetInteractivity(false);
    }

    private void ResumeGameplay()
    {
        BroadcastMessage("Unpause", SendMessageOptions.DontRequireReceiver);
        timersManager.Resume();
        loc.timersManager.Resume();
        SetInteractivity(true);
    }


    public override void Dispose()
    {
        cameraShaker.Dispose();
        // The global timers are resumed so that disposing the battle while paused does not leave
        // them stopped.
        ModelLocator.instance.timersManager.Resume();
        statesFXManager.Dispose();
        hud.Dispose();
        leftSide.Dispose();
        rightSide.Dispose();
        GameObject.Destroy(background);
        background = null;
        _battle = null;
        _isDisposed = true;
        base.Dispose();
    }
}
