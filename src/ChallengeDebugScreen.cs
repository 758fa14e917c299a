/*
 * Provides an immediate-mode debug screen for trying card-team, Facebook, matchmaking, challenge
 * and fusion calls by hand. OnGUI redraws every control on each pass, keeps the seven card-id text
 * fields in string fields, and turns button clicks into calls on services reached through
 * ModelLocator.instance. Results come back through callbacks. Some callbacks refill the opponent
 * and challenge lists and rebuild parallel lists of button rectangles, which OnGUI then draws and
 * maps back to their data by position. The other callbacks only write results to the Unity log.
 */
using UnityEngine;
using System;
using DorviLor;
using System.Collections.Generic;
using System.Text;
using Bean;
using Net;

/// <summary>
/// Laid out with absolute pixel rectangles in 22-pixel rows. Labels and text fields fill the left
/// column, action buttons sit at x 200 and 300, and the dynamic lists use columns at x 500, 600 and
/// 750 near the top and x 0, 100 and 200 below y 200.
/// </summary>
public class ChallengeDebugScreen : Section 
{
	private Rect userCard1Label = new Rect(0, 0, 100, 22);
	
	private Rect userCard2Label = new Rect(0, 22, 100, 22);
	
	private Rect userCard3Label = new Rect(0, 44, 100, 22);
	
	private Rect userCard4Label = new Rect(0, 66, 100, 22);
	
	private Rect userCard5Label = new Rect(0, 88, 100, 22);
	
	private Rect userCard6Label = new Rect(0, 110, 100, 22);
	
	private Rect userCard7Label = new Rect(0, 132, 100, 22);
	
	private Rect friendsWithAppLabel = new Rect(500, 0, 100, 22);
	
	private Rect friendsWithoutAppLabel = new Rect(600, 0, 100, 22);
	
	private Rect pendingChallengesLabel = new Rect(0, 200, 100, 22);
	
	private Rect waitingChallengesLabel = new Rect(100, 200, 100, 22);

	private Rect endedChallengesLabel = new Rect(200, 200, 100, 22);
	
	/// <summary>
	/// Each text field sits at x 100 on the same row as its label, so field n lines up with "User
	/// card n id".
	/// </summary>
	private Rect userCard1Text = new Rect(100, 0, 50, 22);
	
	private Rect userCard2Text = new Rect(100, 22, 50, 22);
	
	private Rect userCard3Text = new Rect(100, 44, 50, 22);
	
	private Rect userCard4Text = new Rect(100, 66, 50, 22);
	
	private Rect userCard5Text = new Rect(100, 88, 50, 22);
	
	private Rect userCard6Text = new Rect(100, 110, 50, 22);

	private Rect userCard7Text = new Rect(100, 132, 50, 22);
	
	private Rect modifyPvpTeamButton = new Rect(200, 0, 100, 22);
	
	private Rect printpvpCardTeamButton = new Rect(300, 0, 200, 22);
	
	private Rect printUserDataButton = new Rect(300, 22, 200, 22);
	
	private Rect printOpponentDataButton = new Rect(300, 44, 200, 22);
	
	private Rect fbLoginButton = new Rect(200, 22, 100, 22);
	
	private Rect getFBFriendsButton = new Rect(200, 44, 100, 22);
	
	private Rect getRecommendedOpponentsButton = new Rect(200, 66, 100, 22);

	private Rect remindChallengeButton = new Rect(200, 88, 100, 22);
	
	private Rect getChallengesButton = new Rect(200, 110, 100, 22);
	
	private Rect fusionButton = new Rect(200, 132, 100, 22);
	
	private Rect sameClassButton = new Rect(200, 154, 100, 22);
	
	private Rect redeemDailyRewardButton = new Rect(200, 178, 100, 22);
	
	private string userCard1Id = string.Empty;
	
	private string userCard2Id = string.Empty;
	
	private string userCard3Id = string.Empty;
	
	private string userCard4Id = string.Empty;
	
	private string userCard5Id = string.Empty;
	
	private string userCard6Id = string.Empty;
	
	private string userCard7Id = string.Empty;
	
	/// <summary>
	/// Each rectangle list runs parallel to a data list: rectangle i is the button for item i.
	/// OnGUI recovers i with IndexOf, so a rectangle list may only be rebuilt together with its
	/// data list.
	/// </summary>
	private List<Rect> friendsWithAppButtons = new List<Rect>();
	
	private List<Rect> friendsWithoutAppButtons = new List<Rect>();
	
