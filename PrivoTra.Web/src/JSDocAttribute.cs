using System;

namespace PrivoTra.Web
{
	[AttributeUsage(AttributeTargets.All)]
	public sealed class JSDocAttribute : Attribute
	{
		private bool setOnly;
		private bool getOnly;
		private bool scriptOnly;

		public bool SetOnly
		{
			get { return setOnly; }
			set { setOnly = value; }
		}

		public bool GetOnly
		{
			get { return getOnly; }
			set { getOnly = value; }
		}

		/// <summary>
		/// Reads true only when both flags are set; assigning it sets or clears both flags
		/// together.
		/// </summary>
		public bool GetAndSet
		{
			get { return getOnly && setOnly; }
			set { getOnly = setOnly = value; }
		}

		public bool ScriptOnly
		{
			get { return scriptOnly; }
			set { scriptOnly = value; }
		}

		/// <summary>
		/// The name the member is documented under, where it differs from its own.
		/// </summary>
		public string Alias { get; set; }

		/// <summary>
		/// The C# type documented for a member whose script type says less.
		/// </summary>
		public string CsType { get; set; }

		/// <summary>
		/// False for a member that script may read but not change.
		/// </summary>
		public bool Mutable { get; set; } = true;

		/// <summary>
		/// The C# expression a documented member starts with.
		/// </summary>
		public string CsInit { get; set; }

		/// <summary>
		/// The C# modifier documented for the member, such as "virtual".
		/// </summary>
		public string CsModifier { get; set; }

		/// <summary>
		/// True for a member documented on the class only, not on its interface.
		/// </summary>
		public bool INotOnly { get; set; }
	}
}
