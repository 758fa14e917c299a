/*
 * Inspector-filled lookup of attack and defend effect sets. Each getter scans its array for the
 * first entry whose Id equals the attack type's Name, ignoring case, and returns null when no
 * entry matches.
 */
using UnityEngine;
public class BattleFXsConfig : MonoBehaviour
{
    public EffectPrefabData[] attackEffects;
    public EffectPrefabData[] defendEffects;

    /// <summary>
    /// Lower-casing both sides makes "Fire" and "fire" match. When two entries share an Id, the
    /// earlier one wins.
    /// </summary>
    public EffectPrefabData GetAttackEffect(AttackType type)
    {
        for (int i = 0; i < attackEffects.Length; i++)
        {
            if (attackEffects[i].Id.ToLower() == type.Name.ToLower())
            {
                return attackEffects[i];
            }
        }
        return null;
    }
    public EffectPrefabData GetDefendEffect(AttackType type)
    {
        for (int i = 0; i < defendEffects.Length; i++)
        {
            if (defendEffects[i].Id.ToLower() == type.Name.ToLower())
            {
                return defendEffects[i];
            }
        }
        return null;
    }
}

/// <summary>
/// For each element, holds the effect prefab, the Opp variant and the candidate sound clips.
/// Special is a plain flag.
/// </summary>
[System.Serializable]
public class EffectPrefabData
{
    public string Id;
    public bool Special;
    public ElementEffectData[] elements;
}

[System.Serializable]
public class ElementEffectData
{
    public string element;
    public GameObject fxPrefab;
    public GameObject fxPrefabOpp;
    public AudioClip[] soundFX;
}