	private List<Rect> recommendedChallengesButtons = new List<Rect>();
	
	private List<Rect> pendingChallengesButtons = new List<Rect>();
	
	private List<Rect> waitingChallengesButtons = new List<Rect>();
	
	private List<Rect> endedChallengesButtons = new List<Rect>();
		
	/// <summary>
	/// Captured once when the screen is constructed; the friend buttons read FriendsWithApp and
	/// FriendsWithoutApp through this reference.
	/// </summary>
	private UserInfo user = ModelLocator.instance.UserInfo;
	
	private UserInfo opponent = new UserInfo();
	
	private List<ActiveUser> recommendedOpponents = new List<ActiveUser>();
	
	private List<MiniChallengeMessage> pendingChallenges = new List<MiniChallengeMessage>();
	
	private List<MiniChallengeMessage> waitingChallenges = new List<MiniChallengeMessage>();
	
	private List<MiniChallengeMessage> endedChallenges = new List<MiniChallengeMessage>();
	
	public const string EDITOR_FACEBOOK_ID="YOUR_FACEBOOK_ID";
	public const string EDITOR_FACEBOOK_AUTH_TOKEN="YOUR_FACEBOOK_AUTH_TOKEN";
	
	/// <summary>
	/// Caps on how many buttons a list gets; the challenge lists reuse them, so each challenge
	/// column shows at most 5 entries.
	/// </summary>
	private const int MAX_BUTTONS_COUNT_FRIENDS_WITH_APP = 5;
	
	private const int MAX_BUTTONS_COUNT_FRIENDS_WITH_OUT_APP = 5;
	
	
	
	public ChallengeDebugScreen () 
	{
	}
	
	public override void Reset () 
	{}
	
