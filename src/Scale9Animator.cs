/*
 * Applies the public sizeX and sizeY to the sliced sprite, also in the editor, whenever they
 * differ from the last applied size; Awake seeds them from the sprite, so nothing changes until
 * they are edited.
 */
using UnityEngine;

[ExecuteInEditMode]
[RequireComponent(typeof(tk2dSlicedSprite))]
public class Scale9Animator : MonoBehaviour
{
	private tk2dSlicedSprite _sprite;
	private Vector2 _size;
	
	public float sizeX;
	public float sizeY;
	
	private void Awake()
	{
		_sprite = GetComponent<tk2dSlicedSprite>();
		_size = _sprite.dimensions;
		
		sizeX = _size.x;
		sizeY = _size.y;
	}
	
	private void Update()
	{
		if (sizeX != _size.x || sizeY != _size.y)
		{
			// arredonda para evitar pixel fora de lugar
			_size.x = Mathf.Round(sizeX);
			_size.y = Mathf.Round(sizeY);
			_sprite.dimensions = _size;
		}
	}
}
