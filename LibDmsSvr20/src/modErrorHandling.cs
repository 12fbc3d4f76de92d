namespace LibDmsSvr20
{
    /// <summary>
    /// The service's error helper, after the SDK's: the message text is looked up in the embedded
    /// LibDmsSvr20.Strings resources under the key "str" plus the number, and "%0", "%1" and so on
    /// are replaced by the given parameters in order.
    /// </summary>
    static class modErrorHandling
    {
        internal static string GetTextFromResource(int plErrorNum)
        {
            return Strings.ResourceManager.GetString("str" + plErrorNum.ToString());
        }

        internal static void RaiseError(int plErrorNumber, string psSource, params string[] psParams)
        {
            string strErrDesc = GetTextFromResource(plErrorNumber);

            int iCounter = 0;
            foreach (string p in psParams)
            {
                strErrDesc = strErrDesc.Replace("%" + iCounter.ToString(), p);
                iCounter++;
            }
            return;
        }
    }
}
