/*
 * JSON helpers for data the native plug-ins send as text.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

public static class Extensions
{
	/// <summary>
	/// Numbers come back as long or double and strings as string.
	/// </summary>
	public static Dictionary<string, object> dictionaryFromJson(string json)
	{
		return JsonConvert.DeserializeObject<Dictionary<string, object>>(json);
	}
}
