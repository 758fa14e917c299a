/*
 * Stores localized texts and drives a stack of UI sections in a Unity app. LocalizationManager
 * keeps texts per language and resolves "{a|b}" variants by platform once, when texts are loaded.
 * It fills "{name}" placeholders from a parameter dictionary on every lookup. NavigationManager
 * queues a section definition and can show a loader first; it then creates and parameterizes the
 * section's prefab, waits for its assets, and either closes the open sections or opens the new one
 * on top. Sections ask to navigate through GoToSectionHandlerEvent, and the manager subscribes its
 * handlers when a section opens and removes them when it closes.
 */
namespace DorviLor {
	using System;
	using System.Collections.Generic;
	using System.Collections.ObjectModel;
	using System.Text.RegularExpressions;
	using System.Text;
	using UnityEngine;
	
	using Extensions;
	using Commons;
	using Logger;
	
	/// <summary>
	/// Texts must be loaded with ChangeTexts or AddDummyText, and a language chosen, before any
	/// GetText call that has no explicit language. A null current language makes the dictionary
	/// lookups throw.
	/// </summary>
	public class LocalizationManager{
		/// <summary>
		/// Returned whenever the key is missing from the chosen language. A stored text equal to
		/// this marker also skips placeholder replacement.
		/// </summary>
		public const  string NO_TEXT = "[TextNotFound]";
		public const  string SEPARATOR = ".";
	
		/// <summary>
		/// Maps a language id to its texts, keyed by full path such as "menu.title". ProcessTexts
		/// rewrites these values in place.
		/// </summary>
		private Dictionary<string, Dictionary<string, string>> _texts;
		/// <summary>
		/// Maps a language id to a section id (the key up to its first "."), then to the full key
		/// and its text. Rebuilt from scratch on each ChangeTexts.
		/// </summary>
		private Dictionary<string, Dictionary<string, Dictionary<string, string>>> _textsBySection;

		private string _currentLang;

		/// <summary>
		/// Joins sectionId and textId in the GetText overloads. ProcessTexts and AddDummyText split
		/// keys on the SEPARATOR constant instead, so the two agree only with the default ".".
		/// </summary>
		private string _separator;
		private string _multiTextseparator;
	
		public LocalizationManager():this(SEPARATOR){}	
		public LocalizationManager(string separator){
			_separator = separator;
			
			_currentLang = null;
		}
	
		public string currentLang { get { return _currentLang; } }

		public void ChangeTexts(Dictionary<string, Dictionary<string, string>> texts){
			// The dictionary is kept by reference and ProcessTexts writes the platform-resolved
			// values back into it, so the caller's dictionary changes too.
			_texts = texts;
			
			ProcessTexts();
		}
		
		private static readonly string[] MULTI_TEXT_SEPARATOR = new string[]{"|"};
		/// <summary>
		/// Matches braces that hold only letters and digits, such as "{points}" or "{}". "{a|b}"
		/// does not match because "|" is outside the class.
		/// </summary>
		private static readonly Regex KEY_SEARCHER = new Regex(@"{[A-Za-z0-9]*}", RegexOptions.IgnoreCase);
		/// <summary>
		/// Lazy match: in "{a|b} and {c|d}" each braced group is matched as its own span, so the
		/// inner texts split into "a", "b" and "c", "d".
		/// </summary>
		private static readonly Regex MULTI_TEXT_SEARCHER = new Regex(@"{.*?}", RegexOptions.IgnoreCase);
		
