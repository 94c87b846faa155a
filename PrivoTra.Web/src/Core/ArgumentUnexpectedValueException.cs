using System;

namespace PrivoTra.Core
{
	/// <summary>
	/// The exception thrown when an argument holds a value that the method does not expect.
	/// </summary>
	[Serializable]
	public class ArgumentUnexpectedValueException : ArgumentException
	{
		public ArgumentUnexpectedValueException(string paramName)
			: base("Unexpected value.", paramName)
		{
		}
	}
}
