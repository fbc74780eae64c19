/*
 * Response pair read from disk by the performance-test client: the raw response text and the HTTP
 * status code to replay.
 */
namespace DataHubAdapter
{
    internal class TestData
    {
        public TestData(string responseText, int httpCode)
        {
            ResponseText = responseText;
            HttpCode = httpCode;
        }

        public int HttpCode { get; set; }

        public string ResponseText { get; set; }
    }
}
