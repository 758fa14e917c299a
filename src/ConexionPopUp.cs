/*
 * Popup with retry and quit buttons whose labels come from per-language tables built from the
 * inspector's OfflineLanguage array. Awake subscribes to EasyTouch taps and shows English. A tap
 * on a GenericButton with id "retry" or "quit" sets that button's callback and runs its tap
 * actions; SetActions supplies what Retry and Quit invoke. OnDestroy unsubscribes and tells
 * ModelLocator the popup closed.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class ConexionPopUp : MonoBehaviour 
{
    private GenericButton buttonPressed;

    public tk2dTextMesh description;
    public tk2dTextMesh retry;
    public tk2dTextMesh quit;

    public tk2dTextMesh descriptions;
    public tk2dTextMesh retrys;
    public tk2dTextMesh quits;

    private Action _doRetry;
    private Action _doQuit;
    /// <summary>
    /// When true, the quit label uses the "dojo" key instead of "quit"; this class only ever sets
    /// it to false.
    /// </summary>
    private bool _canGoDojo;
    private string _currentLang;

    public OfflineLanguage[] language;
    Dictionary<string, Dictionary<string, string>> _texts;

    public void SetActions(Action retry, Action quit)
    {
        _doRetry = retry;
        _doQuit = quit;
        _canGoDojo = false;
    }

    void Awake()
    {
        Subscribe();
        _texts = new Dictionary<string, Dictionary<string, string>>();
        foreach (var lang in language)
        {
            // A later entry with the same lang replaces an earlier one.
            _texts[lang.lang] = lang.GetTextsMap();
        }
        TranslateTexts("en");
    }

    private void Subscribe()
    {
        EasyTouch.On_SimpleTap += Tap;
    }

    private void Unsubscribe()
    {
        EasyTouch.On_SimpleTap -= Tap;
    }

    public void Tap(Gesture g)
    {
        GameObject go = g.pickObject;

        if(go == null) return;

        this.buttonPressed = go.GetComponent<GenericButton>();

        if (this.buttonPressed == null) return;

        // Buttons with any other id still run TapActions, keeping whatever callback they already
        // had.
        if (this.buttonPressed.buttonId == "retry")
            this.buttonPressed.callBackAnim = Retry;
        else if(this.buttonPressed.buttonId == "quit")
            this.buttonPressed.callBackAnim = Quit;

        this.buttonPressed.TapActions();
    }

    void Retry()
    {
        if(_doRetry != null) _doRetry();

        // Retry destroys the popup after its action, which triggers OnDestroy; Quit leaves the
        // popup open.
        GameObject.Destroy(gameObject);
    }

    void Quit()
    {
        if(_doQuit != null) _doQuit();
    }

    void TranslateTexts(string lang)
    {
        _currentLang = lang;
        var texts = GetTexts(lang);
        // Each key must exist in the chosen table, or the indexer throws KeyNotFoundException; the
        // second mesh of each pair copies the first mesh's text.
        description.SetText(texts["description"]);
        descriptions.SetText(description.text);
        retry.SetText(texts["retry"]);
        retrys.SetText(retry.text);
        quit.SetText(texts[_canGoDojo ? "dojo" : "quit"]);
        quits.SetText(quit.text);
    }

    public void ForceUpdateTexts()
    {
        TranslateTexts(_currentLang);
    }

    private Dictionary<string, string> GetTexts(string lang)
    {
        Dictionary<string, string> texts;
        if (!_texts.TryGetValue(lang, out texts))
        {
            // An unknown language falls back to "en", which must be present in the tables.
            texts = _texts["en"];
        }
        return texts;
    }

    void OnDestroy()
    {
        Unsubscribe();
        ModelLocator.MarkConexionPopUpWasClosed();
    }
}
