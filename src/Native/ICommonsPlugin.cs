/*
 * Native platform services behind one interface: setup with a completion callback, foreground and
 * background notices, install checks, shortcuts, device country, logging, device and push
 * registration, scheduling local notifications, opening the market, and composing e-mails. Most
 * queries answer through callbacks rather than return values.
 */
using System;
using System.Collections.Generic;
using Bean;

namespace Native {

	public interface ICommonsPlugin {
		void Init(Action callback);
		void AppStatusChanged(bool goingForeground);
		void CheckAppPreviouslyInstalled(string appName, Action<bool> callback);
		void CreateShortcut();
		void DeviceCountry(Action<string> callback);
		void Log(string message);
		void RegisterDevice(Action<string> callback);
		void RegisterPushReceiver(Action<string, List<string>> callback);
		void ScheduleNotification(long secondsFromNow, string title, string message, string icon);
		void CancelAllScheduledNotifications();
		void OpenMarket();
		bool SendReportEMail(UserData user, string toAddress, string subject, ReportCategory reportCategory);
		bool ShowEMailComposer(string toAddress, string subject, string body, bool isHTML);
	}
}
