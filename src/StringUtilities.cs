public static class StringUtilities 
{
	/// <summary>
	/// Keeps spaces, ASCII digits and letters, and a few code ranges above 0x7F. Each other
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
				(charCode >= 0x80 && charCode <= 0x90) || // Â°Â±Â²Â³Â´
				(charCode >= 0x93 && charCode <= 0x97) || // ²ÂµÃâ
				charCode == 0x99 ||
				charCode == 0x9A ||
				(charCode >= 0xA0 && charCode <= 0xA5))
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
