/*
 * Runs one character's slot in the battle HUD: it shows the portrait frame, status bar, HP warning
 * and elemental advantage markers, and turns taps into attacks. A tap attacks. A long tap with a
 * full energy bar opens a special move overlay, and the next touch-up anywhere either fires the
 * special attack, if it lands on useSpecialMoveArea, or just closes the overlay. _currentState
 * picks the matching background and decides isWaitingInput, and any attack moves the tile to
 * Pressed until StateAlive resets it. A special move tutorial mode blocks normal attacks until the
 * special attack is used.
 */
using System.Collections.Generic;
using UnityEngine;

public class BattleHUDCharacterTile : DorviLor.Section
{
    /// <summary>
    /// Each state name must match the name of one object in backgrounds, since ChangeState
    /// activates only the object named like the state.
    /// </summary>
    private const string STATE_ALIVE = "Alive";
    private const string STATE_PRESSED = "Pressed";
    private const string STATE_SPECIAL_MOVE = "SpecialMove";

    public StatusBar status;
    public tk2dSprite picFrame;
    public tk2dSprite characterPic;
    public GameObject[] backgrounds;
    public AudioClip specialMoveFX;
    public GameObject specialMoveButton;
    public GameObject deadDisplayer;
    public GameObject infoDisplayer;
    public GameObject warningHP;
    public GameObject attackStrong;
    public GameObject attackWeak;
    public GameObject specialMoveInput;
    public Collider useSpecialMoveArea;
    public GameObject specialMoveTutorialTap;
    public GameObject specialMoveTutorialSwipe;

    private List<ParticleSystem> _specialParticles;
    private bool _isDoingTutorial;
    private bool _showingSpecialInfo;
    private CharacterState _character;

    public HSVManager hsvManager;
    public MeshRenderer[] objsToTint;
    public HSVColor colorNormal;
    public HSVColor colorActionSelected;
    public HSVColor colorDead;
    public DorviLor.Button btnAction;
    public DorviLor.Button btnUsePotion;
    public GameplayManager gameplayManager;

    private string _currentState;

    /// <summary>
    /// HP fraction at or below which the warning shows; at 0.2, a character with 150 of 1000 HP
    /// shows it.
    /// </summary>
    public float warningLimitRatio = 0.2f;

    public CharacterState character
    {
        get { return _character; }
    }

    public InputManager input { get; set; }

    /// <summary>
    /// A tile counts as empty once StateEmpty has hidden its info display.
    /// </summary>
    public bool isEmpty
    {
        get { return !infoDisplayer.activeSelf; }
    }

    /// <summary>
    /// Any state except Pressed waits for input, including the initial unset state. Dead and empty
    /// tiles are put in Pressed so they never count as waiting.
    /// </summary>
    public bool isWaitingInput
    {
        get { return _currentState != STATE_PRESSED; }
    }

    private ModelLocator loc
    {
        get { return ModelLocator.instance; }
    }

    /// <summary>
    /// Collects the special move overlay's particle systems for CheckUseSpecialMove to stop. The
    /// tile starts with its action button enabled and its potion button disabled.
    /// </summary>
    public override void Initialize()
    {
        status.onHPChanged = OnHPChanged;
        HideAttackRelation();
        HideSpecialMoveTutorials();
        hsvManager.Initialize();
        _specialParticles = new List<ParticleSystem>();
        loc.FindParticles(specialMoveInput, _specialParticles, true);
        base.Initialize();
        SetUsePotionButton(false);
    }

    private void ChangeState(string state)
    {
        _currentState = state;
        foreach (GameObject background in backgrounds)
        {
            background.SetActive(background.name == state);
        }
    }

    /// <summary>
    /// The warning shows only while the character is alive, so a dead character at zero HP does not
    /// keep it.
    /// </summary>
    private void OnHPChanged()
    {
        bool showWarning = character.isAlive && status.hitPoints.ratio <= warningLimitRatio;
        warningHP.SetActive(showWarning);
        character.controller.EnableWarningHPFX(showWarning);
    }

    /// <summary>
    /// A ratio below 1 shows attackWeak, a ratio above 1 shows attackStrong, and exactly 1 shows
    /// neither.
    /// </summary>
    public void ShowAttackRelation(float attackRatio)
    {
        attackWeak.SetActive(attackRatio < 1f);
        attackStrong.SetActive(attackRatio > 1f);
    }

