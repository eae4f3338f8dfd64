// Stand-in for the Utility.HexEncoding helper used by the engine scripts: turns a hex string into bytes.
using System;

namespace Utility
{
	public static class HexEncoding
	{
		public static byte[] GetBytes(string hexString, out int discarded)
		{
			discarded = 0;
			string digits = "";
			foreach (char c in hexString)
			{
				if (Uri.IsHexDigit(c))
				{
					digits += c;
				}
				else
				{
					discarded++;
				}
			}
			byte[] bytes = new byte[digits.Length / 2];
			for (int i = 0; i < bytes.Length; i++)
			{
				bytes[i] = Convert.ToByte(digits.Substring(i * 2, 2), 16);
			}
			return bytes;
		}
	}
}
