/*
 * Calendar helpers for weeks, months and years. WeekOfYear numbers weeks that run Monday to
 * Sunday, and each week belongs to the year of its Thursday. It uses PreviousDayOfWeek to find
 * that week's Monday and FirstWeekOfYear to find where week 1 starts.
 */
namespace Nordaria.Core.Extensions;

public static class DateTimeExtension
{
	public static (int Week, int Year) WeekOfYear(this DateTime date)
	{
		// The week's Thursday decides its year. So the first days of January can get the previous
		// year and its last week number.
		DateTime monday = PreviousDayOfWeek(date, DayOfWeek.Monday);
		DateTime thursday = monday.AddDays(3);

		DateTime firstWeek = FirstWeekOfYear(thursday);

		// The Monday keeps the input's time of day, but firstWeek is midnight. The extra fraction
		// is under one day, so dividing by 7 still truncates to whole weeks.
		return (1 + (int)((monday - firstWeek).TotalDays / 7), thursday.Year);
	}

	public static DateTime FirstWeekOfYear(this DateTime date)
	{
		DateTime firstDay = FirstDayOfYear(date);
		// Week 1 is the week containing the first Thursday on or after January 1. Stepping back
		// three days gives its Monday, which may fall in December.
		DateTime thursday = NextDayOfWeek(firstDay, DayOfWeek.Thursday);
		return thursday.AddDays(-3);
	}

	public static DateTime PreviousDayOfWeek(this DateTime date, DayOfWeek dayOfWeek)
	{
		// Includes the start date itself, so it takes at most six steps.
		while (date.DayOfWeek != dayOfWeek)
		{
			date = date.AddDays(-1);
		}

		return date;
	}

	public static DateTime NextDayOfWeek(this DateTime date, DayOfWeek dayOfWeek)
	{
		while (date.DayOfWeek != dayOfWeek)
		{
			date = date.AddDays(1);
		}

		return date;
	}

	public static DateTime PreviousMonth(this DateTime date, int monthOfYear)
	{
		// If the month equals monthOfYear, this returns the current year's month. NextMonth
		// instead moves to the following year.
		if (date.Month < monthOfYear)
		{
			return new DateTime(date.Year - 1, monthOfYear, 1);
		}

		return new DateTime(date.Year, monthOfYear, 1);
	}

	public static DateTime NextMonth(this DateTime date, int monthOfYear)
	{
		if (date.Month < monthOfYear)
		{
			return new DateTime(date.Year, monthOfYear, 1);
		}

		return new DateTime(date.Year + 1, monthOfYear, 1);
	}

	public static DateTime FirstDayOfMonth(this DateTime date)
	{
		return new DateTime(date.Year, date.Month, 1);
	}

	public static DateTime LastDayOfMonth(this DateTime date)
	{
		DateTime result = new DateTime(date.Year, date.Month, 1);
		result = result.AddMonths(1);
		return result.AddDays(-1d);
	}

	public static DateTime FirstDayOfYear(this DateTime date)
	{
		return new DateTime(date.Year, 1, 1);
	}

	public static DateTime LastDayOfYear(this DateTime date)
	{
		return new DateTime(date.Year, 12, 31);
	}
}
