namespace ApiClientBase
{
    /// <summary>
    /// The summary node of a list response
    /// </summary>
    public class ResponseSummary
    {
        public string ListType;
        public string ListItemType;
        public int StartIndex;
        public int MaxResults;
        public int ReturnCount;
    }
}
