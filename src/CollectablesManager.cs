/*
 * Turns score amounts into physical collectable objects, scatters them below a spawner and tracks
 * them until every one has been picked or has vanished. Spawn breaks each score into item values,
 * instantiates good items and their Opposite counterparts plus an optional bomb, shuffles them and
 * hands each a staggered drop through LocateCollectables. CollectAll stores the end callback and
 * schedules PickedUp on every item on screen. The objects report back through
 * CollectableTouchCharacter or VanishedCollectable, which decrement the shared count; when the
 * count reaches zero, the stored callback runs.
 */
using UnityEngine;
using System.Collections.Generic;
using Commons;
using System;

public class CollectablesManager : MonoBehaviour
{    
    /// <summary>
    /// Horizontal scatter is ± x around the spawner. The vertical drop is up to y below it.
    /// </summary>
    public Vector2 spawnOffset = new Vector2(50, 20);
    public GameObject fxLayer;
    
    // Spawn collectables with a random delay
    public float spawnSecondsMin = 1f;
    public float spawnSecondsMax = 2f;
    private const float TABLET_SCALE = 0.75f;
	public TimersManager timersManager { get; set; }
	private List<CollectableObject> _collectablesOnScreen = new List<CollectableObject>();
	private int _collectablesOnScreenCount;

    public GameObject[] collectablesPrefabs;
    public GameObject collectableBombPrefab;

    private System.Action<int, CollectableObject> _itemPicked;
    private System.Action _collectEnded;
    private System.Random _random = new System.Random();
    public System.Action<CharacterState> onCharacterLastCollectablePicked;

    /// <summary>
    /// The two fields below are filled once in Awake from the GOOD prefabs. The list keeps prefab
    /// order, and the dictionary maps each value to its prefab.
    /// </summary>
    private List<int> _goodItemScores = new List<int>();
    private Dictionary<int, GameObject> _goodItemsByScore = new Dictionary<int, GameObject>();


    private ModelLocator loc { get { return ModelLocator.instance; } }

    void Awake()
    {        
        CreateData();
    }

    void CreateData()
    {
        foreach (GameObject prefab in collectablesPrefabs)
        {
            CollectableObject obj = prefab.GetComponent<CollectableObject>();
            if (obj.type == CollectableObjectType.GOOD)
            {                
                _goodItemScores.Add(obj.value);
                // Dictionary.Add throws if two GOOD prefabs share the same value.
                _goodItemsByScore.Add(obj.value, prefab);
            }
        }        
    }

    /// <summary>
    /// Breaks the score down into GemValues which are easy to loop over when creating items
    /// </summary>
    private List<int> GetScoresToSpawn(int scoreToSpawn, List<int> scoreLimits)
    {
        List<int> ret = new List<int>();

        // Greedy breakdown that walks the limits from last to first and takes each value as often
        // as it fits. With limits [1,5,10] and 27, it yields 10,10,5,1,1. A remainder smaller than
        // every limit is dropped.
        int idx = scoreLimits.Count;
        while (--idx >= 0 && scoreToSpawn > 0)
        {
            int val = scoreLimits[idx];            
            while (scoreToSpawn >= val)
            {
                scoreToSpawn -= val;
                ret.Add(val);
            }
        }
        return ret;
    }

    // Changes all the balanced value type into individual items
    private List<CollectableObject> InstantiateObjects(
        List<int> gemsValues, 
        Dictionary<int, GameObject> prefabs, 
        bool useOpposite
        )
    {        
        List<CollectableObject> ret = new List<CollectableObject>();
        int i = 0;
        foreach (int val in gemsValues)
        {            
            // The value must be a key from GetScoresToSpawn, and useOpposite swaps in the Opposite
            // prefab of the matching good item.
            GameObject prefab = prefabs[val];  
            if (useOpposite)
            {
                prefab = prefab.GetComponent<CollectableObject>().Opposite.gameObject;
            }
            GameObject item = (GameObject)Instantiate(prefab);

            item.transform.parent = transform;
            // Items are shrunk to 0.75 on tablets and stay at 1 otherwise. Z scale is always left
            // at 1.
            float targetScale = (loc.isTablet) ? TABLET_SCALE : 1f;
            item.transform.localScale = new Vector3(targetScale, targetScale, 1f);
            CollectableObject collectableObject = item.GetComponent<CollectableObject>();            
            ret.Add(collectableObject);

            // The id is built from the name of the prefab actually instantiated, so opposite items
            // carry the opposite prefab's name.
            collectableObject.id = prefab.name + "_" + i;
        }
        return ret;
    }

