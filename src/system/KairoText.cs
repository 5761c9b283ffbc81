/*
 * Translates UI text. Language.TranslateText is tried first; for languages other than Japanese, a
 * table keyed by source text is then searched, with newlines written as "<br>".
 */
using System;
using game;
using game.ui;
using game.map;
using java.lang;
using kairo.unity.util;

namespace system
{
	public class KairoText
	{
		private static readonly string[][] TRANSLATE_TABLE = new string[][]{};
		private static bool convertTranslateTable_;
		
		
		public static string LT(String text)
		{
			string f = Language.TranslateText(text, true);
			
			if (f != text)
			{
				return f;
			}
			
			if (Language.Japanese())
			{
				return text;
			}
			
			// Converts the table's newlines once, guarded by a static flag, so that its keys match
			// t.
			if (!convertTranslateTable_)
			{
				for (int i = 0; i < TRANSLATE_TABLE.Length; i++)
				{
					for (int j = 0; j < TRANSLATE_TABLE[i].Length; j++)
					{
						TRANSLATE_TABLE[i][j] = StringUtil.Replace(TRANSLATE_TABLE[i][j], "\n", "<br>");
					}
				}
				convertTranslateTable_ = true;
			}
			
			string t = StringUtil.Replace(text, "\n", "<br>");
			int s = 1;
			
			for (int i = 0; i < TRANSLATE_TABLE.Length; i++)
			{
				// A matching row needs column 0 equal to t and a column 1. The hit is returned in
				// its "<br>" form; a miss returns the original text.
				if (s < TRANSLATE_TABLE[i].Length && TRANSLATE_TABLE[i][0].Equals(t))
				{
					return TRANSLATE_TABLE[i][s];
				}
			}
			
			return text;
		}


		public static string LT(String text, String arg)
		{
			// Translating before substituting makes the lookup key on the template rather than on
			// the filled-in text.
			return StringUtil.Replace(KairoText.LT(text), arg);
		}
		
		
		public static string LT(String text, int arg)
		{
			return StringUtil.Replace(KairoText.LT(text), JString.ValueOf(arg));
		}
		
	}
}
