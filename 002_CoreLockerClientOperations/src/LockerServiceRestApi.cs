/*
 * Implements the locker service contract over HTTP, using one HttpClient that sends a Basic
 * authorization header on every request. All data calls go through PostToService. It serializes
 * the client info as JSON, posts it to a relative path under rest_locker/, and returns a (result,
 * errors) pair instead of throwing. The two test calls use GET, return the raw body, and throw on
 * failure status codes. The instance owns the client, so it must be disposed when no longer
 * needed.
 */
using CoreServiceDTO.Contracts;
using CoreServiceDTO.ErrorDTO;
using System;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;

namespace CoreLockerClientOperations
{
    public class LockerServiceRestApi : IDisposable, ILockerServiceApi
    {
        private readonly HttpClient _client;

        /// <summary>
        /// The parameterless constructor targets PrimaryPort (443).
        /// </summary>
        public LockerServiceRestApi() : this(LockerServicePorts.PrimaryPort)
        {
        }

        public LockerServiceRestApi(LockerServicePorts port)
        {
            // The base address ends in a slash so that relative paths such as "License/status" are
            // appended after "rest_locker/" instead of replacing it.
            // The setting LOCKER_SERVICE_HOST (scheme and host, e.g. http://localhost) points the
            // client at another server; unset, the service host named here is used.
            var host = Environment.GetEnvironmentVariable("LOCKER_SERVICE_HOST") ?? "https://services.licensing.example";
            _client = new HttpClient
            {
                BaseAddress = new Uri($"{host}:{(int)port}/rest_locker/")
            };

            _client.DefaultRequestHeaders.Accept.Clear();
            // The user:password pair is ASCII-encoded and then Base64-encoded, as HTTP Basic
            // authentication expects.
            var byteArray = Encoding.ASCII.GetBytes("SERVICE_USER:SERVICE_PASSWORD");
            _client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", Convert.ToBase64String(byteArray));
        }

        /// <summary>
        /// The four License calls differ only in their path; T is the type the JSON reply is read
        /// into.
        /// </summary>
        public async Task<(T, ServiceErrorsContainer)> GetLicenseStatusAsync<T>(IClientInfoDTO info)
            where T : IClientInfoDTO
        {
            return await PostToService<T>(info, "License/status");
        }

        public async Task<(T, ServiceErrorsContainer)> RegisterPermanentAsync<T>(IClientInfoDTO info)
            where T : IClientInfoDTO
        {
            return await PostToService<T>(info, "License/register");
        }

        public async Task<(T, ServiceErrorsContainer)> ParkCurrentMachineAsync<T>(IClientInfoDTO info)
            where T : IClientInfoDTO
        {
            return await PostToService<T>(info, "License/park_current");
        }

        public async Task<(T, ServiceErrorsContainer)> ParkNonCurrentMachineAsync<T>(IClientInfoDTO info)
            where T : IClientInfoDTO
        {
            return await PostToService<T>(info, "License/park_non_current");
        }

        public async Task<(TrialResponse, ServiceErrorsContainer)> GetTrialStatusAsync(IClientInfoDTO info)
        {
            return await PostToService<TrialResponse>(info, "Trial/status");
        }

        public async Task<(TrialResponse, ServiceErrorsContainer)> SendConfirmationEmailAsync(IClientInfoDTO info)
        {
            return await PostToService<TrialResponse>(info, "Trial/email");
        }

        public async Task<(TrialResponse, ServiceErrorsContainer)> ConfirmTrialCodeAsync(IClientInfoDTO info)
        {
            return await PostToService<TrialResponse>(info, "Trial/confirm");
        }

        public async Task<string> TestServiceConnectionAsync(string message)
        {
            using var request = new HttpRequestMessage(HttpMethod.Get, "Test/api?message=" + message);
            using HttpResponseMessage response = await _client.SendAsync(request);
            // The body is read before the status check so that a 401 can carry the server's text
            // in the exception. Other non-success codes throw HttpRequestException from
            // EnsureSuccessStatusCode.
            var content = await response.Content.ReadAsStringAsync();
            if (response.StatusCode == HttpStatusCode.Unauthorized)
            {
                throw new UnauthorizedAccessException(content);
            }

            response.EnsureSuccessStatusCode();
            return content;
        }

        public async Task<string> TestDbConnectionAsync()
        {
            using var request = new HttpRequestMessage(HttpMethod.Get, "Test/db");
            using HttpResponseMessage response = await _client.SendAsync(request);
            // This uses the same handling as the service test: a 401 throws with the body as the
            // message, and other failures throw from EnsureSuccessStatusCode.
            var content = await response.Content.ReadAsStringAsync();
            if (response.StatusCode == HttpStatusCode.Unauthorized)
            {
                throw new UnauthorizedAccessException(content);
            }

            response.EnsureSuccessStatusCode();
            return content;
        }

        public async Task<(AllStatusesDTO, ServiceErrorsContainer)> GetAllStatuses(IClientInfoDTO info)
        {
            return await PostToService<AllStatusesDTO>(info, "License/statuses");
        }

        public void Dispose()
        {
            // After this call the shared client is unusable. Later data calls then surface the
            // failure through the error container of PostToService.
            _client.Dispose();
        }

        /// <summary>
        /// A 200 reply yields (deserialized body, null). Any other status yields (default,
        /// container whose message is the body). A 401, a network failure, or invalid JSON is
        /// thrown inside the try, caught, and returned as (default, container with a generic
        /// message and the exception).
        /// </summary>
        private async Task<(T, ServiceErrorsContainer)> PostToService<T>(IClientInfoDTO info, string requestUri)
        {
            // Because the static type here is IClientInfoDTO, System.Text.Json writes only the
            // members declared on that interface. This step runs outside the try, so a failure
            // here propagates to the caller.
            var json = JsonSerializer.Serialize(info);

            using var request = new HttpRequestMessage(HttpMethod.Post, requestUri)
            {
                Content = new StringContent(json, Encoding.UTF8, "application/json")
            };

            try
            {
                using HttpResponseMessage response = await _client.SendAsync(request);
                var content = await response.Content.ReadAsStringAsync();
                if (response.StatusCode == HttpStatusCode.Unauthorized)
                {
                    throw new UnauthorizedAccessException(content);
                }

                // Only exactly 200 counts as success; a 201 or 204 falls through to the error
                // branch.
                if (response.StatusCode == HttpStatusCode.OK)
                {
                    var result = Deserialize<T>(content);
                    return (result, null);
                }

                return (default, new ServiceErrorsContainer() { ErrorMessage = content });
            }
            catch (Exception e)
            {
                return (default, new ServiceErrorsContainer() { ErrorMessage = "Post service error", Exception = e });
            }
        }

        private TResult Deserialize<TResult>(string json)
        {
            // An empty or whitespace body, such as a 200 with no content, yields default (null for
            // reference types) instead of a JSON exception.
            if (string.IsNullOrWhiteSpace(json))
                return default;

            // Case-insensitive matching lets camelCase JSON names fill PascalCase properties.
            var result = JsonSerializer.Deserialize<TResult>(json, new JsonSerializerOptions
            {
                PropertyNameCaseInsensitive = true,
                IgnoreReadOnlyProperties = true
            });
            return result;
        }
    }
}
