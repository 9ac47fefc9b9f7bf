// Stand-in for the Unity engine: WWW (file:// and loopback http:// only), AsyncOperation and AssetBundle (a text list of resources).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;

namespace UnityEngine
{
	/// <summary>An operation that ends in a later frame (a scene load, an asset bundle request).</summary>
	public class AsyncOperation : YieldInstruction
	{
		public bool isDone { get; private set; }
		public float progress { get; private set; }
		internal void Finish() { progress = 1f; isDone = true; }
	}

	/// <summary>
	/// A download. file:// URLs read the file; http:// is allowed to 127.0.0.1 and localhost only (any other address
	/// fails with an error string). The request completes before the constructor returns.
	/// </summary>
	public class WWW : IDisposable
	{
		private static readonly HttpClient s_http = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
		private readonly byte[] _bytes = new byte[0];
		private AssetBundle _assetBundle;

		public WWW(string url)
		{
			this.url = url;
			try
			{
				Uri uri = new Uri(url);
				if (uri.IsFile) _bytes = File.ReadAllBytes(uri.LocalPath);
				else if ((uri.Scheme == "http" || uri.Scheme == "https") && (uri.Host == "127.0.0.1" || uri.Host == "localhost" || uri.Host == "[::1]"))
				{
					HttpResponseMessage response = s_http.GetAsync(uri).GetAwaiter().GetResult();
					if (!response.IsSuccessStatusCode) error = ((int)response.StatusCode) + " " + response.ReasonPhrase;
					else _bytes = response.Content.ReadAsByteArrayAsync().GetAwaiter().GetResult();
				}
				else error = "Couldn't resolve host name (only file:// and loopback http:// are reachable here)";
			}
			catch (Exception e) { error = e.Message; }
		}

		public string url { get; private set; }
		public bool isDone { get { return true; } }
		public float progress { get { return 1f; } }
		public string error { get; private set; }
		public byte[] bytes { get { return _bytes; } }
		public string text { get { return Encoding.UTF8.GetString(_bytes); } }
		public void Dispose() { }
	}

	public class AssetBundleCreateRequest : AsyncOperation
	{
		public AssetBundle assetBundle { get; internal set; }
	}

	/// <summary>
	/// A bundle of assets, in a plain format: a UTF-8 text with one asset a line, "name" or "name=ResourcePath"
	/// ("#" starts a comment), each resolved through Resources.Load (files or the prefab table). The first asset is
	/// the mainAsset.
	/// </summary>
	public class AssetBundle : Object
	{
		private readonly List<KeyValuePair<string, Func<Type, Object>>> _entries = new List<KeyValuePair<string, Func<Type, Object>>>();

		public Object mainAsset { get { return _entries.Count == 0 ? null : _entries[0].Value(typeof(Object)); } }

		public static AssetBundleCreateRequest CreateFromMemory(byte[] binary)
		{
			AssetBundleCreateRequest request = new AssetBundleCreateRequest { assetBundle = FromText(Encoding.UTF8.GetString(binary), null) };
			request.Finish();
			return request;
		}

		internal static AssetBundle FromText(string text, string name)
		{
			AssetBundle bundle = new AssetBundle { name = name ?? "" };
			foreach (string line in text.Split('\n').Select(l => l.Trim()).Where(l => l.Length > 0 && !l.StartsWith("#")))
			{
				int eq = line.IndexOf('=');
				string assetName = eq < 0 ? line : line.Substring(0, eq).Trim();
				string path = eq < 0 ? line : line.Substring(eq + 1).Trim();
				bundle._entries.Add(new KeyValuePair<string, Func<Type, Object>>(assetName, t => Resources.Load(path, t)));
			}
			return bundle;
		}

		public bool Contains(string name) { return _entries.Any(e => e.Key == name); }
		public Object Load(string name) { return Load(name, typeof(Object)); }
		public Object Load(string name, Type type)
		{
			if (_eDestroyed) return null;
			KeyValuePair<string, Func<Type, Object>> e = _entries.FirstOrDefault(x => x.Key == name);
			return e.Value == null ? null : e.Value(type);
		}
		public Object[] LoadAll() { return LoadAll(typeof(Object)); }
		public Object[] LoadAll(Type type) { return _entries.Select(e => e.Value(type)).Where(o => o != null).ToArray(); }
		public void Unload(bool unloadAllLoadedObjects) { _eDestroyed = true; }
	}
}