		/// <summary>
		/// Rebuilds the section index for every language and replaces each "{x|y}" group in _texts
		/// with the platform's choice. Values are only changed after each language's loop has
		/// finished.
		/// </summary>
		private void ProcessTexts(){
			_textsBySection = new Dictionary<string, Dictionary<string, Dictionary<string, string>>>();
			
			foreach(KeyValuePair<string, Dictionary<string, string>> pair in _texts){
				var texts = pair.Value;
				
				// Rewritten values are collected here and written back after the inner loop, so
				// the dictionary being enumerated is not changed inside its own foreach.
				var textsToDelete = new Dictionary<string, string>(50);
				
				var textSection = new Dictionary<string, Dictionary<string, string>>(100);
				_textsBySection.Add(pair.Key, textSection);

				foreach(KeyValuePair<string, string> textPair in texts){
					var key = textPair.Key;
					var value = textPair.Value;
					// Null values are left out of both the section index and the variant rewrite.
					if(value == null){
						continue;
					}
					
					Dictionary<string, string> subTextSection = null;
					// "menu.title.big" gives section "menu". A key with no "." makes IndexOf
					// return -1 and Substring throw ArgumentOutOfRangeException, so every key
					// needs a ".".
					var subSecionId = key.Substring(0, key.IndexOf(SEPARATOR));
					
					if(!textSection.TryGetValue(subSecionId, out subTextSection)){
						subTextSection = new Dictionary<string, string>();
						textSection.Add(subSecionId, subTextSection);
					}
					
					// The section index gets the value as it stands here, before the "{a|b}"
					// rewrite below. Only _texts receives the rewritten text.
					subTextSection.Add(key, value);
					
					
				
#region se o texto tiver "|"
					// Values without "|" are kept exactly as read, including any "{name}"
					// placeholders.
					if(!value.Contains("|")){
						continue;
					}
					
					var matchCollection = MULTI_TEXT_SEARCHER.Matches(value);
					var newValue = new StringBuilder(value.Length);
					
					int appendedIndex = 0;

					// Trace for "Tap {here|there} {name}": "{here|there}" becomes "here" (or
					// "there" on iPhone), and "{name}" has one part and is appended unchanged. The
					// result is "Tap here {name}", which ReplaceText fills later.
					foreach(Match match in matchCollection){
						
						if(!match.Success){
							continue;
						}
						
						int j = -1;
						// The pattern has no capture groups, so Groups holds only group 0, the
						// whole match, and this loop runs once per match.
						while(++j < match.Groups.Count){
							var group = match.Groups[j];
							
							int startIndex = group.Index;
							int length = group.Length;
							
							// Copies the text between the end of the previous match and the start
							// of this one. appendedIndex then moves past the closing brace.
							newValue.Append(value.Substring(appendedIndex, startIndex - appendedIndex));
							appendedIndex = startIndex + length;
							
							var item = value.Substring(startIndex, length);
							// Strips both braces and splits on "|". StringSplitOptions.None keeps
							// empty parts, so "{|x}" gives "" on platforms other than iPhone.
							var itens = item.Substring(1, item.Length - 2).Split(MULTI_TEXT_SEPARATOR, StringSplitOptions.None);
							if(itens.Length > 1){
								// Uses part 1 on the iPhone player and part 0 everywhere else. Any
								// parts after the second are ignored.
								newValue.Append(itens[Application.platform == RuntimePlatform.IPhonePlayer ? 1 : 0]);

							}else{
								newValue.Append(item);
							}
						}
					}
					
					// Appends whatever follows the last match; with no matches this is the whole
					// value.
					newValue.Append(value.Substring(appendedIndex));
					textsToDelete.Add(key, newValue.ToString());
					#endregion
				}	
				
				foreach(KeyValuePair<string, string> deletePair in textsToDelete){
					texts[deletePair.Key] = deletePair.Value;
				}
			}
		}
		
		/// <summary>
		/// Stores the id without checking it. An unknown id shows up later as GetLanguage's
		/// ArgumentException or a KeyNotFoundException in GetTextsForSection.
		/// </summary>
		public void ChangeLanguage(string lang){
			_currentLang = lang;
		}
	
		private Dictionary<string, string> GetLanguage(string lang){
			
			// An unknown language throws instead of falling back, and a null lang throws
			// ArgumentNullException from ContainsKey.
			if(!_texts.ContainsKey(lang)){
				throw new ArgumentException("The language ["+lang+"] doesn't exist!");
			}
			
			return _texts[lang];
		}
		
		/// <summary>
		/// With nothing loaded, this creates an "en" language, selects it and builds an empty "en"
		/// section index. The value is then set for the path in every language, overwriting any
		/// earlier value, but it is indexed by section only under "en". _textsBySection must
		/// contain "en", and adding the same path twice throws from Dictionary.Add.
		/// </summary>
		public void AddDummyText(string textPath, string textValue){
			if(_texts == null){
				_texts = new Dictionary<string, Dictionary<string, string>>();
				_texts.Add("en", new Dictionary<string, string>());
				
				_currentLang = "en";
				
				_textsBySection = new Dictionary<string, Dictionary<string, Dictionary<string, string>>>();
				var s =  new Dictionary<string, Dictionary<string, string>>();
				_textsBySection.Add("en", s);
			}
			
			var textsSection = _textsBySection["en"];
			
			foreach(var texts in _texts.Values){
				texts[textPath] = textValue;
			}
			
			Dictionary<string, string> textSection = null; 
			var secionId = textPath.Substring(0, textPath.IndexOf(SEPARATOR));
			if(!textsSection.TryGetValue(secionId, out textSection)){
				textSection = new Dictionary<string, string>();
				textsSection.Add(secionId, textSection);
			}
				
			textSection.Add(textPath, textValue);
		}
		
		/// <summary>
		/// Returns the live inner dictionary when the section exists, so a caller's edits change
		/// the index. A missing section gives a fresh empty dictionary instead.
		/// </summary>
		public Dictionary<string, string> GetTextsForSection(string sectionId){
			Dictionary<string, string> textsSection;
			
			if(_textsBySection[_currentLang].TryGetValue(sectionId, out textsSection)){
				return textsSection;
			}
			
			return new Dictionary<string, string>();
		}
		
		public string GetText(string sectionId, string textId){
			return GetText(sectionId, textId, null);
		}
		
		/// <summary>
		/// ("menu", "title") becomes "menu.title" with the default separator.
		/// </summary>
		public string GetText(string sectionId, string textId, Dictionary<string, object> parameters){
			return GetText(sectionId + _separator + textId, parameters);
		}
		
		public string GetText(string textPath){
			return GetText(textPath, (Dictionary<string, object>)null);
		}
		
		public string GetText(string textPath, Dictionary<string, object> parameters){
			
			var currentText = GetLanguage(_currentLang);
			return GetText(currentText, textPath, parameters);			
		}
		
