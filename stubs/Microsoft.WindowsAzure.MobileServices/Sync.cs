// Stand-in for Microsoft.WindowsAzure.MobileServices.Sync (Azure Mobile Apps offline sync): the sync context with its
// operation queue pushed over HTTP, sync tables with incremental pulls by query id, and the push failure types.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.WindowsAzure.MobileServices.SQLiteStore;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Microsoft.WindowsAzure.MobileServices.Sync
{
    public enum MobileServicePushStatus
    {
        Complete,
        InternalError,
        CancelledByNetworkError,
        CancelledByAuthenticationError
    }

    public class MobileServicePushCompletionResult
    {
        public MobileServicePushStatus Status { get; set; }
    }

    public class MobileServicePushFailedException : InvalidOperationException
    {
        public MobileServicePushFailedException(MobileServicePushCompletionResult pushResult, Exception innerException)
            : base("Push operation has failed. See the PushResult for details.", innerException)
        {
            PushResult = pushResult;
        }
        public MobileServicePushCompletionResult PushResult { get; }
    }

    public class MobileServiceSyncContext
    {
        internal readonly MobileServiceClient Client;
        internal readonly SemaphoreSlim Gate = new SemaphoreSlim(1, 1);
        /// <summary>
        /// Null until InitializeAsync, so any push, pull, purge or write before it fails with a
        /// NullReferenceException, where the real context throws an InvalidOperationException
        /// saying it is not yet initialized.
        /// </summary>
        internal MobileServiceSQLiteStore Store;

        internal MobileServiceSyncContext(MobileServiceClient client) { Client = client; }

        /// <summary>Opens the store and creates its tables; done at once, before the returned task.</summary>
        public Task InitializeAsync(MobileServiceSQLiteStore store)
        {
            store.Initialize();
            Store = store;
            return Task.CompletedTask;
        }

        public async Task PushAsync()
        {
            await Gate.WaitAsync();
            try { await PushQueueAsync(); }
            finally { Gate.Release(); }
        }

        /// <summary>Sends the queued operations in order, removing each once the service took it.</summary>
        internal async Task PushQueueAsync()
        {
            while (true)
            {
                var ops = Store.Query("SELECT seq, tableName, kind, itemId, json FROM __operations ORDER BY seq LIMIT 1");
                if (ops.Count == 0) return;
                var op = ops[0];
                string kind = (string)op[2];
                var request = new HttpRequestMessage(
                    kind == "insert" ? HttpMethod.Post : kind == "update" ? new HttpMethod("PATCH") : HttpMethod.Delete,
                    "tables/" + op[1] + (kind == "insert" ? "" : "/" + Uri.EscapeDataString((string)op[3])));
                if (op[4] is string json) request.Content = new StringContent(json, Encoding.UTF8, "application/json");
                HttpResponseMessage response;
                try { response = await Client.SendAsync(request); }
                catch (Exception e) { throw Failed(MobileServicePushStatus.CancelledByNetworkError, e); }
                // A rejected operation ends the push here and stays first in the queue, so the
                // operations after it are not sent; the real client records such failures in the
                // push result's Errors and goes on with the remaining operations.
                if (!response.IsSuccessStatusCode)
                    throw Failed(response.StatusCode == HttpStatusCode.Unauthorized
                            ? MobileServicePushStatus.CancelledByAuthenticationError : MobileServicePushStatus.InternalError,
                        new MobileServiceInvalidOperationException("The request could not be completed. (" + response.ReasonPhrase + ")",
                            request, response));
                Store.Exec("DELETE FROM __operations WHERE seq = $0", op[0]);
            }
        }

        static MobileServicePushFailedException Failed(MobileServicePushStatus status, Exception inner) =>
            new MobileServicePushFailedException(new MobileServicePushCompletionResult { Status = status }, inner);
    }

    public interface IMobileServiceSyncTable<T> : IMobileServiceTableQuery<T>
    {
        IMobileServiceTableQuery<T> CreateQuery();
        Task PullAsync(string queryId, IMobileServiceTableQuery<T> query);
        Task PurgeAsync();
        Task InsertAsync(T instance);
        Task UpdateAsync(T instance);
        Task DeleteAsync(T instance);
    }

    /// <summary>A local table named after the type: rows (id, json); changes are queued for PushAsync.</summary>
    public class MobileServiceSyncTable<T> : MobileServiceTableQuery<T>, IMobileServiceSyncTable<T>
    {
        static readonly System.Reflection.PropertyInfo IdProperty = typeof(T).GetProperty("Id");
        static readonly string Name = typeof(T).Name;
        static readonly string Table = "\"" + Name + "\"";
        readonly MobileServiceSyncContext context;

        internal MobileServiceSyncTable(MobileServiceSyncContext context) : base(null)
        {
            this.context = context;
            Source = () => context.Store.Query("SELECT json FROM " + Table)
                .Select(r => JsonConvert.DeserializeObject<T>((string)r[0])).ToList();
        }

        public IMobileServiceTableQuery<T> CreateQuery() => new MobileServiceTableQuery<T>(Source);

        public Task InsertAsync(T instance) => Run(() =>
        {
            if (IdProperty.GetValue(instance) == null) IdProperty.SetValue(instance, Guid.NewGuid().ToString());
            Write("insert", instance, "INSERT INTO " + Table + " (id, json) VALUES ($0, $1)");
        });

        public Task UpdateAsync(T instance) =>
            Run(() => Write("update", instance, "UPDATE " + Table + " SET json = $1 WHERE id = $0"));

        public Task DeleteAsync(T instance) =>
            Run(() => Write("delete", instance, "DELETE FROM " + Table + " WHERE id = $0"));

        void Write(string kind, T instance, string sql)
        {
            string id = (string)IdProperty.GetValue(instance);
            string json = kind == "delete" ? null : JsonConvert.SerializeObject(instance);
            var store = context.Store;
            store.Locked(() =>
            {
                if (json == null) store.Exec(sql, id); else store.Exec(sql, id, json);
                // Each change is queued as its own row, whereas the real queue merges changes to
                // the same item, so that an insert followed by a delete there leaves nothing to
                // push.
                store.Exec("INSERT INTO __operations (tableName, kind, itemId, json) VALUES ($0, $1, $2, $3)", Name, kind, id, json);
            });
        }

        static Task Run(Action action)
        {
            try { action(); return Task.CompletedTask; }
            catch (Exception e) { return Task.FromException(e); }
        }

        /// <summary>Pushes pending operations, then reads the service's rows (since the query id's last updatedAt
        /// when a query id is given) and applies them to the local table. The query's filters are not sent.</summary>
        public async Task PullAsync(string queryId, IMobileServiceTableQuery<T> query)
        {
            await context.Gate.WaitAsync();
            try
            {
                await context.PushQueueAsync();
                var store = context.Store;
                string uri = "tables/" + Name;
                if (queryId != null)
                {
                    string since = store.Query("SELECT updatedAt FROM __queries WHERE tableName = $0 AND queryId = $1", Name, queryId)
                        .Select(r => (string)r[0]).FirstOrDefault() ?? "1970-01-01T00:00:00.0000000+00:00";
                    uri += "?$filter=" + Uri.EscapeDataString("(updatedAt ge datetimeoffset'" + since + "')") + "&$orderby=updatedAt";
                }
                // Everything is read in this one request with no paging, unlike the real pull,
                // which reads the results page by page.
                var request = new HttpRequestMessage(HttpMethod.Get, uri);
                var response = await context.Client.SendAsync(request);
                if (!response.IsSuccessStatusCode)
                    throw new MobileServiceInvalidOperationException("The request could not be completed. (" + response.ReasonPhrase + ")",
                        request, response);
                var rows = JsonConvert.DeserializeObject<JArray>(await response.Content.ReadAsStringAsync(),
                    new JsonSerializerSettings { DateParseHandling = DateParseHandling.None });
                DateTimeOffset? max = null;
                store.Locked(() =>
                {
                    foreach (JObject row in rows)
                    {
                        string id = (string)row["id"];
                        if ((bool?)row["deleted"] == true)
                            store.Exec("DELETE FROM " + Table + " WHERE id = $0", id);
                        else
                            store.Exec("INSERT OR REPLACE INTO " + Table + " (id, json) VALUES ($0, $1)", id, row.ToString(Formatting.None));
                        string updatedAt = (string)row["updatedAt"];
                        if (updatedAt == null) continue;
                        var at = DateTimeOffset.Parse(updatedAt, CultureInfo.InvariantCulture);
                        if (max == null || at > max) max = at;
                    }
                    if (queryId != null && max != null)
                        store.Exec("INSERT OR REPLACE INTO __queries (tableName, queryId, updatedAt) VALUES ($0, $1, $2)",
                            Name, queryId, max.Value.ToString("o", CultureInfo.InvariantCulture));
                });
            }
            finally { context.Gate.Release(); }
        }

        /// <summary>Empties the local table, its query ids and its pending operations.</summary>
        public async Task PurgeAsync()
        {
            await context.Gate.WaitAsync();
            try
            {
                var store = context.Store;
                store.Locked(() =>
                {
                    store.Exec("DELETE FROM " + Table);
                    store.Exec("DELETE FROM __queries WHERE tableName = $0", Name);
                    // Pending operations are simply dropped here, whereas the real PurgeAsync
                    // without force throws when the table still has pending operations.
                    store.Exec("DELETE FROM __operations WHERE tableName = $0", Name);
                });
            }
            finally { context.Gate.Release(); }
        }
    }
}
