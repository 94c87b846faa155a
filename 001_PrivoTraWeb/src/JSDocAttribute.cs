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
	}
}
