/*
 * Shows one user card's level, name, class icon, attack and HP in a screen section, and stores the
 * card in the screen state. Fill makes the data object visible and populates it; Clear only hides
 * it and leaves the stored card in place.
 */
using UnityEngine;
using DorviLor;
using TMPro;
using RalvoNo;

public class UnitInfoDisplayer : ScreenBase<UnitInfoDisplayer.ScreenState> {
    public const string SCREEN_ID = "UnitInfo";
    public const string PREFAB_PATH = "Prefabs/SinglePlayer/Collection/UnitInfo";

    public const string CLASS_SPRITE_ID = "Class_";

    public GameObject DataGameObject;
    public tk2dSprite ClassIcon;

    public ComponentHolder _attackStatComponentHolder;
    public ComponentHolder _hpStatComponentHolder;
    public ComponentHolder _labelLevelComponentHolder;
    public ComponentHolder _LabelNameComponentHolder;


    public void Fill(UserCard card) {
        DataGameObject.SetActive(true);
        
        stateData.card = card;

        ((LabelComponent)_labelLevelComponentHolder.GetComponentInstance()).Text = card.Level.ToString(); 
        ((LabelComponent)_LabelNameComponentHolder.GetComponentInstance()).Text = card.Card.Name;
        // The sprite name is the Class_ prefix followed by the string form of the card's class
        // value.
        ClassIcon.SetSprite( CLASS_SPRITE_ID + card.Card.CardClass);
        
        var attackComponent = (StatComponent)_attackStatComponentHolder.GetComponentInstance();
        StatComponent hpComponent = (StatComponent) _hpStatComponentHolder.GetComponentInstance();
        // Each stat component gets the card's current value and the card definition's maximum,
        // then is shrunk to half size in x and y with z left at 1.
        attackComponent.SetStatComponent(CardStat.Attack, stateData.card.Attack, stateData.card.Card.MaxAttack);
        attackComponent.transform.localScale = new Vector3(0.5f, 0.5f, 1);
        hpComponent.SetStatComponent(CardStat.HP, stateData.card.HitPoints, stateData.card.Card.MaxHP);
        hpComponent.transform.localScale = new Vector3(0.5f, 0.5f, 1);
       
    }

    public override void Reset() {
    }

    protected override ScreenState GetNewStateData() {
        return new ScreenState();
    }

    public void Clear() {
        DataGameObject.SetActive(false);
    }

    public class ScreenState {
        public UserCard card;
        public string specialMoveName;
    }
}
