/*
 * Stand-in for the Windows indexing filters (IFilter) the SDK extracts document text with, which
 * this platform doesn't have: it reads the file as text (the encoding its byte order mark names,
 * else UTF-8) and returns at most the given number of characters.
 */
using System.IO;
using System.Text;

namespace renvevex
{
	internal class TextExtractor
	{
		public StringBuilder ExtractText(string psFileName, int piMaxLength)
		{
			StringBuilder loText = new StringBuilder();
			using (StreamReader loReader = new StreamReader(psFileName, Encoding.UTF8, true))
			{
				char[] lcBuffer = new char[4096];
				int liRead;
				while (loText.Length < piMaxLength && (liRead = loReader.Read(lcBuffer, 0, lcBuffer.Length)) > 0)
				{
					loText.Append(lcBuffer, 0, System.Math.Min(liRead, piMaxLength - loText.Length));
				}
			}
			return loText;
		}
	}
}
