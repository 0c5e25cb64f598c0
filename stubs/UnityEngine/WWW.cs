// Stand-in of the Unity engine (not Unity's code): WWW over real HTTP.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using System.Web;

namespace UnityEngine
{
    public class WWW
    {
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(20) };
        readonly Task request;
        byte[] body = new byte[0];

        public string error { get; private set; }
        public Dictionary<string, string> responseHeaders { get; } = new Dictionary<string, string>();
        public string text => Encoding.UTF8.GetString(body);
        public bool isDone => request.IsCompleted;

        public WWW(string url) : this(url, null, null) { }

        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            var message = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, url);
            if (postData != null) message.Content = new ByteArrayContent(postData);
            foreach (var header in headers ?? new Dictionary<string, string>())
            {
                if (header.Key == "Content-Length") continue;
                if (!message.Headers.TryAddWithoutValidation(header.Key, header.Value))
                    message.Content?.Headers.TryAddWithoutValidation(header.Key, header.Value);
            }
            request = Send(message);
        }

        async Task Send(HttpRequestMessage message)
        {
            try
            {
                var response = await client.SendAsync(message);
                body = await response.Content.ReadAsByteArrayAsync();
                responseHeaders["STATUS"] = "HTTP/" + response.Version + " " + (int)response.StatusCode + " " + response.ReasonPhrase;
                error = response.IsSuccessStatusCode ? null : (int)response.StatusCode + " " + response.ReasonPhrase;
            }
            catch (Exception e)
            {
                error = e.Message;
            }
        }

        internal void Wait() => request.Wait();

        /// <summary>Sizes the texture from the PNG header it got.</summary>
        public void LoadImageIntoTexture(Texture2D texture)
        {
            // In this stub the call blocks until the download ends and only sets width and height
            // from the PNG header. Unity instead decodes the image into the texture's pixels.
            Wait();
            if (body.Length < 24 || body[1] != 'P' || body[2] != 'N' || body[3] != 'G') return;
            texture.width = (body[16] << 24) | (body[17] << 16) | (body[18] << 8) | body[19];
            texture.height = (body[20] << 24) | (body[21] << 16) | (body[22] << 8) | body[23];
        }

        public static string EscapeURL(string s) => EscapeURL(s, Encoding.UTF8);
        public static string EscapeURL(string s, Encoding e) => HttpUtility.UrlEncode(s, e);
    }
}
