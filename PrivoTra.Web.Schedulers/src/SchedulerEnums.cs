using System;
using PrivoTra.Web.Serialization;
namespace PrivoTra.Web.Schedulers
{
# region TimeResolutions enum
    /// <summary>
    /// Decribes of Scheduler TimeSolution enum.
    /// </summary>
    /// <remarks>
    /// The enum value represents type of scheduler.
    /// </remarks>
    public enum TimeResolutions
    {
        /// <summary>
        /// Ordered from the coarsest span to the finest; code that compares or steps through values
        /// by their numeric order depends on this sequence.
        /// </summary>
        Year,
        Quarter,
        Month,
        Week,
        OneDay,
        HalfDay,
        SixHour,
        OneHour,
        HalfHour,
        QuartHour,
        TenMinutes,
        FiveMinutes,
        OneMinute
    }
# endregion
# region LinkLineMode enum
    /// <summary>
    /// Decribes of Scheduler LinkLineMode enum.
    /// </summary>
    /// <remarks>
    /// The enum value represents visual style of line linking SchedulerItem objects displayed  in a Scheduler control.
    /// </remarks>
    [JScriptSerializable]
    [JSDoc]
    public enum LinkLineMode
    {
        [JSDoc]
        ShowArrow = 0,
        [JSDoc]
        OnlyLine = 1,
        /// <summary>
        /// Unvisible below shares this value, so either name yields the same serialized number.
        /// </summary>
        [JSDoc]
        Invisible = 2,
        ///<summary>Invisible enum value should be used instead.</summary>
        [JSDoc]
        [Obsolete("Invisible enum value should be used instead.")]
        Unvisible = 2,
    }
# endregion
# region FreeTimeMode enum
    /// <summary>
    /// Decribes of Scheduler FreeTimeMode enum.
    /// </summary>
    /// <remarks>
    /// The enum value represents time slot mode.
    /// </remarks>
    [JScriptSerializable]
    [JSDoc]
    public enum FreeTimeMode
    {
        [JSDoc]
        Visible = 0,
        [JSDoc]
        Hidden = 1,
        [JSDoc]
        Collapsed = 2
    }
# endregion
# region ResourceSumMode enum
    /// <summary>
    /// Decribes of Scheduler ResourceSumMode enum.
    /// </summary>
    /// <remarks>
    /// The enum value represents sum mode of resources rows, if they  are expanded.
    /// </remarks>
    [JSDoc]
    [JScriptSerializable]
    public enum ResourceRowSumMode
    {
        /// <summary>
/// Expanded rows will not summarized
/// </summary>
        [JSDoc]
        None = 0,
        /// <summary>
        /// Sums only one level of expanded rows, between None and AllLevels.
        /// </summary>
        [JSDoc]
        OneLevel = 1,
        /// <summary>
/// Expanded rows are summarized on all levels
/// </summary>
        [JSDoc]
        AllLevels = 2
    }
# endregion
# region SchedulerColorsSchema enum
    /// <summary>
    /// Describes SchedulerColorsSchema enum.
    /// </summary>
    /// <remarks>
    /// The enum value represents colors of a control's elements.
    /// </remarks>
    public enum SchedulerColorsSchema
    {
        /// <summary>
        /// Values are explicit, so reordering the members keeps stored settings valid.
        /// </summary>
        None = 0,
        Standard = 1,
        Blue = 2,
        BlackAndWhite = 3,
        Chocolate = 4
    }
# endregion
# region SchedulerItemStyle enum
    /// <summary>
    /// Describes SchedulerItemStyle enum.
    /// </summary>
    /// <remarks>
    /// The enum value represents visual style of items displayed in a Scheduler control grid.
    /// </remarks>
    [JScriptSerializable]
    [JSDoc]
    public enum SchedulerItemStyle { 
    /// <summary>
    /// SchedulerItem display texts and is of various width
    /// </summary>
    [JSDoc]
    WithText = 0,
    /// <summary>
    /// SchedulerItem is a box of constat width and does not display any texts
    /// </summary>
    [JSDoc]
    SmallBox = 1 }
# endregion
# region SchedulerButton enum
    /// <summary>
    /// Describes SchedulerButton enum.
    /// </summary>
    /// <remarks>
    /// The enum value represents a button in a control caption toolbar.
    /// </remarks>
    [JScriptSerializable]
    [JSDoc]
    public enum SchedulerButton { 
    /// <summary>
    /// Numbered from zero to match the order in which the caption toolbar shows these buttons.
    /// </summary>
    [JSDoc]
    PreviousPage = 0, 
    [JSDoc]
    NextPage = 1 }
# endregion
# region AmPmMode enum
    /// <summary>
    /// Describes AmPmMode enum.
    /// </summary>
    /// <remarks>
    /// The enum value represents format of time displayed in a scheduler header.
    /// </remarks>
    public enum AmPmMode
    {
        /// <summary>
        /// System and ServerSystem name different sources of the time format; AmPm and Hours24 fix
        /// it regardless of either.
        /// </summary>
        System = 0,
        ServerSystem = 1,
        AmPm = 2,
        Hours24 = 3
    }
# endregion
# region SchedulerBehaviorOptions enum
    /// <summary>
    /// Describes SchedulerBehaviorOptions enum.
    /// </summary>
    /// <remarks>
    /// The enum option represents behaviour of a control.
    /// </remarks>
    [Flags]
    [JScriptSerializable]
    [JSDoc]
    public enum SchedulerBehaviorOptions
    {
        /// <summary>
/// Allow editing a text of SchedulerItem object
/// </summary>
        [JSDoc]
        EditableItemText = 1,
        /// <summary>
/// Allow editing a text of ResourceRow object
/// </summary>
        [JSDoc]
        EditableResourceText = 2,
        /// <summary>
/// Allow SchedulerItem to overlap
/// </summary>
        [JSDoc]
        AllowOverlapItems = 4,
        /// <summary>
        /// Flags are powers of two so they can be combined; 128 is unused, and a new flag must take
        /// a free bit.
        /// </summary>
        [JSDoc]
        AllowChangeLevelItem = 8,
        [JSDoc]
        AllowDraggingOutside = 16,
        [JSDoc]
        ResizeableResourcesPanel = 32,
        [JSDoc]
        ResizeableResourceColumns = 64,
        /// <summary>
        /// Encode Item Display Text
        /// </summary>
        [JSDoc]
        EncodeItemDisplayText = 256,
        /// <summary>
        /// Encode ResourceRow Display Text
        /// </summary>
        [JSDoc]
        EncodeResourceDisplayText = 512,
        /// <summary>
        /// Allows to use custom first day of week determined by ResourceCalendar.FirstDayOfWeek property on Week resolution
        /// </summary>
        [JSDoc]
        CustomFirstDayOfWeek=1024,
        /// <summary>
        /// No options
        /// </summary>
        [JSDoc]
        None = 0,
        /// <summary>
        /// A combination, not a single flag: AllowOverlapItems, AllowChangeLevelItem and the
        /// encoding and first-day flags are off by default.
        /// </summary>
        [JSDoc]
        Default = EditableItemText | EditableResourceText | AllowDraggingOutside | ResizeableResourcesPanel | ResizeableResourceColumns
    }
# endregion
# region SchedulerViewOptions enum
/// <summary>
    /// Describes SchedulerViewOptions enum.
    /// </summary>
    /// <remarks>
    /// The enum option represents a component of a control.
    /// </remarks>
    [Flags]
    [JScriptSerializable]
    [JSDoc]
    public enum SchedulerViewOptions
    {
        /// <summary>
        /// Each flag takes its own bit; the obsolete aliases below reuse 16 and 32, so HasFlag on
        /// either name gives the same result.
        /// </summary>
        [JSDoc]
        ShowFirstTimeline = 1,
        [JSDoc]
        ShowCaption = 2,
        [JSDoc]
        OverlappedBesideSelf = 4,
        [JSDoc]
        HandCursorOnItem = 8,
        [JSDoc]
        InvisibleVerticalScrollBar = 16,
        /// <summary>
/// ///InvisibleVerticalScrollBar should be used instead
/// </summary>
        [JSDoc]
        [Obsolete("The InvisibleVerticalScrollBar should be used instead.")]
        HideVerticalScrollbar = 16,
        [JSDoc]
        InvisibleHorizontalScrollBar = 32,
                /// <summary>
/// ///InvisibleHorizontalScrollBar should be used instead
/// </summary>
        [JSDoc]
        [Obsolete("The InvisibleHorizontalScrollBar should be used instead.")]
        HideHorizontalScrollBar = 32,
        /// <summary>
/// HideExpandedRowSum
/// </summary>
        [JSDoc]
        HideExpandedRowSum = 64,
        /// <summary>
        /// Show present time red line in timeline
        /// </summary>
        [JSDoc]
        ShowNowIndicatorInTimeline = 128,
        /// <summary>
        /// Show present time red line in table
        /// </summary>
        [JSDoc]
        ShowNowIndicatorInBody = 256,
        /// <summary>
        /// No view options
        /// </summary>
        [JSDoc]
        None = 0,
        /// <summary>
        /// A combination: both scroll bars stay visible, expanded row sums are shown, and the now
        /// indicator appears only in the timeline.
        /// </summary>
        [JSDoc]
        Default = ShowFirstTimeline | ShowCaption | OverlappedBesideSelf | ShowNowIndicatorInTimeline
    }
# endregion
# region SchedulerItemMode enum
    /// <summary>
    /// Describes SchedulerItemMode enum.
    /// </summary>
    /// <remarks>
    /// The enum value describes current state of a SchedulerItem object.
    /// </remarks>
    [JScriptSerializable]
    [JSDoc]
    public enum SchedulerItemChangeMode
    {
        /// <summary>
        /// User modifies date and time on beginning of item
        /// </summary>
        [JSDoc]
        ChangeBegin = 0,
        /// <summary>
        /// User modifies date and time on end of item
        /// </summary>
        [JSDoc]
        ChangeEnd = 1,
        /// <summary>
        /// User changes date nad time of item
        /// </summary>
        [JSDoc]
        Move = 2
    }
# endregion
# region SchedulerItemAllows enum
    /// <summary>
    /// Describes SchedulerItemAllows enum.
    /// </summary>
    /// <remarks>
    /// The enum option represents possible SchedulerItem modifications.
    /// </remarks>
    [Serialization.JScriptSerializable()]
    [JSDoc]
    [Flags()]
    public enum SchedulerItemAllows
    {
        /// <summary>
/// Allows modify appointment only in row resource
/// </summary>
        [JSDoc]
        ChangeResource = 1,
        /// <summary>
/// Allows modify appointment begin and end
/// </summary>
        [JSDoc]
        ChangeTime = 2,
        /// <summary>
/// Allows modify appointment only appointment begin (without changing appointment duration)
/// </summary>
        [JSDoc]
        ChangePeriod = 4,
        /// <summary>
/// Allows edit in place of SchedulerItem.Text
/// </summary>
        [JSDoc]
        TextEdit = 8,                
        /// <summary>
        /// Without the JSDoc attribute, unlike the other members.
        /// </summary>
        None = 0,
        /// <summary>
        /// Sets every permission bit, 1 | 2 | 4 | 8 = 15.
        /// </summary>
        All = ChangeResource | ChangeTime | ChangePeriod | TextEdit
    }
# endregion
# region SchedulerItemDragMode enum
    /// <summary>
    /// Describes SchedulerItemDragMode enum.
    /// </summary>
    /// <remarks>
    /// The enum value represents type of a drag&amp;drop operation moving SchedulerItem objects on a grid.
    /// </remarks>
    public enum SchedulerItemDragMode
    {
        /// <summary>
        /// Values are fixed explicitly so stored settings keep their meaning if members are
        /// reordered.
        /// </summary>
        None = 0,
        OnlyMe = 1,
        AllItems = 2,
        Children = 3,
        ChildrenIncrementOrder = 4,
        OnlyChangeRows = 5

    }
# endregion
# region SchedulerItemResizeMode enum
    /// <summary>
    /// Describes the SchedulerItemResizeMode enum.
    /// </summary>
    /// <remarks>
    /// The enum value represents type of a drag&amp;drop operation resizing SchedulerItem objects on a grid.
    /// </remarks>
    public enum SchedulerItemResizeMode
    {
        /// <summary>
        /// Values are fixed explicitly; the smart tag uses this type for both the begin and the end
        /// edge.
        /// </summary>
        None = 0,
        OnlyMe = 1,
        WithNeighbour = 2,
        IncrementOrder = 3,
        MoveNeighbours = 4
    }
# endregion    
}
namespace PrivoTra.Web.Schedulers
{   
    ///<summary>
    ///Describes SchedulerItemChangeReason enum
    ///</summary>
    ///<remarks>
    ///The enum value describes possible SchedulerItem modifications.
    ///</remarks>
    public enum SchedulerItemChangeReason
    {
        ///<summary>
        ///Enlarge or shrink an item size by changing beginning time
        ///</summary>
        ChangeBegin = 0,
        ///<summary>
        ///Enlarge or shrink an item size by changing ending time
        ///</summary>
        ChangeEnd = 1,
        ///<summary>
        ///Move item 
        ///</summary>
        Move = 2,
        /// <summary>
        /// The three neighbour reasons follow the first three in the same order, so each value
        /// minus 3 gives the matching change on the item itself.
        /// </summary>
        ChangeBeginNeighbour = 3,
        ChangeEndNeighbour = 4,
        MoveNeighbour = 5,
        ///<summary>
        ///Modify item text
        ///</summary>
        TextEdited = 6,
        /// <summary>
        /// The item itself dragged by the user: the same changes as ChangeBegin, ChangeEnd and Move.
        /// </summary>
        DraggedBegin = ChangeBegin,
        DraggedEnd = ChangeEnd,
        Dragged = Move,
        /// <summary>
        /// A copy of the item dropped by the user, in the same order.
        /// </summary>
        CopyDraggedBegin = 7,
        CopyDraggedEnd = 8,
        CopyDragged = 9
    }
    /// <summary>
    /// Reasons reported for changes to a resource row, numbered from zero.
    /// </summary>
    public enum ResourceRowChangeReason
    {
        TextEdited = 0,
        ExpandedClicked = 1
    }
}
