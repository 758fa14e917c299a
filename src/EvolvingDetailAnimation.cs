/*
 * Animates a card's attack and hit points moving from an old card's values to a new card's values,
 * then reports the end through a stored callback. Initialized stores both cards, the callback and
 * a sound clip. The overload that takes a skip flag starts the work at once when the flag is true.
 * DoEvolutionAnimation gives each named attribute its old and new limits and counts how many will
 * animate. It then either writes the end values at once or starts each attribute's animation.
 * OnEndedAnimText counts the animations that have finished and invokes the callback once the count
 * reaches that total.
 */
using System;
using UnityEngine;

public class EvolvingDetailAnimation : MonoBehaviour {
    /// <summary>
    /// These names must equal the GameObject name of an entry in attributes, or GetAttribute
    /// throws.
    /// </summary>
    private const string ATTRIBUTE_ATT = "attack"; 
    private const string ATTRIBUTE_HP = "hp";

    public Animation detailAnim;
    public Animation[] bgNewlevelDetail;
    public AttributeLevelUpDisplayer[] attributes;

    public tk2dTextMesh titleNewLevel;
    
    public GameObject arrows;
    public GameObject nextLevelContainer;

    private UserCard _oldCard;
    private UserCard _newCard;
    private Action _callback;
    private AudioClip _statsLevelUpFx;
    /// <summary>
    /// Number of attribute animations that have ended so far, compared against _totalToAnim.
    /// </summary>
    private int _count;
    private int _totalToAnim;
    /// <summary>
    /// When true, DoEvolutionAnimation writes final values directly, and CallFinishAnim only
    /// invokes the callback.
    /// </summary>
    private bool _skipFinishCallbackAnim;

    public void Initialized(UserCard old, UserCard newCard, Action callback, AudioClip clip) {
        _oldCard = old;
        _newCard = newCard;
        _callback = callback;
        _statsLevelUpFx = clip;
    }

    /// <summary>
    /// With skip true, the animation runs inside this call, so both cards must already be valid
    /// here. On that path the callback is left to CallFinishAnim.
    /// </summary>
    public void Initialized(UserCard old, UserCard newCard, Action callback, AudioClip clip, bool skipFinishCallbackAnim) {
        _oldCard = old;
        _newCard = newCard;
        _callback = callback;
        _statsLevelUpFx = clip;
        _skipFinishCallbackAnim = skipFinishCallbackAnim;

        if(_skipFinishCallbackAnim) {
            DoEvolutionAnimation();
        }
    }

    public void Dispose() {
        for(int index = 0; index < attributes.Length; index++) {
            attributes[index].Dispose();
        }
    }

    public void DoEvolutionAnimation() {
        FillAttribute(ATTRIBUTE_ATT, _oldCard.Attack, _newCard.Attack);
        FillAttribute(ATTRIBUTE_HP, _oldCard.HitPoints, _newCard.HitPoints);
        // Counted only after both attributes have received their limits from FillAttribute.
        _totalToAnim = GetTotalAnimations();
        
        if(_skipFinishCallbackAnim) {
            // This path never touches _count and never invokes _callback.
            SetFinishStatsValues();
        } else {
            DoAttributeAnim();
        }
    }

    private void SetFinishStatsValues() {
        for(int index = 0; index < attributes.Length; index++) {
            // Set on every pass of the loop, so the arrows stay hidden when attributes is empty.
            arrows.SetActive(true);
            AttributeLevelUpDisplayer attribute = attributes[index];
            attribute.displayer.text = attribute.endStatsValue.ToString();
            attribute.displayer.Commit();
            attribute.AnimIfHas();
        }
    }
    
    private int GetTotalAnimations() {
        int toAnimTotal = 0;
        for(int index = 0; index < attributes.Length; index++) {
            if(attributes[index].HasToAnim()) {
                toAnimTotal++;
            }
        }
        return toAnimTotal;
    }
    
    private void DoAttributeAnim() {
        arrows.SetActive(true);
        ModelLocator.instance.audioManager.Play(_statsLevelUpFx);

        for(int index = 0; index < attributes.Length; index++) {
            // Each attribute gets OnEndedAnimText for its end and ForceUpdateTexts for text
            // refreshes while it runs.
            attributes[index].StartAnim(OnEndedAnimText, ForceUpdateTexts);
        }
    }

    /// <summary>
    /// The threshold check also runs for a null attribute. With _totalToAnim 2, the second non-null
    /// end raises _count to 2 and fires the callback. With a total of 0, the first call fires it.
    /// </summary>
    private void OnEndedAnimText(AttributeLevelUpDisplayer attribute) {
        if(attribute != null) {
            attribute.levelUpAnim.gameObject.SetActive(false);
            attribute.levelUpAnim.Stop();
            _count++;
        }

        if(_count >= _totalToAnim) {
            _callback();
        }
    }

    private void SetOnNewLevelContainer() {
        nextLevelContainer.SetActive(true);
    }

    /// <summary>
    /// Every Animation and its ColorAnim is enabled in the first loop before any Animation plays in
    /// the second.
    /// </summary>
    private void InitializedBgAnim() {
        foreach(Animation ba in bgNewlevelDetail) {
            ba.enabled = true;
            ColorAnim colAnim = ba.gameObject.GetComponent<ColorAnim>();
            colAnim.enabled = true;
        }

        foreach(Animation ba in bgNewlevelDetail) {
            ba.Play();
        }
    }

    /// <summary>
    /// Without the skip flag, this starts the stat animation. With the flag, that animation already
    /// ran in Initialized, so only the callback is left.
    /// </summary>
    private void CallFinishAnim() {
        titleNewLevel.gameObject.SetActive(true);
        
        if(!_skipFinishCallbackAnim) {
            DoEvolutionAnimation();
        } else {
            _callback();
        }
    }

    /// <summary>
    /// Writes the attribute's current value, not its end value, so the text follows the animation
    /// step by step.
    /// </summary>
    private void ForceUpdateTexts(AttributeLevelUpDisplayer attribute) {
        attribute.displayer.text = attribute.currentAttValue.ToString();
        attribute.displayer.Commit();
    }
    
    private void FillAttribute(string name, int oldValue, int newValue) {
        GetAttribute(name).SetLimits(oldValue, newValue);
    }
    
    /// <summary>
    /// Linear search that compares each attribute's GameObject name with the name given. The first
    /// match wins, and no match throws InvalidOperationException.
    /// </summary>
    private AttributeLevelUpDisplayer GetAttribute(string name) {
        foreach(AttributeLevelUpDisplayer a in attributes) {
            if(a.name == name) {
                return a;
            }
        }
        throw new InvalidOperationException("No hay ningun atributo para animar con el nombre: " + name);
    }
    
    private void Awake() {}

    private void Start() {}

    private void Update() {}
}
