// Stand-in for UnityEngine.WWW: fetches a file:// or http(s):// address (or posts a form) in the background; a coroutine can wait for it.
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
	public sealed class WWW
	{
		static readonly HttpClient client = new HttpClient();
		readonly Task<byte[]> fetch;

		public WWW(string url)
		{
			if (url.StartsWith("file://"))
			{
				string path = "/" + Uri.UnescapeDataString(url.Substring("file://".Length)).TrimStart('/');
				fetch = Task.Run(() => File.ReadAllBytes(path));
			}
			else
			{
				fetch = client.GetByteArrayAsync(url);
			}
		}

		public WWW(string url, WWWForm form)
		{
			fetch = Post(url, form.Content());
		}

		static async Task<byte[]> Post(string url, HttpContent content)
		{
			HttpResponseMessage response = await client.PostAsync(url, content);
			response.EnsureSuccessStatusCode();
			return await response.Content.ReadAsByteArrayAsync();
		}

		public bool isDone
		{
			get { return fetch.IsCompleted; }
		}

		/// <summary>
		/// Jumps from 0 to 1 here; Unity's rises as data arrives.
		/// </summary>
		public float progress
		{
			get { return fetch.IsCompleted ? 1f : 0f; }
		}

		public string error
		{
			get { return fetch.IsFaulted ? fetch.Exception.InnerException.Message : null; }
		}

		public string text
		{
			get { return fetch.IsCompletedSuccessfully ? Encoding.UTF8.GetString(fetch.Result).TrimStart('\uFEFF') : ""; }
		}

		public static string UnEscapeURL(string s)
		{
			return WebUtility.UrlDecode(s);
		}
	}
}
