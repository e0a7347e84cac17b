using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Calnorex.Dorvenia.Commons;
using Calnorex.Dorvenia.Commons.Enums;
using Calnorex.Dorvenia.Helpers.Interfaces;
using Calnorex.Dorvenia.Model.BusinessModel;
using Calnorex.Dorvenia.Model.DTOs;
using Calnorex.Dorvenia.Model.DTOs.Down;
using Calnorex.Dorvenia.Services.Interfaces;
using Newtonsoft.Json;
using PageUpX.Core.Log;
using Xamarin.Essentials;

namespace Calnorex.Dorvenia.Helpers
{
    /// <summary>
    /// The app's HTTP layer. Routes are relative to the ServerUrl preference, read on every call so
    /// that a server chosen by QR code applies at once. Every call but the login and the calls
    /// without token carries "Authorization: Bearer {Token}"; an expired token is renewed once
    /// through the refresh route and the call sent again. HTTP statuses are mapped to ApiResult
    /// and the JSON envelope (BaseDto) to DataResult.
    /// </summary>
    public class DataConnectionHelper : IDataConnectionHelper
    {
        /// <summary>
        /// Shared by every instance (the data-transfer stack has its own), so one refresh token is
        /// used only once.
        /// </summary>
        private static readonly SemaphoreSlim _refreshLock = new SemaphoreSlim(1, 1);
        private readonly IPuxLogger _logger;
        private readonly IPreferencesHelper _preferencesHelper;
        private readonly HttpClient _httpClient;

        /// <summary>
        /// The device helper gives the installation id the logs are named after, stored once.
        /// </summary>
        public DataConnectionHelper(IPuxLogger logger, IClientHandlerService clientHandlerService, IDeviceHelper deviceHelper, IPreferencesHelper preferencesHelper)
        {
            _logger = logger;
            _preferencesHelper = preferencesHelper;
            _httpClient = new HttpClient(clientHandlerService.GetClient()) { Timeout = TimeSpan.FromMinutes(Settings.HttpTimeoutInMinutes) };
            if (string.IsNullOrEmpty(_preferencesHelper.InstallationDeviceId) && deviceHelper != null)
                _preferencesHelper.InstallationDeviceId = deviceHelper.GetUniqueDeviceId();
        }

        public async Task<DataResult<TResult>> LoginAsync<TResult>(string route, DataSyncHttpMethod httpMethod, string jsonContent = null, CancellationToken cancellationToken = default(CancellationToken)) where TResult : class
        {
            var answer = await SendAsync(route, "Login", httpMethod, jsonContent, false, cancellationToken).ConfigureAwait(false);
            return await ReadEnvelope<TResult>(answer, route).ConfigureAwait(false);
        }

        public async Task<DataResult<TResult>> SendClientAsync<TResult>(string route, string alias, DataSyncHttpMethod httpMethod, string jsonContent = null, CancellationToken cancellationToken = default(CancellationToken)) where TResult : class
        {
            var answer = await SendAsync(route, alias, httpMethod, jsonContent, true, cancellationToken).ConfigureAwait(false);
            return await ReadEnvelope<TResult>(answer, route).ConfigureAwait(false);
        }

        /// <summary>
        /// On success the result is the body as sent; a JSON string ("\"Votre…\"") is unquoted, and
        /// an envelope gives its messages, its informations' text as the result.
        /// </summary>
        public async Task<DataResult<string>> SendClientAsync(string route, string alias, DataSyncHttpMethod httpMethod, string jsonContent = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            var answer = await SendAsync(route, alias, httpMethod, jsonContent, true, cancellationToken).ConfigureAwait(false);
            if (answer.Response == null || answer.ApiResult != ApiResult.Success)
            {
                var failure = await ReadEnvelope<object>(answer, route).ConfigureAwait(false);
                return new DataResult<string>(failure.ApiResult, null, failure.Errors, failure.Warnings, failure.Informations);
            }
            using (answer.Response)
            {
                var body = await answer.Response.Content.ReadAsStringAsync().ConfigureAwait(false);
                if (body.StartsWith("\""))
                    body = JsonConvert.DeserializeObject<string>(body);
                else if (body.StartsWith("{"))
                {
                    var envelope = JsonConvert.DeserializeObject<BaseDto<object>>(body);
                    var text = envelope?.Informations == null ? null : string.Join(Environment.NewLine, envelope.Informations.Values);
                    return new DataResult<string>(ApiResult.Success, text, envelope?.Errors, envelope?.Warnings, envelope?.Informations);
                }
                return new DataResult<string>(ApiResult.Success, body);
            }
        }

        public async Task<DataResult<TResult>> SendClientWithoutTokenAsync<TResult>(string route, string alias, DataSyncHttpMethod httpMethod, string jsonContent = null, CancellationToken cancellationToken = default(CancellationToken)) where TResult : class
        {
            var answer = await SendAsync(route, alias, httpMethod, jsonContent, false, cancellationToken).ConfigureAwait(false);
            return await ReadEnvelope<TResult>(answer, route).ConfigureAwait(false);
        }

