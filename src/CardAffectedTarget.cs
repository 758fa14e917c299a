/*
 * Defines a fixed set of named targets that a power-up can affect, each pairing an id with a
 * delegate that applies a value string to a user card. Instances exist only as static fields built
 * through the private constructor, and ValueOf maps a stored name back to one of them.
 */
using System;
using Memory;

/// <summary>
/// Represents a target that can be affected by a power up
/// </summary>
public sealed class CardAffectedTarget: PersistentObject
{
  public delegate void AffectDelegate(UserCard userCard, string affectValue);

  /// <summary>
  /// Set once in the constructor; AffectUserCard forwards both of its arguments to it.
  /// </summary>
  private readonly AffectDelegate Affect;

  private CardAffectedTarget(string name, AffectDelegate affect)
  {
    Id = name;
    Affect = affect;
  }

  public static readonly CardAffectedTarget ATTACK = new CardAffectedTarget("attack", delegate(UserCard userCard, string affectValue)
  {
  });

  public void AffectUserCard(UserCard userCard, string affectValue)
  {
    Affect(userCard, affectValue);
  }

  public override string ToString()
  {
    return Id;
  }

  private static int CalculateAffectedValue(int originalValue, string affectValue)
  {
    if (affectValue.Equals("N/A"))
    {
      return originalValue;
    }

    bool isPercentage = affectValue.Substring(affectValue.Length - 2, 1).Equals("%");
    bool shouldIncrease = affectValue.Substring(1, 1).Equals("+");

    System.Text.StringBuilder sb = new System.Text.StringBuilder();
    char[] caracters = affectValue.ToCharArray();
    for (int i = 2; i < affectValue.Length; i++)
    {
      if (Char.IsNumber(caracters[i]))
      {
        sb.Append(caracters[i]);
      }
      else
      {
        break;
      }
    }

    int valuePower = Int32.Parse(sb.ToString());

    if (isPercentage)
    {
      int percentagePower = (originalValue * valuePower) / 100;
      return shouldIncrease ? originalValue + percentagePower : originalValue - percentagePower;
    }

    return shouldIncrease ? originalValue + valuePower : originalValue - valuePower;
  }

  public static CardAffectedTarget ValueOf(String s)
  {
    // Matching is exact and case-sensitive; any name other than "attack" throws, with the bad
    // value in the message.
    switch (s)
    {
      case "attack":
        return ATTACK;
      default:
        throw new Exception("Invalid CardAffectedTarget: [" + s + "]");
    }
  }
}
