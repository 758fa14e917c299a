/*
 * Manages the open sections, each described by an ISectionDefinition, and the loader screens shown
 * while they load. An open request goes into OpeningSections, optionally behind a loader and a
 * short timer. The prefab is then created, initialised, anchored to the main camera and has its
 * assets loaded asynchronously. When loading ends, either every open section is closed first, or
 * the loader is closed and the subclass's OpenNextSection continues. OpenSectionDefinition adds a
 * section to OpenedSections and places it in Z relative to the previous one.
 */
using System;
using System.Collections.Generic;
using Commons;
using UnityEngine;
using IxvoDex.Commons;

namespace RalvoNo {
    /// <summary>
    /// Classe <c>NavigationManager</c>
    /// </summary>
    public abstract class NavigationManager {
        /// <summary>
        /// Constante que armazena o prefixo de caminho para as seções opened na pasta do projeto
        /// </summary>
        public const string DEFAULT_PATH = "Prefabs/Sections/";
        /// <summary>
        /// Constante que armazena o valor de distância entre duas seções de Z
        /// </summary>
        const float SECTION_DISTANCE = -0.1f;
        protected readonly Dictionary<string, ISectionDefinition> Loaders = new Dictionary<string, ISectionDefinition>();
        protected readonly List<ISectionDefinition> OpenedSections = new List<ISectionDefinition>();
        /// <summary>
        /// Pending sections, with the newest at index 0; NextSectionDef reads that entry, so it
        /// throws while the list is empty.
        /// </summary>
        protected readonly List<ISectionDefinition> OpeningSections = new List<ISectionDefinition>();
        protected readonly Dictionary<string, ISectionDefinition> SectionsOut = new Dictionary<string, ISectionDefinition>();
        protected ISectionDefinition CurrentSectionDef;
        protected ISectionDefinition CurrentLoader;
        protected TimersManager _timersManager;

        /// <summary>
        /// The first key in the dictionary's enumeration, or null when no loader is registered.
        /// </summary>
        protected string DefaultLoaderId {
            get { return Loaders.Count == 0 ? null : Loaders[Loaders.Keys.First()].Id; }
        }
        protected ISectionDefinition NextSectionDef {
            get { return OpeningSections[0]; }
        }
        protected abstract void OpenNextSection();
        public abstract void OpenLoader(string loaderId);
        public abstract void CloseCurrentLoader();
        protected abstract void SectionClosed(ISectionDefinition definition);
        public abstract void FirstSectionClosed(ISectionDefinition definition);

        /// <summary>
        /// Cria uma section e retorna sua definição.
        /// </summary>
        /// <param name="id">Identificador da seção</param>
        /// <param name="prefabPath">Caminho do prefab</param>
        /// <returns>Retorna a definição da seção criada</returns>
        public SectionDefinition CreateSection(string id, string prefabPath)
        {
            // Creates, initialises, activates and opens the section at once, with no loader and
            // without adding it to OpenedSections or OpeningSections, so the manager does not
            // track it.
            var definition = new SectionDefinition(id, prefabPath, null, false, true);

            definition.TryCreatePrefab();

            var section = definition.Section;
            section.Initialize(definition);

            section.SetActive( true );

            section.Open();

            return definition;
        }

        public void OpenSection(SectionDefinition newDefinition, Action<ISection> callback)
        {
            if(newDefinition == null) {
                throw new ArgumentNullException("newDefinition");
            }

            // The current section stops taking input while the next one loads.
            if(CurrentSectionDef != null)
                CurrentSectionDef.Section.SetInteractivity( false );

            CheckDuplicate(newDefinition);

            OpeningSections.Insert(0, newDefinition);


            // With a loader, OpenSectionLate is deferred 0.1 seconds through _timersManager;
            // without one it runs in the same call.
            if(newDefinition.ShouldShowLoader) {
                OpenLoader(newDefinition.LoaderId);
                _timersManager.Wait(TimeSpan.FromSeconds(0.1), () => OpenSectionLate(callback));
            } else {
                OpenSectionLate(callback);
            }           
        }

