// Stand-in for the Unity engine's web requests (the engine cannot be had here): real HTTP through
// HttpClient, awaited by a coroutine as the engine's are.
using System;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine.Networking;

public class UnityWebRequest : IDisposable
{
    /// <summary>
    /// Unity's enum also has DataProcessingError; this stub has only four values, so no request
    /// ends with a data processing error here.
    /// </summary>
    public enum Result { InProgress, Success, ConnectionError, ProtocolError }

    private static readonly HttpClient client = new HttpClient();
    private readonly HttpRequestMessage message;
    public Result result { get; private set; }
    public long responseCode { get; private set; }
    public string error { get; private set; }
    public DownloadHandler downloadHandler { get; } = new DownloadHandler();

    private UnityWebRequest(HttpMethod method, string uri, HttpContent content = null)
    {
        message = new HttpRequestMessage(method, uri) { Content = content };
    }

    public static UnityWebRequest Get(string uri) => new UnityWebRequest(HttpMethod.Get, uri);
    public static UnityWebRequest Post(string uri, WWWForm form) => new UnityWebRequest(HttpMethod.Post, uri, new FormUrlEncodedContent(form.fields));
    public void Dispose() => message.Dispose();
    /// <summary>
    /// A content header such as Content-Type is not added to request headers, and this stub drops
    /// it without error, while Unity applies it to the request.
    /// </summary>
    public void SetRequestHeader(string name, string value) => message.Headers.TryAddWithoutValidation(name, value);
    public UnityWebRequestAsyncOperation SendWebRequest() => new UnityWebRequestAsyncOperation(Task.Run(Send));

    private async Task Send()
    {
        try
        {
            using var response = await client.SendAsync(message);
            responseCode = (long)response.StatusCode;
            downloadHandler.data = await response.Content.ReadAsByteArrayAsync();
            result = response.IsSuccessStatusCode ? Result.Success : Result.ProtocolError;
            if (result != Result.Success) error = $"HTTP/1.1 {responseCode} {response.ReasonPhrase}";
        }
        catch (Exception e)
        {
            result = Result.ConnectionError;
            error = e.Message;
        }
    }
}

public class DownloadHandler
{
    public byte[] data { get; internal set; }
    public string text => data == null ? null : Encoding.UTF8.GetString(data);
}

public class UnityWebRequestAsyncOperation(Task sending) : AsyncOperation
{
    public override bool isDone => sending.IsCompleted;
}
