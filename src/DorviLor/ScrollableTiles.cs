using System;
using UnityEngine;

namespace DorviLor
{
	/// <summary>
	/// Shows a long fillData list through a fixed set of reused tiles, refilled as the layer
	/// scrolls past a tile's size.
	/// </summary>
	public abstract class ScrollableTiles<Tile, Data> : ScrollablePanel
	{
		public Tile[] tiles;
		public Data[] fillData;
		public bool autoLocateTile = true;
		
		protected int _startIndex;
		protected int _currentIndex;
		protected Vector2 _tileDistances;
		protected Bounds _colliderArea;
		private bool _wasInitilized;
		
		#region Propriedades
		protected bool hasDatas { get { return fillData.Length > 0; } }
		/// <summary>
		/// Highest first-data index whose window still fills every tile. It is negative when there
		/// is less data than tiles.
		/// </summary>
		protected int maxIndex { get { return fillData.Length - tiles.Length; } }
		protected bool wasInitilized { get { return _wasInitilized; } }
		protected virtual bool calculateBoundsRecursive { get { return false; } }
		protected virtual bool calculateBoundsIgnoreDeactivate { get { return false; } }
		#endregion
		
		protected override void Start ()
		{
			// Collider bounds are cached before base.Start, since CalculateLimits is overridden to
			// use them.
			_colliderArea = collider.bounds;
			UpdateTileDistance();
			base.Start();
			FillTiles(_startIndex);
			
			_wasInitilized = true;
		}
		
		public void AddEmptyData (int headAmount, int tailAmount, Data emptyData)
		{
			if (fillData == null) return;
			Data[] newData = new Data[headAmount + fillData.Length + tailAmount];
			
			int i;
			for (i = 0; i < headAmount; i ++) newData [i] = emptyData;
			for (; i < headAmount + fillData.Length; i ++) newData[i] = fillData[i - headAmount];
			for (; i < newData.Length; i ++) newData[i] = emptyData;
			
			fillData = newData;
		}
		
		public void Clear ()
		{
			// With null data, ShouldShow hides every tile, and TestLimits falls back to plain
			// panel limits.
			fillData = null;
			RefreshTiles();
		}
		
		protected void UpdateTileDistance ()
		{
			_tileDistances = CalculateTileDistance();
		}
		
		public override void CalculateLimits ()
		{
			CalculateLimits(layerToScroll.CalculateBounds(calculateBoundsRecursive, calculateBoundsIgnoreDeactivate), _colliderArea);
		}
		
		public void RefreshTiles ()
		{
			RefreshTiles(true);
		}
		
		public virtual void RefreshTiles (bool resetToZero)
		{
			FillTiles(resetToZero ? 0 : _currentIndex);
		}
		
		protected abstract Vector2 CalculateTileDistance ();
		
		protected virtual void FillTiles (int dataIndex)
		{
			_currentIndex = dataIndex;
			// Starts one below, because ShouldShow increments before testing.
			dataIndex --;
			
			int i = -1;
			while (++i < tiles.Length)
			{
				bool shouldShow = ShouldShow(fillData, ref dataIndex);
				TryFillTile(tiles[i], shouldShow, shouldShow ? fillData[dataIndex] : default(Data));
			}
			
			CalculateLimits();
		}
		
		protected virtual bool ShouldShow (Data[] fillData, ref int dataIndex)
		{
			dataIndex ++;
			return fillData != null && dataIndex < fillData.Length;
		}
		
		protected abstract void TryFillTile (Tile tile, bool shouldShow, Data data);
		protected abstract void FillTile (Tile tile, Data data);
		
		
		protected override void TestLimits ()
		{
			// With fewer data items than tiles there is nothing to recycle, so plain panel limits
			// apply.
			if (fillData == null || fillData.Length < tiles.Length) base.TestLimits();
			else if (!TestUpdateTiles() && !isDragging) LocaleTilesInLimits();
		}
		
		protected void LocaleTilesInLimits ()
		{	
			switch (scrollOrientation)
			{
				case ScrollOrientation.Horizontal :
					_position.x = LocaleTile(_position.x, _minPos.x, _maxPos.x, _movement.x);
					break;
				case ScrollOrientation.Vertical :
					_position.y = LocaleTile(_position.y, _minPos.y, _maxPos.y, _movement.y * -1);
					break;
			}
		}
		
		private float LocaleTile (float position, float min, float max, float movement)
		{
			if (!isMoving && autoLocateTile) AutoLocaleFinal(ref position, min, max);
			// The base limits only apply at either end of the data or when snapping is off, so the
			// middle stays free to scroll.
			if (_currentIndex == 0 && movement > 0 || _currentIndex == maxIndex && movement < 0 || (!autoLocateTile && !isMoving)) base.TestLimits();
			return position;
		}
		
		protected virtual void AutoLocaleFinal(ref float position, float min, float max)
		{
			float dist1 = position - min;
			float dist2 = max - position;
			// Eases toward whichever limit is nearer.
			position = CalculateFinalPos(position, dist2 < dist1 ? max : min);
		}
		
