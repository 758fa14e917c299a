/*
 * Caches Facebook profile pictures by id, keeping at most the configured number of entries and
 * evicting the least recently used. GetPic on an unknown id creates a PictureRequest, queues the
 * id and asks the picture service. Calls made before the reply only add callbacks, and OnPicLoaded
 * later stores the texture, runs every waiting callback and marks the request ended. Later calls
 * are answered from the cache and move the id to the back of _queue, so the front of _queue is the
 * next to be evicted.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Net;

public class FacebookPicManager : IDisposable
{
	private int _maxCache;
	private FbImageSize _size;
	private Dictionary<string, PictureRequest> _pictures;
	/// <summary>
	/// Recency order of cached ids, oldest first; it must hold the same ids as the keys of
	/// _pictures.
	/// </summary>
	private List<string> _queue;
	private FacebookPictureService _service;

	public FacebookPicManager(int maxCache, FbImageSize fbSize, FacebookPictureService service)
	{
		_maxCache = maxCache;
		_size = fbSize;
		_service = service;

		_pictures = new Dictionary<string, PictureRequest>();
		_queue = new List<string>();
	}
	
	public void GetPic(string facebookId, Action<string, Texture2D> callback)
	{
        PictureRequest picRequest;

        // If picture isn't cached
        if(!_pictures.TryGetValue(facebookId, out picRequest))
        {
            SearchPic(facebookId, callback);
            
            return;
        }

        // Searching for the first time, add callback to var
        if (!picRequest.serviceEnded)
        {
            // The request is still pending, so this callback waits and runs from OnPicLoaded
            // together with the first one.
            picRequest.AddCallback(callback);
        }
        // Facebook response received, call callback direct
        else
        {
            ChangePriority(facebookId);
            callback(facebookId, picRequest.image);
        }
	}

	private void ChangePriority(string facebookId)
	{
		_queue.Remove(facebookId);
		_queue.Add(facebookId); // add it in the back
	}
	
	public void Clear()
	{
        int i = -1;
		if (_queue != null) 
            while(++i < _queue.Count)
            {
                // Each queued id is looked up in _pictures, so an id that is in the queue but not
                // in the dictionary would throw here.
                _pictures[_queue[i]].Dispose();
            }

        if (_pictures != null) _pictures.Clear();
		if (_queue != null) _queue.Clear();
	}

	private void SearchPic(string facebookId, Action<string, Texture2D> callback)
    {
        PictureRequest picRequest = new PictureRequest();
        picRequest.AddCallback(callback);
        picRequest.serviceEnded = false;

        // With maxCache 2 and ids a and b cached, a request for c disposes and drops a, even if
        // a's fetch has not answered yet; that later reply is then ignored unless a has been
        // requested again.
        if (_queue.Count >= _maxCache)
        {
            _pictures[_queue[0]].Dispose();
            _pictures.Remove(_queue[0]);
            _queue.RemoveAt(0);
        }

        _queue.Add(facebookId);
        _pictures[facebookId] = picRequest;
        
        _service.GetFacebookPicture(facebookId, _size, OnPicLoaded);
    }

    private void OnPicLoaded(string facebookId, Texture2D image)
    {
        if ( facebookId == null )
        {
            return;
        }

        PictureRequest picRequest;
        // The serviceEnded check keeps callbacks from running twice if the service answers more
        // than once for an id.
        if (_pictures.TryGetValue(facebookId, out picRequest) && !picRequest.serviceEnded)
        {
            picRequest.image = image;
            picRequest.RunCallbacks(facebookId);
            picRequest.serviceEnded = true;
        }
    }

	public void Dispose()
	{
        Clear();
        _pictures = null;
        _queue = null;
	}

    private class PictureRequest : IDisposable {
        public Texture2D image;
        private List<Action<string, Texture2D>> _callbacks;
        internal bool serviceEnded;

        public PictureRequest()
        {
            _callbacks = new List<Action<string, Texture2D>>();
        }

        public bool hasImage { 
            get { return this.image != null; }
        }

        public void AddCallback(Action<string, Texture2D> callback)
        {
            _callbacks.Add(callback);
        }

        public void RunCallbacks(string facebookID)
        {
            int i = -1;
            while (++i < _callbacks.Count)
            {
                _callbacks[i](facebookID, image);
            }

            // The list is dropped after one run; callbacks are only added while the request is
            // pending, so nothing is added after this.
            _callbacks = null;
        }

        public void Dispose()
        {
            if(this.image != null)
            {
                GameObject.Destroy(this.image);
            }

            this.image = null;
            this._callbacks = null;
        }
    }
}
