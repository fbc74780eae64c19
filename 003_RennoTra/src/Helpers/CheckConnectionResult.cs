/*
 * Holds the outcome of a connection check as a success flag and a message; the two factory methods
 * differ only in the flag they set.
 */
namespace RennoTra.Helpers
{
    public class CheckConnectionResult
    {
        public bool IsSuccess { get; set; }
        public string Message { get; set; }

        public static CheckConnectionResult Fail(string message)
        {
            return new CheckConnectionResult
            {
                IsSuccess = false,
                Message = message
            };
        }

        public static CheckConnectionResult Success(string message)
        {
            return new CheckConnectionResult
            {
                IsSuccess = true,
                Message = message
            };
        }
    }
}
