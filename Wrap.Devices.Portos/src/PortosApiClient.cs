/*
 * Wraps one HttpClient for the Portos eKasa REST service and returns each answer as a value paired
 * with its HTTP status. Every call builds its request through Request and sends it through
 * SendAsync, which applies the per-attempt timeout, the shared cancel source and the retry policy
 * and updates IsConnected. The response then goes to ReadAsync, or for HEAD to a count header, and
 * any non-success status becomes an ApiException. After CancelAll, calls fail until Reset replaces
 * the cancel source.
 */
using System.Net;
using System.Net.Http.Headers;
using System.Net.Http.Json;
using System.Text;
using System.Text.Json;
using System.Text.Json.Serialization;
using Wrap.Devices.Portos.Models;

namespace Wrap.Devices.Portos
{
    /// <summary>
    /// HTTP client of the Portos eKasa service's REST API: JSON as the service speaks it (camelCase,
    /// enums by name), retries of calls that did not reach the service, and error answers as
    /// <see cref="ApiException"/>.
    /// </summary>
    public class PortosApiClient : IDisposable
    {
        /// <summary>The header in which the service answers a HEAD request with the number of items.</summary>
        public const string TotalCountHeader = "X-Total-Count";

        /// <summary>
        /// Web defaults give camelCase names and case-insensitive reading; nulls are left out of
        /// bodies, and a polymorphic "type" may appear anywhere in an object.
        /// </summary>
        internal static readonly JsonSerializerOptions JsonOptions = new(JsonSerializerDefaults.Web)
        {
            DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull,
            AllowOutOfOrderMetadataProperties = true,
        };

        /// <summary>
        /// Its own Timeout is infinite, so only the per-attempt token built in SendAsync limits a
        /// call.
        /// </summary>
        private readonly HttpClient http;
        private readonly int timeoutMs;
        /// <summary>
        /// Once cancelled, a source stays cancelled, so Reset replaces it rather than reusing it.
        /// </summary>
        private CancellationTokenSource cancelAll = new();

        public PortosApiClient(ConfigPortos config, RetryPolicy? retryPolicy = null)
        {
            http = new HttpClient { BaseAddress = new Uri(config.ServiceUrl), Timeout = Timeout.InfiniteTimeSpan };
            timeoutMs = config.TimeoutMs;
            RetryPolicy = retryPolicy ?? RetryPolicy.None;
        }

        public RetryPolicy RetryPolicy { get; set; }

        /// <summary>Whether the last call reached the service.</summary>
        public bool IsConnected { get; private set; }

        public DateTime? LastSuccessfulConnection { get; private set; }

        public async Task<PortosData<T>> GetAsync<T>(string path, Dictionary<string, string>? query = null, Dictionary<string, string>? headers = null, int? timeoutMs = null, CancellationToken cancellationToken = default)
        {
            // The request is built in a lambda so each retry gets a fresh message, since
            // HttpClient will not send one instance twice.
            using var response = await SendAsync(() => Request(HttpMethod.Get, path, query, headers), timeoutMs, cancellationToken).ConfigureAwait(false);
            return await ReadAsync<T>(response, cancellationToken).ConfigureAwait(false);
        }

        public async Task<PortosData<T>> PostAsync<T>(string path, object? body = null, CancellationToken cancellationToken = default)
        {
            using var response = await SendAsync(() =>
            {
                var request = Request(HttpMethod.Post, path, null, null);
                if (body != null)
                    request.Content = JsonContent.Create(body, body.GetType(), options: JsonOptions);
                return request;
            }, null, cancellationToken).ConfigureAwait(false);
            return await ReadAsync<T>(response, cancellationToken).ConfigureAwait(false);
        }

        /// <summary>A HEAD request, answered with the number of items in <see cref="TotalCountHeader"/>.</summary>
        public async Task<PortosData<int>> HeadAsync(string path, Dictionary<string, string>? query = null, CancellationToken cancellationToken = default)
        {
            using var response = await SendAsync(() => Request(HttpMethod.Head, path, query, null), null, cancellationToken).ConfigureAwait(false);
            await ThrowIfErrorAsync(response, cancellationToken).ConfigureAwait(false);
            // A missing header gives 0, while a value that is not an integer makes int.Parse
            // throw.
            var count = response.Headers.TryGetValues(TotalCountHeader, out var values) ? int.Parse(values.First()) : 0;
            return new PortosData<int>(count, (int)response.StatusCode);
        }

        /// <summary>Whether the service answers: it reports its product information.</summary>
        public async Task<bool> CheckHealthAsync(CancellationToken cancellationToken = default)
        {
            try
            {
                // An error answer arrives as ApiException and also counts as unhealthy; other
                // exception types still propagate.
                await GetAsync<EKasaProductInfoDTO>("/api/v1/product/info", cancellationToken: cancellationToken).ConfigureAwait(false);
                return true;
            }
            catch (Exception ex) when (ex is HttpRequestException or ApiException or TaskCanceledException)
            {
                return false;
            }
        }