		public string GetText(string sectionId, string textId, Dictionary<string, object> parameters, string lang){
			return GetText(sectionId + _separator + textId, parameters, lang);
		}
		
		public string GetText(string textPath, Dictionary<string, object> parameters, string lang){
			
			var text = GetLanguage(lang);
			return GetText(text, textPath, parameters);
		}
		
		/// <summary>
		/// All GetText overloads end here: a missing key gives NO_TEXT, and placeholders are
		/// replaced only when parameters are given.
		/// </summary>
		private string GetText(Dictionary<string, string> source, string textPath, Dictionary<string, object> parameters){
			
			string text;
			
			var exists = source.TryGetValue(textPath, out text);
			
			if(!exists){
				return NO_TEXT;
			}
		
			if(parameters != null && text != NO_TEXT){
				text = ReplaceText(text, parameters);
			}
			
			return text;
		}
		
		/// <summary>
		/// Trace: "Score: {points} of {max}" with points=7. "Score: " is copied and "{points}" at
		/// index 7, length 8, becomes "7". " of " is copied, "{max}" has no parameter and stays,
		/// and the empty tail is appended. Result: "Score: 7 of {max}".
		/// </summary>
		private string ReplaceText(string text, Dictionary<string, object> parameters){
			var matchCollection = KEY_SEARCHER.Matches(text);
			var newText = new StringBuilder(text.Length + 50);
			int appendedIndex = 0;
			
			object value = null;

			int i = -1; 
			while(++i < matchCollection.Count){
				var match = matchCollection[i];
				if(!match.Success){
					continue;
				}
				
				int j = -1;
				while(++j < match.Groups.Count){
				
					var group = match.Groups[j];
					int startIndex = group.Index;
					int length = group.Length;
	

					newText.Append(text.Substring(appendedIndex, startIndex - appendedIndex));
					appendedIndex = startIndex + length;
					
					// length - 2 removes both braces, so "{}" looks up the empty string. A
					// parameter mapped to null throws NullReferenceException on ToString.
					if(parameters.TryGetValue(text.Substring(startIndex + 1, length - 2), out value)){
						newText.Append(value.ToString());
					}else{
						// Unknown names keep their braces in the output.
						newText.Append(text.Substring(startIndex, length));
					}							
				}
			}

			newText.Append(text.Substring(appendedIndex));
					
			
			return newText.ToString();
		}
	}
	/// <summary>
	/// Sent with OnOpenSectionHandlerEvent. prevSectionId is null when no section is current.
	/// </summary>
	public class NavigationEventArgs{
		public readonly string prevSectionId;
		public readonly string newSectionId;
		public NavigationEventArgs(string prevSectionId, string newSectionId){
			this.prevSectionId = prevSectionId;
			this.newSectionId = newSectionId;
		}
	}
	/// <summary>
	/// The last entry of OpenedSections is the section that has input. OpeningSections holds
	/// definitions queued but not yet opened.
	/// </summary>
	public class NavigationManager : RalvoNo.NavigationManager{	
		protected BundlesManager _bundlesManager;
		protected LocalizationManager _localization;
		protected ButtonsManager _buttonsManager;
		protected AudioManager _audioManager;
		protected MusicPlayer _musicPlayer;
	
		/// <summary>
		/// Raised when a link name has no destination, carrying the origin section, the link name
		/// and the parameters.
		/// </summary>
		public event Action<SectionEventArgs> UnlinkedSectionEvent;
		/// <summary>
		/// Raised at the start of OpenSection, before the definition is queued or its prefab
		/// created.
		/// </summary>
		public event Action<NavigationEventArgs> OnOpenSectionHandlerEvent;
		
		public NavigationManager(LocalizationManager localization, ButtonsManager buttonsManager, BundlesManager bundlesManager, AudioManager audioManager, TimersManager timersManager, MusicPlayer musicPlayer){
			_localization = localization;
			_buttonsManager = buttonsManager;
			_bundlesManager = bundlesManager;
			_audioManager = audioManager;			
			_timersManager = timersManager;
			_musicPlayer = musicPlayer;
		}
		
		/// <summary>
		/// Without a music player, the sections' music settings are ignored.
		/// </summary>
		public NavigationManager(LocalizationManager localization, ButtonsManager buttonsManager, BundlesManager bundlesManager, AudioManager audioManager, TimersManager timersManager):this(localization, buttonsManager, bundlesManager, audioManager, timersManager, null){}
		
		
		public SectionDefinition CreateDefinition(string id, string prefabPath, SectionDefinition.CreationType type){
			return CreateDefinition(id, prefabPath, type, null);
		}
		public SectionDefinition CreateDefinition(string id, string prefabPath, SectionDefinition.CreationType type, string loaderId){
			return CreateDefinition(id, prefabPath, type, loaderId, true, true);
		}
		public SectionDefinition CreateDefinition(string id, string prefabPath, SectionDefinition.CreationType type, bool closePreviousSections){
			return CreateDefinition(id, prefabPath, type, null, closePreviousSections, true);
		}
		public SectionDefinition CreateDefinition(string id, string prefabPath, SectionDefinition.CreationType type, string loaderId, bool closePreviousSections){
			return CreateDefinition(id, prefabPath, type, loaderId, closePreviousSections, true);
		}
		
