// Stand-in for the REST client library's response classes: the outcome of one request (error
// flag, HTTP status, error text, URL, body text) and, for typed reads, the data and its size.
namespace RESTClient
{
    public class Response
    {
        public Response(bool isError, long statusCode, string errorMessage, string url, string content)
        {
            IsError = isError;
            StatusCode = statusCode;
            ErrorMessage = errorMessage;
            Url = url;
            Content = content;
        }

        public bool IsError { get; private set; }
        public long StatusCode { get; private set; }
        public string ErrorMessage { get; private set; }
        public string Url { get; private set; }
        public string Content { get; private set; }
    }

    public class RestResponse : Response
    {
        public RestResponse(bool isError, long statusCode, string errorMessage, string url, string content)
            : base(isError, statusCode, errorMessage, url, content)
        {
        }
    }

    public interface IRestResponse<T>
    {
        bool IsError { get; }
        long StatusCode { get; }
        string ErrorMessage { get; }
        string Url { get; }
        T Data { get; }
        /// <summary>Bytes received from the server (0 when nothing was downloaded).</summary>
        ulong Size { get; }
    }

    public class RestResponse<T> : Response, IRestResponse<T>
    {
        public RestResponse(bool isError, long statusCode, string errorMessage, string url, string content, T data, ulong size)
            : base(isError, statusCode, errorMessage, url, content)
        {
            Data = data;
            Size = size;
        }

        public T Data { get; private set; }
        public ulong Size { get; private set; }
    }
}
