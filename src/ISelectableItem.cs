/*
 * Item that can be selected, exposing whether it is alive and its box collider.
 */
using UnityEngine;

public interface ISelectableItem{
	bool isAlive{get;}
	BoxCollider boxCollider {get;}
}
