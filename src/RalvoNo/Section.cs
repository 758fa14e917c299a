/// <summary>
/// Your scripts for specific sections must inherit this abstract class
/// </summary>
using System;

using System.Collections;
using System.Collections.Generic;
using System.Linq;

using DorviLor;
using UnityEngine;

namespace RalvoNo {

    /// <summary>
    /// Lifecycle: Initialize runs once after the prefab is created and leaves the section inactive.
    /// Open prepares texts and waits for CanPlayAnimation, and the in animation ends in OnState,
    /// which enables input. Close disables input and plays the out animation, and GoOffState then
    /// navigates back and calls Dispose.
    /// </summary>
    public abstract class Section : MonoBehaviour, IDisposable, ISection {

        public ISectionDefinition SectionDefinition;
        protected static T Find<T>(string path, GameObject parentGameObject) where T : MonoBehaviour { return AbstractComponent.Find<T>(path, parentGameObject); }
        protected ButtonComponent BtnBack;
        protected PopupComponent PopupComponent;

        private readonly List<ButtonBase> _buttons = new List<ButtonBase>();
        private readonly List< Func<IUIInteractiveComponent> > _getInteractiveComponents = new List<Func<IUIInteractiveComponent>>();
        private bool _interactivityEnabled = true;
        /// <summary>
        /// This is a counter, not a flag: each false set subtracts one and each true set adds one,
        /// and CanPlayAnimation is true only at 0. Example: false, false, true leaves -1, so it is
        /// still false.
        /// </summary>
        private int _canPlayAnimation;
        protected TextsFiller _textsFiller;
        /// <summary>
        /// Update skips the back-key check on one frame in every eleven: the counter runs 0 to 9
        /// with checks, then resets on the skipped frame.
        /// </summary>
        private int _missSomeUpdatesCounter;

        public MusicSetting MusicSetting { get; private set; }
        public string Id { get; private set; }
        public bool CanPlayAnimation {
            get { return _canPlayAnimation == 0; }
            set { _canPlayAnimation += value ? 1 : -1; }
        }
        public int zOffset {
            get;
            set;
        }
        protected bool InteractivityEnabled {
            get { return _interactivityEnabled; }
        }
        protected IEnumerable<ButtonBase> RegisteredButtons {
            get { return _buttons; }
        }

        /// <summary>
        /// You will have to implement this method and register all your buttons locally within it
        /// </summary>
        protected abstract void RegisterButtons();

        /// <summary>
        /// You will have to implement this method and init your variables before the animation starts
        /// </summary>
        protected abstract void Opening();

        private void SaveObjectsArchitectureReferences() {
            // If a popup child exists, its in and out animations are added to this object and used
            // by DoInAnimation and DoOutAnimation.
            PopupComponent = transform.GetComponentInChildren<PopupComponent>();
            if( PopupComponent != null ) {
                PopupComponent.AddInOutAnimationsTo( gameObject );
            }
            // A child named "BtnBack" is preferred and "BtnClose" is the fallback; whichever is
            // found gets wired to OnBtnBackClicked.
            Transform tButtonBack = GameObjectUtils.FindInChildren( transform, "BtnBack" );
            if( tButtonBack == null ) {
                tButtonBack = GameObjectUtils.FindInChildren( transform, "BtnClose" );
            }
            if( tButtonBack != null ) {
                BtnBack = tButtonBack.gameObject.GetComponentInChildren<ButtonComponent>();
            }
        }

        /// <summary>
        /// You will have to implement this method to know all the elements of your interface (labels, images, etc)
        /// </summary>
        protected virtual void SaveObjectsReferences() {
        }

        /// <summary>
        /// Make sure you deallocate resources in this function.
        /// </summary>
        public virtual void Dispose() {
            // With no buttons registered, the method returns here, so the interactive components,
            // the texts filler and SectionDefinition are kept.
            if( _buttons.Count == 0 ) {
                return;
            }

            // Always removes index 0, because UnregisterButton shrinks the list; iterating the
            // list with foreach while removing would throw.
            while( _buttons.Count > 0 ) {
                UnregisterButton( _buttons[0] );
            }

            _getInteractiveComponents.Clear();
            _textsFiller = null;
            SectionDefinition = null;
        }

        public virtual void Initialize( ISectionDefinition definition ) {
            SectionDefinition = definition;

            // References are saved before any buttons are registered, because the registration
            // steps use BtnBack and the subclass's fields.
            SaveObjectsArchitectureReferences();
            SaveObjectsReferences();

            // A NewSectionModel gets its own SaveObjectsReferences call in addition to the virtual
            // one.
            NewSectionModel sectionModel = this as NewSectionModel;
            if( sectionModel != null ) {
                sectionModel.SaveObjectsReferences();
            }

            RegisterButtonsArchitecture();
            RegisterButtons();
            RegisterUiComponents();
            // Leaves the section inactive with interactivity off until it is opened.
            SetActive( false );
        }

