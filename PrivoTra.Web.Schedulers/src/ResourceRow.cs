/*
 * Represents one resource row of a Scheduler: its column texts, display texts, styles, scheduled
 * items and a tree of child rows. The internal collection field links the row to its owning
 * ResourceRowCollection, and both Scheduler and Parent are read from it. attach and detach walk
 * the child subtree to keep depth and the children's scheduler link in step, and each row in the
 * walk calls Resync on the scheduler's items. InitRender, recursive over children, prepares each
 * item, can lay overlapping items side by side, and stores the resulting count in hItems, which
 * MySerializableAttribute adds to the serialized row as HItems.
 */
namespace PrivoTra.Web.Schedulers {
  using System;
  using System.Collections.Generic;
  using System.ComponentModel;
  using System.Diagnostics;
  using System.Web.UI;
  using System.Web.UI.WebControls;
  using PrivoTra.Core;
  using PrivoTra.Web.Serialization;
  [JSDoc]
  [ParseChildren(true, ChildrenAsProperties=true)]
  [ToolboxItem(false)]
  [DesignTimeVisible(false)]
  [MySerializable]
  public class ResourceRow {

    public ResourceRow() {
    }

    public ResourceRow(params string[] texts) {
      this.texts = texts;
    }

    /// <summary>
    /// Set while the row sits in a collection. Scheduler, Parent, attach, detach and the change
    /// notifications all go through it.
    /// </summary>
    internal ResourceRowCollection collection;

    [JSDoc]
    [Browsable(false)]
    public Scheduler Scheduler {
      get {
        return collection == null ? null : collection.scheduler;
      }
    }

    [JSDoc]
    [Browsable(false)]
    public ResourceRow Parent {
      // Null both for a top-level row and for a row outside any collection.
      get { return collection == null ? null : collection.parent; }
    }

    string[] displayTexts;
    Unit height = Unit.Empty;
    string sumText = "";
    string sumTooltip;
    ResourceRowSumMode sumMode = ResourceRowSumMode.None;
    bool visible = true;
    bool expanded = true;
    bool allowDrag = true;
    bool sumItemsIntoOne = false;
    bool allowEdit = true;
    object tag;
    internal RegionInfo headerStyle;
    internal RegionInfo bodyStyle;
    RegionInfo sumStyle;
    string[] texts;
    string resourceID = "";
    internal SchedulerItemCollection items;
    ResourceRowCollection childRows;
    int hItems;
    /// <summary>
    /// Nesting depth: 0 for a top-level row and the parent's depth plus 1 below it. It is computed
    /// in attach and reset to 0 in detach.
    /// </summary>
    int deep;

    [Browsable(false)]
    [JSDoc]
    public int Deep { get { return deep; } }

    internal sealed class MySerializableAttribute : JScriptSerializableAttribute {
      protected override void Initialize(JScriptSerializer serializer) {
        // Adds a computed HItems value, read from the private hItems field that InitRender fills,
        // to the row's serialized form.
        serializer.Add<ResourceRow, int>("HItems", Serializable, instance => instance.hItems);
      }
    }

    #region Drwaing methods

    public override string ToString() {
      // Null texts give an empty string. Null entries inside the array join as empty text, so
      // {"A", null, "C"} gives "A,,C".
      return texts == null ? "" : string.Join(",", texts);
    }

    [Category("Appearance")]
    [DefaultValue(null)]
    [Description("Denotes an array of texts displayed in a column.")]
    [TypeConverter(typeof(StringArrayConverter))]
    [Localizable(true)]
    [JScriptSerializable]
    public string[] DisplayTexts {
      get { return displayTexts; }
      // Null, an empty array or a single empty string all store null, so an empty designer value
      // clears the texts instead of keeping one blank entry.
      set { displayTexts = value == null || value.Length == 0 || (value.Length == 1 && string.IsNullOrEmpty(value[0])) ? null : value; }
    }

