/*
 * Small HTTP helpers. They check a status code against allowed values and read a URI's query
 * string. They also rebuild a URI with one query parameter set to a single new value.
 */
using System.Collections.Specialized;
using System.Net;
using System.Text;
using System.Web;

namespace Nordaria.Core.Extensions;

public static class HttpExtension
{
	public static void Validate(this HttpStatusCode code, params HttpStatusCode[] validCodes)
	{
		// An empty list of allowed codes always throws.
		if (!validCodes.Contains(code))
		{
			throw new ApplicationException("Request failed");
		}
	}

	public static void Validate(this HttpStatusCode code, params int[] validCodes)
	{
		if (!validCodes.Contains((int)code))
		{
			throw new ApplicationException("Request failed");
		}
	}

	public static NameValueCollection GetQueryParameters(this Uri uri)
	{
		return HttpUtility.ParseQueryString(uri.Query);
	}

	public static String GetQueryParameter(this Uri uri, String key)
	{
		return uri.GetQueryParameters()[key];
	}

	public static Uri AddQueryParameter(this Uri uri, String name, String value)
	{
		NameValueCollection queryParameters = HttpUtility.ParseQueryString(uri.Query);
		// Removing before adding leaves exactly one value under the name and moves it to the end.
		// For example, "?a=1&b=2" plus a=3 becomes "b=2&a=3".
		queryParameters.Remove(name);
		queryParameters.Add(name, value);

		UriBuilder builder = new UriBuilder(uri);

		if (queryParameters.Count == 0)
		{
			builder.Query = String.Empty;
		}
		else
		{
			StringBuilder query = new StringBuilder();

			for (Int32 pos = 0; pos < queryParameters.Count; pos++)
			{
				String key = queryParameters.GetKey(pos);
				key = HttpUtility.UrlEncode(key);

				// A query part without '=' is parsed with a null key, so its values are written
				// bare.
				String prefix = null != key ? (key + "=") : String.Empty;

				String[] values = queryParameters.GetValues(pos);

				if (query.Length > 0)
				{
					query.Append('&');
				}

				// If a key has no values, only "key=" is written.
				if (null == values || 0 == values.Length)
				{
					query.Append(prefix);
				}
				else
				{
					if (1 == values.Length)
					{
						query.Append(prefix);
						query.Append(HttpUtility.UrlEncode(values[0]));
					}
					else
					{
						// Each value of a repeated key becomes its own key=value pair joined by
						// '&'.
						for (Int32 valuePos = 0; valuePos < values.Length; valuePos++)
						{
							if (0 < valuePos)
							{
								query.Append('&');
							}

							query.Append(prefix);
							query.Append(HttpUtility.UrlEncode(values[valuePos]));
						}
					}
				}
			}
			builder.Query = query.ToString();
		}

		return builder.Uri;
	}
}
