/*
 * Fixed device kinds keyed by a one-letter id; ValueOf returns the shared instance for "i" or "a"
 * and throws otherwise, and GameDataFactory uses it to filter asset rows.
 */
using System;
using Memory;

/// <summary>
/// Values to represent Devices in the Asset Table
/// </summary>
public sealed class Device: PersistentObject
{
  private Device(string name)
  {
    Id = name;
  }

  public static readonly Device IOS = new Device("i");
  public static readonly Device ANDROID = new Device("a");

  public override string ToString()
  {
    return Id;
  }

  public static Device ValueOf(String s)
  {
    switch (s)
    {
      case "i":
        return IOS;
      case "a":
        return ANDROID;
      default:
        throw new Exception("Invalid Device: [" + s + "]");
    }
  }
}
