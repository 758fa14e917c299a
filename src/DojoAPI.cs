/*
 * Tracks daily dojo coin earnings against a daily cap plus a bonus. The accumulated total is a
 * value set from the server plus offline coins kept in Bean.OfflineAdditionalData. The cap, the
 * coins per match and the bonus are each read once from localization text and cached, with -1
 * meaning not yet loaded. WonGame adds coins only while the total is still below cap plus bonus,
 * and reports whether it added any.
 */
using System.Text;

public class DojoAPI {

    private int _accumulatedCoinsFromServer;
    /// <summary>
    /// A parsed value that is itself -1 looks unloaded, so it is read and parsed again on every
    /// access.
    /// </summary>
    private int _maxCoinsPerDay = -1;
    private int _coinsPerMatch = -1;
    private int _bonusCoinsPerDay = -1;

    public bool WonGame()
    {
        // For example, with a cap of 100 and a bonus of 20, a total of 110 still earns coins,
        // while a total of 120 returns false and adds nothing.
        if (AccumulatedCoins < MaxCoinsPerDay + BonusCoinsPerDay)
        {
            //Sumamos únicamente ahora las monedas de "coinsPerMatch" si queda "hueco" para ellas (Bug 16364)
            Bean.OfflineAdditionalData.Add(CoinsPerMatch);

            //AccumulatedCoins incluye las OfflineAdditionalData, por lo que si no excede MaxCoinsPerDay no hace falta tocar el AccumulatedCoinsFromServer
            if (AccumulatedCoins >= MaxCoinsPerDay)
            {
                // Trace with 15 coins per match from a total of 110: the first Add gives 125,
                // which is at least 100, so this adds 100 + 20 - 125 = -5 and the total ends at
                // 120.
                Bean.OfflineAdditionalData.Add(MaxCoinsPerDay + BonusCoinsPerDay - AccumulatedCoins);
            }
            return true;
        }
        return false;
    }

    public int AccumulatedCoins
    {
        get{ 
            // The getter returns the server part plus offline coins, but the setter stores only
            // the server part, so a read after a set can exceed the value assigned.
            return _accumulatedCoinsFromServer + Bean.OfflineAdditionalData.Get();
        }
        set {
            _accumulatedCoinsFromServer = value;
        }
    }

    public int MaxCoinsPerDay
    {
        get {
            if (_maxCoinsPerDay == -1)
            {
                _maxCoinsPerDay = int.Parse(ModelLocator.instance.localizationManager.GetText("DojoMode", "MaxCoins"));
            }
            return _maxCoinsPerDay;
        }
    }

    public int CoinsPerMatch
    {
        get {
            if (_coinsPerMatch == -1)
            {
                _coinsPerMatch = int.Parse(ModelLocator.instance.localizationManager.GetText("DojoMode", "CoinsPerMatch"));
            }
            return _coinsPerMatch;
        }
    }

    public int BonusCoinsPerDay
    {
        get {
            if (_bonusCoinsPerDay == -1)
            {
                _bonusCoinsPerDay = int.Parse(ModelLocator.instance.localizationManager.GetText("DojoMode", "BonusCoins"));
            }
            return _bonusCoinsPerDay;
        }
    }

    public override string ToString()
    {
        var sb = new StringBuilder(100);
        sb.Append("DojoAPI\nTotalAccumulatedCoins [").Append(AccumulatedCoins).Append("] AccumulatedCoins [")
            .Append(_accumulatedCoinsFromServer).Append("] OfflineCoins [").Append(Bean.OfflineAdditionalData.Get())
            .Append("]\nMaxCoinsPerDay [").Append(MaxCoinsPerDay).Append("]\nCoinsPerMatch [").Append(CoinsPerMatch).Append("]\nBonusCoinsPerDay [").Append(BonusCoinsPerDay);
        
        return sb.ToString();
    }
}
