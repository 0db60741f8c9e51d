namespace System
{
	/// <summary>
	/// Korean particles that follow a word: the first form after a final consonant (batchim), the second
	/// after a vowel; "으로" also takes the second form after ㄹ. A word not ending in a Hangul syllable
	/// takes the second form.
	/// </summary>
	public static class KoreanStringExtension
	{
		public static string GetJosa(this string word, string withBatchim, string withoutBatchim)
		{
			if (string.IsNullOrEmpty(word))
			{
				return withoutBatchim;
			}
			char last = word[word.Length - 1];
			if (last < '\uAC00' || last > '\uD7A3')
			{
				return withoutBatchim;
			}
			int jong = (last - 0xAC00) % 28;
			if (jong == 0 || (jong == 8 && withBatchim == "으로"))
			{
				return withoutBatchim;
			}
			return withBatchim;
		}
	}
}
