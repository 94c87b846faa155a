using System;
using System.Globalization;

namespace PrivoTra.Core
{
	/// <summary>
	/// A format provider for labels whose arguments are plain objects: an argument that is not
	/// IFormattable is written by its ToString, whatever the format; others use the culture.
	/// </summary>
	public sealed class ExtendedFormatter : IFormatProvider, ICustomFormatter
	{
		private readonly CultureInfo culture;

		private ExtendedFormatter(CultureInfo culture)
		{
			this.culture = culture;
		}

		public static ExtendedFormatter CurrentCulture
		{
			get { return new ExtendedFormatter(CultureInfo.CurrentCulture); }
		}

		public object GetFormat(Type formatType)
		{
			return formatType == typeof(ICustomFormatter) ? this : culture.GetFormat(formatType);
		}

		public string Format(string format, object arg, IFormatProvider formatProvider)
		{
			IFormattable formattable = arg as IFormattable;
			if (formattable != null) return formattable.ToString(format, culture);
			return arg == null ? string.Empty : arg.ToString();
		}
	}
}
