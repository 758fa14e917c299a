/*
 * Creates a section through ModelLocator's navigation manager and, when a placeholder is given,
 * parents the section under it, then resets its local position to zero and its scale to one.
 */
using System;
using UnityEngine;

namespace RalvoNo
{
	public class SectionUtilities
	{
        public SectionUtilities(){}

		public static SectionDefinition CreateSection(GameObject placeHolder, string id, string prefabPath)
		{
			// Throws NotImplementedException when ModelLocator or its navigation manager has not
			// been set up yet.
			if (ModelLocator.instance == null || ModelLocator.instance.navigationManager == null)
				throw new NotImplementedException("Model Locator's Instance doesn't exist yet!");
			var sectionDefinition = ((NavigationManager)ModelLocator.instance.navigationManager).CreateSection(id, prefabPath);
			Section section = sectionDefinition.Section as Section;
			if (placeHolder != null)
			{
				section.gameObject.transform.parent = placeHolder.transform;
			}
			section.gameObject.transform.localPosition = Vector3.zero;
			section.gameObject.transform.localScale = Vector3.one;
            return sectionDefinition;
		}
	}
}