		/// <summary>
		/// EAGER definitions get their prefab here. Other types are created when they open, through
		/// TryCreateSectionPrefab. The shorter overloads default loaderId to null and both flags to
		/// true.
		/// </summary>
		public virtual SectionDefinition CreateDefinition(string id, string prefabPath, SectionDefinition.CreationType type, string loaderId, bool closePreviousSections, bool dontDestroyOnLoad){
			var sectionDefinition = new SectionDefinition(id, prefabPath, loaderId, type, closePreviousSections, 
					_localization, _buttonsManager, _bundlesManager, _audioManager, dontDestroyOnLoad); 
		if(sectionDefinition.type == SectionDefinition.CreationType.EAGER){
			sectionDefinition.TryCreatePrefab();
		}	
		
			return sectionDefinition;
		}
			
		
		public void OpenSection(SectionDefinition newDefinition, System.Object parameters){
			if(newDefinition == null){
				throw new ArgumentNullException("newDefinition");
			}
			
			// Freezes the current section's buttons while the next section loads. They regain
			// input through TryGoBackToLastSection once the sections above them close.
			if(CurrentSectionDef != null){
				CurrentSectionDef.Section.SetInteractivity(false);
			}
			
			DispatchOpenSectionEvent(new NavigationEventArgs(CurrentSectionDef != null ? CurrentSectionDef.Id : null, newDefinition.Id));
			
			// CheckDuplicate runs before the new definition is queued.
			CheckDuplicate(newDefinition);
			
			OpeningSections.Insert(0, newDefinition);
			
			// With a loader, the loader opens first and OpenSectionLate runs later from a
			// 0.1-second timer callback, with parameters captured by the lambda.
			if(NextSectionDef.ShouldShowLoader){
				OpenLoader(NextSectionDef.LoaderId);
				_timersManager.Wait(TimeSpan.FromSeconds(0.1), () => {
					OpenSectionLate(parameters);	
				});

			}else{
				OpenSectionLate(parameters);
			}
		}
		
		/// <summary>
		/// Creates a non-EAGER prefab, passes the parameters to the section (ScreenBase rebuilds
		/// its state and controller from them), then starts asset loading with LoadBundlesEnded as
		/// the continuation. The base LoadAsyncAssets calls it at once, so by default the whole
		/// open happens in one call.
		/// </summary>
		private void OpenSectionLate(System.Object parameters){
			TryCreateSectionPrefab((SectionDefinition)NextSectionDef);
			
			((Section)NextSectionDef.Section).ReadParameters(parameters);
			
			NextSectionDef.Section.LoadAsyncAssets(LoadBundlesEnded);
		}
		
		/// <summary>
		/// If sections are open and ClosePreviousSections is set, they are all closed and the
		/// loader is left open here. Otherwise the loader closes and the next section opens on top
		/// of the current ones.
		/// </summary>
		private void LoadBundlesEnded(){
			if(OpenedSections.Count > 0 && NextSectionDef.ClosePreviousSections){
				CloseAllSections();
			}else{
				CloseCurrentLoader();
				OpenNextSection();
			}			
		}
		
		public void OpenSection(SectionDefinition newDefinition){
			OpenSection(newDefinition, null);
		}
		
		private void DispatchOpenSectionEvent(NavigationEventArgs e){
			var action = OnOpenSectionHandlerEvent;
			if(action != null){
				action(e);						
			}
		}
		
		/// <summary>
		/// Pushes the section onto OpenedSections and wires its close and navigation events. The
		/// previous section loses input and its id is stored on the new one.
		/// </summary>
		private void OpenSectionDefinition(SectionDefinition newSection, ISectionDefinition lastSection){
			if(OpenedSections.Count > 0 && lastSection != null){
				lastSection.Section.SetInteractivity(false);	
			}
			
			OpenedSections.Add(newSection);
			
			// Both subscriptions are removed on close, in TryGoBackToLastSection and
			// SectionClosed. Without that pairing, a reopened section would fire each handler
			// twice.
			newSection.SectionClosedHandlerEvent += TryGoBackToLastSection;
			var section = (Section)newSection.Section;
			section._previousSectionId = lastSection != null ? lastSection.Id : null;
			section.GoToSectionHandlerEvent += TryReadMessage;
			
			LocateInZ(section, lastSection != null ? lastSection.Section : null);
			
			// The GameObject is activated, then Reset, then Open, which fills texts and starts the
			// in-animation. Input returns only when the animation reaches OnState.
			section.SetActive(true);	
			section.Reset();
			section.Open();

			if(section.hasMusic && _musicPlayer != null){
				_musicPlayer.ChangeMusic(section.MusicSetting);
			}
		}

