/*
 * Describes one UI section: its id, the resource path of its prefab, an optional loader id, how it
 * is created, and named links to other definitions. TryCreatePrefab loads, instantiates and
 * initializes the section once and keeps it until TryDestroyPrefab disposes and destroys it. While
 * the section lives, its close event is forwarded as SectionClosedHandlerEvent carrying this
 * definition. CloneAndClean hands the live section to a new volatile definition and leaves this
 * one empty, re-creating the section at once when the definition is eager.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using DorviLor;

namespace DorviLor {
	public class SectionDefinition : ISectionDefinition {

		public enum CreationType {
			EAGER,
			ON_DEMAND,
			ON_DEMAND_VOLATILE
		}		
		
		public string Id { get; private set; }
		public string LoaderId { get; private set; }
		public bool ClosePreviousSections { get; private set; }
		/// <summary>
		/// A loader is shown whenever a loader id was given, and an empty string still counts as
		/// given.
		/// </summary>
		public bool ShouldShowLoader { get { return LoaderId != null; } }
		public ISection Section { get { return _section; } }
		public bool hasSectionCreated { get { return _section != null; } }
		
		public readonly CreationType type;
		public readonly bool DontDestroyOnLoad;
		private string _prefabPath;
		private Section _section;
		/// <summary>
		/// Links are keyed by name, and each maps to a destination definition that
		/// GetDestinationFromType looks up.
		/// </summary>
		private Dictionary<string, Link> _links;
		
		private LocalizationManager  _localization;
		private ButtonsManager       _buttonsManager;
		private BundlesManager       _bundlesManager;
		private AudioManager         _audioManager;
		
		
		internal SectionDefinition(string id, string prefabPath, string loaderId, CreationType type, bool closePreviousSections,
		                           LocalizationManager localization, ButtonsManager buttonsManager, BundlesManager bundlesManager, AudioManager audioManager,
		                           bool dontDestroyOnLoad) {
			Id                    = id;
			this.type             = type;
			LoaderId              = loaderId;
			ClosePreviousSections = closePreviousSections;
			DontDestroyOnLoad     = dontDestroyOnLoad;
			
			_prefabPath           = prefabPath;
			_section              = null;
			_links                = new Dictionary<string, Link>();
			
			_localization         = localization;
			_buttonsManager       = buttonsManager;
			_bundlesManager       = bundlesManager;
			_audioManager         = audioManager;
		}
		
		public void AddLink(string name, SectionDefinition destination) {
			try {
				// Dictionary.Add rejects a duplicate name with ArgumentException, which is
				// rethrown with the link name in the message.
				_links.Add(name, new Link(destination));
			} catch(ArgumentException) {
				throw new ArgumentException("The Link \"" + name + "\"already exists. Change!");
			}
		}
		
		internal SectionDefinition GetDestinationFromType(string linkID) {
			Link l = null;
			if (_links.TryGetValue(linkID, out l))
				return l.destination;
			
			// An unknown link id yields null rather than an exception.
			return null;
		}
		
		public ISection TryCreatePrefab() {
			// Repeated calls return the same instance, so creation happens once until
			// TryDestroyPrefab clears _section.
			if (hasSectionCreated)
				return _section;
			
			Debug.Log("opening " + _prefabPath );
			GameObject tray = (GameObject)MonoBehaviour.Instantiate(Resources.Load(_prefabPath));
			_section        = tray.GetComponent<Section>();
			
			// A prefab without a Section component stops creation here, after it has already been
			// instantiated.
			if(_section == null)
				throw new NotImplementedException("The prefab \"" + _prefabPath + "\" doesn't inherit from the class \"Section\"");
			
			_section.Id					   = Id;
			_section._musicSetting = tray.GetComponent<MusicSetting>();
			_section.InitProperties(_localization, _buttonsManager, _audioManager);
			_section.Initialize();
			// Sections start inactive once they are initialized.
			_section.SetActive(false);
			
			_section.ClosedHandlerEvent   			  += DispatchClosedEvent;
			
			if(DontDestroyOnLoad)
				MonoBehaviour.DontDestroyOnLoad(tray);

			return _section;
		}
		
		public void TryDestroyPrefab() {
			if (!hasSectionCreated)
				return;
			
			// Unsubscribing first means no close event raised during Dispose reaches this
			// definition's listeners.
			_section.ClosedHandlerEvent  -= DispatchClosedEvent;
			
			_section.Dispose();
			MonoBehaviour.Destroy(_section.gameObject);
			_section = null;
		}
		
		public event Action<SectionDefinition> SectionClosedHandlerEvent;
		
		private void DispatchClosedEvent() {
			if(SectionClosedHandlerEvent != null)
				SectionClosedHandlerEvent(this);
		}
		
		public ISectionDefinition CloneAndClean() {
			// This expects a created section. Its close event is moved from this definition to the
			// clone, so later closes report the clone.
			_section.ClosedHandlerEvent -= DispatchClosedEvent;
			
			SectionDefinition clone = new SectionDefinition(Id, _prefabPath, LoaderId, CreationType.ON_DEMAND_VOLATILE, ClosePreviousSections, _localization, _buttonsManager, _bundlesManager, _audioManager, DontDestroyOnLoad);
			// The clone gets its own dictionary holding the same Link objects, so links added to
			// either one afterwards do not show in the other.
			clone._links = new Dictionary<string, Link>(_links);
			clone._section = (this.Section as Section);
			
			clone._section.ClosedHandlerEvent  += clone.DispatchClosedEvent;
			
			// Clearing _section first lets an eager definition build a fresh instance while the
			// clone keeps the old one.
			_section = null;
			if(type == CreationType.EAGER)
				TryCreatePrefab();
			
			return clone;
		}
		
		private class Link {
			public readonly SectionDefinition destination;
			
			public Link(SectionDefinition destination) {
				this.destination       = destination;
			}
		}
	}
}