        protected virtual void RegisterButtonsArchitecture() {
            if( BtnBack != null ) {
                RegisterButton( BtnBack, OnBtnBackClicked );
            }
        }

        protected virtual void RegisterUiComponents() {
        }

        public void Open() {
            Opening();

            Dictionary<string, object> dynamicParameters = new Dictionary<string, object>();
            FillDynamicTextsParameters( dynamicParameters );

            // The texts are filled after Opening, so subclass state set there can reach
            // FillDynamicTextsParameters. ForceUpdateTexts relies on this filler existing.
            _textsFiller = new TextsFiller( this, dynamicParameters );

            // Input stays off until OnState turns it back on after the in animation.
            SetInteractivity( false );

            // Polls CanPlayAnimation about every 1/60 s and runs DoInAnimation once it is true.
            MonoBehaviourUtils.WaitForCondition( () => CanPlayAnimation, DoInAnimation, 1 / 60f );
        }

        public virtual void AfterPopUpClose() {
        }

        public virtual void BeforePopUpOpen() {
        }

        /// <summary>
        /// Starts closing the Section.
        /// </summary>
        public void Close() {
            SetInteractivity( false );
            // Hides scroll panels registered as interactive components before the out animation
            // starts.
            SetScrollsVisibility( false );

            DoOutAnimation();
        }

        protected void RegisterUiInteractiveComponent( Func<IUIInteractiveComponent> getComponentDelegate ) {
            _getInteractiveComponents.Add( getComponentDelegate );
        }

        public virtual void SetInteractivity( bool _enabled ) {
            // Setting the value it already has does nothing, so repeated calls do not notify the
            // buttons or components again.
            if( _enabled == _interactivityEnabled ) {
                return;
            }

            _interactivityEnabled = _enabled;

            foreach( ButtonBase button in _buttons ) {
                button.interactivityEnabled = _interactivityEnabled;
            }

            foreach( Func<IUIInteractiveComponent> getComponent in _getInteractiveComponents ) {
                // The delegates are evaluated on every call, so components created or replaced
                // later are picked up; null results are skipped.
                IUIInteractiveComponent component = getComponent();
                if( component != null ) {
                    component.SetInteractivity( _interactivityEnabled );
                }
            }
        }

        protected virtual void SetButtonsLock( bool locked ) {
            foreach( ButtonBase button in _buttons ) {
                button.locked = locked;
            }
        }

        public virtual void SetVisibility( Boolean visible ) {
            // Unlike SetActive, this never changes interactivity.
            gameObject.SetActive( visible );
        }

        public virtual void SetActive( bool _enabled ) {
            gameObject.SetActive( _enabled );
            // Deactivating also disables input, but activating does not re-enable it; that happens
            // in OnState.
            if( _enabled == false ) {
                SetInteractivity( false );
            }
        }

        public virtual void LoadAsyncAssets( Action onEnded ) {
            // The default has nothing to load and completes synchronously.
            onEnded();
        }

        protected virtual void InitBundlesDependency() {
        }

        protected virtual void Update() {
            if( _missSomeUpdatesCounter == 10 ) {
                _missSomeUpdatesCounter = 0;
                return;
            }

            if( WasButtonBackClicked() ) {
                OnBtnBackClicked();
            }

            _missSomeUpdatesCounter++;
        }

        protected virtual void OnBtnBackClicked() {
            Close();
        }

        private bool WasButtonBackClicked() {
            // The back key counts only outside a tutorial, while the section and the buttons
            // manager accept input, and on the frame Escape is released.
            return false == ModelLocator.instance.tutorialManager.isDoingTutorial
                   && InteractivityEnabled
                   && ModelLocator.instance.buttonsManager.canListenEvents == true
                   && Input.GetKeyUp( KeyCode.Escape );
        }

        private void SetScrollsVisibility( bool value ) {
            foreach( Func<IUIInteractiveComponent> getComponent in _getInteractiveComponents ) {
                ScrollablePanel component = getComponent() as ScrollablePanel;
                if( component != null ) {
                    component.gameObject.SetActive( value );
                }
            }
        }

        public void OpenSection<T>() where T : Section {
            ModelLocator.instance.navigationManager.OpenSection<T>();
        }

        public void OpenSection<T>( Action<T> callback ) where T : Section {
            ModelLocator.instance.navigationManager.OpenSection( callback );
        }

        public void OpenSection<T>( bool closePreviousSection ) where T : Section {
            ModelLocator.instance.navigationManager.OpenSection<T>( closePreviousSection );
        }

        public void OpenSection<T>( Action<T> callback, bool closePreviousSection ) where T : Section {
            ModelLocator.instance.navigationManager.OpenSection( callback, closePreviousSection );
        }

