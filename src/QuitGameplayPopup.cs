/*
 * A quit-confirmation pop-up that finds its two buttons and popup frame by child path and sets the
 * localized title when it opens. Either button closes the pop-up and then invokes ResumeAction or
 * QuitAction. A back press only closes it and invokes neither action.
 */
using System;
using RalvoNo;

public sealed class QuitGameplayPopup : Section
{
	private ButtonComponent resumeButton;
	private ButtonComponent quitButton;
	private PopupComponent popupComponent;
	public Action QuitAction;
	public Action ResumeAction;
	
	protected override void SaveObjectsReferences()
	{
		resumeButton = Find<ButtonComponent>("Content/resumeButton", gameObject);
		quitButton = Find<ButtonComponent>("Content/quitButton", gameObject);
		popupComponent = Find<PopupComponent>("Content/popupComponent", gameObject);
	}

	protected override void RegisterButtons()
	{
		RegisterButton(resumeButton.Button, ResumeClicked);
		RegisterButton(quitButton.Button, QuitButton);
		
	}
	protected override void RegisterUiComponents()
	{
	}
	
	protected override void Opening()
	{
		popupComponent.Title = ModelLocator.instance.localizationManager.GetText("QuitGameplayPopup.title");
	}

	private void ResumeClicked()
	{
		Close();
		ResumeAction.Invoke();
	}

	private void QuitButton()
	{
		Close();
		QuitAction.Invoke();
	}

	protected override void OnBtnBackClicked()
	{
		Close();
	}
    
}
