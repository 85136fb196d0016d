using System;
using System.Text;

/// <summary>
/// Formats and parses lengths given in feet, inches and inch fractions
/// </summary>
[System.Runtime.InteropServices.ComVisible(false)]
public sealed class ImperialFormatter
{
	#region Format and parse strings

	/// <summary>
	/// Builds text such as 5' 3 1/2". Zero or negative parts are left out, and a fraction needs
	/// both numerator and denominator above zero.
	/// </summary>
	public static string FormatFeetInchesFraction(int feet, int inches, int numerator, int denominator)
	{
		StringBuilder builder = new StringBuilder();
		if (feet > 0)
		{
			builder.Append(feet);
			builder.Append('\'');
		}
		if (inches > 0)
		{
			if (feet > 0)
				builder.Append(' ');
			builder.Append(inches);
		}
		if (numerator > 0 && denominator > 0)
		{
			if (feet > 0 || inches > 0)
				builder.Append(' ');
			builder.Append(numerator);
			builder.Append('/');
			builder.Append(denominator);
			builder.Append('"');

		}
		else if (inches > 0)
		{
			builder.Append('"');
		}

		if (builder.Length > 0)
			return builder.ToString();

		// Reached only when feet, inches and fraction are all left out.
		return StringTable.Get(-142433951);
	}

	/// <summary>
	/// Reads the integer before the first separator, so "12'" gives 12. Returns false if the
	/// separator is absent or the prefix is not an integer.
	/// </summary>
	private static bool TryParsePrefix(string text, char separator, out int value)
	{
		value = 0;
		int index = text.IndexOf(separator);
		if (index != -1)
		{
			if (Int32.TryParse(text.Substring(0, index), out value))
				return true;
		}
		return false;
	}

	/// <summary>
	///	Parses a length of the form feet' inches numerator/denominator"
	/// </summary>
	public static bool TryParseFeetInches(string text, out int feet, out int inches
						, out int numerator, out int denominator)
	{
		feet = 0;
		inches = 0;
		numerator = 0;
		denominator = 0;

		// Quote marks are located through FeetInchesFraction, and the characters found there are
		// used as the separators below.
		int singleQuote = FeetInchesFraction.IndexOfSingleQuote(text);
		int doubleQuote = FeetInchesFraction.IndexOfDoubleQuote(text);
		if (singleQuote == -1 && doubleQuote == -1)
			return false;
		#region look for positional flags
		char feetMark = singleQuote == -1 ? '\'' : text[singleQuote];
		char inchMark = doubleQuote == -1 ? '"' : text[doubleQuote];
		// Parts are taken in the order feet, inches, fraction. A missing part is skipped, and the
		// parse stops early with true when the parts run out. A space is put after the feet mark,
		// so "5'3\"" splits as "5' 3\"".
		string[] parts = text.Replace(feetMark.ToString(), feetMark + " ").Split(new char[] {' '}, StringSplitOptions.RemoveEmptyEntries);
		if (parts.Length == 0)
			return false;
		#endregion

		int index = 0;

		// feet
		if (TryParsePrefix(parts[index], feetMark, out feet))
			++index;
		if (index >= parts.Length)
			return true;

		// inches
		if (!TryParsePrefix(parts[index], inchMark, out inches))
		{
			// Bare inches without a mark are accepted, so "5' 3 1/2"" gives 5, 3, 1, 2.
			if (Int32.TryParse(parts[index], out inches))
				++index;
		}
		else
			++index;

		if (index >= parts.Length)
			return true;

		// fraction
		string part = parts[index];
		if (TryParsePrefix(part, '/', out numerator))
		{
			part = part.Substring(part.IndexOf('/') + 1);
			// A fraction without a closing inch mark fails, and the numerator is reset to 0.
			if (!TryParsePrefix(part, inchMark, out denominator))
			{
				numerator = 0;
				return false;
			}
		}
		// A last part that is not a fraction is ignored and the result is still true.
		return true;
	}

	/// <summary>
	/// Creates a string with inches and fraction only
	/// </summary>
	public static string FormatInchesFraction(int inches, int numerator, int denominator)
	{
		StringBuilder builder = new StringBuilder();
		if (inches > 0)
		{
			builder.Append(inches);
		}
		if (numerator > 0 && denominator > 0)
		{
			if (inches > 0)
				builder.Append(' ');
			builder.Append(numerator);
			builder.Append('/');
			builder.Append(denominator);
		}
		return builder.ToString();
	}

	public static string Format(double value)
	{
		int feet;
		int inches;
		int numerator;
		int denominator;

		bool withFeet;
		// Falls back to plain number formatting when the value cannot be decomposed.
		if (Distance.TryDecompose(value, out withFeet, out feet, out inches, out numerator, out denominator))
		{
			if (withFeet)
				return FormatFeetInchesFraction(feet, inches, numerator, denominator);
			return FormatInchesFraction(inches, numerator, denominator);
		}
		return value.ToString(StringTable.Get(-142433944));
	}

	/// <summary>
	/// converts a length in inches to a string with feet, inches and fraction
	/// </summary>
	public static string FormatFeetInchesRounded(double value)
	{
		int feet;
		int inches;
		int numerator;
		int denominator;
		SplitFeetInches(value, out feet, out inches, out numerator, out denominator);
		return FormatFeetInchesFraction(feet, inches, numerator, denominator);
	}

	/// <summary>
	/// converts a length in inches to a string with inches and fraction; feet are always 0
	/// </summary>
	public static string FormatInchesRounded(double value)
	{
		int inches;
		int numerator;
		int denominator;
		SplitInches(value, out inches, out numerator, out denominator);
		return FormatFeetInchesFraction(0, inches, numerator, denominator);
	}
	#endregion

	#region Split a double

	/// <summary>
	/// splits e.g. 10.5 into 0 feet, 10 inches and 1/2
	/// </summary>
	public static void SplitFeetInches(double value, out int feet, out int inches, out int numerator, out int denominator)
	{
		// Floor rounds negative values down, so -1 gives -1 feet and 11 inches.
		// FormatFeetInchesFraction then drops the negative feet.
		feet = (int)System.Math.Floor(value / 12d);
		value -= feet * 12;
		inches = (int)System.Math.Floor(value);
		value -= inches;

		numerator = 0;
		denominator = 0;
		// Only the fraction below one inch is converted, so 10.5 leaves 0.5 for a 1/2.
		Fraction.DecimalToFraction(value, 2, 100, ref numerator, ref denominator);
	}

	/// <summary>
	/// splits e.g. 10.5 into 10 inches and 1/2
	/// </summary>
	public static void SplitInches(double value, out int inches, out int numerator, out int denominator)
	{
		inches = (int)System.Math.Floor(value);
		value -= inches;
		numerator = 0;
		denominator = 0;

		Fraction.DecimalToFraction(value, 2, 100, ref numerator, ref denominator);

	}
	#endregion


}
