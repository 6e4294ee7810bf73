/*
 * Sends binary packages to an HTTP endpoint keyed by a session id and reads the reply into a
 * second package. A non-null request is serialized and sent with PATCH; a null request sends a
 * plain GET, and in both cases the response body is read back through a code page 850 reader.
 * TransactAsyncSLIM wraps the same exchange in a process-wide lock, while TransactAsync does not.
 * GetDataSetAsync builds on TransactAsync: it fetches a data source's field list and hands it to
 * GarpTable for setup.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
namespace AlriTec;
public class GarpSocket : IDisposable
{
    
    /// <summary>
    /// Supplied by the caller and never disposed here, so the caller keeps ownership and lifetime
    /// of the client.
    /// </summary>
    private readonly HttpClient _httpClient;
    public string sessionId;
    public string company;
    /// <summary>
    /// A short tag made of the first four hex digits of a fresh GUID, different for each instance.
    /// </summary>
    public string guid = Guid.NewGuid().ToString("N").Substring(0, 4);
    
    
    /// <summary>
    /// Static with a count of one, so only one TransactAsyncSLIM call runs at a time across all
    /// instances.
    /// </summary>
    private static SemaphoreSlim _semaphore = new SemaphoreSlim(1);
    
    
    private CallbackEventhandler _callback;
    public event CallbackEventhandler Callback { add => _callback += value; remove => _callback -= value; }
    /// <summary>
    /// AsyncLocal gives each async flow its own list. A value set in one call chain is not seen by
    /// unrelated concurrent requests.
    /// </summary>
    private static AsyncLocal<List<string>> _errorMessage = new AsyncLocal<List<string>>();
    public static List<string> ErrorMessage { get { return _errorMessage.Value; } set { _errorMessage.Value = value; } }
    public GarpSocket(HttpClient httpClient, string sessionId, string companyId)
    {
        this._httpClient = httpClient;
        this.sessionId = sessionId;
        this.company = companyId;
        // Replaces the error list for the current async flow, so creating a socket resets any
        // messages gathered earlier in that flow.
        ErrorMessage = new List<string>();
    }
    public void Dispose()
    {
        // Releases nothing; it only stops finalization. The HttpClient stays open.
        GC.SuppressFinalize(this);
    }
    public delegate void CallbackEventhandler(ref string Message);
    public async Task TransactAsyncSLIM(HeaderPackage packageIn, HeaderPackage packageOut)
    {
        // Waiting before the try keeps Release in finally paired with a lock that was actually
        // taken.
        await _semaphore.WaitAsync();
        try
        {
          

            if (packageIn != null)
            {
                // Skicka request
                using (MemoryStream ms = new MemoryStream())
                using (BinaryWriter wb = new BinaryWriter(ms))
                {
                    packageIn.WriteObject(wb);
                    var finalPackage = ms.ToArray();
                    // The session id is appended directly to the base path, so the URL changes
                    // with every session.
                    var httpResponseMessage = await _httpClient.PatchAsync(a.ho.쟆() + this.sessionId, new ByteArrayContent(finalPackage));
                    // Throws HttpRequestException on a non-success status, before packageOut is
                    // touched.
                    httpResponseMessage.EnsureSuccessStatusCode();
                    var responseByteArray = await httpResponseMessage.Content.ReadAsByteArrayAsync();
                    using (MemoryStream ms3 = new MemoryStream(responseByteArray))
                    using (BinaryReader rw = new BinaryReader(ms3, Utils.Cp850Encoding))
                        packageOut.ReadObject(rw);
                }
            }
            else // get without packagein
            {
                var httpResponseMessage = await _httpClient.GetAsync(a.ho.쟆() + this.sessionId);
                httpResponseMessage.EnsureSuccessStatusCode();
                var responseByteArray = await httpResponseMessage.Content.ReadAsByteArrayAsync();
                using (MemoryStream ms3 = new MemoryStream(responseByteArray))
                using (BinaryReader rw = new BinaryReader(ms3, Utils.Cp850Encoding))
                    packageOut.ReadObject(rw);
            }
        }
        finally
        {
            // Runs even when the HTTP call or ReadObject throws, so a failure does not leave every
            // later caller blocked.
            _semaphore.Release();

        }
    }

    /// <summary>
    /// Same exchange as TransactAsyncSLIM but with no lock, so concurrent calls may overlap on the
    /// shared HttpClient.
    /// </summary>
    public async Task TransactAsync(HeaderPackage packageIn, HeaderPackage packageOut)
    {
        if (packageIn != null)
        {
            // Skicka request
            using (MemoryStream ms = new MemoryStream())
            using (BinaryWriter wb = new BinaryWriter(ms))
            {
                packageIn.WriteObject(wb);
                var finalPackage = ms.ToArray();
                var httpResponseMessage = await _httpClient.PatchAsync(a.ho.쟆() + this.sessionId, new ByteArrayContent(finalPackage));
                httpResponseMessage.EnsureSuccessStatusCode();
                var responseByteArray = await httpResponseMessage.Content.ReadAsByteArrayAsync();
                using (MemoryStream ms3 = new MemoryStream(responseByteArray))
                using (BinaryReader rw = new BinaryReader(ms3, Utils.Cp850Encoding))
                    packageOut.ReadObject(rw);
            }
        }
        else // get without packagein
        {
            var httpResponseMessage = await _httpClient.GetAsync(a.ho.쟆() + this.sessionId);
            httpResponseMessage.EnsureSuccessStatusCode();
            var responseByteArray = await httpResponseMessage.Content.ReadAsByteArrayAsync();
            using (MemoryStream ms3 = new MemoryStream(responseByteArray))
            using (BinaryReader rw = new BinaryReader(ms3, Utils.Cp850Encoding))
                packageOut.ReadObject(rw);
        }
    }

    public string OSGarpDirectorySeparator = "/";

    public async Task<GarpDataSet> GetDataSetAsync(string dataSource)
    {
        var fields = new AlriTec.Packages.DataSourceFieldsPackage();
        fields.SetCompany(company);
        fields.SetDataSource(dataSource);
        // The same object is both request and response: it is written from the company and data
        // source, then overwritten with the reply that holds the field list.
        await TransactAsync(fields, fields).ConfigureAwait(false);
        return await GarpTable.InitTableAsync(this, dataSource, fields.GetFieldList()).ConfigureAwait(false);
    }
}