    protected CollectableObject InstantiateBomb()
    {
        GameObject item = (GameObject)Instantiate(collectableBombPrefab);
        item.transform.parent = transform;
        CollectableObject collectableObject = item.GetComponent<CollectableObject>();
        collectableObject.id = collectableBombPrefab.name;
        return collectableObject;   
    }
    
    private static readonly TimeSpan COLLECT_START_DELAY = TimeSpan.FromSeconds(0.3);
    private static readonly TimeSpan COLLECT_DELAY = TimeSpan.FromMilliseconds(25);
    public void CollectAll(System.Action onEnded)
    {
        // With nothing on screen, the callback runs immediately and is not stored.
        if (_collectablesOnScreenCount <= 0)
        {
            onEnded();
            return;
        }

        _collectEnded = onEnded;
        TimeSpan startDelay = COLLECT_START_DELAY;

        foreach (CollectableObject obj in _collectablesOnScreen)
        {
            // Pickups are staggered: the first fires at 0.3 s and each later one 25 ms after the
            // previous, so the third fires at 0.35 s.
            timersManager.Wait(startDelay, obj.PickedUp);

            startDelay += COLLECT_DELAY; 
        }      
    }

    public void Spawn(CharacterState character, CardCharacterController target, int energy)
    {
        // Convenience form that spawns only good items worth energy, with no bad items, no bomb
        // and no callbacks.
        Spawn(character, target, null, energy, 0, false, null, null, null);
    }

    /// <summary>
    /// Spawn the specified picker, spawner, cards, goodScore, badScore, bomb, itemPicked and collectEnded.
    /// </summary>
    public void Spawn(CharacterState picker,
        CardCharacterController spawner, 
        List<CharacterState> cards, 
        int goodScore, 
        int badScore, 
        bool bomb,
        System.Action<int, CollectableObject> itemPicked, 
        System.Action collectEnded, 
        List<string> collected)
    {                
        _itemPicked = itemPicked;

        // Bad items are broken down with the good value table and then swapped to each prefab's
        // Opposite in InstantiateObjects.
        List<int> goodItemsScores = GetScoresToSpawn(goodScore, _goodItemScores);        
        List<int> badItemsScores = GetScoresToSpawn(badScore, _goodItemScores);
        List<CollectableObject> goodItens = InstantiateObjects(goodItemsScores, _goodItemsByScore, false);
        List<CollectableObject> badItens = InstantiateObjects(badItemsScores, _goodItemsByScore, true);

        var list = new List<CollectableObject>(goodItens);
        list.AddRange(badItens);        
        if (bomb)
        {
            list.Add(InstantiateBomb());
        }
        // Mix collectables
        ExtensionMethod.Shuffle(list);
        // Drop at spawn point
        LocateCollectables(picker, list, spawner);
    }

    /// <summary>
    /// Gives every item its own landing spot and a cumulative delay, then registers it as on
    /// screen.
    /// </summary>
    void LocateCollectables(CharacterState picker, List<CollectableObject> list, CardCharacterController spawner)
    {
        // Get locations.
        List<Vector3> locations = GetPositions(spawner.transform.position, list.Count);
        
        int locationIdx = 0;
        // Create next spawn time.
        float totalTime = 0f;

        foreach (CollectableObject item in list)
        {
            // Only the first item in the shuffled list keeps its pick sound, so a batch plays at
            // most one sound.
            if (locationIdx > 0)
            {
                item.pickSound = null;
            }
            // Create target.
            Vector3 target = locations[locationIdx++];           

            // The delays accumulate: with min 1 and max 2, draws of 1.4 then 1.9 drop the second
            // item at 3.3 s.
            totalTime += spawnSecondsMin + ((spawnSecondsMax - spawnSecondsMin) * (float)_random.NextDouble());
            // isLast is true only for the final list entry, by reference.
            item.Move(this, totalTime, spawner.transform.position, target, timersManager, picker, item == list[list.Count - 1]);
            _collectablesOnScreenCount++;
            _collectablesOnScreen.Add(item);
        }
    }

