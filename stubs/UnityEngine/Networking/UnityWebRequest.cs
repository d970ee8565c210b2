// Stand-in for the engine's web requests (UnityWebRequest, its download handlers, WWW and WWWForm).
// There is no network here: a request for a file:// address or a plain path reads that file when it
// is sent; any other address ends at once with a network error.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine.Networking
{
	public class DownloadHandler
	{
		internal byte[] received;

		public byte[] data
		{
			get { return received; }
		}

		public string text
		{
			get { return received == null ? null : Encoding.UTF8.GetString(received); }
		}
	}

	public sealed class DownloadHandlerBuffer : DownloadHandler
	{
	}

	public sealed class DownloadHandlerTexture : DownloadHandler
	{
		// A PNG gives a texture of its size; other bytes give none.
		public Texture2D texture
		{
			get
			{
				byte[] b = received;
				if (b == null || b.Length < 24 || b[1] != 'P' || b[2] != 'N' || b[3] != 'G')
				{
					return null;
				}
				int width = (b[16] << 24) | (b[17] << 16) | (b[18] << 8) | b[19];
				int height = (b[20] << 24) | (b[21] << 16) | (b[22] << 8) | b[23];
				return new Texture2D(width, height);
			}
		}
	}

	public sealed class DownloadHandlerAssetBundle : DownloadHandler
	{
		public AssetBundle assetBundle
		{
			get { return AssetBundle.LoadFromMemory(received); }
		}
	}

	public class UnityWebRequestAsyncOperation : AsyncOperation
	{
		public UnityWebRequest webRequest { get; internal set; }
	}

	public class UnityWebRequest : IDisposable
	{
		readonly Dictionary<string, string> requestHeaders = new Dictionary<string, string>();
		UnityWebRequestAsyncOperation operation;

		public string url;
		public string method;
		public bool chunkedTransfer = true;
		public DownloadHandler downloadHandler = new DownloadHandlerBuffer();
		internal byte[] uploadData;

		public bool isDone { get; private set; }
		public bool isNetworkError { get; private set; }
		public bool isHttpError { get; private set; }
		public string error { get; private set; }
		public long responseCode { get; private set; }

		public UnityWebRequest(string url, string method)
		{
			this.url = url;
			this.method = method;
		}

		public static UnityWebRequest Get(string uri)
		{
			return new UnityWebRequest(uri, "GET");
		}

		public static UnityWebRequest Post(string uri, WWWForm formData)
		{
			return new UnityWebRequest(uri, "POST") { uploadData = formData.data };
		}

		public static UnityWebRequest Post(string uri, Dictionary<string, string> formFields)
		{
			WWWForm form = new WWWForm();
			foreach (KeyValuePair<string, string> field in formFields)
			{
				form.AddField(field.Key, field.Value);
			}
			return Post(uri, form);
		}

		// True until the request is sent.
		public bool isModifiable
		{
			get { return operation == null; }
		}

		public ulong downloadedBytes
		{
			get { return downloadHandler == null || downloadHandler.data == null ? 0UL : (ulong)downloadHandler.data.Length; }
		}

		public void SetRequestHeader(string name, string value)
		{
			if (!isModifiable)
			{
				throw new InvalidOperationException("UnityWebRequest has already been sent; its request headers cannot be altered");
			}
			requestHeaders[name] = value;
		}

		public Dictionary<string, string> GetResponseHeaders()
		{
			return isDone && !isNetworkError ? new Dictionary<string, string> { { "Content-Length", downloadedBytes.ToString() } } : null;
		}

		/// <summary>
		/// Finishes before it returns here, whereas in Unity the request completes on a later
		/// frame. Method, headers and upload data play no part, so a POST reads the file just as a
		/// GET does.
		/// </summary>
		public UnityWebRequestAsyncOperation SendWebRequest()
		{
			if (operation != null)
			{
				throw new InvalidOperationException("UnityWebRequest has already been sent");
			}
			operation = new UnityWebRequestAsyncOperation { webRequest = this };
			string path = LocalPath(url);
			if (path == null)
			{
				Fail("Cannot resolve destination host");
			}
			else if (!File.Exists(path))
			{
				Fail("Cannot open file " + path);
			}
			else
			{
				if (downloadHandler != null)
				{
					downloadHandler.received = File.ReadAllBytes(path);
				}
				responseCode = 200;
				Finish();
			}
			return operation;
		}

		public UnityWebRequestAsyncOperation Send()
		{
			return SendWebRequest();
		}

		// The file that an address names, or null for an address on the network.
		internal static string LocalPath(string address)
		{
			if (string.IsNullOrEmpty(address))
			{
				return null;
			}
			if (address.StartsWith("file://"))
			{
				return Uri.UnescapeDataString(address.Substring("file://".Length));
			}
			return address.Contains("://") ? null : address;
		}

		void Fail(string message)
		{
			isNetworkError = true;
			error = message;
			Finish();
		}

		void Finish()
		{
			isDone = true;
			operation.Finish();
		}

		public void Abort()
		{
			if (!isDone)
			{
				if (operation == null)
				{
					operation = new UnityWebRequestAsyncOperation { webRequest = this };
				}
				Fail("Request aborted");
			}
		}

		public void Dispose()
		{
			downloadHandler = null;
		}
	}

	public static class UnityWebRequestAssetBundle
	{
		public static UnityWebRequest GetAssetBundle(string uri, Hash128 hash, uint crc)
		{
			return new UnityWebRequest(uri, "GET") { downloadHandler = new DownloadHandlerAssetBundle() };
		}

		public static UnityWebRequest GetAssetBundle(string uri, uint version, uint crc)
		{
			return new UnityWebRequest(uri, "GET") { downloadHandler = new DownloadHandlerAssetBundle() };
		}
	}
}

namespace UnityEngine
{
	// Form fields for a POST, sent url-encoded.
	public class WWWForm
	{
		readonly List<string> fields = new List<string>();

		public void AddField(string fieldName, string value)
		{
			fields.Add(Uri.EscapeDataString(fieldName) + "=" + Uri.EscapeDataString(value ?? ""));
		}

		/// <summary>
		/// The bytes go as a base64 text field among the url-encoded ones. Unity instead switches
		/// the form to multipart data carrying the raw bytes.
		/// </summary>
		public void AddBinaryData(string fieldName, byte[] contents, string fileName = null, string mimeType = null)
		{
			AddField(fieldName, Convert.ToBase64String(contents ?? new byte[0]));
		}

		public byte[] data
		{
			get { return Encoding.UTF8.GetBytes(string.Join("&", fields)); }
		}
	}

	// The older request form: it is sent as soon as it is made.
	public class WWW
	{
		readonly Networking.UnityWebRequest request;

		public WWW(string url)
		{
			request = Networking.UnityWebRequest.Get(url);
			request.SendWebRequest();
		}

		public bool isDone
		{
			get { return request.isDone; }
		}

		public float progress
		{
			get { return request.isDone ? 1f : 0f; }
		}

		public float uploadProgress
		{
			get { return request.isDone ? 1f : 0f; }
		}

		public string text
		{
			get { return request.downloadHandler.text ?? ""; }
		}
	}
}
