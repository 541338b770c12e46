// Stand-in for the stream broker support library (MELRONIX.DataPlatforms.Streaming.Support.Lib.Core), which no registry here serves: written from its callers.
namespace MELRONIX.DataPlatforms.Streaming.Support.Lib.Core.Contracts
{
    /// <summary>
    /// Outcome of a support library call: Data is set only when Success is.
    /// </summary>
    public class ApiResult<T>
    {
        private ApiResult(bool success, T data, string message)
        {
            Success = success;
            Data = data;
            Message = message;
        }

        public bool Success { get; }
        public T Data { get; }
        public string Message { get; }

        public static ApiResult<T> Ok(T data) => new(true, data, string.Empty);

        public static ApiResult<T> Fail(string message) => new(false, default, message);
    }
}
