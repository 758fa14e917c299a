/*
 * Describes how to load one section prefab from Resources and holds at most one live instance of
 * it. TryCreatePrefab instantiates the prefab on first use and returns the same instance
 * afterwards. TryDestroyPrefab disposes and destroys that instance and clears the reference, so
 * the next creation makes a new one. CloneAndClean hands the instance over to a copy.
 * ShouldShowLoader is true whenever any loader id, even an empty one, is given.
 */
using System;
using UnityEngine;

namespace RalvoNo {

    public sealed class SectionDefinition : ISectionDefinition {
        private Section _section;

        private readonly string _prefabPath;
        public readonly bool DontDestroyOnLoad;

        public bool ClosePreviousSections { get; private set; }
        public string Id { get; private set; }
        public string LoaderId { get; private set; }

        public bool ShouldShowLoader {
            get { return LoaderId != null; }
        }
        public ISection Section {
            get { return _section; }
        }
        public bool HasSectionCreated {
            get { return _section != null; }
        }

        public SectionDefinition( string id, string prefabPath, string loaderId, bool closePreviousSections, bool dontDestroyOnLoad ) {
            Id = id;
            LoaderId = loaderId;
            ClosePreviousSections = closePreviousSections;
            DontDestroyOnLoad = dontDestroyOnLoad;
            _prefabPath = prefabPath;
        }

        public ISection TryCreatePrefab() {
            if( HasSectionCreated ) {
                return _section;
            }

            Debug.Log( "[NAV] Opening [" + _prefabPath + "].." );
            // The loaded asset must be a GameObject for this cast to succeed.
            GameObject o = (GameObject)UnityEngine.Object.Instantiate( Resources.Load( _prefabPath ) );
            _section = o.GetComponent<Section>();
            if( _section == null ) {
                // The instantiated object stays in the scene when this throws.
                throw new NotImplementedException( "The prefab \"" + _prefabPath + "\" doesn't inherit from the class \"Section\"" );
            }

            if( DontDestroyOnLoad ) {
                // Keeps the instance alive across scene loads.
                GameObject.DontDestroyOnLoad( o );
            }

            return _section;
        }

        public void TryDestroyPrefab() {
            if( false == HasSectionCreated ) {
                return;
            }

            // Dispose runs before Destroy so the section's buttons are deregistered first. Destroy
            // is deferred to the end of the frame, so clearing the reference makes
            // HasSectionCreated false at once.
            _section.Dispose();
            UnityEngine.Object.Destroy( _section.gameObject );
            _section = null;
        }

        /// <summary>
        /// Moves the live section into the copy, which then owns it; this definition is left empty,
        /// so its next opening creates a fresh section.
        /// </summary>
        public ISectionDefinition CloneAndClean() {
            SectionDefinition newDef = new SectionDefinition( Id, _prefabPath, LoaderId, ClosePreviousSections, DontDestroyOnLoad );
            newDef._section = _section;
            _section = null;
            return newDef;
        }
    }
}
