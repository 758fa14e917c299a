/*
 * Wraps one news item read from an ObjectVar and groups items into headers for a news screen.
 * Items that share an Id form one header. The Id picks the localization sheet and ItemId picks the
 * entry, and the same Id.ItemId pair names both the item's image and its read marker. Headers and
 * GetForHeader scan the whole News container in its own order, and Cards reads the localized title
 * as a list of card ids. AddNewInstanceToModel puts the item into that container, which the static
 * lookups read later.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Net;
using System.Xml.Serialization;
using Utility;
using DorviLor;
using UnityEngine;
/// <summary>
/// Classe que diz de onde são os textos das notícias no localization.xls, sendo que Id é a aba e title o texto.
/// </summary>
public sealed class News:AbstractGameData {
	
	public News (Net.ObjectVar other):base(other) {}
	
	private string ItemId {
		get { return getString ("itmid"); }
	
	}
	private string Type {
		get { return getString ("ity"); }
	
	}
	public string CallToActionType {
		get { return getString ("cat"); }
	
	}
	public string CallToActionValue {
		get { return getString ("cav"); }
	
	}
	/// <summary>
	/// True whenever the "cat" field is present, even when CallToActionValue is missing.
	/// </summary>
	public bool HasCallToAction {
		get { return CallToActionType != null; }
	
	}
	/// <summary>
	/// The Is* flags compare the "ity" field exactly and case-sensitively, so at most one of them
	/// is true, and an unknown or missing type makes all of them false.
	/// </summary>
	public bool IsTitle {
		get { return Type == "Title"; }
	
	}
	public bool IsCards {
		get { return Type == "Cards"; }
	
	}
	public bool IsImage {
		get { return Type == "Image"; }
	
	}
	public bool IsText {
		get { return Type == "Text"; }
	
	}
	
	/// <summary>
	/// Looks up the localized text with Id as the sheet and ItemId as the key; Text and Cards both
	/// read through this.
	/// </summary>
	public string Title {
		get { return ModelLocator.instance.localizationManager.GetText (this.Id, this.ItemId); }
	
	}
	public string Text {
		get { return Title; }
	
	}
	
	/// <summary>
	/// Both asset names come from the same Id.ItemId pair: Id "n1" and ItemId "2" load "n1.2" and
	/// "n1.2_a" from the "news" bundle.
	/// </summary>
	public void SetImage (AssetBundleComponent component)
	{
		string imageName = Id + "." + ItemId;
		component.SetAssetBundleImage ("news", imageName, imageName + "_a");
	}
	/// <summary>
	/// Matches the user's read list by the same Id.ItemId key that the image name uses.
	/// </summary>
	private bool AlreadyRead {
		get { return ModelLocator.instance.UserInfo.NewsAlreadyRead.Contains (Id + "." + ItemId); }
	
	}
	/// <summary>
	/// Keeps every item whose Id equals headerId, in container order; an unknown id gives an empty
	/// list, not null.
	/// </summary>
	public static List<News> GetForHeader (string headerId)
	{
		List<News> result = new List<News> ();
		foreach (News item in ModelLocator.instance.News.GetAll()) {
			if (item.Id != headerId) {
				continue;
			}
			
			result.Add (item);
		}
		
		return result;
	}
	
	/// <summary>
	/// Builds one header per distinct Id, in order of first appearance. The header's AlreadyRead
	/// comes only from that first item, so later items with the same Id do not change it.
	/// </summary>
	public static List<NewsHeader> Headers {
		get {
			List<NewsHeader> result = new List<NewsHeader> ();
			HashSet<string> haveHeaders = new HashSet<string> ();
			foreach (News item in ModelLocator.instance.News.GetAll()) {
				if (haveHeaders.Contains (item.Id)) {
					continue;
				}
				haveHeaders.Add (item.Id);
				result.Add (new NewsHeader (item.AlreadyRead, item.Id));
			}
			return result;
		}
	
	}
	
	/// <summary>
	/// Treats the localized title as card ids. When it holds a '|', each piece is trimmed and
	/// looked up, so " c1 | c2" gives Get("c1") then Get("c2"); otherwise the whole trimmed title
	/// is one id. The list is rebuilt on every read.
	/// </summary>
	public List<Card> Cards {
		get {
			List<Card> result = new List<Card> ();
			Memory.DataContainer<Card> cards = ModelLocator.instance.Cards;
			string trimmed = Title.Trim ();
			if (trimmed.Contains ("|")) {
				string[] ids = trimmed.Split ('|');
				foreach (string id in ids) {
					result.Add (cards.Get (id.Trim ()));
				}
			} else {
				result.Add (cards.Get (trimmed));
			}
			return result;
		}
	}	
	public override void AddNewInstanceToModel ()
	{
		ModelLocator.instance.News.Add(this);
	}
}
/// <summary>
/// Header entry built by News.Headers; it holds the Id its items share and whether the first of
/// them was read.
/// </summary>
public sealed class NewsHeader {
	public readonly bool AlreadyRead;
	public readonly string Id;
	
	public NewsHeader (bool alreadyRead, string id)
	{
		this.AlreadyRead = alreadyRead;
		this.Id = id;
	}
	/// <summary>
	/// Header images use the "header." prefix, so Id "n1" loads "header.n1" and "header.n1_a".
	/// </summary>
	public void SetImage (AssetBundleComponent component)
	{
		string imageName = "header." + Id;
		component.SetAssetBundleImage ("news", imageName, imageName + "_a");
	}
}