		/// <summary>
		/// Pops the closed section off the stack and restores the one below it.
		/// </summary>
		public override void TryGoBackToLastSection(ISectionDefinition definition){
			
			SectionClosed(definition);
			
			if(definition is SectionDefinition){
				var sectionDef = (SectionDefinition)definition;
				
				sectionDef.SectionClosedHandlerEvent -= TryGoBackToLastSection;
			}
			
			OpenedSections.Remove(definition);
			CurrentSectionDef = null;
			
			// The new last entry regains input and gets AfterPopUpClose. If the stack is empty but
			// a definition is queued, that one opens; with neither, CurrentSectionDef stays null.
			if(OpenedSections.Count > 0){
				CurrentSectionDef = OpenedSections[OpenedSections.Count - 1];
				
				CurrentSectionDef.Section.SetInteractivity(true);
				CurrentSectionDef.Section.AfterPopUpClose();
				
			}else if(OpeningSections.Count > 0){
				OpenNextSection();
			}
		}
		
		/// <summary>
		/// Calls BeforePopUpOpen on the outgoing section, moves NextSectionDef from the queue to
		/// current, and opens it. SectionDefinition uses this class's routine; other definitions
		/// use the base one.
		/// </summary>
		protected override void OpenNextSection(){
			ISectionDefinition lastSection = CurrentSectionDef;
			if(lastSection != null && lastSection.Section != null) {
				lastSection.Section.BeforePopUpOpen();
			}
			
			CurrentSectionDef = NextSectionDef;
			OpeningSections.Remove(CurrentSectionDef);
			if(CurrentSectionDef is SectionDefinition){
				OpenSectionDefinition((SectionDefinition) CurrentSectionDef, lastSection);
			}else{
				base.OpenSectionDefinition(CurrentSectionDef, lastSection);
			}
		}
	
		/// <summary>
		/// Unlike TryGoBackToLastSection, this does not touch OpenedSections. It cleans up, opens
		/// the queued section, then calls Resources.UnloadUnusedAssets to free assets that nothing
		/// references anymore.
		/// </summary>
		public override void FirstSectionClosed(ISectionDefinition definition){
			SectionClosed(definition);
			
			if(definition is SectionDefinition){
				var sectionDef = (SectionDefinition)definition;
				sectionDef.SectionClosedHandlerEvent -= FirstSectionClosed;
			}				
			
			OpenNextSection();
			
			Resources.UnloadUnusedAssets();
		}
	
		/// <summary>
		/// SetActive(false) also turns input off. ON_DEMAND_VOLATILE prefabs are destroyed on every
		/// close and rebuilt on the next open, while other SectionDefinition types keep their
		/// instance. Definitions of other classes are always asked to destroy their prefab.
		/// </summary>
		protected override void SectionClosed(ISectionDefinition definition){
			ISection section = definition.Section;
			section.SetActive(false);
			
			if(definition is SectionDefinition){
				var screen = (Section)section;
				screen.GoToSectionHandlerEvent -= TryReadMessage;
				
				var sectionDef = (SectionDefinition)definition;
				sectionDef.SectionClosedHandlerEvent -= SectionClosed;
				
				if(sectionDef.type == SectionDefinition.CreationType.ON_DEMAND_VOLATILE){
					sectionDef.TryDestroyPrefab();
				}
								
			}else{
				definition.TryDestroyPrefab();
			}
		}
		
		#region 
		/// <summary>
		/// Only the current section may navigate. A request from a covered section is logged and
		/// dropped, so a section under a popup cannot open anything.
		/// </summary>
		private void TryReadMessage(SectionEventArgs e){
				if(e.Section != CurrentSectionDef.Section){
					Debug.LogError("You are trying to go from [" + e.Section.Id + "] to [" + e.LinkName + "], but current section is [" + CurrentSectionDef.Section.Id +"].");
					return;
				}
				
				ReadMessage(e, (SectionDefinition) CurrentSectionDef);
		}
		
		/// <summary>
		/// Handles sections made by CreateSection. They are found by section id in SectionsOut, and
		/// there is no current-section check.
		/// </summary>
		private void ReadSectionOutMessage(SectionEventArgs e){
			ReadMessage(e, (SectionDefinition) SectionsOut[e.Section.Id]);
		}
		
		private void ReadMessage(SectionEventArgs e, SectionDefinition definition){
			
			var nextLinkName = e.LinkName;
			
			// The link name picks the destination definition; null means nothing is linked under
			// that name.
			var newSectionDefinition = definition.GetDestinationFromType(nextLinkName); ;
			
			TryOpenNewSection(newSectionDefinition, e.Section, e.Parameters, nextLinkName);
		}
		
		private void TryOpenNewSection(SectionDefinition newSectionDefinition, ISection originSection, System.Object parameters, string nextLinkName){
			if(newSectionDefinition != null){
				OpenSection(newSectionDefinition, parameters);
			}else{
				Debug.Log("Possibly unlinked sections. Going from [" + originSection.Id + "] to [" + nextLinkName + "].");
				
				DispatchUnlinkedSectionEvent(new SectionEventArgs(originSection, nextLinkName, parameters));
			}
		}
		
		
		private void DispatchUnlinkedSectionEvent(SectionEventArgs e){
			var action = UnlinkedSectionEvent;
			if(action != null){
				action(e);						
			}
		}
		#endregion
		
		
		/// <summary>
		/// EAGER prefabs already exist from CreateDefinition or CreateSection, so only other types
		/// are created here.
		/// </summary>
		private void TryCreateSectionPrefab(SectionDefinition definition){
			if(definition.type != SectionDefinition.CreationType.EAGER){
				definition.TryCreatePrefab();
			}
		}
		
