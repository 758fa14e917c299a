/*
 * Shows a card's XP on two sliced sprites: the current bar, and a simulated bar that previews XP
 * after a planned gain. SaveObjectsReferences finds both sprites. SetWithUserCard wraps each
 * sprite in a new CardXPBar bound to the card, and ChangeForSimulation then updates the preview.
 */
using UnityEngine;
using RalvoNo;

public class XPBarComponent : AbstractComponentFromPrefab<XPBarComponentData>
{
    #region Bars

    private CardXPBar _xpBar;
    private CardXPBar _simulatedXpBar;

    #endregion

    #region Sprites

    private tk2dSlicedSprite _currentXpBarSprite;

    private tk2dSlicedSprite _simulatedXpBarSprite;

    #endregion

    public void SetWithUserCard(UserCard userCard)
    {
        _xpBar = new CardXPBar(_currentXpBarSprite);

        _xpBar.ChangeCard(userCard);

        _simulatedXpBar = new CardXPBar(_simulatedXpBarSprite);

        _simulatedXpBar.ChangeCard(userCard);
    }

    /// <summary>
    /// Creates both bars without calling ChangeCard on either of them.
    /// </summary>
    public void SetWithCard(Card card)
    {
        _xpBar = new CardXPBar(_currentXpBarSprite);

        _simulatedXpBar = new CardXPBar(_simulatedXpBarSprite);
    }

    public void ChangeForSimulation(UserCard userCard, int finalXP, int finalLevel)
    {
        _simulatedXpBar.ChangeCardSimulation(userCard, finalXP, finalLevel);

        // If the simulated gain reaches a higher level, the current bar is hidden so only the
        // preview shows. Otherwise the current bar is shown again and reset to the card. Example:
        // a card at level 5 with finalLevel 6 hides it.
        if (finalLevel > userCard.Level)
        {
            _currentXpBarSprite.gameObject.SetActive(false);
        }
        else
        {
            _currentXpBarSprite.gameObject.SetActive(true);
            _xpBar.ChangeCard(userCard);
        }
    }
    #region Apply Properties

    public override void ApplyProperties()
    {

    }
    #endregion

    #region Prefab Path

    public override string PrefabPath { get { return "Prefabs/Components/XPBarComponent"; } }
    #endregion

    #region Show In Editor

    public override void ShowInEditor()
    {

    }
    #endregion

    #region Get References Methods

    public override void SaveObjectsReferences()
    {
        _currentXpBarSprite = Find<tk2dSlicedSprite>("BarraLvl/Barra");

        _simulatedXpBarSprite = Find<tk2dSlicedSprite>("BarraLvl/BarraSimulacion");
    }
    #endregion
}
