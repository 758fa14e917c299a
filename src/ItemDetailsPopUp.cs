/*
 * Pop-up that shows a potion's picture, name and description. The label references are found by
 * path in SaveObjectsReferences, and Opening fills them from the Potion field, which must be set
 * before the section opens.
 */
using UnityEngine;
using RalvoNo;

public class ItemDetailsPopUp : Section {
    
    public Potion Potion;
    public GameObject ItemPic;
    
    private LabelComponent _labelName;
    private LabelComponent _labelInfo;

    protected override void RegisterButtons() {
    }

    protected override void Opening() {
        ModelLocator.instance.ChangePicture(ItemPic, Potion.Image, "Potions");
        _labelName.Text = Potion.Name;
        _labelInfo.Text = Potion.Description;
    }

    protected override void SaveObjectsReferences() {
        _labelName = AbstractComponent.Find<LabelComponent>("Content/LabelName", gameObject);
        _labelInfo = AbstractComponent.Find<LabelComponent>("Content/LabelInfo", gameObject);
    }
}