		/// <summary>
		/// Loaders never use a loader themselves and never close previous sections. Registering an
		/// id again replaces the earlier definition.
		/// </summary>
		public void RegisterLoader(string id, string prefabPath, SectionDefinition.CreationType type){
			Loaders[id] = CreateDefinition(id, prefabPath, type, null, false, true);
		}
		
		public void OpenDefaultLoader(){
			OpenLoader(DefaultLoaderId);
		}
		
		/// <summary>
		/// Asking for the loader already shown does nothing. Otherwise the current loader closes
		/// first, even when loaderId is unknown, in which case no loader is shown. A loader opens
		/// through the same routine as sections, so it joins OpenedSections and turns off
		/// CurrentSectionDef's input.
		/// </summary>
		public override void OpenLoader(string loaderId){
			if(loaderId == null){
				throw new ArgumentNullException("loaderId");
			}
			
			if(CurrentLoader != null && CurrentLoader.Section != null && CurrentLoader.Section.Id == loaderId){
				return;
			}			
			
			CloseCurrentLoader();
			
			ISectionDefinition definition = null;
			Loaders.TryGetValue(loaderId, out definition);
			
			if(definition == null){
				return;
			}
			
			if(definition is SectionDefinition){
				TryCreateSectionPrefab((SectionDefinition) definition);
				OpenSectionDefinition((SectionDefinition) definition, CurrentSectionDef);
			}else{
				definition.TryCreatePrefab();
				base.OpenSectionDefinition(definition, CurrentSectionDef);
			}
			
			
			CurrentLoader = definition;
		}

		/// <summary>
		/// Close starts the loader's out-animation, and CurrentLoader is cleared right away without
		/// waiting for it to finish.
		/// </summary>
		public override void CloseCurrentLoader(){
			if(CurrentLoader == null || CurrentLoader.Section == null){
				return;
			}
			
			CurrentLoader.Section.Close();
			CurrentLoader = null;
		}
		
		 public SectionDefinition CreateSection(string id, string prefabPath){
			return CreateSection(id, prefabPath, true);
		}
		 
		 public SectionDefinition CreateSection(string id, string prefabPath, bool dontDestroyOnLoad){
			return CreateSection(id, prefabPath, null, dontDestroyOnLoad);
		}
		 
		public SectionDefinition CreateSection(string id, string prefabPath, System.Object parameters){
			return CreateSection(id, prefabPath, parameters, true);
		}
		
		/// <summary>
		/// Builds an EAGER section outside the navigation queue. It never enters OpenedSections, is
		/// stored in SectionsOut under its id (replacing any earlier one) and opens at once. Its
		/// GoToSection requests go through ReadSectionOutMessage.
		/// </summary>
		public SectionDefinition CreateSection(string id, string prefabPath, System.Object parameters, bool dontDestroyOnLoad){
			var definition = new SectionDefinition(
				id,
				prefabPath,
				null,
				SectionDefinition.CreationType.EAGER,
				false,
				_localization,
				_buttonsManager,
				_bundlesManager,
				_audioManager,
					dontDestroyOnLoad
			);
			
			definition.TryCreatePrefab();
			
			SectionsOut[definition.Id] = definition;
			
			var section = definition.Section as Section;
			section.ReadParameters(parameters);
			section.GoToSectionHandlerEvent += ReadSectionOutMessage;
			section.SetActive(true);
			section.Reset();
			section.Open();
			
			return definition;
		}
	}
	
	/// <summary>
	/// Adds per-open state data and an optional controller to Section. Without overrides of the two
	/// factories, the state is default(StateData) and there is no controller.
	/// </summary>
	public abstract class ScreenBase<StateData> : Section{
		
		private StateData _stateData;
		private SectionController _sectionController;
		
		protected ScreenBase(){
		
		}
	
		protected StateData stateData{get{return _stateData;} }
		protected SectionController sectionController{get{return _sectionController;} }
		
		/// <summary>
		/// Runs in this order on every open: fresh state data, the base hook, the subclass's
		/// ReadingParameters, then a new controller initialized with this section. The controller
		/// therefore sees state already filled from the parameters.
		/// </summary>
		public sealed override void ReadParameters(System.Object parameters){
			_stateData = GetNewStateData();
			
			base.ReadParameters(parameters);
			
			ReadingParameters(parameters);
			
			_sectionController = GetNewScreenController();
			if(_sectionController != null){
				_sectionController.Initialize(this);
			}
		}
		
		protected virtual void ReadingParameters(System.Object parameters){
		}
		
		protected virtual StateData GetNewStateData(){
			return default(StateData);
		}
		
		protected virtual SectionController GetNewScreenController(){
			return null;
		}
		
		/// <summary>
		/// State is cleared before the base dispatches ClosedHandlerEvent, so closed listeners
		/// already see default(StateData).
		/// </summary>
		protected override void GoOffState ()
		{
			DestroyStateData();
			
			base.GoOffState ();
		}
		
