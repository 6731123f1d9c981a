// Stand-in for Unity's WWW and WWWForm: real HTTP (GET, or POST of the form's fields), done when the
// constructor returns.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;

namespace UnityEngine
{
    public class WWWForm
    {
        internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();

        public void AddField(string fieldName, string value)
        {
            fields.Add(new KeyValuePair<string, string>(fieldName, value));
        }

        public void AddField(string fieldName, int i)
        {
            AddField(fieldName, i.ToString());
        }
    }

    public class WWW : CustomYieldInstruction
    {
        private static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };

        /// <summary>
        /// Null on success; the message on failure or an HTTP error.
        /// </summary>
        public string error { get; private set; }
        public string text { get; private set; } = "";

        public bool isDone
        {
            // Never false in this stub, so yielding a WWW resumes at once, whereas Unity's WWW
            // reports false until the download ends.
            get { return true; }
        }

        public override bool keepWaiting
        {
            get { return !isDone; }
        }

        public WWW(string url) : this(url, null)
        {
        }

        public WWW(string url, WWWForm form)
        {
            try
            {
                HttpRequestMessage request = new HttpRequestMessage(form == null ? HttpMethod.Get : HttpMethod.Post, url);
                if (form != null)
                    request.Content = new FormUrlEncodedContent(form.fields);
                using (HttpResponseMessage response = client.Send(request))
                {
                    text = new StreamReader(response.Content.ReadAsStream()).ReadToEnd();
                    if (!response.IsSuccessStatusCode)
                        error = (int)response.StatusCode + " " + response.ReasonPhrase;
                }
            }
            catch (Exception e)
            {
                error = e.Message;
            }
        }
    }
}