        /// <summary>
        /// If the definition being opened is already in OpenedSections, that entry is swapped for a
        /// clean clone. The TryGoBackToLastSection subscription and CurrentSectionDef move to the
        /// clone, so the original object can be opened anew without two list entries sharing it.
        /// </summary>
        protected void CheckDuplicate(ISectionDefinition origin) {
            if(!OpenedSections.Contains(origin)) {
                return;
            }

		    if (origin is DorviLor.SectionDefinition)
			((DorviLor.SectionDefinition) origin).SectionClosedHandlerEvent -= TryGoBackToLastSection;

            var clone = origin.CloneAndClean();

		    if (origin is DorviLor.SectionDefinition)
			((DorviLor.SectionDefinition) clone).SectionClosedHandlerEvent += TryGoBackToLastSection;

            OpenedSections[OpenedSections.IndexOf(origin)] = clone;

            if(CurrentSectionDef == origin) {
                CurrentSectionDef = clone;
            }
        }

	    public abstract void TryGoBackToLastSection(ISectionDefinition definition);


        /// <summary>
        /// Destroys the prefabs of entries from the last index down to 1, leaving index 0
        /// (NextSectionDef); the entries themselves stay in the list.
        /// </summary>
        void TryClearOpeningSection() {
            if (OpeningSections.Count <= 0) return;

            var i = OpeningSections.Count;

            while ((i -= 1) > 0)
            {
                OpeningSections[i].TryDestroyPrefab();
            }
        }

        /// <summary>
        /// The callback receives the created section before Initialize runs on it.
        /// </summary>
        void OpenSectionLate(Action<ISection> callback) {
            var section = NextSectionDef.TryCreatePrefab();

            if(callback!= null) {
                callback(section);
            }

            section.Initialize( NextSectionDef );

            if( NextSectionDef.ShouldShowLoader ) {
                OpenLoader( NextSectionDef.LoaderId );
            }

            // Each opened section gets a tk2dCameraAnchor that pins it to the middle of the main
            // camera.
            var anchor = NextSectionDef.Section.gameObject.AddComponent<tk2dCameraAnchor>( );
            anchor.AnchorCamera = UnityEngine.Camera.main;
            anchor.AnchorPoint = tk2dBaseSprite.Anchor.MiddleCenter;

            NextSectionDef.Section.LoadAsyncAssets( LoadBundlesEnded );
        }

        void LoadBundlesEnded() {
            // Closing previous sections applies only when something is open; CloseAllSections also
            // closes the loader but, unlike the else branch, does not call OpenNextSection here.
            if( OpenedSections.Count > 0 && NextSectionDef.ClosePreviousSections ) {
                CloseAllSections( );
            } else {
                CloseCurrentLoader( );
                OpenNextSection( );
            }
        }

        public void OpenSection(SectionDefinition newDefinition){
            OpenSection(newDefinition, null);
        }

        /// <summary>
        /// Abre uma section, pode ser sincrono ou assincrono.
        /// </summary>
        public void OpenSection<T>( Action<T> callback, bool closePreviousSection, string loaderID , bool dontDestroyOnLoad) where T : Section
        {
            var definition = GetDefinition<T>( loaderID, closePreviousSection, dontDestroyOnLoad );

            // The wrapper casts with as, so a section that is not a T reaches the callback as
            // null.
            OpenSection( definition, callback == null ? null : section => callback(section as T) );
        }

        /// <summary>
        /// The short overloads default to closing previous sections, using DefaultLoaderId and
        /// passing dontDestroyOnLoad as false.
        /// </summary>
        public void OpenSection<T>() where T : Section
        {
            OpenSection<T>( null, true, DefaultLoaderId, false );
        }

        public void OpenSection<T>(Action<T> callback) where T : Section
        {
            OpenSection<T>( callback, true, DefaultLoaderId, false );
        }

        public void OpenSection<T>( bool closePreviousSection ) where T : Section
        {
            OpenSection<T>( null, closePreviousSection, DefaultLoaderId,false  );
        }

        public void OpenSection<T>( Action<T> callback, bool closePreviousSection ) where T : Section
        {
            OpenSection<T>( callback, closePreviousSection, DefaultLoaderId, false );
        }

        public void OpenSection<T>( Action<T> callback, bool closePreviousSection, string loaderId ) where T : Section
        {
            OpenSection<T>( callback, closePreviousSection, loaderId, false  );
        }
          
