/*
 * Lays out the components found under its parent's hierarchy in a row or column centred on zero,
 * then moves the parent to the configured anchor. Build records the parent's starting local
 * position and collects the ComponentHolders. ApplyProperties then runs LocateComponents, but in
 * play mode it waits until every holder reports IsBuilded. Button components get each slot's size
 * pushed into their minimum and maximum sizes, and Destroy puts the parent back where Build found
 * it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using RalvoNo;
using IxvoDex.Commons;
using IEnumerableExtensions = IxvoDex.Commons.IEnumerableExtensions;

public class GroupComponent : AbstractComponent<GroupComponentData>
{
	private readonly List<ComponentHolder> _components = new List<ComponentHolder>();

	/// <summary>
	/// Null until Build runs, and LocateComponents reads its Value, so laying out before Build
	/// throws.
	/// </summary>
	private Vector3? _originalLocalPosition = null;

	public override void ApplyProperties()
	{
		if( Application.isPlaying )
		{
			MonoBehaviourUtils.ExecuteCoroutine( this.LocateComponentsWhenTheyAreAllBuilded() );
		}
		else
		{
			LocateComponents();
		}
	}

	public override void Build()
	{
		this._originalLocalPosition = base.gameObject.transform.parent.localPosition;
		GameObjectUtils.ForEachGameObjectChildDoRecursively( base.gameObject.transform.parent.gameObject,
			delegate(GameObject child) {
				var componentHolder = child.gameObject.GetComponent<ComponentHolder>();

				if( componentHolder != null )
				{
					_components.Add( componentHolder );

					return true;
				}
				return false;
			}, false );
	}

	public override void Destroy()
	{
		if( this._originalLocalPosition != null )
			base.gameObject.transform.parent.localPosition = this._originalLocalPosition.Value;
		
		this._components.Clear();
	}

    public override void SaveObjectsReferences(){}

	public void LocateComponents()
	{
		Func<Vector2, float> getSize;
		Func<Vector3, float, Vector3> modifySize;
		if( this.Data.ContentLayout == ContentLayout.Horizontal )
		{
			getSize = vector2 => vector2.x;
			modifySize = ( vector3, value ) => new Vector3( value, vector3.y, vector3.z );
		}
		else
		{
			getSize = vector2 => vector2.y;
			modifySize = ( vector3, value ) => new Vector3( vector3.x, value, vector3.z );
		}

		float fullContentSize = 0f;
		Dictionary<IComponent, float> componentsWithContentSize = new Dictionary<IComponent, float>();

		foreach( var componentHolder in this._components )
		{
			var component = componentHolder.GetComponentInstance( );

			component.MonoBehaviour().transform.localPosition = Vector3.zero;

			// Opening a button's size range to 0..MaxValue before measuring means its bounds
			// reflect its content rather than the size an earlier layout pinned it to.
			this.SetSizeToDynamicSizeableComponent( component, 0f, float.MaxValue, modifySize );

			var bounds = component.MonoBehaviour().gameObject.GetBoundsRecursively( );
			float componentContentSize = getSize( bounds.size );
			fullContentSize += componentContentSize;
			componentsWithContentSize.Add( component, componentContentSize );
		}

		// Any strategy other than SizeOfContent gives every slot the same size: the largest
		// measured size for SizeOfGreatest, and FixedSize otherwise.
		if( this.Data.GroupStrategySize != GroupSizeStrategy.SizeOfContent )
		{
			float size = this.Data.FixedSize;

			if( this.Data.GroupStrategySize == GroupSizeStrategy.SizeOfGreatest )
			{
				size = componentsWithContentSize.Values.Max( value => value );
			}

			fullContentSize = size * componentsWithContentSize.Keys.Count;

			var componentsWithContentSizes = new List<IComponent>( componentsWithContentSize.Keys );

			foreach( var component in componentsWithContentSizes )
			{
				componentsWithContentSize[component] = size;
			}
		}
		
		// n components get n-1 gaps, and a single component gets none.
		float sumPadding = componentsWithContentSize.Values.Count == 1 ? 0 : ( componentsWithContentSize.Values.Count - 1 ) * this.Data.ContentInnerPadding;

		fullContentSize += sumPadding;

		Vector3 valueVector = Vector3.zero;
		// Example, horizontal, SizeOfContent, sizes 2, 4 and 6, padding 1: the total is 12 + 2 =
		// 14 and the start is -7, so the centres fall at -6, -2 and 4 and the row spans -7 to 7.
		float startOffset = -fullContentSize / 2;

		foreach( var keyValuePairComponentWithSize in componentsWithContentSize )
		{
			var component = keyValuePairComponentWithSize.Key;
			var size = keyValuePairComponentWithSize.Value;

			component.MonoBehaviour().gameObject.transform.localPosition = modifySize( valueVector, startOffset + size / 2 );

			// Pinning both minimum and maximum to the slot size makes a button fill its slot
			// exactly.
			this.SetSizeToDynamicSizeableComponent( component, size, size, modifySize );

			startOffset = startOffset + this.Data.ContentInnerPadding + size;
		}

		var parentTransform = base.gameObject.transform.parent;
		// Resetting to the original position first keeps repeated layouts from stacking anchor
		// offsets on one another.
		parentTransform.localPosition = this._originalLocalPosition.Value;

		parentTransform.localPosition = parentTransform.gameObject.GetPositionAccordToAnchor( this.Data.Anchor, parentTransform.localPosition );
	}
	
	public override void ShowInEditor(){}

	private IEnumerator LocateComponentsWhenTheyAreAllBuilded()
	{
		var section = base.gameObject.transform.root.GetComponent<Section>( );
		section.CanPlayAnimation = false;

		// Blocks the root Section's animations and polls at each frame end until every holder is
		// built, because the layout measures their bounds.
		while( !this._components.TrueForAll( componentHolder => componentHolder.IsBuilded ) )
		{
			yield return new WaitForEndOfFrame( );
		}

		LocateComponents();

		section.CanPlayAnimation = true;
	}

	/// <summary>
	/// Only a ButtonComponent is resized, and only on the layout axis; other components keep their
	/// size.
	/// </summary>
	private void SetSizeToDynamicSizeableComponent( IComponent component, float minSize, float maxSize, Func<Vector3, float, Vector3> modifySizeDelegate )
	{
		var button = component as ButtonComponent;
		if( button != null )
		{
			button.Data.MinimumSize = modifySizeDelegate( button.Data.MinimumSize, minSize );
			button.Data.MaximumSize = modifySizeDelegate( button.Data.MaximumSize, maxSize );

			button.ApplyProperties();
		}
	}
}
