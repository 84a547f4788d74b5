/*
 * Posts a multipart form to a backend endpoint with the authorization token and any extra headers.
 * It wraps the HTTP outcome in a CustomResponse and parses download info from the body only when
 * the status is a success.
 */
using GalreRo.UpdatingApp;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Net.Http;

namespace GalreRo.Export
{
    /// <summary>
    /// Sends files to the platform's backend.
    /// </summary>
    public class BackEndInteraction
    {
        private readonly string _authorizationToken;

        /// <summary>
        /// The caller fills this before Upload. Every entry is added to each request after the
        /// Authorization header.
        /// </summary>
        public Dictionary<string, string> Headers { get; } = new Dictionary<string, string>();

        public BackEndInteraction(string authorizationToken)
        {
            _authorizationToken = authorizationToken;
        }

        /// <summary>
        /// Posts the upload's parameters and files as a multipart form; the backend answers with the stored file's download info.
        /// </summary>
        public CustomResponse Upload(string endpoint, UploadInfo uploadInfo)
        {
            using (HttpClient client = new HttpClient())
            using (HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Post, endpoint))
            {
                request.Headers.TryAddWithoutValidation(Constants.Constants.AUTHORIZATION, _authorizationToken);
                foreach (var header in Headers)
                {
                    request.Headers.TryAddWithoutValidation(header.Key, header.Value);
                }
                // uploadInfo is converted to multipart form content through its cast to
                // MultipartFormDataContent.
                request.Content = (MultipartFormDataContent)uploadInfo;

                // .Result blocks the calling thread until the response arrives. Network failures
                // surface as an AggregateException thrown from here.
                HttpResponseMessage response = client.SendAsync(request).Result;
                string body = response.Content.ReadAsStringAsync().Result;
                // Message keeps the raw body for failures as well as successes, so callers can
                // show the backend's error text.
                CustomResponse result = new CustomResponse { IsSuccess = response.IsSuccessStatusCode, Message = body };
                if (result.IsSuccess)
                {
                    result.DownloadInfo = JsonConvert.DeserializeObject<DownloadInfo>(body);
                }
                return result;
            }
        }
    }
}
