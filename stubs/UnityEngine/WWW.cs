// Part of the stand-in of the Unity engine (UnityEngine.dll).
// Covers WWW and WWWForm: real HTTP through one HttpClient (GET, and POST of a form as
// application/x-www-form-urlencoded), run as a Task that the game polls with isDone or waits on in a coroutine.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
	public sealed class WWW : IDisposable
	{
		static readonly HttpClient client = new HttpClient();
		// the downloads not yet done or disposed (Host.Busy)
		internal static readonly List<WWW> downloads = new List<WWW>();

		readonly CancellationTokenSource cancel = new CancellationTokenSource();
		readonly Task task;
		byte[] m_bytes = new byte[0];
		string m_error;

		public WWW(string url) : this(url, null) { }

		public WWW(string url, WWWForm form)
		{
			HttpRequestMessage request;
			try
			{
				request = new HttpRequestMessage(form == null ? HttpMethod.Get : HttpMethod.Post, url);
				if (form != null) request.Content = new ByteArrayContent(form.Body);
				if (form != null) request.Content.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue("application/x-www-form-urlencoded");
			}
			catch (Exception e)
			{
				m_error = e.Message;
				task = Task.CompletedTask;
				return;
			}
			lock (downloads) downloads.Add(this);
			task = Task.Run(() => Fetch(request, cancel.Token));
		}

		async Task Fetch(HttpRequestMessage request, CancellationToken token)
		{
			try
			{
				using (HttpResponseMessage response = await client.SendAsync(request, token).ConfigureAwait(false))
				{
					byte[] body = await response.Content.ReadAsByteArrayAsync(token).ConfigureAwait(false);
					if (!response.IsSuccessStatusCode) m_error = (int)response.StatusCode + " " + response.ReasonPhrase;
					m_bytes = body;
				}
			}
			catch (Exception e)
			{
				m_error = e.Message;
			}
			finally
			{
				lock (downloads) downloads.Remove(this);
			}
		}

		internal static bool AnyDownloading
		{
			get { lock (downloads) return downloads.Count > 0; }
		}

		public bool isDone { get { return task.IsCompleted; } }

		public string error { get { return isDone ? m_error : null; } }

		public string text
		{
			get
			{
				if (!isDone) return "";
				byte[] b = m_bytes;
				int skip = b.Length >= 3 && b[0] == 0xEF && b[1] == 0xBB && b[2] == 0xBF ? 3 : 0;
				return Encoding.UTF8.GetString(b, skip, b.Length - skip);
			}
		}

		// a blank texture of the image's size (read from a PNG header); other data gives a small blank
		public Texture2D texture
		{
			get
			{
				byte[] b = isDone ? m_bytes : new byte[0];
				int width = 8, height = 8;
				if (b.Length >= 24 && b[0] == 0x89 && b[1] == 'P' && b[2] == 'N' && b[3] == 'G' && b[12] == 'I' && b[13] == 'H' && b[14] == 'D' && b[15] == 'R')
				{
					width = (b[16] << 24) | (b[17] << 16) | (b[18] << 8) | b[19];
					height = (b[20] << 24) | (b[21] << 16) | (b[22] << 8) | b[23];
				}
				// No image data is decoded here, so the texture stays blank. Unity fills the
				// texture's pixels from downloaded PNG or JPG data.
				return new Texture2D(width, height, TextureFormat.ARGB32, false);
			}
		}

		public void Dispose()
		{
			cancel.Cancel();
			lock (downloads) downloads.Remove(this);
		}

		public static string EscapeURL(string s) { return WebUtility.UrlEncode(s); }
	}

	public sealed class WWWForm
	{
		readonly StringBuilder body = new StringBuilder();

		public WWWForm() { }

		public void AddField(string fieldName, string value) { AddField(fieldName, value, Encoding.UTF8); }

		public void AddField(string fieldName, string value, Encoding e)
		{
			if (body.Length > 0) body.Append('&');
			body.Append(System.Web.HttpUtility.UrlEncode(fieldName, e)).Append('=').Append(System.Web.HttpUtility.UrlEncode(value ?? "", e));
		}

		public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString(System.Globalization.CultureInfo.InvariantCulture)); }

		internal byte[] Body { get { return Encoding.ASCII.GetBytes(body.ToString()); } }
	}
}
