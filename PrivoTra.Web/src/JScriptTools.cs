using System;
using System.Text;

namespace PrivoTra.Web
{
	/// <summary>
	/// Helpers for values written into client script and read back from it.
	/// </summary>
	public static class JScriptTools
	{
		/// <summary>
		/// The script epoch: dates travel as the time since 1970-01-01, read in the browser as UTC.
		/// </summary>
		public static readonly DateTime DateZero = new DateTime(1970, 1, 1);

		/// <summary>
		/// Returns a double-quoted script string literal holding the text; null gives "null". The
		/// characters &lt; and &gt; are escaped too, so the literal may stand inside a script block.
		/// </summary>
		public static string QuoteString(string s)
		{
			if (s == null) return "null";
			StringBuilder sb = new StringBuilder(s.Length + 2);
			sb.Append('"');
			foreach (char c in s)
			{
				switch (c)
				{
					case '"': sb.Append("\\\""); break;
					case '\\': sb.Append("\\\\"); break;
					case '\n': sb.Append("\\n"); break;
					case '\r': sb.Append("\\r"); break;
					case '\t': sb.Append("\\t"); break;
					case '<': sb.Append("\\x3C"); break;
					case '>': sb.Append("\\x3E"); break;
					default:
						if (c < ' ' || c == '\u2028' || c == '\u2029') sb.AppendFormat("\\u{0:X4}", (int)c);
						else sb.Append(c);
						break;
				}
			}
			sb.Append('"');
			return sb.ToString();
		}

		/// <summary>
		/// Returns the date that lies the given number of milliseconds after DateZero.
		/// </summary>
		public static DateTime GetDate(long milliseconds)
		{
			return DateZero.AddMilliseconds(milliseconds);
		}

		/// <summary>
		/// Returns the day number that the browser's getUTCDay gives for the day (Sunday is 0).
		/// </summary>
		public static int GetDayOfWeek(DayOfWeek day)
		{
			return (int)day;
		}
	}
}
