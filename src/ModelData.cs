/*
 * Holds a character model's anchor transforms and animation labels. FillPositionData resolves each
 * configured bone name to a child object, and it must run before the position getters, which read
 * those objects. The getters look up an attack-specific anchor by attack name or id, then by
 * animation, ignoring case, and fall back to a default anchor.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class ModelData : MonoBehaviour
{
    public Transform centerPosition;
    public Transform attackingPosition;
    public bool loopJumping;

    public SmoothMoves.BoneAnimation boneAnim;

    public AttackModelData[] attackingSpecificPositions;
    public AttackModelData[] defendingSpecificPositions;
    protected Transform statesCenteredPosition;

    public float jumpHeight = 50f;
    public float targetScale = 1f;


    public Vector3 targetOffset = new Vector3(0f, 50f, 0f);

    public string ACTION_TAUNT = "taunt";
    public string ACTION_IDLE = "idle";
    public string ACTION_IDLE_2 = "idle2";

    public string ACTION_ATTACKING_SLASH = "attacking1";
    public string ACTION_ATTACKING_THRUST = "attacking0";
    public string ACTION_ATTACKING_PROJECTILE = "usingPowerUp";
    public string ACTION_ATTACKING_USING_MAGIC = "usingMagic";

    public string ACTION_GETTINGHIT = "gettingHit";

    public string ACTION_CELEBRATING = "celebrating";
    public string ACTION_JUMPFORWARD = "salto";
    public string ACTION_JUMPBACK = "salto atras";

    public string ACTION_WEAKENED = "weakened";

    public string shadowPrefabPath;

    public Transform StatesCenteredPositon { get { return statesCenteredPosition; } }

    public string statesCenteredPositionBoneName;
    /// <summary>
    /// Maps the attack's animation key to this model's label: "slash", "projectile", "thrust" and
    /// "using_magic", ignoring case. Any other key returns null.
    /// </summary>
    public string GetAttackLabel(AttackType attack)
    {
        switch (attack.Animation.ToLower())
        {
            case "slash":
                return ACTION_ATTACKING_SLASH;
            
            case "projectile":
                return ACTION_ATTACKING_PROJECTILE;
            
            case "thrust":
                return ACTION_ATTACKING_THRUST;

            case "using_magic":
                return ACTION_ATTACKING_USING_MAGIC;
        }
        return null;
    }

    /// <summary>
    /// Fills each entry's GameObj from the child found by its boneName, through ModelLocator's
    /// search.
    /// </summary>
    public void FillPositionData()
    {
        for (int i = 0; i < attackingSpecificPositions.Length; i++)
        {
            attackingSpecificPositions[i].GameObj = FindInChildren(transform, attackingSpecificPositions[i].boneName).gameObject;
        }
        for (int i = 0; i < defendingSpecificPositions.Length; i++)
        {
            defendingSpecificPositions[i].GameObj = FindInChildren(transform, defendingSpecificPositions[i].boneName).gameObject;
        }
        statesCenteredPosition = FindInChildren(transform, statesCenteredPositionBoneName);
    }

    private Transform FindInChildren(Transform transform, string id)
    {
        return ModelLocator.instance.FindInChildren(transform, id);
    }


    /// <summary>
    /// Tries a match on the attack's Name first, then on its Animation. So "Fireball" with
    /// animation "projectile" matches an entry for either.
    /// </summary>
    public Transform GetAttackPositionByAttackType(AttackType att)
    {
        for (int i = 0; i < attackingSpecificPositions.Length; i++)
        {
            if (attackingSpecificPositions[i].attackId.ToLower() == att.Name.ToLower())
            {
                return attackingSpecificPositions[i].GameObj.transform;
            }
        }
		for (int i = 0; i < attackingSpecificPositions.Length; i++)
		{
			if (attackingSpecificPositions[i].attackId.ToLower() == att.Animation.ToLower())
			{
				return attackingSpecificPositions[i].GameObj.transform;
			}
		}

        // No match falls back to the generic attacking position.
        return attackingPosition;
    }

    public Transform GetDefendPositionByAttackType(AttackType att)
    {
        for (int i = 0; i < defendingSpecificPositions.Length; i++)
        {
            // The defend lookup matches on the attack's Id, whereas the attack lookup matches on
            // its Name.
            if (defendingSpecificPositions[i].attackId.ToLower() == att.Id.ToLower())
            {
                return defendingSpecificPositions[i].GameObj.transform;
            }
        }
		for (int i = 0; i < defendingSpecificPositions.Length; i++)
		{
			if (defendingSpecificPositions[i].attackId.ToLower() == att.Animation.ToLower())
			{
				return defendingSpecificPositions[i].GameObj.transform;
			}
		}


        // No match falls back to the model's center.
        return centerPosition;
    }

    static Dictionary<string, int> mo;
}
/// <summary>
/// Pairs an attack key with a bone name. GameObj is hidden in the inspector and filled at runtime
/// by FillPositionData.
/// </summary>
[System.Serializable]
public class AttackModelData
{
    public string attackId;
    public string boneName;
    [HideInInspector]
    public GameObject GameObj;
}
