/*
 * Prefab-based UI widgets: a character pedestal for a reward card, an event points progress bar, a
 * text label built from stacked font meshes, and a popup frame with title flags, a close button
 * and in/out transitions. Each component caches its child objects by path in
 * SaveObjectsReferences, and ApplyProperties pushes the values held in Data onto those children,
 * so the cache must be filled first. Setters such as CardId, EventId, Text and Title write to Data
 * and then re-run the matching refresh. Card, event, checkpoint and user-point data are read
 * through ModelLocator.instance, and only in play mode. In edit mode, sample values held in the
 * data classes are laid out instead.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using DorviLor;
using RalvoNo;
using IxvoDex.Commons;

public sealed class CharacterPedestalComponent : AbstractComponentFromPrefab<CharacterPedestalComponentData>
{
	public override string PrefabPath {
		get {
			return "Prefabs/Components/CharacterPedestalComponent";
		}
	}
	
	private const string ELEMENT_SPRITE_BASE = "Base_";
	
	private GameObject characterDisplayer;
	
	private GameObject content;
	private tk2dSprite silhouette;
	private tk2dSprite elementType;
	private ButtonBase _button;
	public ButtonBase Button {
		get { return _button; }
	}
	
	private tk2dSprite _shadow;
	
	/// <summary>
	/// Scales the content uniformly in x and y, but keeps z at 1. Chooses between the silhouette
	/// and the real character, and shows or hides the base parts together. Card data itself is only
	/// loaded by Refresh.
	/// </summary>
	public override void ApplyProperties ()
	{
		content.transform.localScale = new Vector3(Data.Scale, Data.Scale, 1);
		// Outside play mode no card art is loaded, so the silhouette sprite stands in for the
		// character object.
		if(! Application.isPlaying){
			characterDisplayer.SetActive(false);
			silhouette.gameObject.SetActive(true);
		}else{
			silhouette.gameObject.SetActive(false);
			characterDisplayer.SetActive(true);
		}
		
		// The button, the element icon and the shadow are toggled as a group. RegisterButtons on
		// the progress bar uses this Button, so a pedestal without a base has its button hidden.
		if(Data.HasBase){
			_button.gameObject.SetActive(true);
			elementType.gameObject.SetActive(true);
			_shadow.gameObject.SetActive(true);
		}else{
			_button.gameObject.SetActive(false);
			elementType.gameObject.SetActive(false);
			_shadow.gameObject.SetActive(false);
		}
	}
	
	
	/// <summary>
	/// Assigning a card id triggers a reload of the card's element and picture through Refresh.
	/// Writing Data.CardId directly does not.
	/// </summary>
	public string CardId
	{
		get {
			return Data.CardId;
		}
		set {
			Data.CardId = value;
			Refresh();
		}
	}
	
	/// <summary>
	/// In play mode, a non-blank id is looked up in the card model. The card's lowercased element
	/// and its assets id are stored in Data, and the character picture is swapped from the
	/// "UI/Details" group. The element icon is then set from Data.CardElement in every mode, so
	/// edit mode shows the stored default.
	/// </summary>
	private void Refresh()
	{
		if(Application.isPlaying){
			
			// An id of null, empty or only whitespace skips the lookup, and the previously stored
			// element and assets id stay in place.
			if(Data.CardId != null && Data.CardId.Trim().Length > 0 ){
				
				Card card = ModelLocator.instance.Cards.Get(Data.CardId);
				Data.CardElement = card.Element.ToLower();
				Data.CardAssetsId = card.AssetsId;
				ModelLocator.instance.ChangePicture(this.characterDisplayer, CardDetailTile.GetCharacterImageName(Data.CardAssetsId), "UI/Details" );
			}
			
		}
		
		// The element sprite name is the prefix plus the element, for example a card element
		// "Fire" is lowercased to "fire" and selects sprite "Base_fire". An empty element leaves
		// the current sprite unchanged.
		if(! Data.CardElement.Equals(string.Empty))
		{
			elementType.SetSprite(ELEMENT_SPRITE_BASE+Data.CardElement);
		}
	}
	
	/// <summary>
	/// All paths are relative to the component's root object. ApplyProperties and Refresh
	/// dereference these fields without checks, so this must run before them.
	/// </summary>
	public override void SaveObjectsReferences ()
	{
		characterDisplayer = ComponentGameObject.transform.FindChild("content/character").gameObject;
		content = ComponentGameObject.transform.FindChild("content").gameObject;
		
		elementType = Find<tk2dSprite>("content/elementType");
		_shadow = Find<tk2dSprite>("content/shadow");
		silhouette = Find<tk2dSprite>("content/silhouette");
		_button = Find<ButtonBase>("content/base");
		
	}
	
	public override void ShowInEditor ()
	{
		
	}
		
	
	
}

/// <summary>
/// The defaults give the pedestal a card id, element and assets id to show before any card is
/// assigned.
/// </summary>
public sealed class CharacterPedestalComponentData : AbstractComponentData
{

	public string CardId = "91";
	
	public float Scale = 1;
	
	public bool HasBase = true;
	
	public string CardElement = "fire";
	public string CardAssetsId = "0091";
	
}

public sealed class EventProgressBarComponent : AbstractComponentFromPrefab<EventProgressBarComponentData>
{
	/// <summary>
	/// Every holder object and every cloned pedestal and label created in ApplyProperties is
	/// recorded here, so that Destroy can remove them.
	/// </summary>
	private readonly List<GameObject> clonedRewardsToDestroy = new List<GameObject>();
	private RewardLittleComponent nextRewardLittleComponent;
	
	private tk2dSlicedSprite fillerSprite;
	private tk2dSprite markerSprite;
	
	private LabelComponent nextEPLabel;
	private GameObject nextLittleRewardRootGO;
	
	private GameObject bigRewardPrototypeRootGO;
	
	private CharacterPedestalComponent characterPedestalComponentPrototype;
	
	private LabelComponent epLabelPrototype;
	
	/// <summary>
	/// The cloned pedestals, kept so that RegisterButtons can attach a click action to each one's
	/// button.
	/// </summary>
	private readonly List<CharacterPedestalComponent> _characterPedestalComponents = new List<CharacterPedestalComponent>();
	
	public override string PrefabPath {
		get {
			return "Prefabs/Components/EventProgressBarComponent";
		}
	}
	
	public override void SaveObjectsReferences ()
	{
		nextRewardLittleComponent = Find<RewardLittleComponent>("nextLittleReward/rewardComponent");
		
		fillerSprite = Find<tk2dSlicedSprite>("filler");
		markerSprite = Find<tk2dSprite>("marker");
		
		nextEPLabel = Find<LabelComponent>("nextLittleReward/nextEPLabel");
		nextLittleRewardRootGO = ComponentGameObject.transform.FindChild("nextLittleReward").gameObject;
		bigRewardPrototypeRootGO = ComponentGameObject.transform.FindChild("BigRewardPrototype").gameObject;
		
		characterPedestalComponentPrototype = Find<CharacterPedestalComponent>("BigRewardPrototype/bigRewardComponent");
		epLabelPrototype = Find<LabelComponent>("BigRewardPrototype/epLabel");
	}
	
	/// <summary>
	/// Setting the event id rebuilds the whole bar immediately.
	/// </summary>
	public string EventId
	{
		get {
			return Data.EventId;
		}
		set {
			Data.EventId = value;
			ApplyProperties();
		}
	}
	
	public override void ApplyProperties ()
	{
		// In play mode, a blank event id leaves the bar untouched. In edit mode the sample arrays
		// are drawn regardless.
		if (Application.isPlaying) {
			
			if (Data.EventId == null || Data.EventId.Trim().Length == 0) {
				return;
			}
			
		}
		
		var eventCheckpointGroup = new List<EventCheckpoint>();
		var cardIdOfAllRewardsToShow = new List<string>();
		var rewardEventsPointsToShow = new List<int>();
		var allPossibleEPs = new List<int>();
		
		if (Application.isPlaying) {
			UserInfo user = ModelLocator.instance.UserInfo;
			
			// Gathers this event's checkpoints. Their point values become the steps of the bar
			// that GetXPositionOnBarFor counts against.
			foreach (EventCheckpoint checkpoint in ModelLocator.instance.EventCheckpoints.GetAll()) {
				if (checkpoint.EventId.Equals(Data.EventId)) {
					eventCheckpointGroup.Add(checkpoint);
					
					allPossibleEPs.Add(checkpoint.EventPoints);
					
					Data.BiggestRewardPoints = checkpoint.EventPoints;
				}
			}
			
			// Reset and recomputed as the maximum over this event's checkpoints, so it ends at 0
			// when the event has none.
			Data.BiggestRewardPoints = 0;
			foreach (var checkpoint in eventCheckpointGroup) {
				if (checkpoint.EventPoints > Data.BiggestRewardPoints) {
					Data.BiggestRewardPoints = checkpoint.EventPoints;
				}
			}
			
			Data.UserPointsOnEvent = user.GetEventPoints(Data.EventId);
			
			GameEvent gameEvent = ModelLocator.instance.GameEvents.Get(Data.EventId);
			
			// Zero here means there is no next reward, which hides both the marker and the
			// next-reward group below.
			EventCheckpoint nextCheckpoint = user.GetNextCheckpointFor(gameEvent, 2);
			
			Data.NextLittleRewardEventsPoints = 0;
			
			if (nextCheckpoint != null) {
				Data.NextLittleRewardEventsPoints = nextCheckpoint.EventPoints;
				nextRewardLittleComponent.Reward = nextCheckpoint.Reward;
			}
			
			if (eventCheckpointGroup.Count > 0) {
				
				foreach (var eventCheckpoint in eventCheckpointGroup) {
					
					// Only checkpoints flagged for highlighting get a cloned pedestal. Card ids
					// and point values are appended in step, so index i pairs them later.
					if (eventCheckpoint.HighlightReward) {
						cardIdOfAllRewardsToShow.Add(eventCheckpoint.Reward.Card.Id);
						rewardEventsPointsToShow.Add(eventCheckpoint.EventPoints);
					}
				}
			}
		}else{
			// Sample data: the two highlighted values get card ids "0090" and "0091", which are
			// used as asset ids on the clones.
			for (int i = 0; i < Data.NextHighlightedRewardEventsPoints.Length; i++) {
				cardIdOfAllRewardsToShow.Add("009"+i);
				rewardEventsPointsToShow.Add(Data.NextHighlightedRewardEventsPoints[i]);
			}
			for (int i = 0; i < Data.AllEventPointsRewards.Length; i++) {
				allPossibleEPs.Add(Data.AllEventPointsRewards[i]);
				// After the loop this holds the last array entry, 4500000 with the defaults.
				Data.BiggestRewardPoints = Data.AllEventPointsRewards[i];
			}
		}
		
		// With the edit-mode defaults, 5 of the 33 steps are at or below 12000 points. This gives
		// (int)(679 * 5/33) = 102 as the filler width. A width of 0 hides the filler.
		var fillerPosition = GetXPositionOnBarFor(Data.UserPointsOnEvent, allPossibleEPs);
		
		if (fillerPosition == 0) {
			fillerSprite.gameObject.SetActive(false);
		} else {
			fillerSprite.gameObject.SetActive(true);
			Vector2 dimensions = fillerSprite.dimensions;
			dimensions.x = fillerPosition;
			fillerSprite.dimensions = dimensions;
		}
		
		// With the defaults, 15000 covers 6 of 33 steps, so x = 123. The marker sits at 123, the
		// next-reward group at 128, and the label reads "3000 EP to go".
		if (Data.NextLittleRewardEventsPoints > 0) {
			int position = GetXPositionOnBarFor(Data.NextLittleRewardEventsPoints, allPossibleEPs);
			nextLittleRewardRootGO.SetActive(true);
			Vector3 position2 = nextLittleRewardRootGO.transform.localPosition;
			position2.x = position + 5;
			nextLittleRewardRootGO.transform.localPosition = position2;
			markerSprite.gameObject.SetActive(true);
			position2 = markerSprite.gameObject.transform.localPosition;
			position2.x = position;
			markerSprite.gameObject.transform.localPosition = position2;
			// The subtraction is evaluated before the string concatenation, so the remaining point
			// difference is printed as one number.
			nextEPLabel.Text = Data.NextLittleRewardEventsPoints - Data.UserPointsOnEvent + " EP to go";
		} else {
			nextLittleRewardRootGO.SetActive(false);
			markerSprite.gameObject.SetActive(false);
		}
		
		// The prototype root is active while the clones are made and deactivated again at the end,
		// so only the placed copies stay visible.
		bigRewardPrototypeRootGO.SetActive(true);
		
		if (cardIdOfAllRewardsToShow.Count > 0) {
			
			Vector3 positionBase = bigRewardPrototypeRootGO.transform.localPosition;
			
			int i = 0;
			foreach (var rewardId in cardIdOfAllRewardsToShow) {
				
				//Create a copy of bigRewardComponent, parent it to a new holder, and set its position.
				GameObject parentGO = new GameObject("Reward_" + rewardId);
				clonedRewardsToDestroy.Add(parentGO);
				
				parentGO.SetActive(false);
				parentGO.transform.parent = bigRewardPrototypeRootGO.transform.parent;
				ComponentHolder bigRewardComponent2 = AbstractComponent.Find<CharacterPedestalComponent>("bigRewardComponent", bigRewardPrototypeRootGO).CloneComponentHolder();
				clonedRewardsToDestroy.Add(bigRewardComponent2.gameObject);
				
				bigRewardComponent2.transform.parent = parentGO.transform;
				// The clone takes the prototype pedestal's world y and z and its local x, so it
				// keeps the prototype's layout inside its new holder.
				Vector3 position = bigRewardComponent2.transform.position;
				position.y = characterPedestalComponentPrototype.gameObject.transform.position.y;
				position.z = characterPedestalComponentPrototype.gameObject.transform.position.z;
				bigRewardComponent2.transform.position = position;
				
				position = bigRewardComponent2.transform.localPosition;
				position.x = characterPedestalComponentPrototype.gameObject.transform.localPosition.x;
				bigRewardComponent2.transform.localPosition = position;
				
				CharacterPedestalComponent characterPedestalComponent = AbstractComponent.FindInChildren<CharacterPedestalComponent>(parentGO);
				
				_characterPedestalComponents.Add(characterPedestalComponent);
				
				if(Application.isPlaying){
					characterPedestalComponent.CardId = rewardId;
				}else{
					characterPedestalComponent.Data.CardAssetsId = rewardId;
					characterPedestalComponent.ApplyProperties();
				}
				
				// Cloned pedestals are drawn at half size in x and y.
				characterPedestalComponent.gameObject.transform.localScale = new Vector3(0.5f, 0.5f, 1);
				
				// Create a copy of EPLabel, parent it to the holder, and set the position. 
				ComponentHolder epLabel = AbstractComponent.Find<LabelComponent>("epLabel", bigRewardPrototypeRootGO).CloneComponentHolder();
				clonedRewardsToDestroy.Add(epLabel.gameObject);
				
				epLabel.transform.parent = parentGO.transform;
				position = epLabel.transform.position;
				// The point label is placed 21.6 units below the prototype pedestal and 4 units
				// nearer in z.
				position.y = characterPedestalComponentPrototype.gameObject.transform.position.y - 21.6f;
				position.z = characterPedestalComponentPrototype.gameObject.transform.position.z-4;
				epLabel.transform.position = position;
				position = epLabel.transform.localPosition;
				
				position.x = epLabelPrototype.gameObject.transform.localPosition.x;
				epLabel.transform.localPosition = position;
				LabelComponent epLabelComponent = AbstractComponent.FindInChildren<LabelComponent>(parentGO);
				epLabelComponent.Text = rewardEventsPointsToShow[i] + " EP";
				
				parentGO.SetActive(true);
				
				//Set the position of the prefab holding the childs.
				positionBase = bigRewardPrototypeRootGO.transform.localPosition;
				// The holder's x follows the same step rule as the filler. The sample values
				// 1341741 and 4448925 land at 452 and 658, each 108 units below the filler.
				positionBase.x = GetXPositionOnBarFor(rewardEventsPointsToShow[i], allPossibleEPs);
				positionBase.y = fillerSprite.gameObject.transform.localPosition.y - 108;
				parentGO.transform.localPosition = positionBase;
				
				i++;
			}
		}
		bigRewardPrototypeRootGO.SetActive(false);
	}
	
	public override void ShowInEditor ()
	{
		
	}
	
	/// <summary>
	/// Unity's deferred Destroy is used in play mode and DestroyImmediate in edit mode. The list is
	/// cleared so a later Destroy does not touch removed objects.
	/// </summary>
	public override void Destroy ()
	{
		foreach (var item in clonedRewardsToDestroy) {
			if (Application.isPlaying) {
				UnityEngine.Object.Destroy(item);
			} else {
				UnityEngine.Object.DestroyImmediate(item);
			}
		}
		clonedRewardsToDestroy.Clear();
		
		base.Destroy();
	}
	
	/// <summary>
	/// Maps a point value to an x offset on a bar 679 units wide. It counts the steps at or below
	/// the value and divides by the step count, so the steps are spaced evenly regardless of the
	/// gaps between their point values.
	/// </summary>
	private int GetXPositionOnBarFor(int currentValue, List<int> allPossibleEPs)
	{
		int numberOfPointsToher = 0;
		foreach (var point in allPossibleEPs) {
			if (point <= currentValue) {
				++numberOfPointsToher;
			}
		}
		// For an empty list this is 0/0, which gives NaN. NaN fails the factor > 0 test, so the
		// method returns 0 and the filler is hidden.
		float factor = (float)numberOfPointsToher / (float)allPossibleEPs.Count;
		
		int xPosition = 0;
		if(factor > 0){
			// Holds a nearly complete bar just short of the end, for example 49 of 50 steps gives
			// 0.98, which becomes 0.97 and x = 658 instead of 665.
			if(factor >= 0.98f && factor < 1){
				factor = 0.97f;
			}
			if(factor > 1){
				factor = 1f;
			}
			
			xPosition = (int) (679f * (factor));
			// Any nonzero progress shows at least 15 units, for example 1 of 60 steps gives 11,
			// which is raised to 15.
			if (xPosition < 15) {
				xPosition = 15;
			}
			
		}
		
		return xPosition;
	}
	
	/// <summary>
	/// The work is deferred through MonoBehaviourUtils.ExecuteDelayedAction. For each cloned
	/// pedestal, its button is passed to the caller's delegate together with an action that opens
	/// the card details popup, filled with that card and the event's text on how to obtain it.
	/// </summary>
	public void RegisterButtons (Action<ButtonBase, Action> registerButtonDelegate)
	{
		
		MonoBehaviourUtils.ExecuteDelayedAction(()=>{
			int epPoints = ModelLocator.instance.UserInfo.GetEventPoints(Data.EventId);
			
			foreach (CharacterPedestalComponent aCharPedestalComp in _characterPedestalComponents) {
				
				// The card variable is declared inside the loop, so each button's closure keeps
				// its own card.
				Card card = ModelLocator.instance.Cards.Get(aCharPedestalComp.CardId);
				
				Debug.Log("*** ["+card+"]");
				Debug.Log("*** ["+card.Attack+"]");
				
				registerButtonDelegate.Invoke(aCharPedestalComp.Button,()=>{
					
					ModelLocator.instance
						.navigationManager
						.OpenSection<CardDetailsPopUp>((event2CardDetailsPopUp) => {
						event2CardDetailsPopUp.Card = card;
							event2CardDetailsPopUp.Message = ModelLocator.instance.GameEvents.Get(Data.EventId).GetHowToObtainCardText(card);
					},false);
					
				});
			}
			
		});
	}
	
}

/// <summary>
/// The default point values and the two arrays drive the edit-mode layout. In play mode everything
/// here except the arrays is overwritten from the models.
/// </summary>
public sealed class EventProgressBarComponentData : AbstractComponentData
{
	public string EventId;
	public int BiggestRewardPoints;
	public int UserPointsOnEvent = 12000;
	public int NextLittleRewardEventsPoints = 15000;
	
	/// <summary>
	/// Readonly fixes only the array references. Their values are read as the bar steps and the
	/// highlighted points when the game is not running.
	/// </summary>
	public readonly int[] AllEventPointsRewards = new int[] { 200, 800, 2500, 6000, 6400, 15000, 21600, 25000, 34300, 40000, 51200, 72900, 100000, 215777, 269319, 331010, 481065, 570522, 902948, 1036779, 1182903, 1341741, 1513672, 1699013, 2110769, 2337279, 3094756, 3369094, 3649657, 4199040, 4232138, 4448925, 4500000 };
	public readonly int[] NextHighlightedRewardEventsPoints = new int[] { 1341741, 4448925 };
}

/// <summary>
/// Draws text as several stacked tk2d text meshes, copied from a font prefab. The first mesh
/// carries the gradient colors and the fitted text, and the rest repeat it in the stroke color.
/// </summary>
public class LabelComponent : AbstractComponent<LabelComponentData>, TextField
{
	private const string FONT_PREFABS_PATH = "Prefabs/Fonts/";
	
	private readonly List<tk2dTextMesh> _textMeshes = new List<tk2dTextMesh>();
	private Type _allFontsEnumType;
	
	public string Text
	{
		get {
			return Data.Text;
		}
		
		set {
			Data.Text = value;
			ApplyProperties ();
		}
	}
	
	public override void SaveObjectsReferences ()
	{
	}
	
	public override void ApplyProperties ()
	{
		// The font children are instantiated only on the first call. Destroy clears the list, so
		// the next call instantiates them again.
		if (_textMeshes.Count == 0) {
			// Each copy of a font child is placed one z unit further than the previous one,
			// starting at -3. The copies take the parent object's layer and this object's name.
			int zBasedOnAnchor = -3;
			GameObject prototypeFont = (GameObject)Resources.Load(GetFontPath());
			for (int i = 0; i < prototypeFont.transform.childCount; i++) {
				GameObject currentFont = (GameObject)UnityEngine.Object.Instantiate(prototypeFont.transform.GetChild(i).gameObject);
				tk2dTextMesh currentTextMesh = currentFont.GetComponent<tk2dTextMesh>();
				_textMeshes.Add(currentTextMesh);
				
				currentFont.transform.parent = this.transform;
				currentFont.layer = this.transform.parent.gameObject.layer;
				currentFont.transform.localPosition = new Vector3(0, 0, zBasedOnAnchor);
				currentFont.name = this.gameObject.name;
				zBasedOnAnchor +=1;
			}
		}
		
		tk2dTextMesh textWithGradeColors = null;
		foreach (var textMesh in _textMeshes) {
			textMesh.anchor = TextAnchor.MiddleCenter;
			
			// Wrapping is enabled only for the WordWrap strategy, which also uses MaxLength as the
			// wrap width.
			textMesh.formatting = Data.LabelMaxLengthFitStrategy == LabelMaxSizeFitStrategy.WordWrap;
			textMesh.wordWrapWidth = Data.LabelMaxLengthFitStrategy == LabelMaxSizeFitStrategy.WordWrap ? Data.MaxLength : 0;
			
			textMesh.anchor = Data.Anchor;
			textMesh.inlineStyling = true;
			// Sized to the trimmed text length, with a minimum of 1, so blank text still gets one
			// character slot.
			textMesh.maxChars 	= Data.Text == null || Data.Text.Trim().Length == 0 ? 1 : Data.Text.Trim().Length;
			
			// The first mesh is the only one fitted. The later meshes reuse its final scale and
			// text, so a shrunk or cut label stays aligned across all layers.
			if (textWithGradeColors == null) { //1st pass
				textMesh.useGradient = true;
				
				textMesh.color = Data.TopColor;
				textMesh.color2 = Data.BottomColor;
				textMesh.scale = Data.Scale;
				
				FitTextToMeshAndCommit(textMesh, Data.Text);
				
				textWithGradeColors = textMesh;
			} else { //2nd pass
				textMesh.useGradient = false;
				
				textMesh.color = Data.StrokeColor;
				textMesh.scale = textWithGradeColors.scale;
				
				textMesh.text = textWithGradeColors.text;
				textMesh.Commit();
			}
			
			AdjustAnchorPosition(textMesh);
		}
	}
	
	public override void Build ()
	{
	}
	
	public override void Destroy ()
	{
		_textMeshes.Clear();
		base.Destroy();
	}
	
	/// <summary>
	/// Giving both gradient ends the same color produces a flat color.
	/// </summary>
	public void SetColor (Color color)
	{
		Data.BottomColor = color;
		Data.TopColor = color;
		ApplyProperties ();
	}
	
	public override void ShowInEditor ()
	{
		
	}
	
	public GameObject GetGameObject ()
	{
		return gameObject;
	}
	
	public void SetText (string text)
	{
		this.Text = text;
	}
	
	private void AdjustAnchorPosition (tk2dTextMesh textMesh)
	{
		Vector3 offsetCenter = textMesh.renderer.bounds.center - textMesh.transform.position;
		Bounds bounds = new Bounds(-offsetCenter, textMesh.renderer.bounds.size);
		Vector3 position = new Vector3(-offsetCenter.x, -offsetCenter.y, textMesh.transform.localPosition.z);
		textMesh.transform.localPosition = GameObjectUtils.GetPositionAccordToAnchor(bounds, Data.Anchor, position);
	}
	
	/// <summary>
	/// Commits the text, measures its width and repeats until it fits. The firstIteracion flag
	/// doubles as the exit flag: it is true once the label fits, when MaxLength is 0 or less, or
	/// when the text is empty. With WordWrap it is never recomputed, so a single pass is made.
	/// </summary>
	private void FitTextToMeshAndCommit (tk2dTextMesh textMesh, string labelText)
	{
		bool firstIteracion = true;
		do {
			if (!firstIteracion) {
				if (Data.LabelMaxLengthFitStrategy == LabelMaxSizeFitStrategy.DecreaseFontSize) {
					textMesh.scale = textMesh.scale * 0.95f;
				} else if (Data.LabelMaxLengthFitStrategy == LabelMaxSizeFitStrategy.WordCut) {
					// Each pass drops three characters and adds "..", which shortens the text by
					// one. For example "Champion" becomes "Champ..", then "Cham..". Text under 3
					// characters becomes empty, which ends the loop.
					labelText = labelText.Length < 3 ? string.Empty : labelText.Substring(0, labelText.Length - 3) + "..";
				}
			}
			textMesh.text = labelText;
			textMesh.Commit();
			
			if (Data.LabelMaxLengthFitStrategy != LabelMaxSizeFitStrategy.WordWrap) {
				float labelWidth = GameObjectUtils.GetBounds(textMesh.gameObject, false, false).size.x;
				firstIteracion = Data.MaxLength <= 0 || string.IsNullOrEmpty(labelText) || labelWidth < Data.MaxLength;
	    	}
		} while (!firstIteracion);
	}
	
	/// <summary>
	/// A null font name is replaced in Data by the Aller font name, so the font is stored after the
	/// first lookup.
	/// </summary>
	private string GetFontPath ()
	{
		if (Data.FontName == null) {
			Data.FontName = Fonts.Aller.FontName;
		}
		
		return FONT_PREFABS_PATH + Data.FontName;
	}
}

/// <summary>
/// A fixed set of named font instances, usable as an enum. The private constructor keeps the set to
/// the three static fields.
/// </summary>
public class Fonts
{
	
	public static readonly Fonts Aller = new Fonts("HQ-Aller");
	public static readonly Fonts AllerDisplay = new Fonts("HQ-Aller-Display");
	public static readonly Fonts UnirconStroke = new Fonts("HQ-Unicorn-Stroke");
	
	/// <summary>
	/// Static fields are initialized in textual order, so the three fonts exist before these lists
	/// are built from them.
	/// </summary>
	public static readonly List<Fonts> AllFonts = new List<Fonts>() { Aller, AllerDisplay, UnirconStroke };
	public static readonly List<string> AllFontNames = AllFonts.Transform(font => font.FontName);
	
	public string FontName;
	
	private Fonts (string fontName)
	{
		this.FontName = fontName;
	}
	
	/// <summary>
	/// Compares names exactly and returns null when no font matches.
	/// </summary>
	public static Fonts GetFromValue (string value)
	{
		foreach (var font in AllFonts) {
			if (font.FontName == value) {
				return font;
			}
		}
		return null;
	}
}

public class LabelComponentData : AbstractComponentData
{
	public string FontName;
	public int MaxLength;
	public TextAnchor Anchor = TextAnchor.MiddleCenter;
	public Color BottomColor = Color.white;
	public string Text = string.Empty;

	public Color StrokeColor = Color.black;
	public Color TopColor = Color.white;
	public Vector3 Scale = Vector3.one;
	public LabelMaxSizeFitStrategy LabelMaxLengthFitStrategy = LabelMaxSizeFitStrategy.WordCut;
}

/// <summary>
/// Frames a section as a popup: a resizable background and frame, title flags, a title label and a
/// close button. AddInOutAnimationsTo moves the transition onto the section's own Content object.
/// </summary>
public class PopupComponent : AbstractComponentFromPrefab<PopupComponentData>
{
	private tk2dSlicedSprite _backgroundFrameSprite;
	
	private tk2dSlicedSprite _backgroundSprite;
	
	private ButtonComponent _btnClose;
	
	private Vector3 _btnCloseSize;
	
	private LabelComponent _lblTitle;
	
	private tk2dSprite _titleFlagLeftSprite;
	
	private tk2dSprite _titleFlagRightSprite;
	
	private Vector3 _titleFlagSize;
	
	private GameObject _blackCloak;
	
	private ScreenTransitionManager _screenTransitionManager;
	
	private Transform _sectionContent;

	public override string PrefabPath {
		get {
			return "Prefabs/Components/PopupComponent";
		}
	}
	
	public ButtonComponent CloseButton {
		get {
			return _btnClose;
		}
	}
	
	/// <summary>
	/// The label is centered on the flag's half height at the top edge. With the defaults, (500 -
	/// 100/2)/2 + 26 = 251.
	/// </summary>
	public string Title {
		
		get {
			return _lblTitle.Text;
		}
		
		set {
			Data.Title = value;
			_lblTitle.Text = Data.Title;
			_lblTitle.transform.localPosition = new Vector3(_lblTitle.transform.localPosition.x, (Data.Size.y - Data.TitleFlagSize.y / 2f) / 2 + Data.TitleDeltaPositionY, _lblTitle.transform.localPosition.z);

		}
	}
	
	/// <summary>
	/// Applies the title and flag sprites, the frame and the background sprite, then resizes. The
	/// same flag sprite is applied to both the left and right flags.
	/// </summary>
	public override void ApplyProperties ()
	{
		if (Data.HasTitle) {
			Title = Data.Title;
			if(Data.TitleFlagSprite != null && Data.TitleFlagSprite.HasData){
				Data.TitleFlagSprite.SetSprite(this._titleFlagLeftSprite);
				Data.TitleFlagSprite.SetSprite(this._titleFlagRightSprite);
				
			}
		} else{
			
			_lblTitle.gameObject.SetActive(false);
			_titleFlagLeftSprite.gameObject.SetActive(false);
			_titleFlagRightSprite.gameObject.SetActive(false);
		}
			
		
		if(Data.HasFrame){
			_backgroundFrameSprite.gameObject.SetActive(true);
		}else{
			_backgroundFrameSprite.gameObject.SetActive(false);
		}

		if (Data.BackgroundSprite != null && Data.BackgroundSprite.HasData) {
			Data.BackgroundSprite.SetSprite(this._backgroundSprite);
		}
		
		// Resizing runs before the background is hidden, because the border defaults are read from
		// the background sprite.
		ResizeAndRealocateObjects();
		if(!Data.HasBackground) {
			_backgroundSprite.gameObject.SetActive(false);
		}
	}
	
	public override void SaveObjectsReferences ()
	{
		_screenTransitionManager = ComponentGameObject.transform.Find("Content").GetComponent<ScreenTransitionManager>();
		_titleFlagLeftSprite = ComponentGameObject.transform.Find("Content/Header/TitleFlagLeft").GetComponent<tk2dSprite>();
		_titleFlagRightSprite = ComponentGameObject.transform.Find("Content/Header/TitleFlagRight").GetComponent<tk2dSprite>();
		_lblTitle = Find <LabelComponent>("Content/Header/TxtTitle", ComponentGameObject);
		_btnClose = Find <ButtonComponent>("Content/Header/BtnClose", ComponentGameObject);
		_backgroundSprite = ComponentGameObject.transform.Find("Content/Body/Background").GetComponent<tk2dSlicedSprite>();
		_backgroundFrameSprite = ComponentGameObject.transform.Find("Content/Body/BackgroundFrame").GetComponent<tk2dSlicedSprite>();
		_blackCloak = ComponentGameObject.transform.Find("BlackCloak").gameObject;
		// The close button is measured here only when it is shown. ResizeAndRealocateObjects reads
		// this size under the same flag.
		if(Data.HasCloseButton){
			this._btnCloseSize = GameObjectUtils.GetBoundsRecursively(_btnClose.gameObject).size;
		}else{
			_btnClose.gameObject.SetActive(false);
		}
	}
	
	public override void ShowInEditor ()
	{
		
	}
	
	/// <summary>
	/// Adds to the section's Content object an Animation that does not auto-play and a new
	/// transition manager copying this popup's sounds, fade names and clips. Later in/out calls
	/// then animate the section, and without Content the method logs an error and stops.
	/// </summary>
	public void AddInOutAnimationsTo (GameObject section)
	{
		_sectionContent = section.transform.Find("Content");
		
		if (_sectionContent == null) {
			Debug.LogError("The screen has a PopupComponent with in/out animations, but doesnt have a Content gameobject inside it to apply the animations.");
			return;
		}
		
		Animation animation = _sectionContent.gameObject.AddComponent<Animation>();
		animation.playAutomatically = false;
		
		var manager = _sectionContent.gameObject.AddComponent<ScreenTransitionManager>();
		manager.SoundIn = _screenTransitionManager.SoundIn;
		manager.SoundOut = _screenTransitionManager.SoundOut;
		manager.fadeInName = _screenTransitionManager.fadeInName;
		manager.fadeOutName = _screenTransitionManager.fadeOutName;
		manager.AnimationIn = _screenTransitionManager.AnimationIn;
		manager.AnimationOut = _screenTransitionManager.AnimationOut;
		
		_screenTransitionManager = manager;
		
		animation.clip = manager.AnimationIn;
		animation.AddClip(manager.AnimationIn, "popUpIn");
		animation.AddClip(manager.AnimationOut, "popUpOut");
	}
	
	/// <summary>
	/// Depends on AddInOutAnimationsTo having found a Content object. The black cloak is moved next
	/// to that content before the fade-in.
	/// </summary>
	public void DoInAnimation (Action callback)
	{
		_blackCloak.transform.parent = _sectionContent.parent;
		_screenTransitionManager.PlayFadeIn(callback);
	}
	
	/// <summary>
	/// The black cloak is hidden before the fade-out starts.
	/// </summary>
	public void DoOutAnimation (Action callback)
	{
		_blackCloak.SetActive(false);
		_screenTransitionManager.PlayFadeOut(callback);
	}
	
	/// <summary>
	/// Sizes the background from the frame sprite via ComponentResizer, then fills and applies the
	/// borders and places the flags and the close button relative to Data.Size.
	/// </summary>
	private void ResizeAndRealocateObjects ()
	{
		var resizer = new ComponentResizer(_backgroundFrameSprite, Data.Size);
		
		resizer.ResizeWithFixedGrowth(new tk2dBaseSprite[] { _backgroundSprite });
		
		// A border of 0 means "use the sprite's own border". The value read is written back into
		// Data, so later calls keep it.
		if (Data.BorderLeft == 0) {
			Data.BorderLeft = _backgroundSprite.borderLeft;
		}
		if (Data.BorderRight == 0) {
			Data.BorderRight = _backgroundSprite.borderRight;
		}
		if (Data.BorderTop == 0) {
			Data.BorderTop = _backgroundSprite.borderTop;
		}
		if (Data.BorderBottom == 0) {
			Data.BorderBottom = _backgroundSprite.borderBottom;
		}
		
		_backgroundSprite.SetBorder(
			Data.BorderLeft,
            Data.BorderBottom,
            Data.BorderRight,
            Data.BorderTop);
			
		resizer.SetSize(_titleFlagLeftSprite, Data.TitleFlagSize.x, Data.TitleFlagSize.y);
		resizer.SetSize(_titleFlagRightSprite, Data.TitleFlagSize.x, Data.TitleFlagSize.y);

		// Both flags sit at (Size.y - TitleFlagSize.y/2)/2 + TitleFlagDeltaPositionY, which is 245
		// with the defaults.
		_titleFlagLeftSprite.transform.localPosition = new Vector3(_titleFlagLeftSprite.transform.localPosition.x, (Data.Size.y - Data.TitleFlagSize.y / 2f) / 2 + Data.TitleFlagDeltaPositionY, _titleFlagLeftSprite.transform.localPosition.z);
		_titleFlagRightSprite.transform.localPosition = new Vector3(_titleFlagRightSprite.transform.localPosition.x, (Data.Size.y - Data.TitleFlagSize.y / 2f) / 2 + Data.TitleFlagDeltaPositionY, _titleFlagLeftSprite.transform.localPosition.z);
		
		if(Data.HasCloseButton){
			// The button is pulled in from the top-right corner by half its measured size. For
			// example, a 60-unit-wide button gives x = (500 - 30)/2 = 235.
			_btnClose.transform.localPosition = new Vector3((Data.Size.x - _btnCloseSize.x / 2f) / 2, (Data.Size.y - _btnCloseSize.y / 2f) / 2, _btnClose.transform.localPosition.z);
		}
	}
}

public class PopupComponentData : AbstractComponentData
{	
	[SerializeField]
	public SpriteData BackgroundSprite;
	[SerializeField]
	public SpriteData TitleFlagSprite;
	public float BorderLeft;
	public float BorderRight;
	
	public float BorderTop;
	
	public float BorderBottom;
	
	public tk2dSpriteCollectionData[] SpriteCollectionDatas = new tk2dSpriteCollectionData[1];

	
	public bool HasTitle = true;
	
	public string Title = "Title";
	
	public bool HasCloseButton = true;
	
	public bool HasFrame = true;
	
	public bool HasBackground = true;

	/// <summary>
	/// The default sizes used by the title, flag and close button formulas, and by the background
	/// resize.
	/// </summary>
	public Vector2 TitleFlagSize = new Vector2(200,100);
	
	public Vector2 Size = new Vector2(500f,500f);
	
	public float TitleFlagDeltaPositionY = 20;
	public float TitleDeltaPositionY = 26;
}
