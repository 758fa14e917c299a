/*
 * Fills the text fields under a section with localised strings and refreshes them later. The
 * constructor handles two kinds of field. LabelComponent-based fields are matched to a key by
 * walking up the hierarchy for an object named after it. Bare tk2dTextMesh fields belonging
 * directly to this section are looked up by object name. Each key is filed as static or dynamic
 * according to whether its text contains a brace. ForceUpdateTexts reloads static texts only after
 * a language change, and reloads dynamic texts, filled from the supplied values, on every call.
 */
using System.Collections.Generic;
using System.Linq;
using GameScene;
using UnityEngine;
using DorviLor;
using IxvoDex.Commons;

namespace RalvoNo
{
    public sealed class TextsFiller
    {
        static readonly string CLONE_POSTFIX = "(Clone)";
        private string currentLang;
        private readonly Dictionary<TextField, string> staticTexts;
        private readonly Dictionary<TextField, string> dynamicTexts;
        private readonly ISection section;
        /// <summary>
        /// LabelComponent-based fields already processed; a field in this set is given the lookup
        /// result even when it is [TextNotFound].
        /// </summary>
        private readonly HashSet<TextField> _allTextFields;

        public TextsFiller( ISection _section, Dictionary<string, object> dynamicValues )
        {
            staticTexts = new Dictionary<TextField, string>( );
            dynamicTexts = new Dictionary<TextField, string>( );
            _allTextFields = new HashSet<TextField>( );

            LocalizationManager localization = ModelLocator.instance.localizationManager;
            // Because the language is read now, the ForceUpdateTexts call at the end sees no
            // change and only fills dynamic texts.
            currentLang = localization.currentLang;

            section = _section;

            var textFieldComponents = section.transform.GetComponentsInChildren<LabelComponent>( true );

            foreach( var labelComponent in textFieldComponents )
            {
                TextField textField = labelComponent;

                string actualSectionId = GetNearestParentSectionIdNewArchitecture( textField.GetGameObject() );

                // Labels with no Section above them get no text.
                if( actualSectionId == null )
                    continue;

                var sectionTexts = localization.GetTextsForSection( actualSectionId );

                // add Commons texts
                sectionTexts.AddRange( localization.GetTextsForSection( "Commons" ) );

                foreach( var keyValuePair in sectionTexts )
                {
                    var keyWithSection = keyValuePair.Key;
                    // Drops the section prefix up to the first dot, so Menu.Title becomes Title; a
                    // key without a dot stays whole.
                    string keyWithoutSection = keyWithSection.Substring( keyWithSection.IndexOf( "." ) + 1 );

                    // The first key that names the label's object or any ancestor wins, and the
                    // break ends the search there.
                    var textComponentParent = FindParentComponentWithName( keyWithoutSection, textField.GetGameObject().transform );

                    if( textComponentParent != null )
                    {
                        ComponentHolder componentHolder = textComponentParent.GetComponent<ComponentHolder>();
                        if( componentHolder != null )
                        {
                            // When that ancestor holds a TextField component, the text goes to it
                            // instead of the label.
                            var isTextField = componentHolder.GetComponentInstance() as TextField;
                            if( isTextField != null )
                                textField = isTextField;
                        }

                        // A TextField already filled through an earlier label is not set again.
                        if( !_allTextFields.Contains( textField ) )
                            SetTextToField( keyWithSection, keyValuePair.Value, localization, textField );

                        break;
                    }
                }

                _allTextFields.Add( textField );
            }

            tk2dTextMesh[] oldTextFieldComponents = section.transform.GetComponentsInChildren<tk2dTextMesh>( true );

            foreach( var oldTextField in oldTextFieldComponents )
            {
                if( oldTextField.GetComponent<LabelComponent>() != null )
                    continue;

                ISection textSection = GetNearestParentSectionOldArchitecture( oldTextField.gameObject );

                // Only meshes whose nearest DorviLor.Section is this section are handled, so
                // meshes of nested sections are skipped.
                if( textSection == null || textSection != _section )
                    continue;

                string sectionId = textSection.Id;

                string objectName = oldTextField.name;

                // An instantiated copy takes its parent's name, so a Title(Clone) mesh under Title
                // is looked up as Title.
                if( objectName.Contains( CLONE_POSTFIX ) )
                {
                    objectName = oldTextField.transform.parent.name;
                }

                string objectId = sectionId + "." + objectName;

                string oldTextId = localization.GetText( objectId, null, currentLang );

                if( oldTextId == "[TextNotFound]" )
                {
                    // Falls back to the Commons section and, when that succeeds, records the key
                    // as Commons plus the object name.
                    oldTextId = localization.GetText( "Commons", objectName, null, currentLang );

                    if( oldTextId != "[TextNotFound]" ) { objectId = "Commons." + objectName; }
                }

                if( oldTextId.Contains( "{" ) )
                {
                    dynamicTexts[oldTextField] = objectId;
                }
                else
                {
                    // Static keys are kept even when not found, so a later language change retries
                    // them.
                    staticTexts[oldTextField] = objectId;

                    if( oldTextId != "[TextNotFound]" )
                        oldTextField.SetText( oldTextId );
                }
            }

            ForceUpdateTexts( dynamicValues );
        }