    [JSDoc]
    public void SetDisplayText(int index, string value) {
      // Grows the array to the next multiple of 5 above index and copies the old entries. For
      // example, index 7 on a null array gives length (7/5+1)*5 = 10, and index 5 on a length-5
      // array also gives 10.
      if (displayTexts == null || displayTexts.Length <= index) {
        var strings = new string[(index / 5 + 1) * 5];
        if (displayTexts != null)
          displayTexts.CopyTo(strings, 0);
        displayTexts = strings;
      }
      displayTexts[index] = value;
    }

    [JSDoc]
    public string GetDisplayText(int index) {
      // Returns "" only for an index past the end. Slots created by growth stay null until set, so
      // they read as null.
      return displayTexts == null || displayTexts.Length <= index ? "" : displayTexts[index];
    }

    [Category("Appearance")]
    [DefaultValue("")]
    [Description("Text passed to a SchedulerItem object (SchedulerItem.Text property), that will be created automatically to sum all items from child ResourceRow objects.")]
    [JScriptSerializable]
    [Localizable(true)]
    public string SumText {
      get { return sumText; }
      // Stores "" for null or empty input, whereas SumTooltip stores null for the same input.
      set { sumText = string.IsNullOrEmpty(value) ? "" : value; }
    }

    [Category("Appearance")]
    [DefaultValue(null)]
    [Description("Text passed to a SchedulerItem object as a tooltip (SchedulerItem.Tooltip property), that will be created automatically to sum all items from child ResourceRow objects.")]
    [JScriptSerializable]
    [Localizable(true)]
    public string SumTooltip {
      get { return sumTooltip; }
      set { sumTooltip = string.IsNullOrEmpty(value) ? null : value; }
    }

    [Category("Appearance")]
    [DefaultValue(typeof(Unit), "")]
    [Description("Determines height of a ResourceRow object displaying on a grid.")]
    [JScriptSerializable, JSDoc]
    public Unit Height {
      get { return height; }
      set { height = value; }
    }

    [Category("Behavior")]
    [DefaultValue(true)]
    [Description("Determines whether a row is visible in a scheduler.")]
    [JScriptSerializable, JSDoc]
    public bool Visible {
      get { return visible; }
      set { visible = value; }
    }

    [Category("Behavior")]
    [DefaultValue(true)]
    [Description("Determines whether a row is expanded (e.i. all child rows in a ChildRows collection are visible).")]
    [JScriptSerializable, JSDoc]
    public bool Expanded {
      get { return expanded; }
      set { expanded = value; }
    }

    [Category("Behavior")]
    [DefaultValue(true)]
    [Description("Controls a possibility to drag&amp;drop and change sizes of SchedulerItem objects in a given row.")]
    [JScriptSerializable, JSDoc(GetOnly = true)]
    public bool AllowDrag {
      get { return allowDrag; }
      set { allowDrag = value; }
    }

    [Category("Behavior")]
    [DefaultValue(ResourceRowSumMode.None)]
    [Description("Determines a way to sum SchedulerItem objects in child ResourceRow rows.")]
    [JScriptSerializable]
    public ResourceRowSumMode SumMode {
      get { return sumMode; }
      set { sumMode = value; }
    }

    [Category("Behavior")]
    [DefaultValue(false)]
    [Description("Sum children items into one no divided item.")]
    [JScriptSerializable, JSDoc(GetOnly = true)]
    public bool SumItemsIntoOne {
      get { return sumItemsIntoOne; }
      set { sumItemsIntoOne = value; }
    }

    [Category("Behavior")]
    [DefaultValue(true)]
    [Description("Indicates whether strings  in this row can be edited.")]
    [JScriptSerializable, JSDoc(GetOnly = true)]
    public bool AllowEdit {
      get { return allowEdit; }
      set { allowEdit = value; }
    }

    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public object Tag {
      get { return tag; }
      set { tag = value; }
    }

