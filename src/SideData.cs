/*
 * Owns one side of a battle: its slot transforms, its characters and a link to the opposing side.
 * CreateCharacter instantiates the generic character prefab into a slot, builds it from the card
 * and links it to its CharacterState. It then sets the initial pose for dead characters, and enemy
 * characters also get ready for the intro jump. DoIntro then makes every character jump, and
 * Dispose tears them all down.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Commons;

public class SideData : MonoBehaviour, IDisposable
{
    public Side side;
    public Transform[] positions;
    public Transform[] fxsPositions;
    public Transform specialFXsPosition;
    public float introJumpDuration = 1f;
    public GameObject introJumpPos;
    /// <summary>
    /// The list reference is readonly, but its contents are added to in CreateCharacter and cleared
    /// in Dispose.
    /// </summary>
    public readonly List<CardCharacterController> characters = new List<CardCharacterController>();
    public SideData other;
    protected CardCharacterController lastThreat;
    public bool spawnsCollectables;

    public void DoIntro()
    {
        foreach (CardCharacterController character in characters)
        {
            // Every character jumps toward the same introJumpPos over introJumpDuration seconds.
            character.DoIntroJump(introJumpPos.transform, TimeSpan.FromSeconds(introJumpDuration));
        }
    }    

    public void CreateCharacter(UserCard userCard, 
                                int posIdx, 
                                CharacterState state, 
                                TimersManager timersManager, 
                                BattleEndType deathType,
                                GameObject shadowLayer)
    {
        CardCharacterController newChar = InstantiateGenericCharacter(posIdx);

        string charModel = userCard.Card.AnimationModel.ToLower();

        // An "attackPos" child under the slot is optional. Its object, or null, is passed to
        // Create.
        Transform tempTransform = ModelLocator.instance.FindInChildren(positions[posIdx], "attackPos");

        newChar.Create(charModel, 
            state.userCard.Level, 
            timersManager, 
            userCard.Card.Rarity, 
            this.side == Side.ENEMY, 
            userCard.Card,
            shadowLayer,
            tempTransform != null ? tempTransform.gameObject : null);
        
        newChar.transform.parent = positions[posIdx];
        newChar.transform.localPosition = Vector3.zero;

        characters.Add(newChar);
        // The state and controller are linked before the hitpoint and special bars are drawn from
        // the state.
        state.controller = newChar;
        newChar.UpdateHitpoints(state);
        newChar.UpdateSpecial(state);
        // Characters that are already dead are posed according to the battle end type: dead,
        // stunned or hidden.
        if (!state.isAlive)
        {
            if (deathType == BattleEndType.DEATH)
                newChar.SpawnDead();
            else if (deathType == BattleEndType.STUN)
                newChar.DieStunned();
            else if (deathType == BattleEndType.ESCAPE)
                newChar.Hide();
        }

        if (this.side == Side.ENEMY)
            newChar.PrepareToIntroJump(introJumpPos.transform.position);
    }


    private CardCharacterController InstantiateGenericCharacter(int posIdx)
    {
        GameObject charGO = (GameObject)Instantiate(MonoSingleton<GlobalPrefabRegistry>.Instance.characterPrefab);
        charGO.transform.parent = positions[posIdx];
        charGO.transform.localPosition = Vector3.zero;
        charGO.transform.localScale = Vector3.one;

        CardCharacterController charCtr = charGO.GetComponent<CardCharacterController>();
        // posIdx indexes both positions and fxsPositions, so both arrays need at least posIdx + 1
        // entries.
        charCtr.position = this.positions[posIdx];
        charCtr.fxPosition = this.fxsPositions[posIdx];
        charCtr.positionIdx = posIdx;
        charCtr.side = this;

        return charCtr;
    }

    public void Dispose(){
        if (characters != null)
        {
            foreach (CardCharacterController ch in characters)
            {
                // Skips entries that are null, which under Unity's equality includes destroyed
                // objects. Each remaining controller is disposed before its object is destroyed.
                if (ch != null)
                {
                    ch.Dispose();   
                    Destroy(ch.gameObject);
                }

            }
        }
        characters.Clear();
    }


}

/// <summary>
/// Serializable record of one state object's side, slot, character and type.
/// </summary>
[System.Serializable]
public class StateData
{
    public Side side;
    public int positionIdx;
    public Transform position;
    public CardCharacterController character;
    public string type;
    public GameObject stateObj;

}
