/// <summary>
/// Serialized character id, name and rarity for CharacterInfoComponent.
/// </summary>
public class CharacterInfoComponentData : RalvoNo.AbstractComponentData
{
    public string CharacterId = "0";
    public string CardName = "Character Name";
    public int Rarity = 5;
}
