/*
 * Heads-up bar that shows level and XP, energy, two currency amounts, the inbox state and an
 * account upgrade button. SaveObjectsReferences must run first, because the other methods use the
 * found children without checks. In play mode, ApplyProperties copies user values from
 * ModelLocator into Data. In the editor it uses Data as it is and sets the upgrade button from
 * Data. In both modes it then pushes Data into the child bars and labels and refreshes the inbox
 * display. While playing, Update repeats this every 57 frames, so the bar refreshes without being
 * called.
 */
using UnityEngine;
using DorviLor;
using RalvoNo;

public sealed class TopBarComponent : AbstractComponentFromPrefab<TopBarComponentData>
{
    private const string ICONO_INBOX_ON = "icono_inbox_ON";
    private const string ICONO_INBOX_OFF = "icono_inbox_OFF";

    private ProgressBarComponent energyBar;

    public ButtonComponent moreEnergyButton;

    private LabelComponent moreEnergyLabel;

    private ProgressBarComponent hcBar;

    public ButtonComponent moreHCButton;

    private ProgressBarComponent levelBar;

    private ProgressBarComponent scBar;

    ///Messages stuff
    public DorviLor.Button btnMessagesBox;
    private tk2dBaseSprite btnMessagesBoxSprite;
    //Animation component in the game oject for the messages counter
    private Animation messageNotificationAnimation;
    //Texts fields for the messages counters
    private tk2dTextMesh messagesFrontText, messagesBackText;
    //End of Message stuff

    ///Upgrade stuff
    public DorviLor.Button btnAccountUpgrade;
    /// <summary>
    /// Read by UpdateAccountUpgradeIfNeeded. Only the editor branch of ApplyProperties sets it from
    /// Data, and DeActivateAccountUpgrade clears it.
    /// </summary>
    private bool accountUpgradeShouldBeActive;
    //End of Upgrade stuff

    public override string PrefabPath { get { return "Prefabs/Components/TopBarComponent"; } }

    #region ApplyProperties

    public override void ApplyProperties()
    {
        if (Application.isPlaying)
        {
            var userInfo = ModelLocator.instance.UserInfo;

            this.Data.Level = userInfo.Level;
            // A null name becomes an empty string before it is used as the level bar's text.
            this.Data.PlayerName = userInfo.CompleteName == null ? string.Empty : userInfo.CompleteName;
            this.Data.PlayerExperience = userInfo.Experience;

            var currentLevel = ModelLocator.instance.Levels.Get(userInfo.Level.ToString());

            // Levels are looked up by the level number as a string. If no level is found, 1 is
            // used as the required XP instead of reading from null.
            this.Data.CurrentLevelRequiredExperience = currentLevel != null ? currentLevel.RequiredXP : 1;

            this.Data.Energy = userInfo.Energy;
            this.Data.MaxEnergy = userInfo.MaxEnergy;
            this.Data.MoreEnergyText = "more in " + ModelLocator.instance.TokenController.GetTimeForNextToken();
            // The countdown label is shown only while the energy tokens are not full.
            this.Data.MoreEnergyTextActive = !ModelLocator.instance.IsEnergyTokenFull();
            this.Data.hc = userInfo.HardCurrency;
            this.Data.sc = userInfo.SoftCurrency;
        }
        else
        {
            accountUpgradeShouldBeActive = Data.CanShowUpgradeAccountButton;
            UpdateAccountUpgradeIfNeeded();
        }

        // From here both modes take the same path. Each bar takes its values from Data and shows
        // them only once its ApplyProperties is called.
        levelBar.Data.currentFillValue = Data.PlayerExperience;

        levelBar.Data.totalFillValue = Data.CurrentLevelRequiredExperience;

        levelBar.Data.InBarText = Data.PlayerName;

        levelBar.Data.LevelWhenLevelMode = Data.Level.ToString();

        levelBar.ApplyProperties();

        energyBar.Data.currentFillValue = Data.Energy;

        energyBar.Data.totalFillValue = Data.MaxEnergy;

        // Example: 8 energy out of 20 shows 8/20 inside the bar, and the bar is filled to 8 of 20.
        energyBar.Data.InBarText = Data.Energy.ToString() + "/" + Data.MaxEnergy.ToString();

        energyBar.ApplyProperties();

        moreEnergyLabel.gameObject.SetActive(Data.MoreEnergyTextActive);

        if (Data.MoreEnergyTextActive)
        {
            moreEnergyLabel.Text = Data.MoreEnergyText;
        }

        hcBar.Data.InBarText = Data.hc.ToString();

        hcBar.ApplyProperties();

        scBar.Data.InBarText = Data.sc.ToString();

        scBar.ApplyProperties();

        #region messages

        SetMessageStates();

        #endregion
    }
    #endregion

