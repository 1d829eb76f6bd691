// Stand-in for the Unity engine's WWW, WWWForm and AssetBundle: real HTTP requests through .NET; an asset bundle holds a view in the same JSON format as Resources.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    public partial class WWWForm
    {
        readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
        public Dictionary<string, string> headers { get { return new Dictionary<string, string> { { "Content-Type", "application/x-www-form-urlencoded" } }; } }
        public void AddField(string fieldName, string value) { fields.Add(new KeyValuePair<string, string>(fieldName, value ?? "")); }
        public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString()); }
        /// <summary>
        /// The bytes go as a base64 text field in the urlencoded body, and the three-argument
        /// overload drops the file name. Unity's WWWForm sends binary data in a multipart/form-data
        /// body that carries the file name.
        /// </summary>
        public void AddBinaryData(string fieldName, byte[] contents) { AddField(fieldName, Convert.ToBase64String(contents)); }
        public void AddBinaryData(string fieldName, byte[] contents, string fileName) { AddBinaryData(fieldName, contents); }
        public byte[] data
        {
            get
            {
                var sb = new StringBuilder();
                foreach (var f in fields)
                {
                    if (sb.Length > 0) sb.Append('&');
                    sb.Append(Escape(f.Key)).Append('=').Append(Escape(f.Value));
                }
                return Encoding.UTF8.GetBytes(sb.ToString());
            }
        }

        /// <summary>Percent-encodes a value of any length (Uri.EscapeDataString takes at most 32766 characters at a time).</summary>
        static string Escape(string s)
        {
            var sb = new StringBuilder();
            for (int i = 0; i < s.Length;)
            {
                int n = Math.Min(32000, s.Length - i);
                if (i + n < s.Length && char.IsHighSurrogate(s[i + n - 1])) n--;
                sb.Append(Uri.EscapeDataString(s.Substring(i, n)));
                i += n;
            }
            return sb.ToString();
        }
    }

    public partial class WWW : CustomYieldInstruction, IDisposable
    {
        volatile bool done;
        byte[] result = new byte[0];
        string err;
        Texture2D tex;
        public string url { get; private set; }

        public WWW(string url) : this(url, (byte[])null) { }
        public WWW(string url, WWWForm form) : this(url, form.data) { }
        public WWW(string url, byte[] postData)
        {
            this.url = url;
            Task.Run(() => Fetch(postData));
        }

        void Fetch(byte[] postData)
        {
            try
            {
                if (url.StartsWith("file://")) { result = File.ReadAllBytes(new Uri(url).LocalPath); return; }
                if (!url.Contains("://")) { result = File.ReadAllBytes(url); return; }
                var req = (HttpWebRequest)WebRequest.Create(url);
                req.Timeout = 30000;
                if (postData != null)
                {
                    req.Method = "POST";
                    req.ContentType = "application/x-www-form-urlencoded";
                    using (Stream s = req.GetRequestStream()) s.Write(postData, 0, postData.Length);
                }
                using (var resp = (HttpWebResponse)req.GetResponse())
                using (var ms = new MemoryStream())
                {
                    resp.GetResponseStream().CopyTo(ms);
                    result = ms.ToArray();
                }
            }
            catch (WebException e) when (e.Response is HttpWebResponse r)
            {
                err = (int)r.StatusCode + " " + r.StatusDescription;
            }
            catch (Exception e) { err = e.Message; }
            finally { done = true; }
        }

        public override bool keepWaiting { get { return !done; } }
        public bool isDone { get { return done; } }
        public string error { get { return done ? err : null; } }
        /// <summary>
        /// Jumps from 0 to 1 only when the fetch ends. Unity's WWW reports the fraction downloaded
        /// so far.
        /// </summary>
        public float progress { get { return done ? 1f : 0f; } }
        public float uploadProgress { get { return done ? 1f : 0f; } }
        public byte[] bytes { get { return done ? result : new byte[0]; } }
        public string text { get { return done ? Encoding.UTF8.GetString(result) : ""; } }
        public Texture2D texture
        {
            get
            {
                if (tex == null && done) { tex = new Texture2D(2, 2); tex.LoadImage(result); tex.name = url; }
                return tex;
            }
        }
        public AssetBundle assetBundle { get { return done ? AssetBundle.FromBytes(result) : null; } }
        /// <summary>
        /// Empty, so the background fetch runs on to its end. Unity's Dispose aborts an unfinished
        /// download.
        /// </summary>
        public void Dispose() { }
        public static string EscapeURL(string s) { return Uri.EscapeDataString(s); }
        public static string UnEscapeURL(string s) { return Uri.UnescapeDataString(s); }
    }

    public partial class AssetBundle : Object
    {
        JObject view;
        Object main;

        internal static AssetBundle FromBytes(byte[] bytes)
        {
            try { return new AssetBundle { view = JObject.Parse(Encoding.UTF8.GetString(bytes)) }; }
            catch (Exception) { return null; }
        }
        public static AssetBundleCreateRequest LoadFromMemoryAsync(byte[] binary) { return new AssetBundleCreateRequest { assetBundle = FromBytes(binary) }; }
        public static AssetBundle LoadFromMemory(byte[] binary) { return FromBytes(binary); }
        public static AssetBundle LoadFromFile(string path) { return File.Exists(path) ? FromBytes(File.ReadAllBytes(path)) : null; }

        public Object mainAsset { get { return main ?? (main = ViewLoader.Build(view)); } }
        /// <summary>
        /// The name is never read, so any name gives the one main asset cast to T. Unity looks the
        /// asset up by name and returns null when the bundle holds none by that name.
        /// </summary>
        public T LoadAsset<T>(string name) where T : Object { return mainAsset as T; }
        public Object LoadAsset(string name) { return mainAsset; }
        public AssetBundleRequest LoadAssetAsync<T>(string name) where T : Object { return new AssetBundleRequest { asset = mainAsset }; }
        public AssetBundleRequest LoadAssetAsync(string name) { return new AssetBundleRequest { asset = mainAsset }; }
        public Object[] LoadAllAssets() { return new[] { mainAsset }; }
        public string[] GetAllAssetNames() { return new[] { (string)view["name"] }; }
        public void Unload(bool unloadAllLoadedObjects) { if (unloadAllLoadedObjects && main != null) DestroyImmediate(main); }
    }

    public partial class AssetBundleCreateRequest : AsyncOperation
    {
        public AssetBundle assetBundle { get; internal set; }
    }

    public partial class AssetBundleRequest : AsyncOperation
    {
        public Object asset { get; internal set; }
        public Object[] allAssets { get { return new[] { asset }; } }
    }
}
