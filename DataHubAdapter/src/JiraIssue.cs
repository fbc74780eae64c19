/*
 * Holds an issue's id and key, both as strings.
 */
namespace DataHubAdapter
{
    public class JiraIssue
    {
        public string id { get; set; }

        public string key { get; set; }
    }
}