    #region Save Objects References

    public override void SaveObjectsReferences()
    {
        levelBar = AbstractComponent.Find<ProgressBarComponent>("levelBar", ComponentGameObject);

        energyBar = AbstractComponent.Find<ProgressBarComponent>("energyBar", ComponentGameObject);

        moreEnergyButton = AbstractComponent.Find<ButtonComponent>("moreEnergyButton", ComponentGameObject);

        hcBar = AbstractComponent.Find<ProgressBarComponent>("hcBar", ComponentGameObject);

        moreHCButton = AbstractComponent.Find<ButtonComponent>("moreHCButton", ComponentGameObject);

        scBar = AbstractComponent.Find<ProgressBarComponent>("scBar", ComponentGameObject);

        moreEnergyLabel = AbstractComponent.Find<LabelComponent>("moreEnergyLabel", ComponentGameObject);

        // The messages and upgrade buttons are found with Transform.FindChild and GetComponent,
        // not with the component Find helper.
        btnMessagesBox = ComponentGameObject.transform.FindChild("Messages").GetComponent<DorviLor.Button>();

        Transform btnMessagesBoxTransform = btnMessagesBox.gameObject.transform;

        btnMessagesBoxSprite = btnMessagesBoxTransform.FindChild("inner").GetComponent<tk2dBaseSprite>();

        messageNotificationAnimation = btnMessagesBoxTransform.FindChild("inner/Notification/containerText").GetComponent<Animation>();

        messagesBackText = btnMessagesBoxTransform.FindChild("inner/Notification/containerText/txtMessagesBox").GetComponent<tk2dTextMesh>();
        messagesFrontText = btnMessagesBoxTransform.FindChild("inner/Notification/containerText/txtMessagesBox/txtMessagesBoxFront").GetComponent<tk2dTextMesh>();

        btnAccountUpgrade = ComponentGameObject.transform.FindChild("ContainerButtonUpgrade/BtnUpgrade").GetComponent<DorviLor.Button>();
    }
    #endregion


    #region Messages

    /// <summary>
    /// Uses the live inbox count while playing and Data.MessagesCount in the editor. A count above
    /// zero picks the ON sprite, shows the counter's container and plays its animation. At zero the
    /// OFF sprite is shown and the container is hidden. Both text meshes get the same count and
    /// need Commit to redraw.
    /// </summary>
    private void SetMessageStates()
    {
        var messagesCount = Application.isPlaying ? MessagesCenterManager.Instance.InboxMessagesCount : Data.MessagesCount;

        var shouldShowBoxWithCounter = messagesCount > 0;
        var boxSpritePath = shouldShowBoxWithCounter ? ICONO_INBOX_ON : ICONO_INBOX_OFF;

        btnMessagesBoxSprite.SetSprite(boxSpritePath);

        messageNotificationAnimation.gameObject.transform.parent.gameObject.SetActive(shouldShowBoxWithCounter);

        messagesFrontText.text = messagesCount.ToString();
        messagesBackText.text = messagesCount.ToString();


        messagesFrontText.Commit();
        messagesBackText.Commit();

        if (shouldShowBoxWithCounter)
        {
            messageNotificationAnimation.Play();
        }
    }
    #endregion

    #region Update Loop

    private int UpdateLoop;

    /// <summary>
    /// Every 57th frame while playing, the whole bar is reapplied, which rereads the user info and
    /// the inbox count.
    /// </summary>
    void Update()
    {
        if (!Application.isPlaying)
        {
            return;
        }

        UpdateLoop++;
        if (UpdateLoop >= 57)
        {
            UpdateLoop = 0;
            ApplyProperties();
        }
    }
    #endregion

    #region Upgrade

    public void UpdateAccountUpgradeIfNeeded()
    {
        btnAccountUpgrade.gameObject.SetActive(accountUpgradeShouldBeActive);
    }

    /// <summary>
    /// This does not set the flag back to true; it only reapplies the stored value, so after
    /// DeActivateAccountUpgrade the button stays hidden.
    /// </summary>
    public void ReActivateUpgradeIfNeeded()
    {
        UpdateAccountUpgradeIfNeeded();
    }

    public void DeActivateAccountUpgrade()
    {
        accountUpgradeShouldBeActive = false;

        UpdateAccountUpgradeIfNeeded();
    }
    #endregion

    public override void ShowInEditor() { }
}