        /// <summary>
        /// Saves the body as FileSystem.AppDataDirectory/filename when the server answers 200.
        /// </summary>
        public async Task<ApiResult> DownloadAsync<TResult>(string route, string alias, string filename, CancellationToken cancellationToken = default(CancellationToken)) where TResult : class
        {
            var answer = await SendAsync(route, alias, DataSyncHttpMethod.Get, null, true, cancellationToken).ConfigureAwait(false);
            if (answer.Response == null)
                return answer.ApiResult;
            using (answer.Response)
            {
                try
                {
                    if (answer.ApiResult == ApiResult.Success)
                        File.WriteAllBytes(Path.Combine(FileSystem.AppDataDirectory, filename), await answer.Response.Content.ReadAsByteArrayAsync().ConfigureAwait(false));
                    return answer.ApiResult;
                }
                catch (Exception ex)
                {
                    _logger?.Error($"{alias} : {route}", ex);
                    return ApiResult.Exception;
                }
            }
        }

        /// <summary>
        /// Posts the file path/filename as multipart form data ("file"), with the comments ("comments").
        /// </summary>
        public async Task<DataResult<TResult>> UploadAsync<TResult>(string route, string alias, string path, string filename, string comments, CancellationToken cancellationToken = default(CancellationToken)) where TResult : class
        {
            HttpContent Content()
            {
                var form = new MultipartFormDataContent();
                form.Add(new ByteArrayContent(File.ReadAllBytes(Path.Combine(path, filename))), "file", filename);
                form.Add(new StringContent(comments ?? string.Empty), "comments");
                return form;
            }
            var answer = await SendAsync(route, alias, HttpMethod.Post, Content, true, cancellationToken).ConfigureAwait(false);
            return await ReadEnvelope<TResult>(answer, route).ConfigureAwait(false);
        }

        /// <summary>
        /// The ApiResult of a call and, when the server answered, its response (disposed by the reader).
        /// </summary>
        private sealed class Answer
        {
            public ApiResult ApiResult;
            public HttpResponseMessage Response;
        }

        private Task<Answer> SendAsync(string route, string alias, DataSyncHttpMethod httpMethod, string jsonContent, bool withToken, CancellationToken cancellationToken)
        {
            var method = httpMethod == DataSyncHttpMethod.Get ? HttpMethod.Get
                : httpMethod == DataSyncHttpMethod.PostJson ? HttpMethod.Post
                : httpMethod == DataSyncHttpMethod.Put ? HttpMethod.Put : HttpMethod.Patch;
            Func<HttpContent> content = null;
            if (method != HttpMethod.Get)
                content = () => new StringContent(jsonContent ?? string.Empty, Encoding.UTF8, "application/json");
            return SendAsync(route, alias, method, content, withToken, cancellationToken);
        }

        /// <summary>
        /// Sends the call: nothing is sent offline (NoInternet); a token past its stored expiry, or
        /// refused with "Token-Expired: true", is refreshed once and the call sent again
        /// (TokenExpired when the refresh fails); an unreachable server or a timeout gives
        /// ServerError and any other exception Exception.
        /// </summary>
        private async Task<Answer> SendAsync(string route, string alias, HttpMethod method, Func<HttpContent> content, bool withToken, CancellationToken cancellationToken)
        {
            if (Connectivity.NetworkAccess != NetworkAccess.Internet)
                return new Answer { ApiResult = ApiResult.NoInternet };
            try
            {
                var token = _preferencesHelper.Token;
                var refreshed = false;
                if (withToken && !string.IsNullOrEmpty(token) && _preferencesHelper.TokenExpirationDate <= DateTime.Now)
                {
                    if (!await RefreshTokenAsync(token, cancellationToken).ConfigureAwait(false))
                        return new Answer { ApiResult = ApiResult.TokenExpired };
                    refreshed = true;
                }

                var response = await SendOnceAsync(route, method, content, withToken, cancellationToken).ConfigureAwait(false);
                if (withToken && !refreshed && IsTokenExpired(response))
                {
                    response.Dispose();
                    if (!await RefreshTokenAsync(token, cancellationToken).ConfigureAwait(false))
                        return new Answer { ApiResult = ApiResult.TokenExpired };
                    response = await SendOnceAsync(route, method, content, withToken, cancellationToken).ConfigureAwait(false);
                }

                var apiResult = ToApiResult(response);
                if (apiResult != ApiResult.Success)
                    _logger?.Warning($"{alias} : {method} {route} → {(int)response.StatusCode} {apiResult}");
                return new Answer { ApiResult = apiResult, Response = response };
            }
            catch (Exception ex) when (ex is HttpRequestException || (ex is TaskCanceledException && !cancellationToken.IsCancellationRequested))
            {
                _logger?.Error($"{alias} : serveur injoignable ({method} {route})", ex);
                return new Answer { ApiResult = ApiResult.ServerError };
            }
            catch (Exception ex)
            {
                _logger?.Error($"{alias} : {method} {route}", ex);
                return new Answer { ApiResult = ApiResult.Exception };
            }
        }

