/*
 * Holds the prefabs that a scene assigns to this singleton for floating text, collectables,
 * characters and explosions, and picks variants by attack ratio or state name.
 */
using UnityEngine;

public class GlobalPrefabRegistry : MonoSingleton<GlobalPrefabRegistry>
{
    public GameObject CollectableTextMesh;
    public GameObject CollectableBadTextMesh;

    public GameObject CriticalHitMessage;
    public GameObject CriticalHitMessageWeak;
    public GameObject CriticalHitMessageStrong;
    public GameObject ScratchMessage;
    public GameObject SurgeMessage;
    
    public GameObject[] ResistStateMessages;
    
    public GameObject DamageTextMesh;
    public GameObject DamageTextMeshWeak;
    public GameObject DamageTextMeshStrong;

    public GameObject characterPrefab;
    public GameObject cinematicCharacterPrefab;
    
    public GameObject collectable_explosion_red; 
    public GameObject collectable_explosion_blue; 
    public GameObject collectable_explosion_bad; 


    /// <summary>
    /// A ratio above 1 picks the strong prefab and below 1 the weak one, so 1.2 gives strong and
    /// 0.8 gives weak; exactly 1 or NaN falls through to the normal prefab.
    /// </summary>
    public GameObject GetCriticalMessage (float attackRatio)
    {
        if (attackRatio > 1f)
        {
            return CriticalHitMessageStrong;    
        }

        if (attackRatio < 1f)
        {
            return CriticalHitMessageWeak;    
        }

        return CriticalHitMessage;
    }

    /// <summary>
    /// Case-insensitive substring match on prefab names: the first match in array order wins, an
    /// empty state matches the first element, and null means no match.
    /// </summary>
    public GameObject GetResistStateMessage (string state)
    {
        foreach (GameObject textMesh in ResistStateMessages)
        {
            if (textMesh.name.ToLower().Contains(state.ToLower()))
            {
                return textMesh;
            }
        }

        return null;    
    }

    /// <summary>
    /// Uses the same ratio thresholds as GetCriticalMessage.
    /// </summary>
    public GameObject GetDamageText (float attackRatio)
    {
        if (attackRatio > 1f)
        {
            return DamageTextMeshStrong;    
        }

        if (attackRatio < 1f)
        {
            return DamageTextMeshWeak;    
        }

        return DamageTextMesh;
    }
}