	private void OnGUI () 
	{
		
		GUI.Label (userCard1Label, "User card 1 id");
		
		GUI.Label (userCard2Label, "User card 2 id");
		
		GUI.Label (userCard3Label, "User card 3 id");
		
		GUI.Label (userCard4Label, "User card 4 id");
		
		GUI.Label (userCard5Label, "User card 5 id");
		
		GUI.Label (userCard6Label, "User card 6 id");
		
		GUI.Label (userCard7Label, "User card 7 id");
		
		GUI.Label (friendsWithAppLabel, "Friends with app");
		
		GUI.Label (friendsWithoutAppLabel, "Friends without app");
		
		GUI.Label (pendingChallengesLabel, "Pending Challenges");
		
		GUI.Label (waitingChallengesLabel, "Waiting Challenges");
		
		GUI.Label (endedChallengesLabel, "Ended Challenges");
		
		
		// GUI.TextField returns the edited text, so the result must be stored back or each
		// keystroke is lost on the next pass.
		userCard1Id = GUI.TextField (userCard1Text, userCard1Id);
		userCard2Id = GUI.TextField (userCard2Text, userCard2Id);
		userCard3Id = GUI.TextField (userCard3Text, userCard3Id);
		userCard4Id = GUI.TextField (userCard4Text, userCard4Id);
		userCard5Id = GUI.TextField (userCard5Text, userCard5Id);
		userCard6Id = GUI.TextField (userCard6Text, userCard6Id);
		userCard7Id = GUI.TextField (userCard7Text, userCard7Id);
		
		// IndexOf gives the rectangle's position, which is unique because every rectangle in a
		// list has its own y. For example, the button at y 66 is the third rectangle, so it maps
		// to FriendsWithApp[2].
		foreach (Rect buttonLocation in friendsWithAppButtons) 
		{
			ActiveUser friend = user.FriendsWithApp [friendsWithAppButtons.IndexOf (buttonLocation)];
			if (GUI.Button (buttonLocation, friend.ShowableName)) 
			{
				StartPvpGame(friend);
			}
		}
		
		foreach (Rect buttonLocation in friendsWithoutAppButtons) 
		{
			ActiveUser friend = user.FriendsWithoutApp [friendsWithoutAppButtons.IndexOf (buttonLocation)];
			if (GUI.Button (buttonLocation, friend.ShowableName)) 
			{
				Debug.Log ("No se puede iniciar una partida contra un amigo sin la app instalada!!");
			}
		}
		
		// This list has no cap; there is one button for every recommended opponent.
		foreach (Rect buttonLocation in recommendedChallengesButtons) 
		{
			ActiveUser recommendedOpponent = recommendedOpponents [recommendedChallengesButtons.IndexOf (buttonLocation)];
			if (GUI.Button (buttonLocation, recommendedOpponent.ShowableName)) 
			{
				StartPvpGame(recommendedOpponent);
			}
		}

		// All three challenge columns respond the same way: a click sends RemindChallenge with
		// that challenge's Id, whatever its state.
		foreach (Rect buttonLocation in pendingChallengesButtons) 
		{
			MiniChallengeMessage pendingChallenge = pendingChallenges [pendingChallengesButtons.IndexOf (buttonLocation)];
			if (GUI.Button (buttonLocation, pendingChallenge.OpponentName)) 
			{
				ModelLocator.instance.ChallengeAPI.RemindChallenge(pendingChallenge.Id, RemindChallengeCallback);
			}
		}

		foreach (Rect buttonLocation in waitingChallengesButtons) 
		{
			MiniChallengeMessage waitingChallenge = waitingChallenges [waitingChallengesButtons.IndexOf (buttonLocation)];
			if (GUI.Button (buttonLocation, waitingChallenge.OpponentName)) 
			{
				ModelLocator.instance.ChallengeAPI.RemindChallenge(waitingChallenge.Id, RemindChallengeCallback);
			}
		}
		
		foreach (Rect buttonLocation in endedChallengesButtons) 
		{
			MiniChallengeMessage endedChallenge = endedChallenges [endedChallengesButtons.IndexOf (buttonLocation)];
			if (GUI.Button (buttonLocation, endedChallenge.OpponentName)) 
			{
				ModelLocator.instance.ChallengeAPI.RemindChallenge(endedChallenge.Id, RemindChallengeCallback);
			}
		}
		
		if (GUI.Button (printUserDataButton, "Print user Data")) 
		{
			PrintUserData(user);
		}
		
		if (GUI.Button (printOpponentDataButton, "Print opponent Data")) 
		{
			if (opponent.Equals(null))
			{
				Debug.Log ("Opponent is null!!");
				return;
			}
			PrintUserData(opponent);
		}		
		
		if (GUI.Button(printpvpCardTeamButton, "Print pvp card team")) 
		{
			PrintPvpCardTeam();
		}
		
		if (GUI.Button (modifyPvpTeamButton, "Modify pvp card team")) 
		{
			ModifyDeckCardTeam();
		}
		
		if (GUI.Button (getFBFriendsButton, "Get FB Friends"))
		{
			GetFBFriends ();
		}
		
		if (GUI.Button (fbLoginButton, "Login FB"))
		{
			// Passes GetFBFriendsCallback to FacebookLogin; that callback receives a flag telling
			// whether a previous user existed.
			ModelLocator.instance.FriendsAPI.FacebookLogin (EDITOR_FACEBOOK_ID, EDITOR_FACEBOOK_AUTH_TOKEN, ModelLocator.instance.InitAPI, GetFBFriendsCallback, ModelLocator.instance.InvalidateCaches);
		}
		
		if (GUI.Button (getRecommendedOpponentsButton, "Smart match")) 
		{
			ModelLocator.instance.ChallengeAPI.GetRandomChallengeOpponent(user.Language, 3, GetRandomChallengeOpponentResult);
		}
		
		if (GUI.Button (getChallengesButton, "Get challenges")) 
		{
			ModelLocator.instance.ChallengeAPI.GetChallenges(GetChallengesCallback);
		}
		
		if (GUI.Button (fusionButton, "Fusion")) 
		{
			Fusion ();
		}
		
		if (GUI.Button (sameClassButton, "SameClass")) 
		{
			// The first field is passed as typed, without the Trim used when teams are built.
			PrintSameClassCards (ModelLocator.instance.UserInfo.GetCardById (userCard1Id));
		}
	}
	
	private void PrintPvpCardTeam () 
	{
		Debug.Log ("***************************Printing PvP Card Team***************************");
		
		foreach (KeyValuePair<int, UserCard> pvpCard in user.DeckCardTeam) 
		{
			Debug.Log ("pvpCard: [" + pvpCard + "]");
		}
	}
	
