// Stand-in for the Unity engine (Unity is not on this machine): WWW and WWWForm, real HTTP
// requests through HttpClient, and file:// reads from disk.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWWForm
    {
        readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
        readonly List<(string field, byte[] contents, string fileName)> files = new List<(string, byte[], string)>();

        public void AddField(string fieldName, string value) => fields.Add(new KeyValuePair<string, string>(fieldName, value));
        public void AddField(string fieldName, int i) => AddField(fieldName, i.ToString());
        public void AddBinaryData(string fieldName, byte[] contents, string fileName) => files.Add((fieldName, contents, fileName));

        // URL-encoded, or multipart once binary data is added.
        internal HttpContent Content()
        {
            if (files.Count == 0) return new FormUrlEncodedContent(fields);
            var multipart = new MultipartFormDataContent();
            foreach (var field in fields) multipart.Add(new StringContent(field.Value), field.Key);
            foreach (var file in files) multipart.Add(new ByteArrayContent(file.contents), file.field, file.fileName);
            return multipart;
        }
    }

    public class WWW : IDisposable
    {
        static readonly HttpClient client = new HttpClient();
        readonly Task<byte[]> load;
        Texture2D decoded;

        public WWW(string url) : this(url, null) { }

        public WWW(string url, WWWForm form) { load = Load(url, form); }

        static async Task<byte[]> Load(string url, WWWForm form)
        {
            if (url.StartsWith("file://")) return await File.ReadAllBytesAsync(url.Substring("file://".Length));
            using HttpResponseMessage reply = form == null ? await client.GetAsync(url) : await client.PostAsync(url, form.Content());
            reply.EnsureSuccessStatusCode();
            return await reply.Content.ReadAsByteArrayAsync();
        }

        public bool isDone => load.IsCompleted;
        public string error => load.IsFaulted ? load.Exception.InnerException.Message : "";
        public string text => load.IsCompletedSuccessfully ? Encoding.UTF8.GetString(load.Result) : "";

        // Decoded from the bytes; null when they are no image.
        public Texture2D texture
        {
            get
            {
                if (decoded == null && load.IsCompletedSuccessfully)
                {
                    var image = new Texture2D(2, 2);
                    if (image.LoadImage(load.Result)) decoded = image;
                }
                return decoded;
            }
        }

        /// <summary>
        /// Unity's Dispose aborts a download still running. Here the request goes on, and only the
        /// decoded texture is dropped.
        /// </summary>
        public void Dispose() => decoded = null;
    }
}
