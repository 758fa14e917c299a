/*
 * Plays the attacking and hit effects for battle actions. Each public entry point fetches effect
 * data for the attack type from fxsConfig, then GetFXAssets picks the prefab for the card's
 * element and a random sound. The prefab is spawned at a position supplied by a character
 * controller and then reparented to a detached parent, so it stops moving with the character. A
 * special attacking effect is also tweened toward the defender.
 */
using UnityEngine;

public class VisualEffectsManager : MonoBehaviour
{
	public BattleFXsConfig fxsConfig;

	private DorviLor.AudioManager audioManager
	{
		get { return ModelLocator.instance.audioManager; }
	}

	private void GetFXAssets(Card card, EffectPrefabData data, Side side, out GameObject prefab, out AudioClip sound)
	{
		sound = null;
		// When no element matches the card, ed is left at the last entry; for example, with
		// entries fire and water and a wind card, the water entry is used.
		if (data.elements != null && data.elements.Length > 0)
		{
			ElementEffectData ed = data.elements[0];
			for (int i = 0; i < data.elements.Length; ++i)
			{
				ed = data.elements[i];
				if (ed.element.ToLower() == card.Element.ToLower())
				{
					break;
				}
			}

			prefab = ed.fxPrefab;
			// The enemy side uses the alternative prefab whenever one is set.
			if (side == Side.ENEMY && ed.fxPrefabOpp != null) prefab = ed.fxPrefabOpp;

			AudioClip[] sounds = ed.soundFX;
			// Random.Range with int bounds excludes the upper bound, so any index from 0 to
			// Length-1 can be picked.
			if (sounds != null && sounds.Length > 0) sound = sounds[Random.Range(0, sounds.Length)];
		}
		else
		{
			prefab = null;
		}
	}

	/// <summary>
	/// Particles are switched off while the object is moved and rescaled, then switched on again,
	/// so they restart at the new spot.
	/// </summary>
	private GameObject Spawn(GameObject prefab, Transform fxparent)
	{
		var fxGO = Instantiate(prefab) as GameObject;
		fxGO.transform.parent = fxparent;
		SetParticlesActive(fxGO, false);
		fxGO.transform.localPosition = Vector3.zero;
		fxGO.transform.localScale = Vector3.one;
		SetParticlesActive(fxGO, true);
		return fxGO;
	}

	/// <summary>
	/// Recurses into every child, so the whole hierarchy is toggled and each particle system found
	/// is played.
	/// </summary>
	private void SetParticlesActive(GameObject effect, bool state)
	{
		if (state)
		{
			effect.SetActive(true);
			if (effect.particleSystem != null)
			{
				effect.particleSystem.Play();
			}
		}
		else
		{
			effect.SetActive(false);
		}

		int n = -1;
		while (++n < effect.transform.childCount)
		{
			SetParticlesActive(effect.transform.GetChild(n).gameObject, state);
		}
	}

	private void Follow(GameObject fxGO, CardCharacterController attacker, CardCharacterController defender)
	{
		fxGO.transform.parent = transform;
		// Moves the effect linearly to the defender's state anchor over 0.6 seconds and calls
		// EndAnim on the effect when done.
		iTween.MoveTo(fxGO, iTween.Hash("from", 0, "to", 100, "position", defender.modelData.StatesCenteredPositon.transform.position,
								"time", 0.6f, "onupdatetarget", fxGO, "oncomplete", "EndAnim", "easetype", iTween.EaseType.linear));
	}

	private void Detach(GameObject fxGO, Transform detachedParent)
	{
		fxGO.transform.parent = detachedParent;
		fxGO.transform.localScale = Vector3.one;
	}



	public void SpawnAttack(CardCharacterController defender, CharacterState attacker, AttackType attackType)
	{
		ShowAttackEffect(attacker, defender, defender.GetDefendPositionByAttackType(attackType), attackType);
	}

	private void ShowAttackEffect(CharacterState attacker, CardCharacterController defender, Transform position, AttackType attackType)
	{
		var data = fxsConfig.GetDefendEffect(attackType);
		if (data == null) return;
		GameObject fx;
		AudioClip sound;
		GetFXAssets(attacker.card, data, attacker.controller.side.side, out fx, out sound);
		if (fx != null)
		{
			fx = Spawn(fx, position);
			// Hits that are not "Special" are detached to the defender's detachedParent; special
			// hits stay parented to the defend position.
			if (attackType.Target != "Special")
			{
				Detach(fx, defender.detachedParent);
			}
		}

		if (sound != null)
		{
			audioManager.Play(sound);
		}
	}

	public void SpawnAttacking(CardCharacterController defender, CharacterState attacker, AttackType attackType)
	{
		ShowAttackingEffect(attacker, defender, attacker.controller.GetAttackPositionByAttackType(attackType), attackType);
	}

	private void ShowAttackingEffect(CharacterState attacker, CardCharacterController defender, Transform position, AttackType attackType)
	{
		var data = fxsConfig.GetAttackEffect(attackType);
		if (data == null) return;
		GameObject fx;
		AudioClip sound;
		GetFXAssets(attacker.card, data, attacker.controller.side.side, out fx, out sound);
		if (fx != null)
		{
			fx = Spawn(fx, position);
			// Every attacking effect gets an auto-destroy component; hit effects get none here.
			fx.AddComponent<ShurikenAutoDestroy>();
			if (data.Special)
			{
				Follow(fx, attacker.controller, defender);
			}
			Detach(fx, attacker.controller.detachedParent);
		}

		if (sound != null)
		{
			audioManager.Play(sound);
		}
	}
}
