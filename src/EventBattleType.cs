/*
 * Fixed battle kinds keyed by code 0 to 2; ValueOf returns shared instances, which lets
 * IsBossBattle compare by reference and count both boss kinds as boss battles.
 */
using System;
using Memory;

public class EventBattleType
{
  private int code;

  private EventBattleType(int code)
  {
    this.code = code;
  }

  public bool IsBossBattle()
  {
    return this != NORMAL_CHARACTERS;
  }

  public static readonly EventBattleType NORMAL_CHARACTERS = new EventBattleType(0);
  public static readonly EventBattleType NON_SHARED_BOSS = new EventBattleType(1);
  public static readonly EventBattleType SHARED_BOSS = new EventBattleType(2);

  public static EventBattleType ValueOf(int code)
  {
    switch (code)
    {
      case 0:
        return NORMAL_CHARACTERS;
      case 1:
        return NON_SHARED_BOSS;
      case 2:
        return SHARED_BOSS;
      default:
        throw new Exception("Invalid EventBattleType code [" + code + "].");
    }
  }
}
