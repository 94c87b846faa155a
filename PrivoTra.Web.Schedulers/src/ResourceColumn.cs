/*
 * Describes one resource column of a Scheduler: its header text, width, the index of the data it
 * shows, edit permission, header and row styles, and tree options. A column reaches its Scheduler
 * only through the internal collection field. While that field is null, Scheduler is null and
 * changing Text notifies nothing. The GetClientValue methods work out the header text and tree
 * image URLs for the client, and they return Missing.Value when nothing should be sent.
 */
namespace PrivoTra.Web.Schedulers {
  using System;
  using System.ComponentModel;
  using System.Diagnostics;
  using System.Web;
  using System.Web.UI;
  using System.Web.UI.WebControls;
  using PrivoTra.Web.Serialization;
  [JSDoc]
  [DebuggerDisplay("{Text}, DataIndex:{DataIndex}")]
  [ParseChildren(true)]
  [DefaultProperty("Text")]
  [ToolboxItem(false)]
  [DesignTimeVisible(false)]
  [JScriptSerializable]
  public class ResourceColumn {

    public ResourceColumn() {
    }

    public ResourceColumn(string text) {
      this.text = text;
    }

    public ResourceColumn(string text, int dataIndex) {
      this.text = text;
      this.dataIndex = dataIndex;
    }

    public ResourceColumn(string text, int dataIndex, Unit width) {
      this.text = text;
      this.dataIndex = dataIndex;
      this.width = width;
    }

    public override string ToString() {
      return Text;
    }

    [JSDoc]
    [Browsable(false)]
    public Scheduler Scheduler {
      get {
        // Null while the column belongs to no collection, which also lets the style getters create
        // their defaults freely.
        return collection == null ? null : collection.scheduler;
      }
    }

    internal ResourceColumnCollection collection;


    /// <summary>
    /// The 150-pixel default matches the DefaultValue attribute, so an unchanged width is not
    /// persisted by the designer.
    /// </summary>
    Unit width = Unit.Pixel(150);
    [Category("Appearance")]
    [DefaultValue(typeof(Unit), "150px")]
    [Description("Determins width of a column.")]
    [JScriptSerializable, JSDoc]
    public Unit Width {
      get { return width; }
      set { width = value; }
    }

    string text = "";
    [Category("Appearance")]
    [DefaultValue("")]
    [Description("Determines a text displayed as a header of this column.")]
    [Localizable(true)]
    [JScriptSerializable, JSDoc]
    public string Text {
      get { return text; }
      set {
        // Null and empty both store "", so Text never returns null. The owning collection, if any,
        // is told through MarkChangeKey on every assignment, even when the value is unchanged.
        text = string.IsNullOrEmpty(value) ? "" : value;
        if (collection != null)
          collection.MarkChangeKey();
      }
    }

    public string GetClientValueText(Control control) {
      // Appends a fixed HTML anchor, marked as a demo notice, after the header text. With an empty
      // Text the result starts with a space.
      return Text + " <a href=\"http://www.vendor.example/features/demo\" target=_blank title=\"The string displayed only in a demo version. This is a demo version of a calendar control. You can use a demo version only to verify scheduler�s operation.\">&gt;DEMO&lt;</a>";
    }

    int dataIndex;
    [Category("Behavior")]
    [DefaultValue(0)]
    [Description("Index of data displayed in this column.")]
    [JScriptSerializable, JSDoc(GetOnly = true)]
    public int DataIndex {
      get { return dataIndex; }
      set { dataIndex = value; }
    }

    bool allowEdit = true;
    [Category("Behavior")]
    [DefaultValue(true)]
    [Description("Indicates whether strings  in this column can be edited.")]
    [JScriptSerializable, JSDoc(GetOnly = true)]
    public bool AllowEdit {
      get { return allowEdit; }
      set { allowEdit = value; }
    }

    internal RegionInfo headerStyle;
    [Category("Styles")]
    [NotifyParentProperty(true)]
    [Description("Defines a style of a header of this column.")]
    [JScriptSerializable(InnerValues = true)]
    [PersistenceMode(PersistenceMode.InnerProperty)]
    public RegionInfo HeaderStyle {
      get {
        // Created on demand, except while the Scheduler is serializing. In that case an unset
        // style stays null and the getter returns null instead of creating an empty one.
        if (headerStyle == null)
          if (Scheduler == null || !Scheduler.DuringSerialization)
            headerStyle = new RegionInfo();
        return headerStyle;
      }
    }

    internal RegionInfo rowsStyle;
    [Category("Styles")]
    [NotifyParentProperty(true)]
    [Description("Defines a style to display rows in this column.")]
    [JScriptSerializable(InnerValues = true)]
    [PersistenceMode(PersistenceMode.InnerProperty)]
    public RegionInfo RowsStyle {
      get {
        // Follows the same lazy rule as HeaderStyle: null can come back only while the owning
        // Scheduler is serializing.
        if (rowsStyle == null)
          if (Scheduler == null || !Scheduler.DuringSerialization)
            rowsStyle = new RegionInfo();
        return rowsStyle;
      }
    }

