/*
 * Base class for battle steps that show things on screen. It holds the battle, the world and the
 * acting character, and it offers floating messages such as a resisted-status notice. Subclasses
 * implement Start, which receives the callback to run when the step is over.
 */
using System;
using UnityEngine;
using IxvoDex.Commons;

public abstract class VisualStep : IDisposable, IStep {
	protected BattleState _battle;
	protected World _world;
	protected CharacterState _character;

	public VisualStep(BattleState battle, World world, CharacterState character) {
		_battle = battle;
		_world = world;
		_character = character;
	}

	protected ModelLocator loc { get { return ModelLocator.instance; } }

	protected void ShowMessage(GameObject prefab, CardCharacterController character) {
		
		GameObject instance = UnityEngine.Object.Instantiate(prefab) as GameObject;

		instance.transform.parent = character.transform;

		// The message gets a random offset within the collider's width; for example, a width of 2
		// places it between x -1 and 1.
		float w2 = character.boxCollider.size.x * 0.5f;
		instance.transform.localPosition = new Vector3(UnityEngine.Random.Range(-w2, w2), 0f, 0f);

		instance.GetComponent<ScreenMessage>().Init(_world.timersManager);
	}

	protected void ShowResitedState(string state, CardCharacterController character) {
		GameObject prefab = MonoSingleton<GlobalPrefabRegistry>.Instance.GetResistStateMessage(state);
		if (prefab != null) {
			ShowMessage(prefab, character);
		}
		else {
			Debug.Log("RESISTED [" + state + "]. VISUAL MESSAGE NOT FOUND!");
		}
	}

	public abstract void Start(Action onEnded);

	public virtual void Dispose() {
		_battle = null;
		_world = null;
	}
}
