// Stand-in for the WebMediator Android web-view plug-in: keeps the page, margins and visibility; the page's messages are queued for PollMessage.
using System.Collections.Generic;

public static class WebMediator
{
	public class WebMediatorMessage
	{
		public string path;
		public Dictionary<string, string> args = new Dictionary<string, string>();
	}

	private static readonly Queue<WebMediatorMessage> _messages = new Queue<WebMediatorMessage>();

	public static string Url { get; private set; }
	public static int LeftMargin { get; private set; }
	public static int TopMargin { get; private set; }
	public static int RightMargin { get; private set; }
	public static int BottomMargin { get; private set; }
	private static bool _visible;

	public static void Install(string javaClass) { }
	public static void LoadUrl(string url) { Url = url; }
	public static void SetMargin(int left, int top, int right, int bottom)
	{
		LeftMargin = left; TopMargin = top; RightMargin = right; BottomMargin = bottom;
	}
	public static void Show() { _visible = true; }
	public static void Hide() { _visible = false; }
	public static bool IsVisible() { return _visible; }

	/// <summary>The next message the page sent, or null when there is none.</summary>
	public static WebMediatorMessage PollMessage()
	{
		return _messages.Count > 0 ? _messages.Dequeue() : null;
	}

	/// <summary>What the page does when it calls back into the game (e.g. "closeBrowser" when the user closes it).</summary>
	public static void PostMessage(string path)
	{
		_messages.Enqueue(new WebMediatorMessage { path = path });
	}
}
