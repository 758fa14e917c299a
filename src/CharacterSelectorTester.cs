/*
 * Turns EasyTouch taps on colliders into callbacks carrying the matching item from a list.
 * StartSelection subscribes to the tap, double tap, long tap and touch-up events and sets the
 * list; EndSelection and Dispose unsubscribe and drop it. A tapped collider is matched against
 * each living item's boxCollider, and after one selection further taps are ignored until the touch
 * is released.
 */
using System;
using System.Collections.Generic;

using UnityEngine;


public class CharacterSelectorTester<T> : IDisposable where T : ISelectableItem
{
    public bool enabled = true;

    public Action<Gesture> onTouchEnded;

    private Action<T> _onSelected;
    private Action<T> _onLongSelected;
    private List<T> _items;

    public readonly List<Collider> ignore = new List<Collider>();

    private bool _isSelecting;
    private bool _touched;

    public CharacterSelectorTester(Action<T> onSelected)
        : this(onSelected, onSelected)
    { }
    public CharacterSelectorTester(Action<T> onSelected, Action<T> onLongSelected)
    {
        _onSelected = onSelected;
        _onLongSelected = onLongSelected;
        _isSelecting = false;
        _touched = false;
    }

    /// <summary>
    /// Events are subscribed only on the first call while selecting; later calls just swap the
    /// list, so handlers are not added twice.
    /// </summary>
    public void StartSelection(List<T> targets)
    {
        if (!_isSelecting)
        {
            EasyTouch.On_SimpleTap += OnTap;
            EasyTouch.On_DoubleTap += OnTap;
            EasyTouch.On_LongTap += OnLongTap;

            EasyTouch.On_TouchUp += OnTouchEnd;
        }

        _items = targets;
        _isSelecting = true;
    }

    public void EndSelection()
    {
        RemoveListeners();

        _items = null;
        _isSelecting = false;
        _touched = false;
    }
    private void RemoveListeners()
    {

        EasyTouch.On_SimpleTap -= OnTap;
        EasyTouch.On_DoubleTap -= OnTap;
        EasyTouch.On_LongTap -= OnLongTap;

        EasyTouch.On_TouchUp -= OnTouchEnd;
    }

    private void OnTouchEnd(Gesture gesture)
    {
        _touched = false;
        if (onTouchEnded != null)
            onTouchEnded(gesture);
    }

    private void OnTap(Gesture gesture)
    {
        CheckGesture(gesture, _onSelected);
    }
    private void OnLongTap(Gesture gesture)
    {
        CheckGesture(gesture, _onLongSelected);
    }

    private void CheckGesture(Gesture gesture, Action<T> onSelected)
    {
        // _touched allows one selection per touch, and OnTouchEnd clears it. Taps on colliders in
        // ignore are dropped.
        if (!enabled || _items == null || _touched || (gesture.pickObject != null && ignore.Contains(gesture.pickObject.collider)))
            return;

        // A tap on nothing or on no listed item yields default(T), and the callback still runs
        // with it.
        T character = TryGetCharacter(gesture.pickObject);
        onSelected(character);
        _touched = true;
    }

    public bool TrySelect(T character)
    {
        if (enabled && character.isAlive && _items != null && _items.Contains(character))
        {
            _onSelected(character);
            return true;
        }

        return false;
    }


    private T TryGetCharacter(GameObject touched)
    {
        // i starts at -1 so the pre-increment tests index 0 first.
        int i = -1;
        while (touched != null && ++i < _items.Count)
        {
            if (_items[i].isAlive && _items[i].boxCollider == touched.collider)
                return _items[i];
        }

        return default(T);
    }

    public void Dispose()
    {
        RemoveListeners();

        _items = null;
    }
}