        public void OpenSection<T>( Action<T> callback, bool closePreviousSection, string loaderId ) where T : Section {
            ModelLocator.instance.navigationManager.OpenSection( callback, closePreviousSection, loaderId );
        }

        public void OpenSection<T>( Action<T> callback, bool closePreviousSection, string loaderID, bool dontDestroyOnLoad ) where T : Section {
            ModelLocator.instance.navigationManager.OpenSection( callback, closePreviousSection, loaderID, dontDestroyOnLoad );
        }

        protected void Wait( double seconds, Action onEnded ) {
            Wait( TimeSpan.FromSeconds(seconds), onEnded );
        }
        protected void Wait( TimeSpan timeSpan, Action onEnded ) {
            ModelLocator.instance.timersManager.Wait( timeSpan, onEnded );
        }

        protected virtual void DoInAnimation() {
            if( PopupComponent != null ) {
                PopupComponent.DoInAnimation( OnState );
            }
            else {
                OnState();
            }
        }

        private void OnState() {
            SetInteractivity( true );
            // Turns the global buttons manager's event listening back on for every button.
            ModelLocator.instance.buttonsManager.canListenEvents = true;
            GoOnState();
        }

        protected virtual void GoOnState() {
        }

        protected virtual void DoOutAnimation() {
            SetInteractivity( false );

            if( PopupComponent != null ) {
                PopupComponent.DoOutAnimation( GoOffState );
            }
            else {
                GoOffState();
            }
        }

        protected virtual void GoOffState() {
            // Navigation reads SectionDefinition before Dispose clears it, so this order must be
            // kept.
            ModelLocator.instance.navigationManager.TryGoBackToLastSection( SectionDefinition );
            Dispose();
        }

        public virtual void ForceUpdateTexts() {
            Dictionary<string, object> dynamicParameters = new Dictionary<string, object>();
            FillDynamicTextsParameters( dynamicParameters );

            // Needs Open to have run first, since _textsFiller is created there.
            _textsFiller.ForceUpdateTexts( dynamicParameters );
            TextsUpdated();
        }

        protected virtual void FillDynamicTextsParameters( Dictionary<string, object> target ) {
        }

        protected virtual void TextsUpdated() {
        }

        protected void RegisterButton( ButtonComponent buttonComponent, Action onTab ) {
            RegisterButton( buttonComponent.Button, onTab, null, null, null, null );
        }

        protected void RegisterButton( ButtonBase button, Action onTab ) {
            RegisterButton( button, onTab, null, null, null, null );
        }

        protected void RegisterButton( ButtonComponent buttonComponent, Action onLongTap, Action onLongTapEnd ) {
            RegisterButton( buttonComponent.Button, null, onLongTap, null, onLongTapEnd, null );
        }

        protected void RegisterButton( ButtonBase button, Action onLongTap, Action onLongTapEnd ) {
            RegisterButton( button, null, onLongTap, null, onLongTapEnd, null );
        }

        protected void RegisterButton( ButtonBase button, Action onTab, Action onLongTap, Action onDoubleTap, Action onLongTapEnd, Action onRollOver ) {
            // A button that is already registered is ignored, and its callbacks are not replaced.
            if( _buttons.Contains( button ) ) {
                return;
            }

            button.onTap = onTab;
            button.onLongTap = onLongTap;
            button.onLongTapEnd = onLongTapEnd;
            button.onDoubleTap = onDoubleTap;
            button.onRollOver = onRollOver;

            // Gives the button its section and the shared audio and buttons managers, then
            // registers it with that manager.
            button.section = this;
            button._audioManager = ModelLocator.instance.audioManager;
            button._buttonsManager = ModelLocator.instance.buttonsManager;
            button._buttonsManager.RegisterButton( button );
            _buttons.Add( button );
            // The new button takes the section's current interactivity, so buttons added while
            // input is off start disabled.
            button.interactivityEnabled = _interactivityEnabled;
        }

        protected void UnregisterButton( ButtonBase button ) {
            // Buttons that were not registered here are ignored.
            if( _buttons.Contains( button ) == false ) {
                return;
            }

            _buttons.Remove( button );
            button.onTap = null;
            button.onLongTap = null;
            button.onLongTapEnd = null;
            button.onDoubleTap = null;
            button.onRollOver = null;

            button.section = null;
            button._audioManager = null;
            button._buttonsManager = null;
            button.interactivityEnabled = false;

            // Deregisters through ModelLocator, because the button's own manager reference was
            // cleared just above.
            ModelLocator.instance.buttonsManager.DeregisterButton( button );
        }

        /// <summary>
        /// These explicit ISection members forward to the MonoBehaviour's own gameObject and
        /// transform.
        /// </summary>
        GameObject ISection.gameObject {
            get { return gameObject; }
        }
        Transform ISection.transform {
            get { return transform; }
        }
    }
}
