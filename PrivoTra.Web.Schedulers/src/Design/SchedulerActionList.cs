/*
 * Provides the design-time smart-tag panel for a Scheduler control. GetSortedActionItems lists
 * three headed groups of property items, and each item names one of this class's properties by
 * string. The panel then reads and writes those properties, and each property reads from or writes
 * to the Scheduler that Component holds. Setters go through the control's PropertyDescriptor
 * rather than assigning the property directly, so a designer host can track the change as a
 * component edit. The boolean properties each map to one bit of an options flags enum, and their
 * setters write the whole enum back.
 */
using System;
using System.ComponentModel.Design;

namespace PrivoTra.Web.Schedulers.Design
{
    class SchedulerActionList:DesignerActionList
    {
        /// <summary>
        /// The base list is given the designer's Component, so every property below acts on that
        /// component.
        /// </summary>
        public SchedulerActionList(SchedulerDesigner designer):base(designer.Component)
        { }        
        
        /// <summary>
        /// The panel shows items in the order they are added here. Each property item's first
        /// argument must exactly match a public property name of this class, and its category must
        /// equal one of the header texts so it lands under that header.
        /// </summary>
        public override DesignerActionItemCollection GetSortedActionItems()
        {
            DesignerActionItemCollection items = new DesignerActionItemCollection();
            items.Add(new DesignerActionHeaderItem("Data"));
            items.Add(new DesignerActionPropertyItem("FirstDateTime", "First date-time", "Data", "First left date-time visible in the scheduler."));
            items.Add(new DesignerActionPropertyItem("Rows", "Resource rows", "Data", "A collection containing ResourceRow objects representing rows displayed in a list on the left side of a control and in its central part."));
            items.Add(new DesignerActionPropertyItem("Columns", "Resource columns", "Data", "A collection containing ResourceColumn objects representing columns of a list placed on a left side of a control."));
            items.Add(new DesignerActionHeaderItem("Appearance"));
            items.Add(new DesignerActionPropertyItem("TimeResolution", "Hours resolution", "Appearance", "Indicates how many minutes come to one column of the scheduler."));
            items.Add(new DesignerActionPropertyItem("NumberOfCols", "Number of Columns", "Appearance", "Number of columns visible in scheduler simultaineity."));
            items.Add(new DesignerActionPropertyItem("ShowCaption", "Show caption", "Appearance", "Determines whether to display a header of a control containing a title and navigation buttons enabling switch to the next and the previous period of time."));
            items.Add(new DesignerActionPropertyItem("Caption", "Caption", "Appearance", "Contains information displayed in a scheduler header."));
            items.Add(new DesignerActionHeaderItem("Behavior"));
            items.Add(new DesignerActionPropertyItem("EditableItemText", "Editable item text", "Behavior", "Allows to edit text in a SchedulerItem object. Text value can be edited if this flag is set and appropriate flag of a SchedulerItem.Allows property is set."));
            items.Add(new DesignerActionPropertyItem("EditableResourceText", "Editable resource texts", "Behavior", "Allows to edit text in a ResourceRow object. Editing text is possible when this property and a ResourceColumn.AllowEdit property are set."));
            items.Add(new DesignerActionPropertyItem("AllowOverlapItems", "Allow overlap items", "Behavior", "Allows SchedulerItem objects moved or objects with duration being changed using drag&amp;drop to overlap."));
            items.Add(new DesignerActionPropertyItem("DragItemMode", "Drag item mode", "Behavior", "Defines how a  drag&drop operation moving SchedulerItem objects on a grid works."));
            // This item and the next one carry empty descriptions, so the panel shows no hint text
            // for them.
            items.Add(new DesignerActionPropertyItem("ResizeBeginItemMode", "Resize begin item mode", "Behavior", ""));
            items.Add(new DesignerActionPropertyItem("ResizeEndItemMode", "Resize end item mode", "Behavior", ""));
            return items;
        }

