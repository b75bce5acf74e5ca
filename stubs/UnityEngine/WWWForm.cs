// Stand-in for UnityEngine.WWWForm: form fields that WWW posts url-encoded.
using System.Collections.Generic;
using System.Net.Http;

namespace UnityEngine
{
	public sealed class WWWForm
	{
		readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();

		public void AddField(string fieldName, string value)
		{
			fields.Add(new KeyValuePair<string, string>(fieldName, value));
		}

		internal HttpContent Content()
		{
			return new FormUrlEncodedContent(fields);
		}
	}
}
