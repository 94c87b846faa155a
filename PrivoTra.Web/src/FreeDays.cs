namespace PrivoTra.Web
{
	/// <summary>
	/// Defines a set of modes for weekdays when a calendar is in Diary mode.
	/// </summary>
	public enum FreeDays
	{
		/// <summary>
		/// No weekdays are considered free.
		/// </summary>
		None,
		/// <summary>
		/// Sundays are considered free.
		/// </summary>
		Sunday,
		/// <summary>
		/// Weekends are considered free.
		/// </summary>
		Weekend,
	}
}
