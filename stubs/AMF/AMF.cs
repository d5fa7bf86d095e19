// A small working replacement of the AMF remoting client the game uses. It posts each request as
// JSON over HTTP to the URL registered for its service ({"target": ..., "data": [...]}) and hands
// the answer (objects as AMFObject, arrays as object[]) or the error back on the frame loop.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace AMF
{
    /// <summary>
    /// An AMF object: its keys and values. Taken as a plain collection (IEnumerable) it gives its
    /// values in the order of their keys, as a list the server sends keyed by index or id.
    /// </summary>
    public partial class AMFObject : Hashtable, IEnumerable
    {
        public override string ToString() => "AMF.AMFObject";

        IEnumerator IEnumerable.GetEnumerator() =>
            Keys.Cast<object>().OrderBy(k => k is string s && int.TryParse(s, out int n) ? n : 0).ThenBy(k => k.ToString(), StringComparer.Ordinal).Select(k => this[k]).GetEnumerator();

        /// <summary>Turns parsed JSON into AMF values: objects, object[] arrays, int, long, double, string, bool.</summary>
        public static object FromJson(JToken token)
        {
            switch (token.Type)
            {
                case JTokenType.Object:
                    var o = new AMFObject();
                    foreach (var p in (JObject)token) o[p.Key] = FromJson(p.Value);
                    return o;
                case JTokenType.Array:
                    return token.Select(FromJson).ToArray();
                case JTokenType.Integer:
                    var l = token.Value<long>();
                    return l >= int.MinValue && l <= int.MaxValue ? (object)(int)l : l;
                case JTokenType.Float:
                    return token.Value<double>();
                case JTokenType.Boolean:
                    return token.Value<bool>();
                case JTokenType.Null:
                case JTokenType.Undefined:
                    return null;
                default:
                    return token.ToString();
            }
        }
    }

    public delegate void EventHandlerAMFSuccess(object data, string transactionId);

    public delegate void EventHandlerServiceError(string error, string transactionId);

    public partial class AMFRequest
    {
        public AMFRequest(string target, object data, string id)
        {
            this.target = target;
            this.data = data;
            this.id = id;
        }

        public string target { get; }
        public object data { get; }
        public string id { get; }
        public EventHandlerAMFSuccess successCallback;
        public EventHandlerServiceError onError;

        /// <summary>Seconds before the request fails with "timeout".</summary>
        public int timeOut = 30;
    }
}

namespace Ucss
{
    using AMF;
    using UnityEngine;

    public static partial class UCSS
    {
        static readonly ConcurrentDictionary<string, string> urls = new ConcurrentDictionary<string, string>();
        static readonly ConcurrentDictionary<string, AMFRequest> transactions = new ConcurrentDictionary<string, AMFRequest>();
        static readonly HttpClient http = new HttpClient { Timeout = Timeout.InfiniteTimeSpan };
        static int next;
        static int inFlight;

        /// <summary>How many requests are on their way to the service, not yet answered.</summary>
        public static int InFlight => inFlight;

        /// <summary>Registers the URL that a service's requests are posted to.</summary>
        public static void InitService(string serviceName, string url) => urls[serviceName] = url;

        /// <summary>Sends the request; its answer or error comes back on the frame loop. Returns its transaction id.</summary>
        public static string DoRequest(string serviceName, AMFRequest request)
        {
            var id = serviceName + "#" + Interlocked.Increment(ref next);
            transactions[id] = request;
            urls.TryGetValue(serviceName, out var url);
            var body = JsonConvert.SerializeObject(new { target = request.target, data = request.data });
            Interlocked.Increment(ref inFlight);
            _ = Send(url, body, request, id);
            return id;
        }

        static async System.Threading.Tasks.Task Send(string url, string body, AMFRequest request, string id)
        {
            object answer = null;
            string error = null;
            try
            {
                if (url == null) throw new InvalidOperationException("no URL for this service");
                using var cts = new CancellationTokenSource(TimeSpan.FromSeconds(request.timeOut));
                var response = await http.PostAsync(url, new StringContent(body, Encoding.UTF8, "application/json"), cts.Token);
                var text = await response.Content.ReadAsStringAsync(cts.Token);
                if (!response.IsSuccessStatusCode) error = "HTTP " + (int)response.StatusCode;
                else answer = AMFObject.FromJson(JToken.Parse(text));
            }
            catch (OperationCanceledException)
            {
                error = "timeout";
            }
            catch (Exception e)
            {
                error = e.Message;
            }
            Interlocked.Decrement(ref inFlight);
            Engine.Post(() =>
            {
                // A transaction removed meanwhile gets nothing.
                if (!transactions.TryRemove(id, out _)) return;
                if (error != null) request.onError?.Invoke(error, id);
                else request.successCallback?.Invoke(answer, id);
            });
        }

        /// <summary>Forgets a transaction; its answer, if one comes, is dropped.</summary>
        public static void RemoveTransaction(string serviceName, string transactionId)
        {
            transactions.TryRemove(transactionId, out _);
        }
    }
}