	private void PrintUserData (UserInfo _user) 
	{
		StringBuilder sb = new StringBuilder (300);
		
		sb.Append ("***************************Printing user data***************************\n");
		sb.Append ("CASH\n");
		sb.Append ("Softcash: [" + _user.SoftCurrency + "]\n");
		sb.Append ("Hardcash: [" + _user.HardCurrency + "]\n");

		sb.Append ("CARDS\n");
		foreach (UserCard card in _user.Cards) 
		{
			sb.Append (card).Append ("\n");
		}
		sb.Append ("UNLOCKED LOCATIONS\n");
		foreach (Location location in _user.UnlockedLocations) 
		{
			sb.Append ("Location id: [" + location.Id + "]\n");
		}
		sb.Append ("UNLOCKED REGIONS\n");
		foreach (Region region in _user.UnlockedRegions)
		{
			sb.Append ("Region id: [" + region.Id + "]\n");
		}
		sb.Append ("POTIONS\n");
		foreach (KeyValuePair<string, int> entry in _user.GetArticlesWithType(ArticleTypes.HEALTH))
		{
			sb.Append ("Potion id: [" + entry.Key + "]\nPotion qty: [" + entry.Value + "]\n");
		}
		sb.Append ("PVP TEAM\n");
		foreach (KeyValuePair<int, UserCard> pvpCard in _user.DeckCardTeam) 
		{
			UserCard card = pvpCard.Value;
			sb.Append ("User card id: [" + card.Id + "]\nLevel: [" + card.Level + "]\n");
		}
		Debug.Log (sb.ToString());
	}
	
	/// <summary>
	/// Builds the deck team keyed by slot, 0 to 6, from the seven text fields. Blank fields leave
	/// their slot out. Each field's text is looked up as a card id with GetCardById.
	/// </summary>
	private Dictionary<int, UserCard> AddCardsToMapOfUserCard() 
	{
		// Each field has a fixed key, so no key is added twice. With fields 1, 2 and 4 filled and
		// field 3 blank, the keys are 0, 1 and 3.
		Dictionary<int, UserCard> cardTeam = new Dictionary<int, UserCard>();
		if (userCard1Id.Trim().Length != 0) 
		{
			cardTeam.Add(0, ModelLocator.instance.UserInfo.GetCardById(userCard1Id.Trim()));
		}
		if (userCard2Id.Trim().Length != 0) 
		{
			cardTeam.Add(1, ModelLocator.instance.UserInfo.GetCardById(userCard2Id.Trim()));
		}
		if (userCard3Id.Trim().Length != 0) 
		{
			cardTeam.Add(2, ModelLocator.instance.UserInfo.GetCardById(userCard3Id.Trim()));
		}
		if (userCard4Id.Trim().Length != 0) 
		{
			cardTeam.Add(3, ModelLocator.instance.UserInfo.GetCardById(userCard4Id.Trim()));
		}
		if (userCard5Id.Trim().Length != 0) 
		{
			cardTeam.Add(4, ModelLocator.instance.UserInfo.GetCardById(userCard5Id.Trim()));
		}
		if (userCard6Id.Trim().Length != 0) 
		{
			cardTeam.Add(5, ModelLocator.instance.UserInfo.GetCardById(userCard6Id.Trim()));
		}
		if (userCard7Id.Trim().Length != 0) 
		{
			cardTeam.Add(6, ModelLocator.instance.UserInfo.GetCardById(userCard7Id.Trim()));
		}
		return cardTeam;
	}
	
	/// <summary>
	/// Reads only the first four fields, in field order, and skips blanks. The list keeps no slot
	/// positions, so filling fields 1 and 3 gives a two-card list.
	/// </summary>
	private List<UserCard> AddCardsToListOfUserCard () 
	{
		List<UserCard> cardTeam = new List<UserCard>();
		if (userCard1Id.Trim().Length != 0) 
		{
			cardTeam.Add (ModelLocator.instance.UserInfo.GetCardById(userCard1Id.Trim()));
		}
		if (userCard2Id.Trim().Length != 0) 
		{
			cardTeam.Add (ModelLocator.instance.UserInfo.GetCardById(userCard2Id.Trim()));
		}
		if (userCard3Id.Trim().Length != 0) 
		{
			cardTeam.Add (ModelLocator.instance.UserInfo.GetCardById(userCard3Id.Trim()));
		}
		if (userCard4Id.Trim().Length != 0) 
		{
			cardTeam.Add (ModelLocator.instance.UserInfo.GetCardById(userCard4Id.Trim()));
		}
		return cardTeam;
	}
	
	private void GetFBFriends () 
	{
	}
	
	private void ModifyDeckCardTeam () 
	{
		// The result callback prints the team that user now holds.
		ModelLocator.instance.ModifyDeckTeamService.ModifyDeckTeam (AddCardsToMapOfUserCard(), ModifyPvpCardTeamCallback);
	}
	
