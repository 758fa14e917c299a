/*
 * Shows one block of an event's lore panel: a title with its background, a paragraph of text, or
 * the event's header image. Each Fill method first hides all parts through InactiveAllObjects, so
 * a tile shows only what the last call set.
 */
using RalvoNo;
using UnityEngine;

public class Event2LoreTile : Section
{
    private AssetBundleComponent _assetBundle;

    public GameObject _bgTitle;

    private LabelComponent _labelMainText;
    private LabelComponent _labelTitle;

    protected override void RegisterButtons()
    {
    }

    protected override void Opening()
    {
    }

    protected override void SaveObjectsReferences()
    {
        _labelTitle = Find<LabelComponent>("Content/LabelTitle", gameObject);
        _labelMainText = Find<LabelComponent>("Content/LabelMainText", gameObject);
        _assetBundle = Find<AssetBundleComponent>("Content/AssetBundle", gameObject);
    }

    public void FillTitleText(string text)
    {
        InactiveAllObjects();
        _labelTitle.gameObject.SetActive(true);
        // The title is the only case that also shows the background object.
        _bgTitle.gameObject.SetActive(true);
        _labelTitle.Text = text;
    }

    public void FillMainText(string text)
    {
        InactiveAllObjects();
        _labelMainText.gameObject.SetActive(true);
        _labelMainText.Text = text;
    }

    public void FillAssetBundle(GameEvent gameEvent)
    {
        InactiveAllObjects();
        _assetBundle.gameObject.SetActive(true);
        gameEvent.SetHeaderImageTo(_assetBundle);
        // The header image is scaled to 78 percent on X and Y after it is set.
        _assetBundle.gameObject.transform.localScale = new Vector3(0.78f, 0.78f, 1);
    }

    private void InactiveAllObjects()
    {
        _bgTitle.gameObject.SetActive(false);
        _labelTitle.gameObject.SetActive(false);
        _labelMainText.gameObject.SetActive(false);
        _assetBundle.gameObject.SetActive(false);
    }
}
