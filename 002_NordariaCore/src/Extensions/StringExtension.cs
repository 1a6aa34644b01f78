/*
 * Culture-fixed parsing helpers. Each converter tries to parse and returns a default instead of
 * throwing, so unreadable or missing text does not stop a read.
 */
using System.Globalization;
using Nordaria.Core.Common;

namespace Nordaria.Core.Extensions;

/// <summary>
/// Reads what the library writes: numbers and dates in <see cref="Constants.SwissGermanCulture"/>,
/// enums as their int value. Unreadable text gives the default.
/// </summary>
public static class StringExtension
{
	public static bool CaseInsensitiveMatch(this string value, string other)
	{
		// The static string.Equals accepts nulls, so two nulls match and a null never matches
		// text.
		return string.Equals(value, other, StringComparison.OrdinalIgnoreCase);
	}

	public static int ConvertToInt(this string value, int defaultValue)
	{
		// NumberStyles.Integer allows surrounding whitespace and a leading sign but no group
		// separators, so "1 000" gives the default.
		return int.TryParse(value, NumberStyles.Integer, Constants.SwissGermanCulture, out int result) ? result : defaultValue;
	}

	public static long ConvertToLong(this string value)
	{
		return long.TryParse(value, NumberStyles.Integer, Constants.SwissGermanCulture, out long result) ? result : 0;
	}

	public static double ConvertToDouble(this string value, double defaultValue)
	{
		return double.TryParse(value, NumberStyles.Float, Constants.SwissGermanCulture, out double result) ? result : defaultValue;
	}

	public static bool ConvertToBool(this string value, bool defaultValue)
	{
		// bool.TryParse ignores case and surrounding whitespace but accepts only true and false,
		// so "1" gives the default.
		return bool.TryParse(value, out bool result) ? result : defaultValue;
	}

	public static DateTime ConvertToDateTime(this string value)
	{
		return DateTime.TryParse(value, Constants.SwissGermanCulture, DateTimeStyles.None, out DateTime result) ? result : default;
	}

	public static DateTimeOffset ConvertToDateTimeOffset(this string value, DateTimeOffset defaultValue = default)
	{
		return value.ConvertToNullableDateTimeOffset() ?? defaultValue;
	}

	public static DateTimeOffset? ConvertToNullableDateTimeOffset(this string value)
	{
		return DateTimeOffset.TryParse(value, Constants.SwissGermanCulture, DateTimeStyles.None, out DateTimeOffset result) ? result : null;
	}

	public static T ConvertToEnum<T>(this string value) where T : struct, Enum
	{
		// Enum.TryParse also accepts member names, case-sensitively here, and any integer text,
		// even a value no member has.
		return Enum.TryParse(value, out T result) ? result : default;
	}
}
