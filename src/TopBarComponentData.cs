/// <summary>
/// Values TopBarComponent draws. In play mode ApplyProperties overwrites most of them from the user
/// model, so the initialisers show only in the editor.
/// </summary>
public sealed class TopBarComponentData : RalvoNo.AbstractComponentData
{
    public int Level = 30;
    public string PlayerName = "ROGER PLAYER";
    public int PlayerExperience = 100;
    public int CurrentLevelRequiredExperience = 150;
    public int Energy = 8;
    public int MaxEnergy = 20;
    public int hc = 999999;
    public int sc = 999998;
    public string MoreEnergyText = "more in 3:26";
    public bool MoreEnergyTextActive = true;
    public int MessagesCount = 1;
    public bool CanShowUpgradeAccountButton = true;
}
