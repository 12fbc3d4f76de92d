namespace ApiClientBase
{
    /// <summary>
    /// Kinds of api server the wrapper can talk to
    /// </summary>
    public enum ApiServerTypeEnum
    {
        REMOTE
    }
}