		protected void DestroyStateData(){
			_stateData = default(StateData);
		}
	}
	
	/// <summary>
	/// section stays null until Initialize is called; ScreenBase does this right after creating the
	/// controller.
	/// </summary>
	public abstract class SectionController{
		private Section _section;
		
		protected SectionController(){
			
		}
		
		protected Section section{get{return _section;} }		
	
		public virtual void Initialize (Section section)
		{
			_section = section;		
		}
	}
	public class ScreenController<ScreenType> : SectionController 
	where ScreenType : Section
	{
		public ScreenController():base(){
			
		}
		
		/// <summary>
		/// The cast throws InvalidCastException if the controller was initialized with a section of
		/// another type.
		/// </summary>
		protected ScreenType screen{get{return (ScreenType)section;} }
	}
	
	/// <summary>
	/// Holds the origin section, link name and payload of a navigation request. Also reused for
	/// UnlinkedSectionEvent.
	/// </summary>
	public class SectionEventArgs{
		public readonly string LinkName;
		public readonly System.Object Parameters;
		public readonly ISection Section;
		
		public SectionEventArgs(ISection section, string linkName, System.Object parameters){
			Section = section;
			LinkName = linkName;
			Parameters = parameters;
		}
	}
	
	
	
	/// <summary>
	/// Open fills texts, calls Opening, turns input off and runs DoInAnimation, which reaches
	/// OnState to turn input back on. Close turns input off and runs DoOutAnimation, which reaches
	/// GoOffState and raises ClosedHandlerEvent.
	/// </summary>
	public abstract class Section : MonoBehaviour, IDisposable, IScreen, ISection
	{		
		protected AudioManager _audioManager;
		
		protected ButtonsManager _buttonsManager;
		/// <summary>
		/// Starts as true, so buttons registered before the first Open are interactive until Open
		/// turns input off.
		/// </summary>
		bool _interactivityEnabled = true;
		internal MusicSetting _musicSetting;
		public string _previousSectionId;

		/// <summary>
		/// Botões será registradas na base onde for instanciado
		/// </summary>
		/// <value>The buttons.</value>
		
		Collection<ButtonBase> _buttons = new Collection<ButtonBase>();
		
		public event Action ClosedHandlerEvent;
		public event Action<SectionEventArgs> GoToSectionHandlerEvent;
				
		public bool hasMusic{get{return _musicSetting != null;} }						
		
		
		public void Initialize(ISectionDefinition definition){
			
		}
		
		protected bool interactivityEnabled { 
			get { return _interactivityEnabled; }
		}
		
		public virtual void Dispose ()
		{
			DeregisterButtons();
		}
		
		public string Id{get; set;}
		public int zOffset{get; set;}
		
		public MusicSetting MusicSetting{get{return _musicSetting;}}
		
		#region state machine methods
		
		protected RalvoNo.TextsFiller _textsFiller;
		
		/// <summary>
		/// The first call creates the filler with this section's dynamic parameters; later opens
		/// reuse it and push the new parameters.
		/// </summary>
		private void PrepareTexts(){
			var dynamicTextsParameters = new Dictionary<string, object>();
			FillDynamicTextsParameters(dynamicTextsParameters);
			
			if(_textsFiller == null){
				_textsFiller = new RalvoNo.TextsFiller(this, dynamicTextsParameters);
			}else{
				_textsFiller.ForceUpdateTexts(dynamicTextsParameters);
			}
		}
		
		public void Open(){
			
			PrepareTexts();
			
			Opening();			
			
			// Input stays off for the whole in-animation.
			SetInteractivity(false);
			
			DoInAnimation();
		}
		
		public void Close(){
			SetInteractivity(false);
			
			DoOutAnimation();
		}
		
		/// <summary>
		/// An unchanged value returns early without touching buttons. Otherwise the new state is
		/// pushed to every registered button.
		/// </summary>
		public virtual void SetInteractivity(bool enabled){
			if(enabled == _interactivityEnabled){
				return;
			}
			
			_interactivityEnabled = enabled;
			
			int i = -1;
			while(++i < _buttons.Count){
				_buttons[i].interactivityEnabled = _interactivityEnabled;
			}
		}
		
		public virtual void SetVisibility(bool visible){
			gameObject.SetActive(visible);
		}
		
		/// <summary>
		/// Deactivating also turns input off. Activating does not turn it on; that happens in
		/// OnState.
		/// </summary>
		public virtual void SetActive(bool enabled){
			gameObject.SetActive(enabled);
			
			if(!enabled){
				SetInteractivity(false);
			}
		}
		
		public abstract void Reset();
		
		/// <summary>
		/// Overrides must call onEnded when loading finishes, because the navigation manager
		/// continues opening only from that callback.
		/// </summary>
		public virtual void LoadAsyncAssets(Action onEnded){
			onEnded();
		}
		
		#endregion
	
		#region 	
		public void GoToSection(string id){
			GoToSection(id, null);
		}
		
		/// <summary>
		/// Does nothing without subscribers. The navigation manager subscribes while the section is
		/// open or standalone.
		/// </summary>
		public void GoToSection(string id, System.Object data){
			var action = GoToSectionHandlerEvent;
			if(action != null){
				action(new SectionEventArgs(this, id, data));
			}
		}
		#endregion
		
