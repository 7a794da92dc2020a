// Stand-in for Microsoft.WindowsAzure.MobileServices (Azure Mobile Apps client): the client, its user, table queries
// and the HTTP error; written from the calls in Dallenor/ (DataManager, AzureOperationRunner).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Microsoft.WindowsAzure.MobileServices.Sync;

namespace Microsoft.WindowsAzure.MobileServices
{
    public class MobileServiceClient
    {
        readonly HttpClient http;

        /// <summary>Chains the handlers in order; a DelegatingHandler without an inner handler gets the next one,
        /// the last one an HttpClientHandler.</summary>
        public MobileServiceClient(string mobileAppUri, params HttpMessageHandler[] handlers)
        {
            HttpMessageHandler next = null;
            for (int i = handlers.Length - 1; i >= 0; i--)
            {
                if (handlers[i] is DelegatingHandler d && d.InnerHandler == null)
                    d.InnerHandler = next ?? new HttpClientHandler();
                next = handlers[i];
            }
            http = new HttpClient(next ?? new HttpClientHandler())
            {
                BaseAddress = new Uri(mobileAppUri.EndsWith("/") ? mobileAppUri : mobileAppUri + "/")
            };
            SyncContext = new MobileServiceSyncContext(this);
        }

        public MobileServiceUser CurrentUser { get; set; }

        public MobileServiceSyncContext SyncContext { get; }

        public IMobileServiceSyncTable<T> GetSyncTable<T>() => new MobileServiceSyncTable<T>(SyncContext);

        /// <summary>
        /// Only the Accept and ZUMO-API-VERSION headers are added here; the real client also sends
        /// the CurrentUser's token in an X-ZUMO-AUTH header, which this stub never does.
        /// </summary>
        internal Task<HttpResponseMessage> SendAsync(HttpRequestMessage request)
        {
            request.Headers.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
            request.Headers.Add("ZUMO-API-VERSION", "2.0.0");
            return http.SendAsync(request);
        }
    }

    public class MobileServiceUser
    {
        public MobileServiceUser(string userId) { UserId = userId; }
        public string UserId { get; set; }
        public string MobileServiceAuthenticationToken { get; set; }
    }

    public class MobileServiceInvalidOperationException : InvalidOperationException
    {
        public MobileServiceInvalidOperationException(string message, HttpRequestMessage request, HttpResponseMessage response)
            : base(message)
        {
            Request = request;
            Response = response;
        }
        public HttpRequestMessage Request { get; }
        public HttpResponseMessage Response { get; }
    }

    public interface IMobileServiceTableQuery<T>
    {
        IMobileServiceTableQuery<T> Where(Expression<Func<T, bool>> predicate);
        IMobileServiceTableQuery<U> Select<U>(Expression<Func<T, U>> selector);
        IMobileServiceTableQuery<T> Take(int count);
        IMobileServiceTableQuery<T> OrderBy<TKey>(Expression<Func<T, TKey>> keySelector);
        Task<List<T>> ToListAsync();
    }

    /// <summary>A query over the local rows, applied in memory when ToListAsync runs it.</summary>
    public class MobileServiceTableQuery<T> : IMobileServiceTableQuery<T>
    {
        internal Func<IEnumerable<T>> Source;

        internal MobileServiceTableQuery(Func<IEnumerable<T>> source) { Source = source; }

        IMobileServiceTableQuery<U> Then<U>(Func<IEnumerable<T>, IEnumerable<U>> step)
        {
            var source = Source;
            return new MobileServiceTableQuery<U>(() => step(source()));
        }

        public IMobileServiceTableQuery<T> Where(Expression<Func<T, bool>> predicate)
        {
            var f = predicate.Compile();
            return Then(s => s.Where(f));
        }

        public IMobileServiceTableQuery<U> Select<U>(Expression<Func<T, U>> selector)
        {
            var f = selector.Compile();
            return Then(s => s.Select(f));
        }

        public IMobileServiceTableQuery<T> Take(int count) => Then(s => s.Take(count));

        public IMobileServiceTableQuery<T> OrderBy<TKey>(Expression<Func<T, TKey>> keySelector)
        {
            var f = keySelector.Compile();
            return Then(s => s.OrderBy(f));
        }

        /// <summary>
        /// All rows are deserialized and then filtered, ordered and cut in memory, so Where, Select
        /// and OrderBy accept any expression, whereas the real client translates them to a store
        /// query and throws NotSupportedException for expressions it cannot translate.
        /// </summary>
        public Task<List<T>> ToListAsync()
        {
            try { return Task.FromResult(Source().ToList()); }
            catch (Exception e) { return Task.FromException<List<T>>(e); }
        }
    }
}
