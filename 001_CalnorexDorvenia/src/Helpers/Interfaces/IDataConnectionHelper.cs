/*
 * Declares the server calls: login, sends with or without a token, file download and file upload.
 * Each takes a route, plus either a DataSyncHttpMethod with optional JSON or file details, and an
 * optional cancellation token. LoginAsync is the only call that takes no alias. DownloadAsync
 * declares TResult but uses it in no parameter or return type, so callers must name the type
 * argument explicitly.
 */
using System.Threading;
using System.Threading.Tasks;
using Calnorex.Dorvenia.Commons.Enums;
using Calnorex.Dorvenia.Model.BusinessModel;

namespace Calnorex.Dorvenia.Helpers.Interfaces
{
    public interface IDataConnectionHelper
    {
        // Login
        Task<DataResult<TResult>> LoginAsync<TResult>(string route, DataSyncHttpMethod httpMethod, string jsonContent = null, CancellationToken cancellationToken = default(CancellationToken)) where TResult : class;
        // Send
        Task<DataResult<TResult>> SendClientAsync<TResult>(string route, string alias, DataSyncHttpMethod httpMethod, string jsonContent = null, CancellationToken cancellationToken = default(CancellationToken)) where TResult : class;
        /// <summary>
        /// The non-generic overload returns the response as DataResult&lt;string&gt;. The send
        /// parameters match the Route, Alias, HttpMethod and Content fields of
        /// IDataTransferStackItemEntity.
        /// </summary>
        Task<DataResult<string>> SendClientAsync(string route, string alias, DataSyncHttpMethod httpMethod, string jsonContent = null, CancellationToken cancellationToken = default(CancellationToken));
        // Send without token
        Task<DataResult<TResult>> SendClientWithoutTokenAsync<TResult>(string route, string alias, DataSyncHttpMethod httpMethod, string jsonContent = null, CancellationToken cancellationToken = default(CancellationToken)) where TResult : class;
        // Get
        Task<ApiResult> DownloadAsync<TResult>(string route, string alias, string filename, CancellationToken cancellationToken = default(CancellationToken)) where TResult : class;
        // Upload
        Task<DataResult<TResult>> UploadAsync<TResult>(string route, string alias, string path, string filename, string comments, CancellationToken cancellationToken = default(CancellationToken)) where TResult : class;
    }
}
