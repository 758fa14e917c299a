/*
 * Contract for a Unity screen section: opening and closing, hooks that run around pop-ups, loading
 * assets asynchronously with a callback, refreshing texts, switching visibility and interactivity,
 * and setting itself up from its definition.
 */
using System;
using DorviLor;

using UnityEngine;

public interface ISection{
	GameObject gameObject {get;}
	Transform transform {get;}
	MusicSetting MusicSetting {get;}
	string Id {get;}
	int zOffset {get; set;}
	void SetActive(bool value);
	void Open();
	void Close();
	void AfterPopUpClose();
	void BeforePopUpOpen();
	void LoadAsyncAssets(Action callback);
	void ForceUpdateTexts();
	void SetVisibility(bool value);
	void SetInteractivity(bool value);
	void Initialize(ISectionDefinition definition);
}
