/*
 * Fixed currency kinds keyed by integer code; ValueOf returns the shared instances, so kinds can
 * be compared by reference, and any code other than 0, 1 or 2 throws.
 */
using System;

/// <summary>
/// Values to hold the types of currencies in the game
/// </summary>
public class CurrencyType
{
  private CurrencyType(int code)
  {
    Code = code;
  }

  public static readonly CurrencyType HARD_CASH = new CurrencyType(0);
  public static readonly CurrencyType SOFT_CASH = new CurrencyType(1);
  public static readonly CurrencyType ENERGY = new CurrencyType(2);

  private int Code;

  public static CurrencyType ValueOf(int code)
  {
    switch (code)
    {
      case 0:
        return HARD_CASH;
      case 1:
        return SOFT_CASH;
      case 2:
        return ENERGY;
      default:
        throw new Exception("Invalid CurrencyType code [" + code + "].");
    }
  }
}
