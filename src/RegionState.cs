/*
 * Shows one world-map region as unlocked or locked by recoloring its sprite and child sprites and
 * toggling its lock graphic, shield and collider. On Start, CheckRegion picks the state from the
 * model. A region that the content tester flags as just unlocked and that was not opened before
 * plays the unlock animation instead of switching state. StartAnimatingColor tweens the colors
 * from disableColor to enableColor through AnimateColor and ends in DoCallback. DoCallback plays
 * the extra animations, shows the named shield and runs the callback that AnimateDisable stored.
 */
using System;
using IxvoDex.Commons;
using UnityEngine;

public class RegionState : MonoBehaviour
{
	public Color enableColor = Color.white;

	public GameObject regionState;
    public GameObject[] extrasAnimObj;
	public GameObject lockGraphic;
	public GameObject shield;
	public GameObject shieldRegionName;
	public string unlockAnimation;
	public string shielAnimation;
	public string extraAnimation;
	public AudioClip unlockFX;
	public WorldMapScreen worldmap;
    public string regionId;
    public tk2dBaseSprite[] childItems;
    public float unlockTime;
    public Collider regionCollider;
    public tk2dBaseSprite regionSprite;
	public Color disableColor;
	
	private System.Action callback;

    protected bool doingIn;

	/// <summary>
	/// Captured once by the field initializer, while CheckRegion also reads ModelLocator.instance
	/// directly.
	/// </summary>
	private ModelLocator loc = ModelLocator.instance;

	private void Start()
	{
		CheckRegion();
	}

	public void CheckRegion()
	{
		// Every branch starts with the shield hidden; only StateEnable can turn it back on.
		SetShieldOff();
		Region region;
		if (ModelLocator.instance.Regions.TryGet(regionId, out region))
		{
			string unlockedRegionId = loc.contentTester.unlockedRegionId;
			if(unlockedRegionId != null && unlockedRegionId == regionId)
			{
				Region rew = ModelLocator.instance.UserInfo.GetRegionById(regionId);
								
                // The flag is cleared only on this first-open path, so the unlock animation and
                // metric happen once; an already opened region just shows as enabled.
                if (!rew.WasOpenedBefore)
                {						
					loc.contentTester.unlockedRegionId = null;
					loc.MetricEvent("map.lastRegionUnlocked", "id", regionId);
						
                    // With a null callback, DoCallback finishes after the extras and shield
                    // without calling anything further.
                    AnimateDisable(null);
                }
                else
                {
					StateEnable(region);
				}
               
			}
            else if(loc.UserInfo.UnlockedRegions.Contains(region))
            {
				StateEnable(region);
			}
            else
            {
				StateDisable();
			}
		}
		else
		{
			StateDisable();
		}
	}
	
	private void SetShieldOn(bool showName)
	{
		// Does nothing unless both shield and shieldRegionName are assigned.
		if (shield == null)
			return;

		if (shieldRegionName == null)
			return;

		shield.SetActive(true);
		shieldRegionName.SetActive(showName);
	}

	private void SetShieldOff()
	{
		if (shield == null)
			return;

		if (shieldRegionName == null)
			return;

		shield.SetActive(false);
	}
	
	public void StateEnable(Region region)
	{
		regionCollider.enabled = true;
		regionSprite.color = enableColor;

		if (lockGraphic != null)
			lockGraphic.SetActive(false);
	
		foreach (var child in childItems) 
		{
			child.color = enableColor;
		}
        if (extrasAnimObj != null && extrasAnimObj.Length > 0)
        {
            foreach (var extraItem in extrasAnimObj)
            {
                extraItem.animation.Play();
            }
        }
			

		// The selector ranks unlocked regions by the number after the "region" prefix, and the
		// region with the highest rank is returned; event regions and ids without a numeric suffix
		// rank -1. For example, region3 and region12 yield region12.
		Region lastRegion = loc.UserInfo.UnlockedRegions.Max(unlockedRegion =>
		{
            const string REGION_PREFIX = "region";
            int number;
            if (!unlockedRegion.IsEvent && unlockedRegion.Id.StartsWith(REGION_PREFIX) && int.TryParse(unlockedRegion.Id.Substring(REGION_PREFIX.Length), out number))
                return number;

            return -1;
        });

		// Only the highest-numbered unlocked region shows the shield, and without its name label.
		if (region != null && lastRegion != null && region.Id == lastRegion.Id)
			SetShieldOn(false);
		else
			SetShieldOff();
	}

	public void StateDisable()
	{
		regionSprite.color = disableColor;
		SetShieldOff();

		if (lockGraphic != null)
			lockGraphic.SetActive(true);

		foreach (var child in childItems) 
		{
			child.color = disableColor;
		}
	}

	public void AnimateDisable(Action onAnimEndCallback)
	{
		callback = onAnimEndCallback;
		
		if (regionState != null)
		{
			// The unlock sound plays only when regionState is assigned, together with the
			// animation.
			regionState.animation.Play(unlockAnimation);
			loc.audioManager.Play(unlockFX);
		}
	}
	
	public void StartAnimatingColor()
	{
		// iTween calls AnimateColor and DoCallback by name through messages on this GameObject, so
		// renaming either method silently stops the color updates or the final callback.
		iTween.ValueTo(this.gameObject, iTween.Hash("from", disableColor, "to", enableColor, "time", unlockTime, "onupdate", "AnimateColor", "oncomplete", "DoCallback"));
	}
	
	private void AnimateColor(Color colorTween)
	{
		regionSprite.color = colorTween;
		
		foreach (var child in childItems) 
		{
			child.color = colorTween;
		}
	}
	
	private void DoCallback()
	{		
		if (extrasAnimObj != null && extrasAnimObj.Length > 0)
		{
			foreach (var extraItem in extrasAnimObj)
			{
				extraItem.animation.Play();
			}
		}
		
		if (shield != null)
		{
			// Unlike the enabled state, the shield here shows the region name.
			SetShieldOn(true);
			shield.animation.Play(shielAnimation);
		}

		if (callback != null)
			callback();
	}	

	protected void GoNewRegion()
	{
		worldmap.GoNewRegion();
	}
}