	private void StartPvpGame(ActiveUser friend) 
	{
		List<UserCard> cards = AddCardsToListOfUserCard ();
		// This check runs before any service call. If the first four fields are all blank, the
		// exception leaves OnGUI and the game is not started.
		if (cards.Count == 0)
		{
			throw new Exception ("Cards not setted!!!!");
		}
		ModelLocator.instance.StartGameService.StartPvpGame (friend.Id, cards, StartPvpGameCallback);
	}
	
	private void ModifyPvpCardTeamCallback ()
	{
		Debug.Log ("*************************** MODIFY PVP CARD TEAM RESULT ***************************");
		PrintPvpCardTeam ();
	}
	
	private void GetFBFriendsCallback (bool existsPreviousUser) 
	{
		// Reports the Facebook id first, whichever branch follows.
		Reporting.FacebookConnect (ModelLocator.instance.UserInfo.FacebookId);
		if (existsPreviousUser)
		{
			Debug.Log ("Show a notification that the Facebook user existed, and must go to the main screen.");
		}
		else
		{
			GetFBFriends ();
		}
	}
	
	private void AfterFbLoginOfExistingUser () 
	{
		Debug.Log ("FBLOgin done!!!");
	}
	
	private void GetFriendsCallback (List<ActiveUser> friendsWithApp, List<ActiveUser> friendsWithoutApp, SharedObject resultObj) 
	{
		// Fills the locator's current UserInfo. OnGUI reads the same lists through user as long as
		// the locator still holds the object captured at construction.
		ModelLocator.instance.UserInfo.FriendsWithApp.Clear ();
		ModelLocator.instance.UserInfo.FriendsWithApp.AddRange (friendsWithApp);
		
		ModelLocator.instance.UserInfo.FriendsWithoutApp.Clear ();
		ModelLocator.instance.UserInfo.FriendsWithoutApp.AddRange (friendsWithoutApp);
		
		// The buttons are cleared and rebuilt together with the data so that the button at
		// position i still matches friend i.
		friendsWithAppButtons.Clear();
		friendsWithoutAppButtons.Clear();
		
		var friendsWithAppLocationHeight = 22;
		
		var friendsWithoutAppLocationHeight = 22;
		
		// With 7 friends, Math.Min(7, 5) gives 5 buttons at y 22, 44, 66, 88 and 110, just under
		// the label at y 0. Friends 6 and 7 get no button.
		for (int i = 0; i < Math.Min(ModelLocator.instance.UserInfo.FriendsWithApp.Count, MAX_BUTTONS_COUNT_FRIENDS_WITH_APP); ++i) 
		{
			friendsWithAppButtons.Add (new Rect (500, friendsWithAppLocationHeight, 100, 22));
			friendsWithAppLocationHeight += 22;
		}
		
		for (int i = 0; i < Math.Min(ModelLocator.instance.UserInfo.FriendsWithoutApp.Count, MAX_BUTTONS_COUNT_FRIENDS_WITH_OUT_APP); ++i) 
		{
			friendsWithoutAppButtons.Add (new Rect (600, friendsWithoutAppLocationHeight, 100, 22));
			friendsWithoutAppLocationHeight += 22;
		}
	}
	
	private void StartPvpGameCallback (List<UserCard> _opponentCards, int resurrectionCost) 
	{
		Debug.Log ("Printing opponent pvp card team");
		foreach (UserCard card in _opponentCards) 
		{
			Debug.Log ("opponent card" + card.ToString());
		}
		Debug.Log ("resurrection cost: [" + resurrectionCost + "]");
	}
	
	private void GetRandomChallengeOpponentResult (List<ActiveUser> _recommendedOpponents)
	{
		// Replaces the previous results completely. Three opponents give buttons at x 750, y 22,
		// 44 and 66.
		recommendedOpponents.Clear ();
		recommendedOpponents.AddRange(_recommendedOpponents);
		recommendedChallengesButtons.Clear ();
		
		foreach (ActiveUser recommendedOpponent in recommendedOpponents) 
		{
			Debug.Log("challenge data: [" + recommendedOpponent + "]");
		}
		
		var recommendedOpponentsLocationHeight = 22;
		
		for (int i = 0; i < recommendedOpponents.Count; ++i) 
		{
			recommendedChallengesButtons.Add (new Rect (750, recommendedOpponentsLocationHeight, 100, 22));
			recommendedOpponentsLocationHeight += 22;
		}	
	}
	
