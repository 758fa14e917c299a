/*
 * Defines WorldMapScreen scenarios that start the "basic" tutorial partway through, at step 25 or
 * step 38, optionally with two active events. The section-parameter delegate prepares the tutorial
 * state before the screen opens. It mocks the purchase service, leaves only this tutorial in the
 * done list, and sets the tutorial manager's private id through reflection. It then creates the
 * tutorial section with the remaining steps and injects that screen as the manager's displayer.
 */
using System;
using System.Collections.Generic;

using NUnit.Framework;
using Net;

using IxvoDex.Tests;
using IxvoDex.Commons;

using Junk;
using AppTracking;
using DorviLor;

public class WorldMapScreenTest : LittledomTestClass<WorldMapScreen> {
	public override void RegisterTests(List<IxvoDex.Tests.Test<UserInfo>> tests) {}
	public override void RegisterScenarios(List<IxvoDex.Tests.TestScenario<UserInfo>> testScenarios) {
		testScenarios.Add(new LittledomTestScenario("Doing TUT_BASIC from Step 25 (WorldMapScreen)")
		                  .WithSectionParameters(GetSectionParameters("basic", 25)));

		testScenarios.Add(new LittledomTestScenario("Doing TUT_BASIC from Step 38 (Play Region 1)")
		                  .WithSectionParameters(GetSectionParameters("basic", 38)));

		// Each event has one floor, and with unlockedFloorQty 10 that floor is unlocked and won.
		testScenarios.Add(new LittledomTestScenario("Doing Tutorial with active events")
		                  .ComposeWith(EventTestUtils.AddEventWithFloorQty("evn1", GameEventDifficulty.NOVICE, 1, 10))
		                  .ComposeWith(EventTestUtils.AddEventWithFloorQty("evn2", GameEventDifficulty.NOVICE, 1, 10))
		                  .WithSectionParameters(GetSectionParameters("basic", 25)));
	}

	private Func<object> GetSectionParameters (string tutorialName, int fromStep) {
		return delegate {
			MockProductPurchaseService();
			// Clearing before adding leaves this tutorial as the only entry in the done list.
			ModelLocator.instance.TutorialResolverService.TutorialsDone.Clear();
			ModelLocator.instance.TutorialResolverService.TutorialsDone.Add(tutorialName);

			ReflectionUtils.ModifyField<TutorialManager>(ModelLocator.instance.tutorialManager, "_tutorialId", tutorialName);
			ISectionDefinition tutSection = ModelLocator.instance.navigationManager.CreateSection("Tutorial", "Prefabs/Tutorial/TutorialScreen",
			                                                                                      new TutorialScreen.ScreenData(GetTutorialStepsFrom(tutorialName, fromStep)));
			
			// The displayer can only be injected after the section exists; the cast throws if the
			// section is not a TutorialScreen.
			TutorialScreen tutorialScreen = (TutorialScreen)tutSection.Section;
			
			ReflectionUtils.ModifyField<TutorialManager>(ModelLocator.instance.tutorialManager, "_tutorialDisplayer", tutorialScreen);
			return null; //Current implementation doesn't require additonal parameters.
		};
	}
	
	private List<Tutorial> GetTutorialStepsFrom(string tutorialName, int fromStep) {
		// Keeps tutorials of the group whose numeric id is at least fromStep; for ids "24", "25"
		// and "38" with fromStep 25, steps 25 and 38 remain. Because of the && short-circuit, only
		// ids in the matching group are converted.
		return ModelLocator.instance.Tutorials.GetAll ()
			.Filter (tutorial => tutorial.Group == tutorialName && Convert.ToInt32(tutorial.Id) >= fromStep);
	}
	
	private void MockProductPurchaseService() {
		ObjectVar cardData = new ObjectVar();
		// The mocked "purpsv" answer reports "pur" as true and returns the user's first card id
		// under "ci".
		cardData.set("ci", ModelLocator.instance.UserInfo.Cards.First().Id);
		SharedObject mockedResult = DefaultServiceResponse();
		mockedResult.ObjectVar.set("pur", true);
		mockedResult.addItem(cardData);
		
		RemoteServiceMock.RegisterMockImplementation("purpsv", mockedResult);
	}
}