        /// <summary>Makes the client usable again after <see cref="CancelAll"/>.</summary>
        public void Reset()
        {
            // Only a cancelled source is swapped, so calls in flight on a usable client keep
            // running.
            if (cancelAll.IsCancellationRequested)
            {
                cancelAll.Dispose();
                cancelAll = new CancellationTokenSource();
            }
        }

        /// <summary>Cancels every call in flight.</summary>
        public void CancelAll() => cancelAll.Cancel();

        public void Dispose()
        {
            cancelAll.Cancel();
            http.Dispose();
        }

        private static HttpRequestMessage Request(HttpMethod method, string path, Dictionary<string, string>? query, Dictionary<string, string>? headers)
        {
            if (query != null && query.Count > 0)
            {
                // Path "/x?a=1" with query {b: "c d"} becomes "/x?a=1&b=c%20d"; a null value is
                // sent as empty.
                var separator = path.Contains('?') ? "&" : "?";
                path += separator + string.Join("&", query.Select(p => $"{Uri.EscapeDataString(p.Key)}={Uri.EscapeDataString(p.Value ?? string.Empty)}"));
            }
            var request = new HttpRequestMessage(method, path);
            request.Headers.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
            foreach (var header in headers ?? new Dictionary<string, string>())
            {
                // Clearing first lets a caller's Accept header replace the JSON default rather
                // than join it.
                if (header.Key == "Accept")
                    request.Headers.Accept.Clear();
                request.Headers.TryAddWithoutValidation(header.Key, header.Value);
            }
            return request;
        }

        /// <summary>Sends the request, trying again by the retry policy while the service can't be reached.</summary>
        private async Task<HttpResponseMessage> SendAsync(Func<HttpRequestMessage> createRequest, int? callTimeoutMs, CancellationToken cancellationToken)
        {
            var policy = RetryPolicy;
            var delay = policy.Delay;
            for (var attempt = 0; ; attempt++)
            {
                // A new linked source for each attempt gives every try the full timeout and lets
                // the caller's token or CancelAll stop it.
                using var timeout = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken, cancelAll.Token);
                timeout.CancelAfter(callTimeoutMs ?? timeoutMs);
                try
                {
                    using var request = createRequest();
                    // A timeout throws TaskCanceledException, which neither catch takes, so it is
                    // not retried and IsConnected keeps its value.
                    var response = await http.SendAsync(request, timeout.Token).ConfigureAwait(false);
                    IsConnected = true;
                    LastSuccessfulConnection = DateTime.Now;
                    return response;
                }
                catch (HttpRequestException) when (attempt < policy.MaxRetries)
                {
                    IsConnected = false;
                }
                catch (HttpRequestException)
                {
                    IsConnected = false;
                    throw;
                }
                await Task.Delay(delay, cancellationToken).ConfigureAwait(false);
                // With Delay 1 s, factor 2 and MaxRetries 3, the waits are 1, 2 and 4 s, and the
                // fourth failure is rethrown.
                delay = TimeSpan.FromTicks((long)(delay.Ticks * policy.BackoffFactor));
            }
        }

        private static async Task<PortosData<T>> ReadAsync<T>(HttpResponseMessage response, CancellationToken cancellationToken)
        {
            await ThrowIfErrorAsync(response, cancellationToken).ConfigureAwait(false);
            var status = (int)response.StatusCode;
            object? value;
            // Raw byte answers come before the empty-body check, so an empty body gives an empty
            // array, not null.
            if (typeof(T) == typeof(byte[]))
            {
                value = await response.Content.ReadAsByteArrayAsync(cancellationToken).ConfigureAwait(false);
            }
            else if (typeof(T) == typeof(LogsResponseDTO))
            {
                var bytes = await response.Content.ReadAsByteArrayAsync(cancellationToken).ConfigureAwait(false);
                value = new LogsResponseDTO { ContentType = response.Content.Headers.ContentType?.MediaType, Data = bytes };
            }
            else if (response.StatusCode == HttpStatusCode.NoContent || response.Content.Headers.ContentLength == 0)
            {
                value = default(T);
            }
            else
            {
                value = await response.Content.ReadFromJsonAsync<T>(JsonOptions, cancellationToken).ConfigureAwait(false);
            }
            return new PortosData<T>((T)value!, status);
        }

        private static async Task ThrowIfErrorAsync(HttpResponseMessage response, CancellationToken cancellationToken)
        {
            if (response.IsSuccessStatusCode)
                return;
            // A HEAD answer has no body, so the message falls back to "HTTP" and the status.
            var body = response.RequestMessage?.Method == HttpMethod.Head ? string.Empty : await response.Content.ReadAsStringAsync(cancellationToken).ConfigureAwait(false);
            ProblemDetailsDTO? problem = null;
            // A malformed JSON body leaves problem null, and ApiException then uses the raw body
            // as its message.
            if (body.TrimStart().StartsWith('{'))
            {
                try
                {
                    problem = JsonSerializer.Deserialize<ProblemDetailsDTO>(body, JsonOptions);
                }
                catch (JsonException)
                {
                }
            }
            throw new ApiException((int)response.StatusCode, problem, body);
        }
    }
}