        /// <summary>
        /// The cast throws if the designed component is not a Scheduler.
        /// </summary>
        Scheduler Scheduler { get { return (Scheduler)Component; } }
        public TimeResolutions TimeResolution
        {
            get { return Scheduler.TimeResolution; }
            // The descriptor is looked up by the string "TimeResolution". If the control's
            // property were renamed, the indexer would return null and this setter would fail.
            set { System.ComponentModel.TypeDescriptor.GetProperties(Scheduler)["TimeResolution"].SetValue(Scheduler, value); }
        }
        public int NumberOfCols
        {
            get { return Scheduler.NumberOfCols; }
            set { System.ComponentModel.TypeDescriptor.GetProperties(Scheduler)["NumberOfCols"].SetValue(Scheduler, value); }
        }
        public DateTime FirstDateTime
        {
            get { return Scheduler.FirstDateTime; }
            set { System.ComponentModel.TypeDescriptor.GetProperties(Scheduler)["FirstDateTime"].SetValue(Scheduler, value); }
        }
        /// <summary>
        /// Rows and Columns have no setter, so the panel cannot replace either collection; it only
        /// exposes the instance the control returns.
        /// </summary>
        public ResourceRowCollection Rows { get { return Scheduler.Rows; } }
        public ResourceColumnCollection Columns { get { return Scheduler.Columns; } }
        public string Caption
        {
            get { return Scheduler.Caption; }
            set { System.ComponentModel.TypeDescriptor.GetProperties(Scheduler)["Caption"].SetValue(Scheduler, value); }
        }
        public bool ShowCaption
        {
            get { return Scheduler.ViewOptions.HasFlag(SchedulerViewOptions.ShowCaption); }
            // The setter reads the current flags, sets or clears one bit, and writes back the
            // whole ViewOptions value, so the other view flags are kept. For example, starting
            // from Default (1|2|4|128 = 135) and switching the caption off gives 135 & ~2 = 133.
            set { System.ComponentModel.TypeDescriptor.GetProperties(Scheduler)["ViewOptions"].SetValue(Scheduler, value ? (Scheduler.ViewOptions | SchedulerViewOptions.ShowCaption) : (Scheduler.ViewOptions & (~SchedulerViewOptions.ShowCaption))); }
        }
        public bool EditableItemText
        {
            get { return Scheduler.BehaviorOptions.HasFlag(SchedulerBehaviorOptions.EditableItemText); }
            // This follows the same read-modify-write pattern on BehaviorOptions. Starting from
            // Default (1|2|16|32|64 = 115) and switching this off gives 115 & ~1 = 114, with all
            // other bits unchanged.
            set { System.ComponentModel.TypeDescriptor.GetProperties(Scheduler)["BehaviorOptions"].SetValue(Scheduler, value ? (Scheduler.BehaviorOptions | SchedulerBehaviorOptions.EditableItemText) : (Scheduler.BehaviorOptions & (~SchedulerBehaviorOptions.EditableItemText))); }
        }
        public bool EditableResourceText
        {
            get { return Scheduler.BehaviorOptions.HasFlag(SchedulerBehaviorOptions.EditableResourceText); }
            // This clears or sets only bit 2, leaving EditableItemText and the other behavior bits
            // as they were.
            set { System.ComponentModel.TypeDescriptor.GetProperties(Scheduler)["BehaviorOptions"].SetValue(Scheduler, value ? (Scheduler.BehaviorOptions | SchedulerBehaviorOptions.EditableResourceText) : (Scheduler.BehaviorOptions & (~SchedulerBehaviorOptions.EditableResourceText))); }
        }
        public bool AllowOverlapItems
        {
            get { return Scheduler.BehaviorOptions.HasFlag(SchedulerBehaviorOptions.AllowOverlapItems); }
            // AllowOverlapItems is not part of Default, so switching it on from Default gives 115
            // | 4 = 119.
            set { System.ComponentModel.TypeDescriptor.GetProperties(Scheduler)["BehaviorOptions"].SetValue(Scheduler, value ? (Scheduler.BehaviorOptions | SchedulerBehaviorOptions.AllowOverlapItems) : (Scheduler.BehaviorOptions & (~SchedulerBehaviorOptions.AllowOverlapItems))); }
        }
        public SchedulerItemDragMode DragItemMode
        {
            get { return Scheduler.DragItemMode; }
            // Plain enum properties like this one and the two resize modes pass the value straight
            // through the descriptor with no flag arithmetic.
            set { System.ComponentModel.TypeDescriptor.GetProperties(Scheduler)["DragItemMode"].SetValue(Scheduler, value); }
        }
        public SchedulerItemResizeMode ResizeBeginItemMode
        {
            get { return Scheduler.ResizeBeginItemMode; }
            set { System.ComponentModel.TypeDescriptor.GetProperties(Scheduler)["ResizeBeginItemMode"].SetValue(Scheduler, value); }
        }
        public SchedulerItemResizeMode ResizeEndItemMode
        {
            get { return Scheduler.ResizeEndItemMode; }
            set { System.ComponentModel.TypeDescriptor.GetProperties(Scheduler)["ResizeEndItemMode"].SetValue(Scheduler, value); }
        }
    }
}
