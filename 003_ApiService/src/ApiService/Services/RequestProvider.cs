/*
 * Wraps HttpClient to send JSON or plain-text POST, GET and DELETE requests and turn the response
 * body into a typed result or a raw string. Each call builds a new client through
 * CreateHttpClient, which applies the configured timeout, a JSON Accept header and an optional
 * bearer token, and uses the injected handler source when one is given. Every public method
 * follows the same path: restart the shared stopwatch, send, read the body as text, optionally log
 * it with the elapsed time through REQ_PROV, then turn a non-success status into SessionException
 * or ApiException when toApiException is set. Any other exception is rethrown as an ApiException
 * with status RequestTimeout.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

using ApiService.Utility;

using Newtonsoft.Json;

using MITEVEX.Utility.Core;

using static MITEVEX.Utility.Core.Utility;

namespace ApiService.Services
{
    public sealed class RequestProvider : IRequestProvider
    {
        private TimeSpan _timeout;
        /// <summary>
        /// Shared by all calls: each public method restarts it before sending and REQ_PROV reads
        /// its elapsed time, so the logged milliseconds cover the request plus reading the body.
        /// </summary>
        private System.Diagnostics.Stopwatch _Start = new System.Diagnostics.Stopwatch();
        /// <summary>
        /// Optional source of the message handler; when it is null, CreateHttpClient builds a
        /// default HttpClient.
        /// </summary>
        INativeHttpMessageHandler _h;

        public RequestProvider(INativeHttpMessageHandler h, TimeSpan? timeout = null)
        {
            _h = h;
            // A null timeout means 100 seconds, e.g. new RequestProvider(h) gives every client a
            // 100 s timeout.
            _timeout = timeout ?? TimeSpan.FromSeconds(100);
        }

        /// <summary>
        /// Sends data and deserializes the response into the payload's own type TResult; a string
        /// payload is sent as text/plain and, on success, returned unchanged instead of parsing the
        /// reply.
        /// </summary>
        public async Task<TResult> PostAsync<TResult>(string uri, TResult data, string token = "", bool toApiException = true, bool log = false)
        {
            try
            {   //Start stopwatch _Start
                _Start.Restart();

                string responseText = "";
                using var httpClient = CreateHttpClient(token);
                // Strings are sent as they are; any other value goes through SerializeObject, so a
                // null non-string payload still reaches the serializer because the string pattern
                // does not match null.
                var content = new StringContent(data switch
                {
                    string i => i,
                    _ => SerializeObject(data, false, false)
                });

                if (data is string)
                {
                    content.Headers.ContentType = new MediaTypeHeaderValue("text/plain");
                }
                else
                {
                    content.Headers.ContentType = new MediaTypeHeaderValue("application/json");
                }

                var response = await httpClient.PostAsync(uri, content);

                // The body is read before the status check so it can be logged and carried in the
                // thrown exception.
                responseText = await response.Content.ReadAsStringAsync();

                if (log)
                {
                    REQ_PROV(responseText, data);
                }

                // When toApiException is false, a failed status falls through and its body is
                // handled like a success.
                if (!response.IsSuccessStatusCode && toApiException)
                {
                    // The status and body decide whether the failure counts as a session error;
                    // otherwise a plain ApiException with the same status and body is thrown.
                    if (SessionException.ToThrowSessionException(response.StatusCode, responseText))
                    {
                        throw new SessionException(response.StatusCode, responseText);
                    }
                    else
                    {
                        throw new ApiException(response.StatusCode, responseText);
                    }
                }
                // For a string payload the response body is used only for logging and errors; the
                // caller gets back the text it sent.
                if (data is string)
                {
                    return data;
                }

                return MITEVEX.Utility.Core.Utility.DeserializeObject<TResult>(responseText);
            }
            catch (SessionException)
            {
                // Exceptions already classified above pass through untouched so the general
                // handler below does not wrap them again.
                throw;
            }
            catch (ApiException)
            {
                throw;
            }
            catch (Exception ex)
            {
                // Everything else, such as a network error, a client timeout or a deserialization
                // failure, becomes an ApiException with status RequestTimeout and the original
                // message.
                throw new ApiException(HttpStatusCode.RequestTimeout, ex.Message);
            }
        }

        /// <summary>
        /// Same flow as the single-type overload, but the payload type TIngress can differ from the
        /// result type and the response is always deserialized, even for a string payload.
        /// </summary>
        public async Task<TResult> PostAsync<TResult, TIngress>(string uri, TIngress data, string token = "", bool toApiException = true, bool log = false)
        {
            try
            {
                //Start stopwatch
                _Start.Restart();

                string responseText = "";
                using var httpClient = CreateHttpClient(token);
                var content = new StringContent(data switch
                {
                    string i => i,
                    _ => SerializeObject(data, false, false)
                });

                if (data is string)
                {
                    content.Headers.ContentType = new MediaTypeHeaderValue("text/plain");
                }
                else
                {
                    content.Headers.ContentType = new MediaTypeHeaderValue("application/json");
                }

                var response = await httpClient.PostAsync(uri, content);

                responseText = await response.Content.ReadAsStringAsync();

                if (log)
                {
                    REQ_PROV(responseText, data);
                }

                if (!response.IsSuccessStatusCode && toApiException)
                {
                    if (SessionException.ToThrowSessionException(response.StatusCode, responseText))
                    {
                        throw new SessionException(response.StatusCode, responseText);
                    }
                    else
                    {
                        throw new ApiException(response.StatusCode, responseText);
                    }
                }

                return MITEVEX.Utility.Core.Utility.DeserializeObject<TResult>(responseText);
            }
            catch (SessionException)
            {
                throw;
            }
            catch (ApiException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new ApiException(HttpStatusCode.RequestTimeout, ex.Message);
            }
        }

        /// <summary>
        /// Returns the raw response text without deserializing; the caller picks the Content-Type
        /// through mediaType, which is applied whether the payload is a string or serialized JSON.
        /// </summary>
        public async Task<string> PostAsyncToString<TIngress>(string uri, TIngress data, string token = "", string mediaType = "application/json", bool toApiException = true, bool log = false, bool awslog = false)
        {
            try
            {
                //Start stopwatch
                _Start.Restart();

                string responseText = "";
                using var httpClient = CreateHttpClient(token);
                var content = new StringContent(data switch
                {
                    string i => i,
                    _ => SerializeObject(data, false, false)
                });

                content.Headers.ContentType = new MediaTypeHeaderValue(mediaType);

                var response = await httpClient.PostAsync(uri, content);

                responseText = await response.Content.ReadAsStringAsync();

                if (log)
                {
                    REQ_PROV(responseText, data);
                }

                if (!response.IsSuccessStatusCode && toApiException)
                {
                    // With awslog set, a failed status is written to the console and thrown as a
                    // plain Exception, skipping the session and API classification.
                    if (awslog)
                    {
                        Console.WriteLine($"FUNC_E|URL:{uri} Error:{response?.StatusCode}");
                        throw new Exception($"AWS-to-DO response.StatusCode={response?.StatusCode}");
                    }
                    
                    if (SessionException.ToThrowSessionException(response.StatusCode, responseText))
                    {
                        throw new SessionException(response.StatusCode, responseText);
                    }
                    else
                    {
                        throw new ApiException(response.StatusCode, responseText);
                    }
                }

                return responseText;
            }
            catch (SessionException)
            {
                throw;
            }
            catch (ApiException)
            {
                throw;
            }
            catch (Exception ex)
            {
                // That plain Exception, and any other failure, is rethrown as is when awslog is
                // set; only without awslog is it converted to ApiException.
                if (awslog)
                {
                    throw;
                }
                throw new ApiException(HttpStatusCode.RequestTimeout, ex.Message);
            }
        }

        /// <summary>
        /// GET with no body; the URI takes the place of the payload in the log line.
        /// </summary>
        public async Task<TResult> GetAsync<TResult>(string uri, string token = "", bool toApiException = true, bool log = false)
        {
            try
            {   //Start stopwatch
                _Start.Restart();

                string responseText = "";
                using var httpClient = CreateHttpClient(token);
                var response = await httpClient.GetAsync(uri);
                responseText = await response.Content.ReadAsStringAsync();

                if (log)
                {
                    REQ_PROV(responseText, uri);
                }

                if (!response.IsSuccessStatusCode && toApiException)
                {
                    if (SessionException.ToThrowSessionException(response.StatusCode, responseText))
                    {
                        throw new SessionException(response.StatusCode, responseText);
                    }
                    else
                    {
                        throw new ApiException(response.StatusCode, responseText);
                    }
                }

                return MITEVEX.Utility.Core.Utility.DeserializeObject<TResult>(responseText);
            }
            catch (SessionException)
            {
                throw;
            }
            catch (ApiException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new ApiException(HttpStatusCode.RequestTimeout, ex.Message);
            }
        }

        /// <summary>
        /// Mirrors GetAsync with an HTTP DELETE; the response body is still deserialized into
        /// TResult.
        /// </summary>
        public async Task<TResult> DeleteAsync<TResult>(string uri, string token = "", bool toApiException = true, bool log = false)
        {
            try
            {   //Start stopwatch
                _Start.Restart();
                string responseText = "";
                using var httpClient = CreateHttpClient(token);
                var response = await httpClient.DeleteAsync(uri);
                responseText = await response.Content.ReadAsStringAsync();

                if (log)
                {
                    REQ_PROV(responseText, uri);
                }

                if (!response.IsSuccessStatusCode && toApiException)
                {
                    if (SessionException.ToThrowSessionException(response.StatusCode, responseText))
                    {
                        throw new SessionException(response.StatusCode, responseText);
                    }
                    else
                    {
                        throw new ApiException(response.StatusCode, responseText);
                    }
                }

                return MITEVEX.Utility.Core.Utility.DeserializeObject<TResult>(responseText);
            }
            catch (SessionException)
            {
                throw;
            }
            catch (ApiException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new ApiException(HttpStatusCode.RequestTimeout, ex.Message);
            }
        }

        /// <summary>
        /// Builds a new client per call, which each public method disposes through its using
        /// declaration.
        /// </summary>
        private HttpClient CreateHttpClient(string token = "")
        {
            HttpClient httpClient;

            if (_h is not null)
            {
                httpClient = new HttpClient(_h?.GetClientHandler());
            }
            else
            {
                httpClient = new HttpClient();
            }

            httpClient.Timeout = _timeout;
            // Every request asks for JSON responses, whatever content type it sends.
            httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));

            // A null or empty token leaves the Authorization header unset; otherwise it is sent as
            // Bearer followed by the token.
            if (!string.IsNullOrEmpty(token))
            {
                httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token);
            }

            return httpClient;
        }

        /// <summary>
        /// Writes a debug line through Logger.D tagged REQ_PROV in the form
        /// caller&lt;data&gt;[elapsed ms]: message; CallerMemberName fills caller with the calling
        /// method's name, e.g. GetAsync&lt;items/1&gt;[120ms]: {...}.
        /// </summary>
        private void REQ_PROV(string message, object data, [CallerMemberName] string caller = "REQ_PROV")
        {
            Logger.D($"{caller}<{data?.ToString()}>[{(int?)_Start?.ElapsedMilliseconds}ms]: {message}", "REQ_PROV");
        }
    }
}