		/// <summary>
		/// Atualiza a posicao dos tiles caso seja necessario, retorna true caso tenha atualizado os tiles.
		/// </summary>
		protected virtual bool TestUpdateTiles ()
		{
			Bounds layerBounds = layerToScroll.CalculateBounds(calculateBoundsRecursive, calculateBoundsIgnoreDeactivate);
			
			switch (scrollOrientation)
			{
				case ScrollOrientation.Horizontal:
					// The layer has gone a whole tile past the view edge. The layer is shifted
					// back by as many tiles as the window advances, so the visible content stays
					// in place.
					if (layerBounds.min.x < _colliderArea.min.x - _tileDistances.x && _currentIndex + 1 <= maxIndex)
					{
						// Number of tiles skipped, rounded up. For example, an overshoot of 2.3
						// tiles moves the window ahead by 3.
						int tileAmount = Mathf.CeilToInt((_colliderArea.min.x - _tileDistances.x - layerBounds.min.x) / _tileDistances.x);
						int newIndex = Math.Min(maxIndex, _currentIndex + tileAmount);
						_position.x += _tileDistances.x * (newIndex - _currentIndex);
						FillTiles(newIndex);
						return true;
					}
					else if (layerBounds.min.x > _colliderArea.min.x && _currentIndex - 1 >= 0)
					{
						int tileAmount = Mathf.CeilToInt((layerBounds.min.x - _colliderArea.min.x) / _tileDistances.x );
						int newIndex = Math.Max(0, _currentIndex - tileAmount);
						_position.x -= _tileDistances.x * (_currentIndex - newIndex);
						FillTiles(newIndex);
						return true;
					}
					break;
					
				case ScrollOrientation.Vertical:
					if (layerBounds.max.y > _colliderArea.max.y + _tileDistances.y && _currentIndex + 1 <= maxIndex)
					{
						int tileAmount = Mathf.CeilToInt((layerBounds.max.y - (_colliderArea.max.y + _tileDistances.y)) / _tileDistances.y);
						int newIndex = Math.Min(maxIndex, _currentIndex + tileAmount);
						_position.y -= _tileDistances.y * (newIndex - _currentIndex);
						FillTiles(newIndex);
						return true;
					}
					else if (layerBounds.max.y < _colliderArea.max.y && _currentIndex - 1 >= 0)
					{
						int tileAmount = Mathf.CeilToInt((_colliderArea.max.y - layerBounds.max.y) / _tileDistances.y);
						int newIndex = Math.Max(0, _currentIndex - tileAmount);
						_position.y += _tileDistances.y * (_currentIndex - newIndex);
						FillTiles(newIndex);
						return true;
					}
					break;
			}
			
			return false;
		}
		
		/// <summary>
		/// Calcula o tamanho do box collider que determina a area do panel.
		/// </summary>
		public void UpdateColliderAreaSize(GameObject tilesLayer)
		{
			UpdateColliderAreaSize(tilesLayer, true);
		}
		
		/// <summary>
		/// Calcula o tamanho do box collider que determina a area do panel.
		/// </summary>
		public void UpdateColliderAreaSize(GameObject tilesLayer, bool recursive)
		{
			UpdateColliderAreaSize(tilesLayer, recursive, true);
		}
		
		/// <summary>
		/// Calcula o tamanho do box collider que determina a area do panel.
		/// </summary>
		public void UpdateColliderAreaSize(GameObject tilesLayer, bool recursive, bool ignoreDeactivate)
		{
			UpdateColliderAreaSize(tilesLayer, null, recursive, ignoreDeactivate);
		}
		
		/// <summary>
		/// Calcula o tamanho do box collider, removendo o tile do final temporariamente. Muito util caso possua um mask no scroll que obrigatoriamente precisa do ultimo tile para calcular.
		/// </summary>
		public void UpdateColliderAreaSize(GameObject tilesLayer, GameObject finalTile)
		{
			UpdateColliderAreaSize(tilesLayer, finalTile, true);
		}
		
		/// <summary>
		/// Calcula o tamanho do box collider, removendo o tile do final temporariamente. Muito util caso possua um mask no scroll que obrigatoriamente precisa do ultimo tile para calcular.
		/// </summary>
		public void UpdateColliderAreaSize(GameObject tilesLayer, GameObject finalTile, bool recursive)
		{
			UpdateColliderAreaSize(tilesLayer, finalTile, recursive, true);
		}
		
		/// <summary>
		/// Calcula o tamanho do box collider, removendo o tile do final temporariamente. Muito util caso possua um mask no scroll que obrigatoriamente precisa do ultimo tile para calcular.
		/// </summary>
		public void UpdateColliderAreaSize(GameObject tilesLayer, GameObject finalTile, bool recursive, bool ignoreDeactivate)
		{
			if (finalTile != null) finalTile.SetActive(false);
			
			Bounds layerBounds = tilesLayer.CalculateBounds(recursive, ignoreDeactivate);
			if (gameObject.collider == null) gameObject.AddComponent<BoxCollider>();
			
			BoxCollider boxCollider = (BoxCollider) gameObject.collider;
			boxCollider.size = layerBounds.size;
			
			Vector3 center = boxCollider.center;
			// Pushes the collider behind the content on z so the tiles get picked first.
			center.z = layerBounds.size.z + 1f;
			boxCollider.center = center;
			
			if (finalTile != null) finalTile.SetActive(true);
		}

		public override Vector2 GetPositionRatio ()
		{
			// Reused tiles have no fixed full-length position, so ratio APIs throw here, which
			// also breaks a ScrollBar attached to this panel.
			throw new NotImplementedException("No esta implementado calcular la posicion de una lista infinita de tiles!");
		}

		public override void SetPosition (float posRatio)
		{
			throw new NotImplementedException("No esta implementado settear la posicion de una lista infinita de tiles!");
		}
	}
}
