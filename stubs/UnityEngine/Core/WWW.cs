// Stand-in for Unity's UnityEngine.WWW (engine stand-in): real HTTP on a background task.
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using UnityEngine.StandIn;

namespace UnityEngine
{
	/// <summary>
	/// Sends real HTTP requests on a background task with a 30-second timeout; Dispose does not
	/// cancel them, whereas Unity's Dispose aborts the download.
	/// </summary>
	public class WWW : IDisposable
	{
		static readonly HttpClient sClient = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };

		readonly string mUrl;
		internal readonly Task mTask;
		byte[] mBytes = new byte[0];
		string mError;

		public WWW(string url) : this(url, (WWWForm)null) { }
		public WWW(string url, WWWForm form)
		{
			mUrl = url;
			HttpRequestMessage request;
			try
			{
				request = new HttpRequestMessage(form == null ? HttpMethod.Get : HttpMethod.Post, url);
				if (form != null) request.Content = MakeContent(form);
			}
			catch (Exception e)
			{
				mError = e.Message;
				mTask = Task.CompletedTask;
				return;
			}
			mTask = Task.Run(() => Send(request));
			Engine.AddRequest(this);
		}

		static HttpContent MakeContent(WWWForm form)
		{
			if (form.mFiles.Count == 0) return new FormUrlEncodedContent(form.mFields);
			MultipartFormDataContent multi = new MultipartFormDataContent();
			foreach (var kv in form.mFields) multi.Add(new StringContent(kv.Value, Encoding.UTF8), kv.Key);
			foreach (WWWForm.BinaryPart part in form.mFiles)
			{
				ByteArrayContent content = new ByteArrayContent(part.Contents);
				content.Headers.ContentType = MediaTypeHeaderValue.Parse(part.MimeType);
				multi.Add(content, part.FieldName, part.FileName);
			}
			return multi;
		}

		async Task Send(HttpRequestMessage request)
		{
			try
			{
				using (HttpResponseMessage response = await sClient.SendAsync(request).ConfigureAwait(false))
				{
					byte[] body = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
					if (response.IsSuccessStatusCode) mBytes = body;
					else mError = (int)response.StatusCode + " " + response.ReasonPhrase;
				}
			}
			catch (Exception e)
			{
				mError = e.InnerException != null ? e.InnerException.Message : e.Message;
			}
		}

		public string url { get { return mUrl; } }
		public bool isDone { get { return mTask.IsCompleted; } }
		/// <summary>
		/// Only 0 or 1, unlike Unity, which reports the fraction downloaded so far.
		/// </summary>
		public float progress { get { return isDone ? 1f : 0f; } }
		public string error { get { return isDone ? mError : null; } }
		public byte[] bytes { get { return isDone ? mBytes : new byte[0]; } }
		public string text { get { return isDone ? Encoding.UTF8.GetString(mBytes) : ""; } }

		public void Dispose() { }
	}
}
