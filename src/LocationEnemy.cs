/*
 * Enemy slot of a location wave, stored as a user-card object plus keys for location, position and
 * capture event points.
 */
using System.Text;
using Net;

public sealed class LocationEnemy : WithIdObjectVar {
    private UserCard _enemyCard;

    public LocationEnemy(ObjectVar ov) : base(ov) { }

    /// <summary>
    /// Creates one UserCard from this object on first use, then refreshes that same instance with
    /// set(this) on every later access.
    /// </summary>
    public UserCard EnemyCard {
        get {
            if (_enemyCard == null) {
                _enemyCard = new UserCard(this);
            }
            else {
                _enemyCard.set(this);
            }
            return _enemyCard;
        }
    }
	
	public int Position {
		get { return getNotNullInteger("pos"); }	
	}

	/// <summary>
	/// Starts from a new user card object for the enemy card and reuses the card id as this enemy's
	/// id.
	/// </summary>
	public static LocationEnemy NewLocationEnemy(string locationId, string enemyCardId, int captureEventPoints, int position) {
		ObjectVar ov = UserCard.NewUserCard(enemyCardId);
		ov.set("_i", enemyCardId);
		ov.set("_t", "locec");
		ov.set("loc", locationId);
		ov.set("pos", position);
		ov.set("cept", captureEventPoints);

		return new LocationEnemy(ov);
	}

	public override string ToString() {
		StringBuilder sb = new StringBuilder(100);
        sb.Append("]Position: [").Append(Position).Append("]EnemyCard: [").Append(EnemyCard.ToString()).Append("]");
		return sb.ToString();
	}
}
