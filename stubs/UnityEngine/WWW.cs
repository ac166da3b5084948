// Stands in for UnityEngine.WWW and WWWForm: real HTTP through .NET (a GET, or a form POST), finished in the
// background and polled with isDone. The server is UnityWebRequest.Redirect; without one each request fails at once.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using UnityEngine.Networking;

namespace UnityEngine
{
	public partial class WWWForm
	{
		private readonly StringBuilder m_Fields = new StringBuilder();

		public void AddField(string fieldName, string value)
		{
			if (m_Fields.Length > 0)
				m_Fields.Append('&');
			m_Fields.Append(WebUtility.UrlEncode(fieldName)).Append('=').Append(WebUtility.UrlEncode(value));
		}

		public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString()); }

		public byte[] data { get { return Encoding.UTF8.GetBytes(m_Fields.ToString()); } }
	}

	public partial class WWW : IDisposable
	{
		private static readonly HttpClient s_Client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };

		private readonly Task m_Request;
		private Texture2D m_Texture;

		public WWW(string url) : this(url, null) { }

		public WWW(string url, WWWForm form)
		{
			Uri target = UnityWebRequest.Redirected(url);
			if (target == null)
				error = "Cannot resolve destination host";
			else
				m_Request = Send(target, form == null ? null : form.data);
		}

		public bool isDone { get { return m_Request == null || m_Request.IsCompleted; } }
		public string error { get; private set; }
		public byte[] bytes { get; private set; } = new byte[0];
		public string text { get { return isDone ? Encoding.UTF8.GetString(bytes) : string.Empty; } }

		// The downloaded image; an 8x8 blank when the bytes are no image (Unity shows a placeholder there too).
		public Texture2D texture
		{
			get
			{
				if (!isDone)
					return new Texture2D(8, 8);
				if (m_Texture == null)
				{
					m_Texture = new Texture2D(8, 8);
					m_Texture.LoadImage(bytes);
				}
				return m_Texture;
			}
		}

		private async Task Send(Uri target, byte[] postData)
		{
			try
			{
				HttpRequestMessage request = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, target);
				if (postData != null)
				{
					request.Content = new ByteArrayContent(postData);
					request.Content.Headers.TryAddWithoutValidation("Content-Type", "application/x-www-form-urlencoded");
				}
				using (HttpResponseMessage response = await s_Client.SendAsync(request).ConfigureAwait(false))
				{
					byte[] body = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
					if (!response.IsSuccessStatusCode)
						error = (int)response.StatusCode + " " + response.ReasonPhrase;
					bytes = body;
				}
			}
			catch (Exception e)
			{
				error = e.Message;
			}
		}

		public void Dispose() { }
	}
}