    public void HideAttackRelation()
    {
        attackWeak.SetActive(false);
        attackStrong.SetActive(false);
    }

    public void Fill(CharacterState character)
    {
        _character = character;
        // The frame sprite is chosen by the card's element name.
        picFrame.SetSprite("Gameplay_Element_" + _character.userCard.Card.Element);
    }

    /// <summary>
    /// A tap attacks and a long tap opens the special move, while the potion button reacts to both
    /// tap and long tap. The touch-up handler is static, so Dispose removes it.
    /// </summary>
    protected override void RegisterButtons()
    {
        base.RegisterButtons();
        RegisterButton(btnUsePotion, TryUsePotion);
        btnUsePotion.onLongTap = TryUsePotion;
        RegisterButton(btnAction, DoNormalAttack);
        btnAction.onLongTap = TryUseSpecialMove;
        EasyTouch.On_TouchUp += CheckUseSpecialMove;
    }

    private void TryUsePotion()
    {
        input.TryUsePotionIn(_character);
    }

    public void SetUsePotionButton(bool enabled)
    {
        btnAction.buttonEnabled = !enabled;
        btnUsePotion.buttonEnabled = enabled;
    }

    public override void Dispose()
    {
        EasyTouch.On_TouchUp -= CheckUseSpecialMove;
        base.Dispose();
    }

    /// <summary>
    /// Closes an open overlay when the app is paused, since the touch-up that would close it may
    /// not arrive.
    /// </summary>
    private void OnApplicationPause(bool pauseStatus)
    {
        if (pauseStatus && specialMoveInput.activeSelf)
        {
            DisableSpecialMoveInput();
        }
    }

    public bool IsUseSpecialMoveInput()
    {
        return specialMoveInput.activeSelf;
    }

    /// <summary>
    /// Any touch-up while the overlay is open ends it. A release over useSpecialMoveArea fires the
    /// special attack first; in both cases the particles stop and the overlay closes.
    /// </summary>
    private void CheckUseSpecialMove(Gesture gesture)
    {
        if (!specialMoveInput.activeSelf)
        {
            return;
        }

        Ray ray = Camera.main.ScreenPointToRay(gesture.position);
        RaycastHit[] hits = Physics.RaycastAll(ray);
        foreach (RaycastHit hit in hits)
        {
            if (hit.collider == useSpecialMoveArea)
            {
                DoSpecialAttack();
                break;
            }
        }

        foreach (ParticleSystem particles in _specialParticles)
        {
            particles.Stop();
        }
        DisableSpecialMoveInput();
    }

    /// <summary>
    /// Only a tile that still waits for input has an overlay to cancel.
    /// </summary>
    public void TryCancelSpecialMove()
    {
        if (isWaitingInput && specialMoveInput.activeSelf)
        {
            DisableSpecialMoveInput();
        }
    }

    /// <summary>
    /// Hides the move description if one was shown, and while the tutorial runs, steps the tutorial
    /// back one step. DoSpecialAttack clears the tutorial flag before this runs, so a successful
    /// special move does not step back.
    /// </summary>
    private void DisableSpecialMoveInput()
    {
        specialMoveInput.SetActive(false);
        if (_showingSpecialInfo && gameplayManager != null)
        {
            gameplayManager.world.ViewSpecialMoveDescription(false, null);
        }
        if (_isDoingTutorial)
        {
            loc.tutorialManager.BackToPrevStep();
        }
    }

    /// <summary>
    /// Needs a full energy bar. Outside the tutorial the move's description is shown and
    /// remembered, so DisableSpecialMoveInput can hide it.
    /// </summary>
    private void TryUseSpecialMove()
    {
        if (!_character.energyBarFilled)
        {
            return;
        }

        specialMoveInput.SetActive(true);
        specialMoveTutorialTap.SetActive(false);
        loc.audioManager.Play(specialMoveFX);
        DispatchActivateSpecialTutorialEvent();
        if (!_isDoingTutorial)
        {
            gameplayManager.world.ViewSpecialMoveDescription(true, _character.userCard);
            _showingSpecialInfo = true;
        }
    }

    private void DispatchActivateSpecialTutorialEvent()
    {
        loc.tutorialManager.ListenEvent("activateSpecialAttack");
    }

    /// <summary>
    /// Clears the tutorial flag first, so closing the overlay afterward does not step the tutorial
    /// back. The special attack is then registered with the input manager before the action is
    /// chosen.
    /// </summary>
    public void DoSpecialAttack()
    {
        HideSpecialMoveTutorials();
        btnAction.buttonEnabled = false;
        specialMoveButton.SetActive(false);
        input.DoSpecialAttack(_character);
        DoAttack();
    }

