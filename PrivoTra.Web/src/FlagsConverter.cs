using System;
using System.ComponentModel;
using System.Globalization;

namespace PrivoTra.Web
{
	/// <summary>
	/// Converts a flags enumeration from and to text, its names separated by commas.
	/// </summary>
	public class FlagsConverter : EnumConverter
	{
		public FlagsConverter(Type type)
			: base(type)
		{
		}

		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			string s = value as string;
			if (s != null)
				return Enum.Parse(EnumType, s.Replace('|', ','), true);
			return base.ConvertFrom(context, culture, value);
		}
	}
}
