/*
 * A collectable is launched from a spawner and lobbed onto its landing spot, then later flies into
 * its picker or vanishes. The manager hands it its start point, destination, picker and delay
 * through Move. The tween callbacks then chain by name: OnSpawnTime, goingDown, doAnim and
 * endedIntro. PickedUp ends in exactly one manager notification, either CollectableTouchCharacter
 * or VanishedCollectable, and that keeps the manager's on-screen count in step.
 */
using UnityEngine;
using System;
using Commons;

public class CollectableObject : MonoBehaviour 
{
	public Renderer SpriteRender;
    public AudioClip pickSound;
	public CollectableObject Opposite;

    public string id { get; set; }
    public CharacterState picker
    {
        get { return _picker; }
    }

    public bool isLast
    {
        get { return _isLast; }
    }


    private CollectablesManager _collectablesManager;
    private CharacterState _picker;
    private bool _isLast;
    private Vector3 _to;
    private float _totalTime;
    private float _lobHeight;

    public CollectableObjectType type;
	public int value;
    public float explDistance = 40f;
    public float lifeTime = 2f;

	private TimersManager _timersManager;
	private SimpleTimer _timer;

    public void Move(CollectablesManager manager, float time, Vector3 from, Vector3 to, TimersManager timersManager, CharacterState picker, bool isLast)
	{
		_collectablesManager = manager;
		_timersManager = timersManager;
		gameObject.transform.position = from;
		_to = to;
		_picker = picker;
        _isLast = isLast;
		// A zero delay spawns at once. Any other delay keeps the sprite hidden until the timer
		// fires, and an earlier timer is disposed first so only one is pending.
		if(time != 0)
		{
			SpriteRender.enabled = false;
			TryDestroyTimer();
			_timer = _timersManager.CreateTimer(OnSpawnTime);
			_timer.Start(TimeSpan.FromSeconds(time));
		}
		else
		{
			OnSpawnTime();
		}
	}

	void OnSpawnTime()
	{
		_totalTime = 0.5f;
        // Random.value is in [0,1], so the arc peaks between 100 and 340 units. For example, 0.5
        // gives 220.
        _lobHeight = 100f + UnityEngine.Random.value * 240f;
		SpriteRender.enabled = true;
        // Two tweens run together. The sprite child rises for half of the 0.5 s and falls back in
        // goingDown, while the root slides linearly to _to over the whole 0.5 s. This gives a lob
        // whose vertical offset returns to zero.
        iTween.MoveBy(SpriteRender.gameObject, iTween.Hash("y", _lobHeight, "time", _totalTime / 2, "easeType", iTween.EaseType.easeOutQuad, "oncomplete", "goingDown", "oncompletetarget", gameObject));
		iTween.MoveTo(gameObject, iTween.Hash("position", _to, "time", _totalTime, "easeType", iTween.EaseType.linear, "oncomplete", "endedIntro"));
	}


    /// <summary>
    /// The fall mirrors the rise exactly, using the same height and half-time. When it completes,
    /// doAnim plays the object's legacy Animation.
    /// </summary>
    void goingDown()
    {
        iTween.MoveBy(SpriteRender.gameObject, iTween.Hash(
            "y", -_lobHeight, 
            "time", _totalTime / 2, 
            "easeType", iTween.EaseType.easeInCubic,
            "oncomplete", "doAnim", 
            "oncompletetarget", gameObject));
    }

	void endedIntro()
	{
		TryDestroyTimer();
	}

	void doAnim()
	{
		animation.Play();
	}

    public void PickedUp()
    {    
        if (pickSound != null)
        {
            ModelLocator.instance.audioManager.Play(pickSound);
        }
        // If the picker is dead, the item is not collected: Vanished(true) reports it so the
        // manager plays the default explosion.
        if (!_picker.isAlive)
        {
            // On character death
            Vanished(true, null);
            return;
        }

        // CHARGED items report contact and are destroyed immediately, with no flight and no energy
        // gain.
        if (type == CollectableObjectType.CHARGED)
        {
            _collectablesManager.CollectableTouchCharacter(this);
            Vanished(false, null);
        }
        else
        {
            TryDestroyTimer();
            // Other items fly to the picker's center, jittered by up to 10 units on each axis,
            // over 0.25 s. endedPickUp then finishes the pickup.
            Vector3 pos = _picker.controller.modelData.centerPosition.position;
            pos.x += UnityEngine.Random.Range(-10f, 10f);
            pos.y += UnityEngine.Random.Range(-10f, 10f);
            iTween.MoveTo(gameObject, iTween.Hash("position", pos, "time", 0.25f, "easetype", iTween.EaseType.easeInQuad, "oncomplete", "endedPickUp"));            
        }
    }

    /// <summary>
    /// The item's value is added to the picker's energy bar before the special meter is refreshed
    /// and the manager is told.
    /// </summary>
    void endedPickUp()
    {
        _picker.energyBar += value;

        _picker.controller.UpdateSpecial(_picker);
        _collectablesManager.CollectableTouchCharacter(this);
        GameObject.Destroy(gameObject);
    }


    /// <summary>
    /// With doAnim false, the manager is not notified here, so the caller must already have
    /// reported the item.
    /// </summary>
    void Vanished(bool doAnim, GameObject particle)
    {
        if (doAnim)
        {
            _collectablesManager.VanishedCollectable(this, particle);
        }

        TryDestroyTimer();
        GameObject.Destroy(gameObject);
    }

    public float DistanceTo(CollectableObject o)
    {
        Vector3 a = this.transform.position;
        Vector3 b = o.transform.position;

        return Vector3.Distance(a, b);
    }

	void TryDestroyTimer()
	{
		if(_timer != null)
		{
			_timer.Dispose();
			_timer = null;
		}
	}
}
