/*
 * Formats a byte count as a whole number of KB, MB, GB or TB, capped at largestUnit. A null size
 * gives an empty string.
 */
namespace Nordaria.Core.Extensions;

public static class LongExtension
{
	public static String ToFileSize(this Int64? size)
	{
		if (size.HasValue)
		{
			return ToFileSize(size.Value, "MB");
		}

		return String.Empty;
	}

	public static String ToFileSize(this Int64 size, String largestUnit = "MB")
	{
		Int32 unit = 0;
		Int64 divisor = 1024;
		String[] units = { "KB", "MB", "GB", "TB" };

		String result = String.Empty;

		while (unit < units.Length)
		{
			result = units[unit];

			// Examples: 1536 bytes gives "1 KB", and 5 GB with the default cap gives "5120 MB".
			// Sizes below 1 KB still show as 1 KB.
			if ((size < (divisor * 1024)) || (result == largestUnit))
			{
				return String.Format("{0} {1}", Math.Max(1, size / divisor), result);
			}
			unit++;
			divisor *= 1024;
		}

		// Reached only when largestUnit matches no unit. After the loop the divisor is 1024^5, so
		// this value equals size in TB.
		return String.Format("{0} {1}", (size * 1024) / divisor, result);
	}
}