        /// <summary>
        /// Expects OpenedSections to be non-empty because mainSection is dereferenced at the end;
        /// LoadBundlesEnded checks this. Every entry loses its TryGoBackToLastSection handler.
        /// Entries after the first get SectionClosed and are closed in the loop. The first gets
        /// FirstSectionClosed and is closed last, after the loader is closed and the list is
        /// cleared.
        /// </summary>
        protected void CloseAllSections()
        {
            TryClearOpeningSection();

            ISectionDefinition mainSection = null;

            for( int i = 0; i < OpenedSections.Count; ++i )
            {
                var definition = OpenedSections[i];

                //despontual o trigguer da seção
                if (definition is DorviLor.SectionDefinition)
                    ((DorviLor.SectionDefinition) definition).SectionClosedHandlerEvent -= TryGoBackToLastSection;

                if( i == 0 )
                {
                    mainSection = definition;
                }
                else if (definition is DorviLor.SectionDefinition)
                {
                    ((DorviLor.SectionDefinition) definition).SectionClosedHandlerEvent += SectionClosed;
                }

                if( definition != mainSection )
                {
                    definition.Section.Close();
                }
            }

            CloseCurrentLoader();

            OpenedSections.Clear();

            if (mainSection is DorviLor.SectionDefinition)
                ((DorviLor.SectionDefinition) mainSection).SectionClosedHandlerEvent += FirstSectionClosed;

            mainSection.Section.Close();
        }

        /// <summary>
        /// Posiciona, no eixo Z a section de acordo com a section atual e a section passada como parametro
        /// </summary>
        /// <param name="section">Seção que será locada no eixo Z</param>
        /// <param name="prevSection">Seção que será usada para calcular a posição da section (section).</param>
        public void LocateInZ(ISection section, ISection prevSection)
        {
            // Z is reset to 0 so the bounds are measured from a fixed start rather than from an
            // earlier placement.
            Vector3 pos = section.gameObject.transform.position;
            pos.z = 0;
            section.gameObject.transform.position = pos;

            var bounds = section.gameObject.CalculateBounds( );
            // Example: bounds.max.z 0.5 and zOffset 0 give -0.1 - 0.5 = -0.6; with a previous
            // section at z -2 whose bounds.min.z is -0.3, the result is -0.6 - 2 - 0.3 = -2.9.
            float z = SECTION_DISTANCE - bounds.max.z + section.zOffset;

            if(prevSection != null)
            {
                GameObject prevGObj = prevSection.gameObject;
                var prevBounds = prevGObj.CalculateBounds( );
                z += prevGObj.transform.position.z + prevBounds.min.z;
            }

            Vector3 myPos = section.gameObject.transform.position;
            myPos.z = z;
            section.gameObject.transform.position = myPos;
        }

        /// <summary>
        /// Força a atualização dos textos DE TODAS AS SEÇÕES ABERTAS.
        /// Necessário no caso de primeiro se traduzir seções que tem referencia em outras seções.
        /// </summary>
        public void RunForceUpdateTexts()
        {
            foreach( var c in OpenedSections )
            {
                c.Section.ForceUpdateTexts();
            }
            // The current section is refreshed here as well, so it updates twice when it is also
            // in OpenedSections.
            if(CurrentSectionDef != null)
                CurrentSectionDef.Section.ForceUpdateTexts();
        }

        /// <summary>
        /// Seta active em todas as seções opened.
        /// </summary>
        public void SetVisibleToOpenedSections(bool visible)
        {
            foreach( var sectionDef in OpenedSections )
            {
                sectionDef.Section.SetVisibility( visible );
            }
        }

        static SectionDefinition GetDefinition<T>( string loaderID, bool closePreviousSection, bool dontDestroyOnLoad ) where T : Section
        {
            // The id is the type's full name and the path appends it to DEFAULT_PATH; for example,
            // a type Game.MenuSection gives Prefabs/Sections/Game.MenuSection.
            return new SectionDefinition( typeof( T ).ToString(), DEFAULT_PATH + typeof( T ), loaderID, closePreviousSection, dontDestroyOnLoad );
        }

        protected void OpenSectionDefinition( ISectionDefinition newSection, ISectionDefinition lastSection )
        {
			// The previous section loses input only when some section is already open.
			if(OpenedSections.Count > 0 && lastSection != null)
				lastSection.Section.SetInteractivity(false);

			OpenedSections.Add(newSection);
			
            ISection section = newSection.Section;
            LocateInZ(section, lastSection != null ? lastSection.Section : null);
            section.SetActive( true );

            section.Open();

            // Music changes only when the section sets MusicSetting and a music player exists.
            if(section.MusicSetting != null && ModelLocator.instance.musicPlayer != null){
                ModelLocator.instance.musicPlayer.ChangeMusic(section.MusicSetting);
            }
        }

    }
}
