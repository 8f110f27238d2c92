// Stand-in for the Google Analytics v4 plug-in for Unity (GoogleAnalyticsV4 and its hit builders): plain, it records each hit and logs it.
using System.Collections.Generic;
using UnityEngine;

/// <summary>The tracker. In the game it sits on a scene object; here getInstance always has one.</summary>
public class GoogleAnalyticsV4
{
	static GoogleAnalyticsV4 s_Instance;

	/// <summary>Not plug-in API: every hit sent, as its log line, oldest first.</summary>
	public static readonly List<string> SentHits = new List<string>();

	public static GoogleAnalyticsV4 getInstance()
	{
		if (s_Instance == null) s_Instance = new GoogleAnalyticsV4();
		return s_Instance;
	}

	static void Send(string hit)
	{
		SentHits.Add(hit);
		Debug.Log("Analytics " + hit);
	}

	public void StartSession() { Send("session start"); }

	public void LogEvent(EventHitBuilder b)
	{
		Send("event: category=" + b.category + ", action=" + b.action + ", label=" + b.label + ", value=" + b.value);
	}

	public void LogScreen(AppViewHitBuilder b)
	{
		Send("screen: " + b.screenName);
	}

	public void LogException(ExceptionHitBuilder b)
	{
		Send("exception: description=" + b.description + ", fatal=" + b.fatal);
	}

	public void LogTiming(TimingHitBuilder b)
	{
		Send("timing: category=" + b.category + ", interval=" + b.interval + ", name=" + b.name + ", label=" + b.label);
	}
}

public class EventHitBuilder
{
	internal string category = "", action = "", label = "";
	internal long value;

	public EventHitBuilder SetEventCategory(string v) { category = v; return this; }
	public EventHitBuilder SetEventAction(string v) { action = v; return this; }
	public EventHitBuilder SetEventLabel(string v) { label = v; return this; }
	public EventHitBuilder SetEventValue(long v) { value = v; return this; }
}

public class AppViewHitBuilder
{
	internal string screenName = "";

	public AppViewHitBuilder SetScreenName(string v) { screenName = v; return this; }
}

public class ExceptionHitBuilder
{
	internal string description = "";
	internal bool fatal;

	public ExceptionHitBuilder SetExceptionDescription(string v) { description = v; return this; }
	public ExceptionHitBuilder SetFatal(bool v) { fatal = v; return this; }
}

public class TimingHitBuilder
{
	internal string category = "", name = "", label = "";
	internal long interval;

	public TimingHitBuilder SetTimingCategory(string v) { category = v; return this; }
	public TimingHitBuilder SetTimingInterval(long v) { interval = v; return this; }
	public TimingHitBuilder SetTimingName(string v) { name = v; return this; }
	public TimingHitBuilder SetTimingLabel(string v) { label = v; return this; }
}
