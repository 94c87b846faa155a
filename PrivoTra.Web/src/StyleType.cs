namespace PrivoTra.Web
{
	/// <summary>
	/// Indexes of the DataBag maps that hold font and text values: both are CSS styles.
	/// </summary>
	internal static class StyleType
	{
		public const int Font = 0;
		public const int Text = 0;
	}
}
