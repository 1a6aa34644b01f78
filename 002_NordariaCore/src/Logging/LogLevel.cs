/*
 * Log levels as fixed instances ordered by number: ALL, then TRACE, INFO, ERROR and OFF. They are
 * compared with >= and <= on that number. Both FromLevel and Parse map any unmatched number or
 * name to OFF.
 */
using Nordaria.Core.Extensions;

namespace Nordaria.Core.Logging;

public class LogLevel
{
	public static LogLevel FromLevel(int level)
	{
		if (level == ALL.m_Level)
		{
			return ALL;
		}

		if (level == TRACE.m_Level)
		{
			return TRACE;
		}

		if (level == INFO.m_Level)
		{
			return INFO;
		}

		if (level == ERROR.m_Level)
		{
			return ERROR;
		}

		// ALWAYS shares OFF's number, so FromLevel(int.MaxValue) returns OFF.
		return OFF;
	}

	public static LogLevel Parse(string level)
	{
		if (level.CaseInsensitiveMatch(ALL.m_Name))
		{
			return ALL;
		}

		if (level.CaseInsensitiveMatch(TRACE.m_Name))
		{
			return TRACE;
		}

		if (level.CaseInsensitiveMatch(INFO.m_Name))
		{
			return INFO;
		}

		if (level.CaseInsensitiveMatch(ERROR.m_Name))
		{
			return ERROR;
		}

		// The name "ALWAYS" is not matched here and therefore returns OFF.
		return OFF;
	}

	private int m_Level = int.MaxValue;
	private string m_Name = "OFF";

	private LogLevel(int level, string name)
	{
		m_Level = level;
		m_Name = name;
	}

	public static bool operator >=(LogLevel l1, LogLevel l2)
	{
		return l1.m_Level >= l2.m_Level;
	}

	public static bool operator <=(LogLevel l1, LogLevel l2)
	{
		return l1.m_Level <= l2.m_Level;
	}

	public override string ToString()
	{
		return m_Name;
	}

	public int ToNumber()
	{
		return m_Level;
	}

	public static readonly LogLevel ALL = new LogLevel(0, nameof(ALL));
	public static readonly LogLevel TRACE = new LogLevel(10, nameof(TRACE));
	public static readonly LogLevel INFO = new LogLevel(20, nameof(INFO));
	public static readonly LogLevel ERROR = new LogLevel(30, nameof(ERROR));
	public static readonly LogLevel OFF = new LogLevel(int.MaxValue, nameof(OFF));

	/// <summary>
	/// Its number equals OFF's, so the two compare as equal in both directions.
	/// </summary>
	public static readonly LogLevel ALWAYS = new LogLevel(int.MaxValue, nameof(ALWAYS));
	/// <summary>
	/// This is the same instance as TRACE, not a copy.
	/// </summary>
	public static readonly LogLevel DEFAULT = TRACE;
}
