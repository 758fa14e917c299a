/*
 * Turns one loaded data row into a model object according to its "_t" type code. Most codes
 * construct an AbstractGameData subclass, and the single call at the end registers it through
 * AddNewInstanceToModel. A few codes instead add straight to other stores: ad parameters, Android
 * asset pieces, and localization lines in the dictionary passed in. An unknown or missing type
 * code matches no case, and the row is ignored.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// Class that creates AbstractGameData type objects
/// </summary>
public sealed class GameDataFactory
{
  public GameDataFactory()
  {
  }

  public static void Build(Net.ObjectVar objectVar, Dictionary<string, Dictionary<string, string>> localization)
  {
    AbstractGameData abstractGameData = null;

    string type = objectVar.getString("_t");

    switch (type)
    {
      case "lvls":
      {
        abstractGameData = new Level(objectVar);
        break;
      }
      case "car":
      {
        abstractGameData = new Card(objectVar);
        break;
      }
      case "reg":
      {
        abstractGameData = new Region(objectVar);
        break;
      }
      case "cac":
      {
        abstractGameData = new CardCollection(objectVar);
        break;
      }
      case "lcn":
      {
        abstractGameData = new Location(objectVar);
        break;
      }
      case "lcw":
      {
        abstractGameData = new LocationWave(objectVar);
        break;
      }
      case "etsr":
      {
        abstractGameData = new ElementsRelation(objectVar);
        break;
      }
      case "pon":
      {
        abstractGameData = new Potion(objectVar);
        break;
      }
      case "news":
      {
        abstractGameData = new News(objectVar);
        break;
      }
      case "csm":
      {
        abstractGameData = new SpecialMove(objectVar);
        break;
      }
      case "prdconf":
      {
        abstractGameData = new Product(objectVar);
        break;
      }
      case "cin":
      {
        abstractGameData = new Cinematic(objectVar);
        break;
      }
      case "tut":
      {
        abstractGameData = new Tutorial(objectVar);
        break;
      }
      case "atkt":
      {
        abstractGameData = new AttackType(objectVar);
        break;
      }
			case "ads":
			{
				AdParams.AddNewInstance(objectVar);
				break;
			}
		case "asu":
      {
        // The platform letter must be "i" or "a" or Device.ValueOf throws; only Android rows are
        // kept, so iOS asset rows are parsed and then dropped.
        Device precisePlatform = Device.ValueOf(objectVar.getString("p"));
        bool adding = false;
        adding = precisePlatform == Device.ANDROID;

        if (adding)
        {
          DorviLor.AssetPiece assetPiece = new DorviLor.AssetPiece();

          assetPiece.mergeWith(objectVar);
          ModelLocator.instance.Assets.Add(assetPiece);
        }
        break;
      }
      case "loc":
      {
        // The key has the form "category|line", so "Cinematics|L1_3" files the value under
        // category Cinematics and line L1_3, and a new category dictionary starts with room for
        // 500 lines. A key without '|' throws on index 1, and a line repeated within a category
        // makes Dictionary.Add throw.
        var locKey = objectVar.getString("k").Split('|');
        var locValue = objectVar.getString("v");

        Dictionary<string, string> locLinesByCat;
        if (!localization.TryGetValue(locKey[0], out locLinesByCat))
        {
          locLinesByCat = new Dictionary<string, string>(500);
          localization.Add(locKey[0], locLinesByCat);
        }

        locLinesByCat.Add(locKey[1], locValue);

        break;
      }
      case "ge":
      {
        abstractGameData = new GameEvent(objectVar);
        break;
      }
      case "ef":
      {
        abstractGameData = new EventFloor(objectVar);
        break;
      }
      case "ecprw":
      {
        abstractGameData = new EventCheckpoint(objectVar);
        break;
      }
      case "ferws":
      {
        abstractGameData = new FinishedEventRewards(objectVar);
        break;
      }
      case "tkrts":
      {
        abstractGameData = new TickerText(objectVar);
        break;
      }
      case "clc":
      {
        abstractGameData = new CardLevelClass(objectVar);
        break;
      }
    }

    // Null here means the row was handled inline or ignored, so nothing is registered.
    if (abstractGameData != null)
    {
      abstractGameData.AddNewInstanceToModel();
    }
  }
}