    [Category("Styles")]
    [Description("Determines a style of all texts of a row.")]
    [NotifyParentProperty(true)]
    [JScriptSerializable(InnerValues = true)]
    [PersistenceMode(PersistenceMode.InnerProperty)]
    public RegionInfo HeaderStyle {
      get {
        // Created on first read unless the Scheduler is serializing, so an unset style reads as
        // null only then.
        if (headerStyle == null)
          if (Scheduler == null || !Scheduler.DuringSerialization)
            headerStyle = new RegionInfo();
        return headerStyle;
      }
    }

    [Category("Styles")]
    [Description("Determines a style of a row in a main part of a control (containing items).")]
    [NotifyParentProperty(true)]
    [JScriptSerializable(InnerValues = true)]
    [PersistenceMode(PersistenceMode.InnerProperty)]
    public RegionInfo BodyStyle {
      get {
        if (bodyStyle == null)
          if (Scheduler == null || !Scheduler.DuringSerialization)
            bodyStyle = new RegionInfo();
        return bodyStyle;
      }
    }

    [Category("Styles")]
    [Description("Determines a style to display SchedulerItem objects summing child objects.")]
    [NotifyParentProperty(true)]
    [JScriptSerializable(InnerValues = true)]
    [PersistenceMode(PersistenceMode.InnerProperty)]
    public RegionInfo SumStyle {
      get {
        // Built with the true argument, unlike HeaderStyle and BodyStyle. Like them, it is left
        // null while the Scheduler serializes.
        if (sumStyle == null)
          if (Scheduler == null || !Scheduler.DuringSerialization)
            sumStyle = new RegionInfo(true);
        return sumStyle;
      }
    }

    #endregion

    [Category("Data")]
    [DefaultValue(null)]
    [Description("Denotes a table of texts being values for particular columns.")]
    [TypeConverter(typeof(StringArrayConverter))]
    [Localizable(true)]
    [JScriptSerializable]
    public string[] Texts {
      get { return texts; }
      // Uses the same normalization as DisplayTexts. The params constructor writes the field
      // directly and skips it, so an empty array passed there is kept as is.
      set { texts = value == null || value.Length == 0 || (value.Length == 1 && string.IsNullOrEmpty(value[0])) ? null : value; }
    }

    [JSDoc]
    public void SetText(int index, string value) {
      if (texts == null || texts.Length <= index) {
        // Follows the same growth rule as SetDisplayText: index 12 on a shorter array grows it to
        // length 15 and keeps the earlier texts.
        var strings = new string[(index / 5 + 1) * 5];
        if (texts != null)
          texts.CopyTo(strings, 0);
        texts = strings;
      }
      texts[index] = value;
    }

    [JSDoc]
    public string GetText(int index) {
      return texts == null || texts.Length <= index ? "" : texts[index];
    }

    [Category("Data")]
    [DefaultValue("")]
    [Description("Resource identifier used to search for objects in a collection.")]
    [JScriptSerializable, JSDoc(GetOnly = true)]
    public string ResourceID {
      get { return resourceID; }
      set {
        // Null is rejected, while an empty string is allowed and is the default.
        if (value == null) throw new ArgumentNullException("value");
        resourceID = value;
        // The owning collection is told of every assignment through MarkChangeKey, even when the
        // ID is unchanged.
        if (collection != null)
          collection.MarkChangeKey();
      }
    }

    [Category("Data")]
    [Description("Collection containing a list of SchedulerItem objects assigned to this row.")]
    [JScriptSerializable(InnerValues=true, Reference=true)]
    [PersistenceMode(PersistenceMode.InnerProperty)]
    public SchedulerItemCollection Items {
      get {
        // Created on first read with this row passed in. InitRender reads Items, so every rendered
        // row allocates one.
        if (items == null)
          items = new SchedulerItemCollection(this);
        return items;
      }
    }

