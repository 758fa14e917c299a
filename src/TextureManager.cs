/*
 * Caches textures loaded from AssetsStorage by name, keeping at most maxCache and dropping the
 * least recently used. Each hit moves the name to the back of _queue, so its front is the oldest.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using DorviLor;

public class TextureManager : IDisposable
{
	private int _maxCache;
	private AssetsStorage _storage;
	private Dictionary<string, Texture2D> _textures;
	private List<string> _queue;
	private bool _autoUnload;

	public TextureManager(int maxCache, AssetsStorage storage, bool autoUnload)
	{
		_autoUnload = autoUnload;
		_maxCache = maxCache;
		_storage = storage;
		
		_textures = new Dictionary<string, Texture2D>();
		_queue = new List<string>();
	}
	
	public Texture2D GetTexture(string name)
	{
		return GetTexture(name, null);
	}
	
	public Texture2D GetTexture(string name, string path)
	{
        Texture2D texture;
		if (!_textures.TryGetValue(name, out texture)) {
			// The path is only used on a miss; a cached name is returned whatever path is given.
			return SearchTexture(name, path);
		} else {
			ChangePriority(name);
			return texture;
		}
	}

	private void ChangePriority(string name)
	{
		_queue.Remove(name);
		_queue.Add(name); // add it in the back
	}
	
	public void Clear()
	{
		if (_textures != null) _textures.Clear();
		if (_queue != null) _queue.Clear();
		Resources.UnloadUnusedAssets();
	}

	private Texture2D SearchTexture(string name, string path)
	{
		if (_queue.Count >= _maxCache)
		{
			// Eviction only drops the reference. The texture memory is freed by
			// Resources.UnloadUnusedAssets, which runs here only when autoUnload is set and always
			// runs in Clear.
			_textures.Remove(_queue[0]);
			_queue.RemoveAt(0);

			if (_autoUnload)
			{
				Resources.UnloadUnusedAssets();
			}
		}
		_queue.Add(name);
		Texture2D obj = _storage.GetObject<Texture2D>(name, path);
		_textures[name] = obj;
		return obj;
	}

	public void Dispose()
	{
		Clear();
		_textures = null;
		_queue = null;
	}
}