    /// Get a list of Vector3 based in a center position, offset and quantity of items.
    private List<Vector3> GetPositions(Vector3 spawnerPos, int totalItems)
    {
        // Each position is random within the offsets. The positions are then sorted by descending
        // y and given z values that decrease by index.
        List<Vector3> ret = new List<Vector3>();
        Vector3 newPos;
        for (int i = 0; i < totalItems; i++)
        {
            newPos = new Vector3();

            // Random.Next excludes its upper bound, so with offset 50 the x value falls in
            // [spawner.x − 50, spawner.x + 49].
            newPos.x = spawnerPos.x + _random.Next(-(int)spawnOffset.x, (int)spawnOffset.x);
            // The result is always below the spawner: with offset 20, y ranges from spawner.y − 20
            // to spawner.y − 1.
            newPos.y = spawnerPos.y - 1 - (_random.Next((int)spawnOffset.y));

            ret.Add(newPos);
        }


        // Bubble one axis sort: some collectables will pass others
        for (int i = 0; i < totalItems; i++)
        {
            newPos = ret[i];

            // Each later entry with a higher y is swapped into slot i, so once the inner loop ends
            // slot i holds the highest remaining y.
            for (int j = i + 1; j < totalItems; j++)
            {
                Vector3 compare = ret[j];

                if (compare.y > newPos.y)
                {
                    ret[i] = compare;
                    ret[j] = newPos;
                    newPos = compare;
                }
            }

            // Fix depth
            newPos.z = spawnerPos.z - 10 - i;
            ret[i] = newPos;
        }
        return ret;
    }

    /// <summary>
    /// CHARGED items skip the explosion. Only the item flagged isLast fires
    /// onCharacterLastCollectablePicked with its picker.
    /// </summary>
    public void CollectableTouchCharacter(CollectableObject obj)
    {
        if (obj.type != CollectableObjectType.CHARGED)
        {
            SpawnParticleSingleExplosion(obj);
        }
        if (obj.isLast && onCharacterLastCollectablePicked != null)
        {
            onCharacterLastCollectablePicked(obj.picker);
        }
        _collectablesOnScreenCount--;
        _collectablesOnScreen.Remove(obj);
        CheckCollectablesAmount();
    }

    /// <summary>
    /// Always spawns an explosion, using the given particle or, when it is null, the default for
    /// the item's type.
    /// </summary>
    public void VanishedCollectable(CollectableObject obj, GameObject particle)
    {
        SpawnParticleSingleExplosion(obj, particle);
        _collectablesOnScreenCount--;
        _collectablesOnScreen.Remove(obj);
        CheckCollectablesAmount();
    }

    protected void SpawnParticleSingleExplosion(CollectableObject obj)
    {
        SpawnParticleSingleExplosion(obj, null);
    }

    protected void SpawnParticleSingleExplosion(CollectableObject obj, GameObject particle)
    {
        // A null particle falls back to the registry's blue explosion for GOOD items and the red
        // one for BAD items.
        if (particle == null)
        {
            if (obj.type == CollectableObjectType.GOOD)
            {
                particle = MonoSingleton<GlobalPrefabRegistry>.Instance.collectable_explosion_blue;
            }
            else
            if (obj.type == CollectableObjectType.BAD)
            {
                particle = MonoSingleton<GlobalPrefabRegistry>.Instance.collectable_explosion_red;
            }
        }

        GameObject ps = (GameObject)Instantiate(particle);
        ps.transform.parent = fxLayer.transform;
        ps.transform.position = obj.transform.position;
    }

    private void CheckCollectablesAmount()
    {        
        // Invokes the callback stored by CollectAll once every tracked item has been removed.
        if (_collectablesOnScreenCount <= 0)
        {            
            _collectEnded();
        }
    }


}