        private Task<HttpResponseMessage> SendOnceAsync(string route, HttpMethod method, Func<HttpContent> content, bool withToken, CancellationToken cancellationToken)
        {
            // "42/api/Contrat?page=1" and "/42/api/MajApp" both go under the server URL.
            var request = new HttpRequestMessage(method, _preferencesHelper.ServerUrl.TrimEnd('/') + "/" + route.TrimStart('/'));
            if (withToken && !string.IsNullOrEmpty(_preferencesHelper.Token))
                request.Headers.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", _preferencesHelper.Token);
            if (content != null)
                request.Content = content();
            return _httpClient.SendAsync(request, cancellationToken);
        }

        private static bool IsTokenExpired(HttpResponseMessage response)
        {
            return response.StatusCode == HttpStatusCode.Unauthorized
                && response.Headers.TryGetValues("Token-Expired", out var values)
                && values.Any(x => string.Equals(x, "true", StringComparison.OrdinalIgnoreCase));
        }

        private static ApiResult ToApiResult(HttpResponseMessage response)
        {
            var status = (int)response.StatusCode;
            switch (status)
            {
                case 202:
                    return ApiResult.UpgradeOptionnal;
                case 401:
                    return IsTokenExpired(response) ? ApiResult.TokenExpired : ApiResult.Unauthorized;
                case 404:
                    return ApiResult.ResultNotFound;
                case 410:
                    return ApiResult.OfferExpired;
                case 426:
                    return ApiResult.UpgradeRequired;
            }
            if (status >= 500)
                return ApiResult.ServerError;
            return status >= 200 && status < 300 ? ApiResult.Success : ApiResult.ApiError;
        }

        /// <summary>
        /// Trades the refresh token for a new pair (POST /api/Auth/refresh {"refreshToken"}) and
        /// stores it as the login does; true when done, or when another call already renewed the
        /// expired token.
        /// </summary>
        private async Task<bool> RefreshTokenAsync(string expiredToken, CancellationToken cancellationToken)
        {
            await _refreshLock.WaitAsync(cancellationToken).ConfigureAwait(false);
            try
            {
                if (_preferencesHelper.Token != expiredToken && _preferencesHelper.TokenExpirationDate > DateTime.Now)
                    return true;
                if (string.IsNullOrEmpty(_preferencesHelper.RefreshToken))
                    return false;

                var json = JsonConvert.SerializeObject(new { refreshToken = _preferencesHelper.RefreshToken });
                using (var response = await SendOnceAsync(ApiEndpoints.RefreshToken, HttpMethod.Post, () => new StringContent(json, Encoding.UTF8, "application/json"), false, cancellationToken).ConfigureAwait(false))
                {
                    var body = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                    var dto = response.IsSuccessStatusCode ? JsonConvert.DeserializeObject<BaseDto<LoginDownDto>>(body)?.Result : null;
                    if (string.IsNullOrEmpty(dto?.Token))
                    {
                        _logger?.Warning($"Renouvellement du jeton refusé : {(int)response.StatusCode}");
                        return false;
                    }
                    _preferencesHelper.SetToken(dto.Token, dto.TokenExpirationDate, dto.RefreshToken, dto.RefreshTokenExpirationDate);
                    return true;
                }
            }
            finally
            {
                _refreshLock.Release();
            }
        }

        /// <summary>
        /// Reads the envelope {errors, warnings, informations, result} into a DataResult. A body
        /// that is not an envelope leaves the messages empty, and on success gives Exception.
        /// </summary>
        private async Task<DataResult<TResult>> ReadEnvelope<TResult>(Answer answer, string route) where TResult : class
        {
            if (answer.Response == null)
                return new DataResult<TResult>(answer.ApiResult);
            using (answer.Response)
            {
                try
                {
                    var body = await answer.Response.Content.ReadAsStringAsync().ConfigureAwait(false);
                    var envelope = JsonConvert.DeserializeObject<BaseDto<TResult>>(body);
                    return new DataResult<TResult>(answer.ApiResult, envelope?.Result, envelope?.Errors, envelope?.Warnings, envelope?.Informations);
                }
                catch (Exception ex)
                {
                    if (answer.ApiResult != ApiResult.Success)
                        return new DataResult<TResult>(answer.ApiResult);
                    _logger?.Error(route, ex);
                    return new DataResult<TResult>(ApiResult.Exception);
                }
            }
        }
    }
}