        void SetTextToField( string textKeyForThisLabelComponent, string textValueForThisLabelComponent, LocalizationManager localization, TextField textField )
        {
            if( textKeyForThisLabelComponent != null )
            {
                var updatedKeyText = textKeyForThisLabelComponent;

                // Example: if Menu.Title is not found it is retried in Commons, and when found
                // there the key becomes Commons.Title.
                if( textValueForThisLabelComponent == "[TextNotFound]" )
                {
                    textValueForThisLabelComponent = localization.GetText( "Commons", textKeyForThisLabelComponent, null, currentLang );

                    if( textValueForThisLabelComponent != "[TextNotFound]" ) { updatedKeyText = "Commons." + textKeyForThisLabelComponent.Substring( textKeyForThisLabelComponent.IndexOf( "." ) + 1 ); }
                }

                if( textValueForThisLabelComponent.Contains( "{" ) )
                {
                    dynamicTexts[textField] = updatedKeyText;
                }
                else
                {
                    staticTexts[textField] = updatedKeyText;
                    // Static texts are set at once, including the [TextNotFound] marker when the
                    // Commons lookup also fails.
                    textField.SetText( textValueForThisLabelComponent );
                }
            }
        }

        /// <summary>
        /// Checks the transform itself first, then each parent in turn, and returns null past the
        /// root.
        /// </summary>
        Transform FindParentComponentWithName( string name, Transform transformObject )
        {
            if( transformObject.name == name )
            {
                return transformObject;
            }

            var parent = transformObject.parent;

            if( parent == null )
                return null;

            return FindParentComponentWithName( name, parent );
        }

        public void ForceUpdateTexts( Dictionary<string, object> dynamicValues )
        {
            LocalizationManager localization = ModelLocator.instance.localizationManager;

            if( ModelLocator.instance.localizationManager.currentLang != currentLang )
            {
                currentLang = ModelLocator.instance.localizationManager.currentLang;
                foreach( var keyPair in staticTexts )
                {
                    var text = localization.GetText( keyPair.Value, null, currentLang );

                    var tf = keyPair.Key;

                    // Labels always receive the lookup result, while plain meshes receive it only
                    // when a text was found.
                    if( _allTextFields.Contains( tf ) || text != "[TextNotFound]" )
                        tf.SetText( text );
                }
            }
            foreach( var keyPair in dynamicTexts )
            {
                var key = keyPair.Value;

                var text = localization.GetText( key, dynamicValues, currentLang );

                var tf = keyPair.Key;

                if( _allTextFields.Contains( tf ) || text != "[TextNotFound]" )
                    tf.SetText( text );
            }
        }

        private string GetNearestParentSectionIdNewArchitecture( GameObject childComponent )
        {
            // GetComponentsInParent starts at the object itself, so index 0 is the nearest
            // Section.
            Section[] parentSection = childComponent.GetComponentsInParent<Section>();

            Section section = parentSection != null && parentSection.Length > 0 ? parentSection[0] : null;

            return section == null ? null : section.SectionDefinition.Id;
        }

        private ISection GetNearestParentSectionOldArchitecture( GameObject childComponent )
        {
            DorviLor.Section[] parentSection = childComponent.GetComponentsInParent<DorviLor.Section>();

            return parentSection != null && parentSection.Length > 0 ? parentSection[0] : null;
        }
    }
}
