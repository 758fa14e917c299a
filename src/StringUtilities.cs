public static class StringUtilities 
{
	/// <summary>
	/// Keeps spaces, ASCII digits and letters, and a few accented letters. Each other
	/// character, punctuation included, becomes exactly one '?', so the length is kept.
	/// </summary>
	public static string ReplaceInvalidLettersWithQuestionMark(string textToCheck)
	{
		string res = string.Empty;
		char currentChar;

	    foreach (var current in textToCheck)
	    {
	        currentChar = current;
            int charCode = currentChar;

			if (charCode == ' '|| // espacio
				(charCode >= '0' && charCode <= '9') || // numeros
				(charCode >= 'A' && charCode <= 'Z') || // letras
				(charCode >= 'a' && charCode <= 'z') ||
				"ÇüéâäàåçêëèïîìÄÅÉôöòûùÖÜáíóúñÑ".IndexOf(currentChar) >= 0) // letras acentuadas
            {
				res += currentChar;
			}
			else
			{
				res += "?";
			}
		}
		return res;
	}
}
