// Stand-in for the publisher's (ELVOFEN) analytics service: each event is written to stderr, one
// line with its id and parameters, instead of leaving the machine.
using System;
using System.Collections.Generic;
using System.Text;

/// <summary>
/// Logs analytics events.
/// </summary>
public class ELVOFENAnalytics
{
	private static ELVOFENAnalytics s_instance;

	public static ELVOFENAnalytics Instance
	{
		get
		{
			if (s_instance == null)
				s_instance = new ELVOFENAnalytics();
			return s_instance;
		}
	}

	/// <summary>
	/// Logs the event eventId with its parameters.
	/// </summary>
	public void LogEvent(string eventId, List<ELVOFENParams> parameters)
	{
		StringBuilder line = new StringBuilder("[analytics] ").Append(eventId);
		if (parameters != null)
		{
			foreach (ELVOFENParams parameter in parameters)
				line.Append(' ').Append(parameter.Key).Append('=').Append(parameter.Value);
		}
		Console.Error.WriteLine(line.ToString());
	}

	/// <summary>
	/// Logs the event eventId without parameters.
	/// </summary>
	public void LogSimpleEvent(string eventId)
	{
		LogEvent(eventId, null);
	}
}