	private void AddCardsCallback () 
	{
		PrintUserData (user);
	}
	
	private void GetChallengesCallback (List<MiniChallengeMessage> challenges) 
	{
		pendingChallenges.Clear ();
		waitingChallenges.Clear ();
		endedChallenges.Clear ();
		pendingChallengesButtons.Clear ();
		waitingChallengesButtons.Clear ();
		endedChallengesButtons.Clear ();
		
		// Columns start at 222, one row below the challenge labels at y 200.
		var pendingChallengesLocationHeight = 222;
		
		var waitingChallengesLocationHeight = 222;
		
		var endedChallengesLocationHeight = 222;
		
		// The three checks are independent. A message whose state is none of PENDING, WAITING or
		// ENDED lands in no list and gets no button.
		foreach (MiniChallengeMessage miniChallengeMessage in challenges) 
		{
			if (miniChallengeMessage.State == ChallengeState.PENDING)
			{
				pendingChallenges.Add (miniChallengeMessage);
			} 
			if (miniChallengeMessage.State == ChallengeState.WAITING)
			{
				waitingChallenges.Add (miniChallengeMessage);
			} 
			if (miniChallengeMessage.State == ChallengeState.ENDED)
			{
				endedChallenges.Add (miniChallengeMessage);
			} 
		}
		
		// Eight pending challenges give 5 buttons at y 222 to 310; the other three stay in
		// pendingChallenges but cannot be clicked.
		for (int i = 0; i < Math.Min(pendingChallenges.Count, MAX_BUTTONS_COUNT_FRIENDS_WITH_APP); ++i) 
		{
			pendingChallengesButtons.Add (new Rect (0, pendingChallengesLocationHeight, 100, 22));
			pendingChallengesLocationHeight += 22;
		}	
		
		for (int i = 0; i < Math.Min(waitingChallenges.Count, MAX_BUTTONS_COUNT_FRIENDS_WITH_OUT_APP); ++i) 
		{
			waitingChallengesButtons.Add (new Rect (100, waitingChallengesLocationHeight, 100, 22));
			waitingChallengesLocationHeight += 22;
		}	
		
		for (int i = 0; i < Math.Min(endedChallenges.Count, MAX_BUTTONS_COUNT_FRIENDS_WITH_OUT_APP); ++i) 
		{
			endedChallengesButtons.Add (new Rect (200, endedChallengesLocationHeight, 100, 22));
			endedChallengesLocationHeight += 22;
		}	
	}
	
	private void RemindChallengeCallback (bool pokeSent) 
	{
		Debug.Log ("Remind Challenge Done!");
	}
	
	private void Fusion()
	{
		// Logs card 1 before the fusion and again in the completion delegate, so the two log lines
		// show the card's change. Field 1 is the first argument, and CreateList supplies fields 2
		// to 6.
		Debug.Log ("" + ModelLocator.instance.UserInfo.GetCardById(userCard1Id));
		List<string> list = CreateList();
		ModelLocator.instance.CardFusionService.FuseCard(userCard1Id, list , delegate(){
			Debug.Log ("" + ModelLocator.instance.UserInfo.GetCardById(userCard1Id));
		});
	}
	
	private void PrintSameClassCards(UserCard card)
	{
		// The chosen card is in Cards too, so its own id is logged along with the others of its
		// class.
		foreach(UserCard c in ModelLocator.instance.UserInfo.Cards)
		{
			if (card.Card.CardClass == c.Card.CardClass)
			{
				Debug.Log (c.Id);
			}
		}
	}
	
	/// <summary>
	/// Fields 2 to 6 are used as typed, in order. Only null and empty are skipped, so a field of
	/// spaces is added as is, and field 7 is never read.
	/// </summary>
	private List<string> CreateList()
	{
		List<string> list = new List<string>();
		
		if (userCard2Id != null && userCard2Id != string.Empty) 
		{
			list.Add(userCard2Id);
		}
		
		if (userCard3Id != null && userCard3Id != string.Empty) 
		{
			list.Add(userCard3Id);
		}
		
		if (userCard4Id != null && userCard4Id != string.Empty) 
		{
			list.Add(userCard4Id);
		}
		
		if (userCard5Id != null && userCard5Id != string.Empty) 
		{
			list.Add(userCard5Id);
		}
		
		if (userCard6Id != null && userCard6Id != string.Empty) 
		{
			list.Add(userCard6Id);
		}
		
		return list;
	}
}