    [Category("Data")]
    [Description("A collection of child ResourceRow objects building tree structure.")]
    [JScriptSerializable(InnerValues = true, Reference=true), JSDoc]
    [PersistenceMode(PersistenceMode.InnerProperty)]
    public ResourceRowCollection ChildRows {
      get {
        if (childRows == null)
          childRows = new ResourceRowCollection(this);
        return childRows;
      }
    }

    [JSDoc]
    public bool HasChildren() {
      return childRows != null && childRows.Count > 0;
    }

    #region Additional attaching, detaching, reset methods

    internal void attach() {
      // Requires collection and its scheduler to be set. Depth comes from the parent row's deep,
      // so a parent must be attached before its children, and this recursion keeps that order.
      deep = collection.parent == null ? 0 : collection.parent.deep + 1;
      if (childRows != null) {
        // The child collection gets the scheduler before the children attach, because each child's
        // attach reads it through collection.scheduler.
        childRows.scheduler = collection.scheduler;
        foreach (ResourceRow child in childRows)
          child.attach();
      }
      // Each row in the subtree calls Resync once, so attaching a subtree of n rows resyncs n
      // times.
      collection.scheduler.Items.Resync();
    }
    internal void detach() {
      // Resync runs first, while collection.scheduler is still reachable.
      collection.scheduler.Items.Resync();
      deep = 0;
      if (childRows != null) {
        foreach (ResourceRow child in childRows)
          child.detach();
        // Children detach before the child collection's scheduler is cleared, because their own
        // detach dereferences it.
        childRows.scheduler = null;
      }
    }

    #endregion

    internal void InitRender() {
      // Requires the row to be attached, because Scheduler is dereferenced without a null check.
      if (Scheduler.TraceData) 
        WebTools.Trace("ResourceRow [{0}] SchedulerItems:", ResourceID);
      SlotAllocator<SchedulerItem> slots = null;
      Dictionary<int, int> layerMap = null;
      // Slot allocation runs only when the OverlappedBesideSelf view flag is set. Otherwise the
      // items get no slot data here and hItems is 1.
      if ((Scheduler.ViewOptions & SchedulerViewOptions.OverlappedBesideSelf) != 0) {
        slots = new SlotAllocator<SchedulerItem>();
        slots.KeepSortOrder = true;
      }
      foreach (SchedulerItem item in Items) {
        item.InitRender();
        if (Scheduler.TraceData)
          WebTools.Trace(" [{0}]", item.ItemID);
        var to = item.DateEnd;
        // An end before the begin is clamped to the begin, so the allocator never receives a
        // negative span.
        if (to < item.DateBegin) to = item.DateBegin;
        if (slots != null) {
          int layer = 0;
          // Layer 0 stays 0, and other layers are renumbered in order of first appearance. Count
          // is read before the new key is stored, so layers 5, 5, 2 map to 1, 1, 2.
          if (item.Layer != 0) {
            if (layerMap == null) layerMap = new Dictionary<int, int>();
            if (!layerMap.TryGetValue(item.Layer, out layer))
              layer = layerMap[item.Layer] = layerMap.Count + 1;
          }
          slots.AddItem(item, layer, item.DateBegin, to);
        }
      }
      if (Scheduler.TraceData)
        WebTools.TraceLine();
      if (slots != null) {
        foreach (SlotAllocator<SchedulerItem>.Slot slot in slots.Items) {
          // Each slot's index and count are copied onto its item as nItem and nCount.
          slot.Item.nItem = slot.Index;
          slot.Item.nCount = slot.Count;
        }
        hItems = slots.MaxCount;
        // Any MaxCount below 1 is raised, so hItems is always at least 1.
        if (hItems < 1) hItems = 1;
      } else {
        hItems = 1;
      }
      // Children are prepared after the parent's own items, recursively, with trace output
      // indented one level per depth.
      if (HasChildren()) {
        if (Scheduler.TraceData)
          WebTools.TraceIndent();
        foreach (ResourceRow resource in ChildRows)
          resource.InitRender();
        if (Scheduler.TraceData)
          WebTools.TraceUnindent();
      }
    }
  }
}
