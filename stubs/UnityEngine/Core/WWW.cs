// Stand-in for the Unity engine's WWW, WWWForm, AssetBundle and Caching (UnityEngine): real HTTP, polled by the game.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
	// A request started at construction (GET, or POST with a form) and polled through isDone and progress.
	public sealed class WWW : IDisposable
	{
		static readonly HttpClient s_Client = new HttpClient { Timeout = System.Threading.Timeout.InfiniteTimeSpan };
		readonly CancellationTokenSource m_Cancel = new CancellationTokenSource();
		readonly Task m_Task;
		volatile float m_Progress;
		byte[] m_Bytes = new byte[0];
		string m_Error;
		Texture2D m_Texture;
		AssetBundle m_AssetBundle;

		public WWW(string url) : this(url, (HttpContent)null) { }
		public WWW(string url, WWWForm form) : this(url, form.Content()) { }

		WWW(string url, HttpContent content)
		{
			this.url = url;
			m_Task = Run(content);
		}

		public string url { get; private set; }
		public bool isDone { get { return m_Task.IsCompleted; } }
		public float progress { get { return isDone ? 1f : m_Progress; } }
		// Null on success; "<code> <reason>" for an HTTP failure status; the failure's message otherwise.
		public string error { get { return isDone ? m_Error : null; } }
		public byte[] bytes { get { return isDone ? m_Bytes : new byte[0]; } }
		public string text
		{
			get
			{
				byte[] b = bytes;
				int skip = b.Length >= 3 && b[0] == 0xEF && b[1] == 0xBB && b[2] == 0xBF ? 3 : 0;
				return Encoding.UTF8.GetString(b, skip, b.Length - skip);
			}
		}
		public Texture2D texture
		{
			get
			{
				if (m_Texture == null)
				{
					m_Texture = new Texture2D(2, 2);
					m_Texture.LoadImage(bytes);
				}
				return m_Texture;
			}
		}
		// Null until done, and for bytes that are no bundle (see AssetBundle.FromBytes), as in Unity.
		public AssetBundle assetBundle { get { return isDone && m_Error == null ? m_AssetBundle ?? (m_AssetBundle = AssetBundle.FromBytes(url, bytes)) : null; } }

		async Task Run(HttpContent content)
		{
			try
			{
				var uri = new Uri(url);
				if (uri.IsFile) { m_Bytes = await File.ReadAllBytesAsync(uri.LocalPath, m_Cancel.Token); return; }
				using var request = new HttpRequestMessage(content == null ? HttpMethod.Get : HttpMethod.Post, uri) { Content = content };
				using var response = await s_Client.SendAsync(request, HttpCompletionOption.ResponseHeadersRead, m_Cancel.Token);
				long? length = response.Content.Headers.ContentLength;
				using var stream = await response.Content.ReadAsStreamAsync(m_Cancel.Token);
				var body = new MemoryStream();
				var buffer = new byte[16384];
				for (int n; (n = await stream.ReadAsync(buffer, 0, buffer.Length, m_Cancel.Token)) > 0;)
				{
					body.Write(buffer, 0, n);
					if (length > 0) m_Progress = Math.Min(0.99f, (float)body.Length / length.Value);
				}
				m_Bytes = body.ToArray();
				if (!response.IsSuccessStatusCode) m_Error = (int)response.StatusCode + " " + response.ReasonPhrase;
			}
			catch (OperationCanceledException) { m_Error = "Request aborted"; }
			catch (Exception e) { m_Error = e.Message; }
			finally { content?.Dispose(); }
		}

		public void Dispose()
		{
			if (!isDone) m_Cancel.Cancel();
		}
	}

	// Text fields go as application/x-www-form-urlencoded; with binary data the whole form is multipart/form-data.
	public sealed class WWWForm
	{
		readonly List<Field> m_Fields = new List<Field>();

		sealed class Field
		{
			public string name, value, fileName, mimeType;
			public byte[] data;
		}

		public void AddField(string fieldName, string value) { m_Fields.Add(new Field { name = fieldName, value = value ?? "" }); }
		public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString()); }
		public void AddBinaryData(string fieldName, byte[] contents, string fileName = null, string mimeType = null)
		{
			m_Fields.Add(new Field { name = fieldName, data = contents ?? new byte[0], fileName = fileName ?? "file.dat", mimeType = mimeType ?? "application/octet-stream" });
		}

		internal HttpContent Content()
		{
			if (!m_Fields.Exists(f => f.data != null))
				return new FormUrlEncodedContent(m_Fields.ConvertAll(f => new KeyValuePair<string, string>(f.name, f.value)));
			var multipart = new MultipartFormDataContent();
			foreach (Field f in m_Fields)
			{
				HttpContent part = f.data == null ? new StringContent(f.value, Encoding.UTF8) : new ByteArrayContent(f.data);
				var disposition = new ContentDispositionHeaderValue("form-data") { Name = "\"" + f.name + "\"" };
				if (f.data != null)
				{
					disposition.FileName = "\"" + f.fileName + "\"";
					part.Headers.ContentType = new MediaTypeHeaderValue(f.mimeType);
				}
				part.Headers.ContentDisposition = disposition;
				multipart.Add(part);
			}
			return multipart;
		}
	}

	// A plain holder of named assets, filled from a downloaded bundle file (FromBytes) or with Add.
	public sealed class AssetBundle : Object
	{
		readonly Dictionary<string, Object> m_Assets = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);

		// A bundle file here is a zip archive of asset files in the forms Resources reads (NAME.prefab, NAME.png,
		// NAME.txt, NAME.mat ...), each an asset named by its file name; other bytes give null.
		internal static AssetBundle FromBytes(string url, byte[] bytes)
		{
			string folder = Path.Combine(Path.GetTempPath(), "bundle-" + Guid.NewGuid().ToString("N"));
			try
			{
				System.IO.Compression.ZipFile.ExtractToDirectory(new MemoryStream(bytes), folder);
				var bundle = new AssetBundle { name = url };
				foreach (string file in Directory.GetFiles(folder))
				{
					Object asset = Resources.Read(file, Path.GetFileNameWithoutExtension(file));
					bundle.Add(asset.name, asset);
				}
				return bundle;
			}
			catch (InvalidDataException) { return null; }
			finally { if (Directory.Exists(folder)) Directory.Delete(folder, true); }
		}

		public Object mainAsset { get; set; }
		public void Add(string assetName, Object asset) { m_Assets[assetName] = asset; }
		public bool Contains(string name) { return m_Assets.ContainsKey(name); }
		public Object Load(string name) { return Load(name, typeof(Object)); }
		public Object Load(string name, Type type)
		{
			return m_Assets.TryGetValue(name, out Object o) && type.IsInstanceOfType(o) ? o : null;
		}
		public void Unload(bool unloadAllLoadedObjects)
		{
			if (unloadAllLoadedObjects) foreach (Object o in m_Assets.Values) if (o != null) o.destroyed = true;
			m_Assets.Clear();
			mainAsset = null;
		}
	}

	public sealed class Caching
	{
		// Asset bundles are not cached on disk here, so there is nothing to clean.
		public static bool CleanCache() { return true; }
	}
}