    bool showTree;
    [Category("Tree")]
    [DefaultValue(false)]
    [Description("Determines whether a tree structure allowing to display and hide particular ResourceRow objects will be built for this column.")]
    [JScriptSerializable, JSDoc(GetOnly = true)]
    public bool ShowTree {
      get { return showTree; }
      set { showTree = value; }
    }

    Unit treeIndent = Unit.Pixel(15);
    [Category("Tree")]
    [DefaultValue(typeof(Unit), "15px")]
    [Description("Determines a margine added to leaves of a node.")]
    [JScriptSerializable, JSDoc]
    public Unit TreeIndent {
      get { return treeIndent; }
      set { treeIndent = value; }
    }

    string expandImageUrl;
    [Category("Tree")]
    [DefaultValue(null)]
    [Localizable(true)]
    [Description("Gets or sets the URL to a custom image for the expandable node indicator.")]
    [Editor("System.Web.UI.Design.UrlEditor, System.Design", typeof(System.Drawing.Design.UITypeEditor))]
    [UrlProperty]
    [JScriptSerializable, JSDoc]
    public string ExpandImageUrl {
      get { return expandImageUrl; }
      // Empty strings are stored as null, so the null checks in the GetClientValue methods treat
      // empty and unset alike.
      set { expandImageUrl = string.IsNullOrEmpty(value) ? null : value; }
    }

    public object GetClientValueExpandImageUrl(Control control) {
      // Without a tree no expand image is sent, whatever URLs are set.
      if (!ShowTree)
        return System.Reflection.Missing.Value;
      // The embedded default image applies only when all three URLs are unset. Setting any one of
      // them switches off the defaults for both expand and collapse images.
      if (ExpandImageUrl == null && CollapseImageUrl == null && NoExpandImageUrl == null)
        return control.Page.ClientScript.GetWebResourceUrl(typeof(Scheduler), "PrivoTra.Web.Schedulers.Properties.Expanded.jpg");
      // When resolving gives back the same string, or the URL is unset, Missing.Value is returned
      // and nothing is sent for it.
      var url = ExpandImageUrl == null ? null : control.Page.ResolveClientUrl(ExpandImageUrl);
      // Example: with only CollapseImageUrl set, url is null and equals ExpandImageUrl, so
      // Missing.Value is returned. A value of "~/img/plus.gif" resolves to a different
      // client-relative string, so that string is returned.
      if (url == ExpandImageUrl)
        return System.Reflection.Missing.Value;
      return url;
    }

    string collapseImageUrl;
    [Category("Tree")]
    [DefaultValue(null)]
    [Localizable(true)]
    [Description("Gets or sets the URL to a custom image for the collapsible node indicator.")]
    [Editor("System.Web.UI.Design.UrlEditor, System.Design", typeof(System.Drawing.Design.UITypeEditor))]
    [UrlProperty]
    [JScriptSerializable, JSDoc]
    public string CollapseImageUrl {
      get { return collapseImageUrl; }
      set { collapseImageUrl = string.IsNullOrEmpty(value) ? null : value; }
    }

    public object GetClientValueCollapseImageUrl(Control control) {
      // Mirrors GetClientValueExpandImageUrl, with the embedded collapsed image as the default.
      if (!ShowTree)
        return System.Reflection.Missing.Value;
      if (ExpandImageUrl == null && CollapseImageUrl == null && NoExpandImageUrl == null)
        return control.Page.ClientScript.GetWebResourceUrl(typeof(Scheduler), "PrivoTra.Web.Schedulers.Properties.Collapsed.jpg");
      var url = CollapseImageUrl == null ? null : control.Page.ResolveClientUrl(CollapseImageUrl);
      // An unset URL, or one that resolves to itself, yields Missing.Value, as for the expand
      // image.
      if (url == CollapseImageUrl)
        return System.Reflection.Missing.Value;
      return url;
    }

    string noExpandImageUrl;
    [Category("Tree")]
    [DefaultValue(null)]
    [Localizable(true)]
    [Editor("System.Web.UI.Design.UrlEditor, System.Design", typeof(System.Drawing.Design.UITypeEditor))]
    [Description("Gets or sets the URL to a custom image for the non-expandable node indicator.")]
    [UrlProperty]
    [JScriptUrlSerializable, JSDoc]
    public string NoExpandImageUrl {
      get { return noExpandImageUrl; }
      // Stored as null when empty. It counts in the all-unset test of both GetClientValue methods,
      // although neither of them returns it.
      set { noExpandImageUrl = string.IsNullOrEmpty(value) ? null : value; }
    }
  }
}
