/// <summary>
/// Battle actions a character can choose, with None as the zero value.
/// </summary>
public enum Actions: int
{
	None,
	Defence,
	Attack,
	UsePotion,
	SpecialAttack
}
