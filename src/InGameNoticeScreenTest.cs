/*
 * Defines WorldMapScreen scenarios for in-game event notices and registers no plain tests. Each
 * scenario adds one or more dungeon events whose start and end are offsets from DateTime.Now, read
 * when the scenario's delegate runs rather than when it is registered. Positive offsets lie in the
 * future and negative ones in the past. This sets up events that are about to start, that are
 * running with some time left, and that overlap. One scenario also sets up daily-reward state and
 * a mocked daily-reward service.
 */
using System;
using System.Collections.Generic;

using NUnit.Framework;
using Net;

using IxvoDex.Commons;
using IxvoDex.Tests;

using DorviLor;

public class InGameNoticeScreenTest : LittledomTestClass<WorldMapScreen> {
	public override void RegisterTests(List<IxvoDex.Tests.Test<UserInfo>> tests) { }
	public override void RegisterScenarios(List<IxvoDex.Tests.TestScenario<UserInfo>> testScenarios) {
		// Starts in one day and ends in ten. The user is marked through "usrdrr" as not having
		// redeemed the daily reward, and the "rdrs" service answers with the default response.
		testScenarios.Add (new LittledomTestScenario ("Event start with daily reward screen")
			.ComposeWith (AddEventDaysPresicion ("evn1", 1, 10))
			.ComposeWith (RedeemDailyReward)
			.ComposeWith (DailyRewardService));

		testScenarios.Add (new LittledomTestScenario ("Event starts in 1 days")
			.ComposeWith (AddEventDaysPresicion ("evn1", 1, 10)));

		testScenarios.Add (new LittledomTestScenario ("Event starts in 15 seconds")
		                   .ComposeWith (AddEventWithSecondsPresicion ("evn1", 15, 10000)));

		testScenarios.Add (new LittledomTestScenario ("Two events that will start in 10 and 20 seconds")
			.ComposeWith (AddEventWithSecondsPresicion ("evn1", 10, 10000))
			.ComposeWith (AddEventWithSecondsPresicion ("evn2", 20, 10000)));

		// Started five days ago; the end offset alone gives the time left, here ten days.
		testScenarios.Add (new LittledomTestScenario ("Event ends in 10 days")
			.ComposeWith (AddEventDaysPresicion ("evn1", -5, 10)));

		testScenarios.Add (new LittledomTestScenario ("Three events that will end in 7, 8 and 9 days respectively")
			.ComposeWith (AddEventDaysPresicion ("evn1", -5, 7))
			.ComposeWith (AddEventDaysPresicion ("evn2", -5, 8))
			.ComposeWith (AddEventDaysPresicion ("evn3", -5, 9)));

		testScenarios.Add (new LittledomTestScenario ("Event ends in 10 seconds")
		                   .ComposeWith (AddEventWithSecondsPresicion ("evn1", -5, 10)));

		testScenarios.Add (new LittledomTestScenario ("Two events that will end in 10 and 30 seconds")
			.ComposeWith (AddEventWithSecondsPresicion ("evn1", -5, 10))
			.ComposeWith (AddEventWithSecondsPresicion ("evn2", -5, 30)));

		testScenarios.Add (new LittledomTestScenario ("Event ends in 10 seconds and another starts in 15 seconds")
			.ComposeWith (AddEventWithSecondsPresicion ("evn1", -5, 10))
			.ComposeWith (AddEventWithSecondsPresicion ("evn2", 15, 10)));

	}


	/// <summary>
	/// Registers the default mock response for the "rdrs" remote service.
	/// </summary>
	private void DailyRewardService () {
		RemoteServiceMock.RegisterMockImplementation ("rdrs", DefaultServiceResponse ());
	}

	private void RedeemDailyReward(UserInfo user, SharedObject serverParameters) {
		user.ObjectVar.set("usrdrr", false);
	}

	/// <summary>
	/// Both offsets are whole days from the moment the delegate runs; for example, -5 and 10 gives
	/// an event that began five days ago and ends in ten.
	/// </summary>
	private Action<UserInfo, SharedObject> AddEventDaysPresicion(string gameEventId, int deltaDaysStart, int deltaDaysEnd) {
		return delegate(UserInfo user, SharedObject serverParameters) {
			serverParameters.addItem(GameEvent.NewGameEvent(gameEventId, DateTime.Now.AddDays(deltaDaysStart), DateTime.Now.AddDays(deltaDaysEnd), GameEventType.DUNGEON));
		};
	}

	/// <summary>
	/// Same as the day-based builder but with offsets in seconds, for countdowns that change during
	/// a test run.
	/// </summary>
	private Action<UserInfo, SharedObject> AddEventWithSecondsPresicion(string gameEventId, int deltaSecondsStart, int deltaSecondsEnd) {
		return delegate(UserInfo user, SharedObject serverParameters) {
			serverParameters.addItem(GameEvent.NewGameEvent(gameEventId, DateTime.Now.AddSeconds(deltaSecondsStart), DateTime.Now.AddSeconds(deltaSecondsEnd), GameEventType.DUNGEON));
		};
	}
}
