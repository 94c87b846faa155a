using System;
using System.Web.UI;

namespace PrivoTra.Web
{
	/// <summary>
	/// A GoControl that reads its data from a hierarchical data source (DataSourceID or
	/// DataSource). The data is read when the control is serialized, so binding does nothing more
	/// than mark the control bound.
	/// </summary>
	public abstract class GoHierarchicalDataBoundControl : GoControl
	{
		protected GoHierarchicalDataBoundControl(HtmlTextWriterTag tag, string clientObjectType)
			: base(tag, clientObjectType)
		{
		}

		/// <summary>
		/// Returns the data source named by DataSourceID, looked up in the naming containers
		/// from this control up to the page, or DataSource itself; null when neither is set.
		/// </summary>
		protected IHierarchicalDataSource GetDataSource()
		{
			if (!string.IsNullOrEmpty(DataSourceID))
			{
				Control found = null;
				for (Control c = NamingContainer; c != null && found == null; c = c.NamingContainer)
					found = c.FindControl(DataSourceID);
				IHierarchicalDataSource ds = found as IHierarchicalDataSource;
				if (ds == null)
					throw new InvalidOperationException("IHierarchicalDataSource not found: " + DataSourceID);
				return ds;
			}
			return DataSource as IHierarchicalDataSource;
		}

		protected override void PerformSelect()
		{
			RequiresDataBinding = false;
			OnDataBound(EventArgs.Empty);
		}

		protected override void ValidateDataSource(object dataSource)
		{
			if (dataSource != null && !(dataSource is IHierarchicalDataSource) && !(dataSource is IHierarchicalEnumerable))
				throw new InvalidOperationException("A hierarchical data source is expected.");
		}
	}
}
