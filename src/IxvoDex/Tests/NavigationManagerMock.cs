/*
 * Records each section definition built through CreateDefinition so a test can later link one
 * section to all the others. Creation is delegated to the base manager, and the result is appended
 * to a list. AddAllLinksPossibleTo then walks that list and adds a link under each definition's
 * Id. It ignores any ArgumentException, so one rejected link does not stop the loop.
 */
using System.Collections.Generic;
using Commons;
using MutationSchemasGenerator;
using DorviLor;


namespace IxvoDex.Tests
{
    public class NavigationManagerMock : NavigationManager
    {
        /// <summary>
        /// Holds definitions in creation order; 70 is only the starting capacity, and the list
        /// grows beyond it.
        /// </summary>
        private List<SectionDefinition> _sectionDefinitions = new List<SectionDefinition>(70);

        public NavigationManagerMock(
                LocalizationManager localization,
                ButtonsManager buttonsManager,
                BundlesManager bundlesManager,
                AudioManager audioManager,
                TimersManager timersManager) : 
            base(localization, buttonsManager, bundlesManager, audioManager, timersManager)
        {
        }

        public override SectionDefinition CreateDefinition(
                string id,
                string prefabPath,
                SectionDefinition.CreationType type,
                string loaderId,
                bool closePreviousSections,
                bool dontDestroyOnLoad)
        {
            SectionDefinition def = 
                base.CreateDefinition(id, prefabPath, type, loaderId, closePreviousSections, dontDestroyOnLoad);

            _sectionDefinitions.Add(def);
            return def;
        }

        public void AddAllLinksPossibleTo(SectionDefinition sectionDefinition)
        {
            foreach (SectionDefinition def in _sectionDefinitions)
            {
                try
                {
					sectionDefinition.AddLink(def.Id, def);
                }
                catch (System.ArgumentException)
                { 
                    // Tried to add link to itself or a link already exists
                }
            }
        }
    }
}
