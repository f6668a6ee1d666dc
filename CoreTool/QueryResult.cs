/*
 * Carries either a successful result with its data or a failure with a message, built through the
 * two factory methods.
 */
namespace CoreTool
{
    /// <summary>
    /// 查询函数返回值结果类
    /// </summary>
    /// <typeparam name="T">实体类型</typeparam>
    public class QueryResult<T>
    {
        public bool IsSuccess { get; set; }
        public string Message { get; set; }
        public T Data { get; set; }

        /// <summary>
        /// Message stays null on success and Data stays default(T) on failure, so callers should
        /// check IsSuccess before reading either.
        /// </summary>
        public static QueryResult<T> Success(T data)
        {
            return new QueryResult<T>
            {
                IsSuccess = true,
                Data = data
            };
        }

        public static QueryResult<T> Fail(string message)
        {
            return new QueryResult<T>
            {
                IsSuccess = false,
                Message = message
            };
        }
    }
}