		#region state machine
		
		/// <summary>
		/// OnState is private, so an override reaches it only through base.DoInAnimation. Until
		/// then, input stays off and GoOnState does not run.
		/// </summary>
		protected virtual void DoInAnimation(){
			OnState();
		}

		void OnState(){
			SetInteractivity(true);
			// This dereferences _buttonsManager, so InitProperties must run before the section
			// opens.
			_buttonsManager.canListenEvents = true;
			
			GoOnState();
		}
		
		protected virtual void GoOnState(){
			
		}
		
		/// <summary>
		/// Overrides must end by calling base or GoOffState; otherwise ClosedHandlerEvent never
		/// fires.
		/// </summary>
		protected virtual void DoOutAnimation(){
			GoOffState();
		}
		
		protected virtual void GoOffState(){
			SetInteractivity(false);
			
			DispatchClosedEvent();
		}
		
		#endregion

		#region initialization methods
		
		/// <summary>
		/// Stores the button and audio managers that RegisterButton, OnState and DeregisterButtons
		/// use.
		/// </summary>
		public void InitProperties(LocalizationManager localization, ButtonsManager buttonsManager, AudioManager audioManager){
			_buttonsManager = buttonsManager;
			_audioManager = audioManager;
		}		
		
				
		public virtual void Initialize(){
			RegisterButtons();
		}

		protected virtual void RegisterButtons(){
			
		}
		
		protected virtual void Opening(){
			
		}
		
		public virtual void ReadParameters(object parameters){
			
		}
		#endregion
		
		
		protected virtual void SetButtonsLock(bool locked){
			int i = -1;
			while(++i < _buttons.Count){
				_buttons[i].locked = locked;
			}
		}
		
		protected void DispatchClosedEvent(){
			var action = ClosedHandlerEvent;
			if(action != null){
				action();
			}
		}
		
		/// <summary>
		/// After the first call _buttons is null, so a second Dispose returns at this guard.
		/// </summary>
		protected void DeregisterButtons(){
			if(_buttons == null){
				return;
			}
				
			
			int i = -1;
			while(++i < _buttons.Count){
				_buttonsManager.DeregisterButton(_buttons[i]);
				// Clears the button's references back to this section and its managers.
				_buttons[i].section = null;
				_buttons[i]._audioManager = null;
				_buttons[i]._buttonsManager = null;
			}
			
			_buttons = null;
		}
		
		public virtual void AfterPopUpClose(){
			
		}
		public virtual void BeforePopUpOpen(){
			
		}
		
		/// <summary>
		/// Same refresh as on Open, followed by the TextsUpdated hook.
		/// </summary>
		public virtual void ForceUpdateTexts(){
			var dynamicTextsParameters = new Dictionary<string, object>();
			FillDynamicTextsParameters(dynamicTextsParameters);
			
			if(_textsFiller == null){
				_textsFiller = new RalvoNo.TextsFiller(this, dynamicTextsParameters);
			}else{
				_textsFiller.ForceUpdateTexts(dynamicTextsParameters);
			}
			
			TextsUpdated();
		}
		
		protected virtual void FillDynamicTextsParameters(Dictionary<string, object> target){
			
		}
		
		protected virtual void TextsUpdated(){
			
		}
		
		protected void RegisterButton(ButtonBase button, Action onTab){
			RegisterButton(button, onTab, null, null, null, null);
		}
		
		protected void RegisterButton(ButtonBase button, Action onTab, Action onLongTap){
			RegisterButton(button, onTab, onLongTap, null, null, null);
		}
		
		/// <summary>
		/// onLongTapEnd goes to the fifth parameter, and no double-tap handler is set.
		/// </summary>
		protected void RegisterButton(ButtonBase button, Action onTab, Action onLongTap, Action onLongTapEnd){
			RegisterButton(button, onTab, onLongTap, null, onLongTapEnd, null);
		}
		
		protected void RegisterButton(ButtonBase button, Action onTab, Action onLongTap, Action onDoubleTap, Action onLongTapEnd, Action onRollOver){
			
			// A button already registered is ignored, keeping its first callbacks.
			if(_buttons.Contains(button)){
				return;
			}
			
			
			button.onTap = onTab;
			button.onLongTap = onLongTap;
			button.onLongTapEnd = onLongTapEnd;
			button.onDoubleTap = onDoubleTap;
			button.onRollOver = onRollOver;
			button.section = this;
			
			button._audioManager = _audioManager;
			button._buttonsManager = _buttonsManager;

			_buttonsManager.RegisterButton(button);
			_buttons.Add(button);
			
			// New buttons take the section's current input state, so a button added while input is
			// off stays off.
			button.interactivityEnabled = _interactivityEnabled;
			

		}
		
		/// <summary>
		/// These explicit ISection members forward to the component's own GameObject and Transform.
		/// </summary>
		GameObject ISection.gameObject{
			get{
				return base.gameObject;
			}
		}

		Transform ISection.transform{
			get{
				return base.transform;
			}
		}
	}
}
