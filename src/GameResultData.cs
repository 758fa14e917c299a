/// <summary>
/// Carries a finished game's outcome: inventory usage, cards used, location, a WIN or LOSE result,
/// the resurrection cost and total damage.
/// </summary>
public class GameResultData
{
	public InventoryResultData inventoryResultData;
	public string[] cardsUsed;
	public string location;
	public GameResultType result;
	
	public int ResurrectionCost;
	public int TotalDamageDone;
}

/// <summary>
/// The private constructor means the two static fields are the only instances. Type gives the short
/// code ("w" or "l") and ToString gives the display name.
/// </summary>
public class GameResultType
{
	private readonly string type;
	private readonly string name;

	private GameResultType(string type, string name)
	{
		this.type = type;
		this.name = name;
	}

	public string Type {  
		get { 
			return this.type;  
		}  
	}

	public static readonly GameResultType WIN = new GameResultType("w", "WIN"); 
	public static readonly GameResultType LOSE = new GameResultType("l", "LOSE"); 

	public override string ToString()
	{
		return name;
	}
	
}