    /// <summary>
    /// Super users skip the tutorial visuals and get the event at once. Other players see the tap
    /// and swipe hints, and their normal attacks are blocked until they use a special attack.
    /// </summary>
    public void StartTutorial()
    {
        if (loc.UserInfo.isSuperUser)
        {
            DispatchActivateSpecialTutorialEvent();
            return;
        }

        _isDoingTutorial = true;
        specialMoveTutorialTap.SetActive(true);
        specialMoveTutorialSwipe.SetActive(true);
    }

    private void HideSpecialMoveTutorials()
    {
        _isDoingTutorial = false;
        specialMoveTutorialTap.SetActive(false);
        specialMoveTutorialSwipe.SetActive(false);
    }

    public void DoNormalAttack()
    {
        if (!_isDoingTutorial)
        {
            DoAttack();
        }
    }

    /// <summary>
    /// Asks the character's current input source for an action; when none comes back, the user's
    /// remaining turns end. The tile is marked Pressed in both cases.
    /// </summary>
    public void DoAttack()
    {
        SelectActionStep.InputInfo info = _character.input.ChoiceAction(_character, gameplayManager.battle);
        if (info != null)
        {
            ShowAttack(info);
        }
        else
        {
            gameplayManager.EndRemainingUserCardTurns();
        }
        TargetSelectionEnded(null);
    }

    private void ShowAttack(SelectActionStep.InputInfo info)
    {
        gameplayManager.ShowUserAttack(_character, info);
    }

    private void TargetSelectionEnded(SelectActionStep.InputInfo info)
    {
        btnAction.Hide();
        ChangeState(STATE_PRESSED);
        specialMoveButton.SetActive(false);
        TrySetMaterials();
        hsvManager.ApplyHSV(colorActionSelected);
    }

    /// <summary>
    /// Renderer.material gives the first renderer its own material instance. That instance is named
    /// after the character, shared with the other renderers and registered once with the HSV
    /// manager, so a tint applies to this tile alone.
    /// </summary>
    private void TrySetMaterials()
    {
        if (objsToTint.Length <= 0)
        {
            return;
        }

        Material material = objsToTint[0].material;
        material.name = _character.ToString();
        for (int i = 1; i < objsToTint.Length; i++)
        {
            objsToTint[i].material = material;
        }
        if (!hsvManager.materialToTint.Contains(material))
        {
            hsvManager.materialToTint.Add(material);
        }
    }

    public void ChangePic(int index)
    {
        characterPic.SetSprite("HudItemDefault" + index);
    }

    public void StateEmpty()
    {
        // Pressed keeps an empty tile out of isWaitingInput and out of auto attacks.
        ChangeState(STATE_PRESSED);
        infoDisplayer.SetActive(false);
        btnAction.Hide();
    }

    public void StateAlive()
    {
        // btnAction is shown before the state change because ShowNormal and ShowSpecialMove return
        // early while its object is inactive.
        btnAction.Show();
        btnAction.buttonEnabled = true;
        specialMoveInput.SetActive(false);
        if (_character.energyBarFilled)
        {
            ShowSpecialMove();
        }
        else
        {
            ShowNormal();
        }
        deadDisplayer.SetActive(false);
        TrySetMaterials();
        hsvManager.ApplyHSV(colorNormal);
    }

    public void StateDead()
    {
        specialMoveInput.SetActive(false);
        ChangeState(STATE_PRESSED);
        specialMoveButton.SetActive(false);
        btnAction.Hide();
        deadDisplayer.SetActive(true);
        HideAttackRelation();
        TrySetMaterials();
        hsvManager.ApplyHSV(colorDead);
    }

    public void ShowNormal()
    {
        // Skips when the action button is hidden or the state is already Alive.
        if (!btnAction.gameObject.activeSelf || _currentState == STATE_ALIVE)
        {
            return;
        }
        ChangeState(STATE_ALIVE);
        specialMoveButton.SetActive(false);
    }

    public void ShowSpecialMove()
    {
        if (!btnAction.gameObject.activeSelf || _currentState == STATE_SPECIAL_MOVE)
        {
            return;
        }
        ChangeState(STATE_SPECIAL_MOVE);
        specialMoveButton.SetActive(true);
    }

    public override void Reset()
    {
    }
}
