/*
 * On Start, fills the title and chapter description meshes with localized text looked up by
 * popupScreenId and the two keys, then copies the title into titleS; each mesh is committed after
 * its text is set.
 */
using UnityEngine;

public class FirstTimeRegionPopUp : MonoBehaviour
{
    public string popupScreenId;

    public string titleKey;
    public string chapterDesKey;

    public tk2dTextMesh title;
    public tk2dTextMesh titleS;
    public tk2dTextMesh chapterDes;

	void Start ()
    {
        ModelLocator locator = ModelLocator.instance;

        title.text = locator.localizationManager.GetText(popupScreenId, titleKey);
        title.Commit();
        titleS.text = title.text;
        titleS.Commit();

        chapterDes.text = locator.localizationManager.GetText(popupScreenId, chapterDesKey);
        chapterDes.Commit();
	}        
}
