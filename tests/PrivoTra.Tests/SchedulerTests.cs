/*
 * Covers the server-side rules of Scheduler: mapping between columns and dates, the ruler label
 * script, paging, reading of the posted state, keyed rows, and the lane assignment of
 * SlotAllocator. Hourly builds a one-hour scheduler that starts at midnight on Monday.
 * RulerScheduler exposes the protected init renderer, so label scripts can be matched as text. For
 * the posted state, the helpers T, Sec, New, List, Item and Row build the backtick-separated token
 * table that the serializer reads. The non-public isInitialized field is then set by reflection,
 * so RaiseCallbackEvent handles the posted event.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Web.UI;
using PrivoTra.Core;
using PrivoTra.Web;
using PrivoTra.Web.Schedulers;
using PrivoTra.Web.Serialization;
using Xunit;

namespace PrivoTra.Tests
{
    /// <summary>
    /// The server rules the client's drawing and posting rest on: display columns and dates,
    /// ruler labels, paging, the posted state, keyed rows and item lanes.
    /// </summary>
    public class SchedulerTests
    {
        /// <summary>
        /// Every expected date and column in these tests is derived from this first date.
        /// </summary>
        static readonly DateTime Monday = new DateTime(2025, 6, 2);

        static Scheduler Hourly(FreeTimeMode mode, int cols)
        {
            var sch = new Scheduler { TimeResolution = TimeResolutions.OneHour, FreeTimeMode = mode, NumberOfCols = cols };
            sch.FirstDateTime = Monday;
            return sch;
        }

        [Fact]
        public void HiddenFreeTimeMapsDisplayColumnsToWorkingHours()
        {
            var sch = Hourly(FreeTimeMode.Hidden, 16);
            // Column 0 is 08:00 although FirstDateTime is midnight, because hidden free time skips
            // to the first working hour. Eight hours are shown each day, 08:00 to 15:00.
            Assert.Equal(Monday.AddHours(8), sch.CalcDateTime(0));
            // Column 8 follows 15:00 and is the next day's 08:00; the fraction is kept.
            Assert.Equal(Monday.AddDays(1).AddHours(8.5), sch.CalcDateTime(8.5m));
            // This is the inverse mapping: the next day's 09:00 is one column past column 8, so it
            // is column 9.
            Assert.Equal(9, sch.CalcColumn(Monday.AddDays(1).AddHours(9)));
            // A time in the hidden evening falls on the next shown column.
            Assert.Equal(8, sch.CalcColumn(Monday.AddHours(20)));
        }

        [Fact]
        public void MonthColumnFractionsFollowTheRealMonthLength()
        {
            var sch = new Scheduler { TimeResolution = TimeResolutions.Month, NumberOfCols = 12 };
            sch.FirstDateTime = new DateTime(2025, 1, 1);
            // Column 1 is February, which has 28 days in 2025. Half of it is 14 days, so 1.5 lands
            // on 15 February at 00:00.
            Assert.Equal(new DateTime(2025, 2, 15), sch.CalcDateTime(1.5m));
            // March has 31 days, and 16 March at 12:00 is 15.5 days in, exactly half the month,
            // which gives 2.5.
            Assert.Equal(2.5m, sch.CalcColumnExact(new DateTime(2025, 3, 16, 12, 0, 0)));
        }

        /// <summary>
        /// Lets a test render the client init object to a string and search it for label code.
        /// </summary>
        class RulerScheduler : Scheduler
        {
            public string Init()
            {
                var sb = new StringBuilder();
                RenderInitClientObject(sb);
                return sb.ToString();
            }
        }

        [Fact]
        public void HourLabelsRestartAfterEachCollapsedNightAndCollapsedColumnsAreBoundaries()
        {
            var sch = new RulerScheduler { TimeResolution = TimeResolutions.OneHour, FreeTimeMode = FreeTimeMode.Collapsed, NumberOfCols = 20 };
            sch.FirstDateTime = Monday;
            sch.Columns.Add(new ResourceColumn());
            string init = sch.Init();
            // Column 0 is the collapsed night, 1-8 are 08:00-15:00, 9 the collapsed evening and
            // night, 10-17 the next day, and so on; a label every third hour of each run.
            Assert.Contains("go.FindArr([1,4,7,10,13,16,19],v)!==''?go.GetHourName(this.mapCol(v)", init);
            // The collapsed columns get an empty label.
            Assert.Contains("case 0:case 9:case 18:return'';", init);
            // Column 10 opens the second run, so its date label is the next day's long date.
            Assert.Contains("case 10:return'" + Monday.AddDays(1).ToString("D"), init);
            // On the server, that same column maps to the next day at 08:00, which agrees with the
            // label.
            Assert.Equal(Monday.AddDays(1).AddHours(8), sch.CalcDateTime(10));
        }

        [Fact]
        public void YearLabelsWithAFormatAreWrittenForEveryFifthYearAsOnTheServer()
        {
            var sch = new RulerScheduler { TimeResolution = TimeResolutions.Year, NumberOfCols = 12, DateLabelFormat = "{0:yyyy}" };
            sch.FirstDateTime = new DateTime(2021, 1, 1);
            sch.Columns.Add(new ResourceColumn());
            string init = sch.Init();
            // Captures each case number and the leading digits of its label inside the switch of
            // the init script.
            var cases = System.Text.RegularExpressions.Regex.Matches(init.Substring(init.IndexOf("switch(v){")), @"case (\d+):return'(\d+)");
            // Columns 0 to 11 are the years 2021 to 2032. Labels appear at column 0 and at the
            // multiples of five: 2025 at column 4 and 2030 at column 9.
            Assert.Equal("0:2021 4:2025 9:2030", string.Join(" ", cases.Cast<System.Text.RegularExpressions.Match>().Select(m => m.Groups[1] + ":" + m.Groups[2])));
        }

        [Fact]
        public void TreeColumnWithOnlyOneImageSetIsSentToTheBrowser()
        {
            var sch = new Scheduler { ID = "s" };
            new Page().Controls.Add(sch);
            // Each tree column sets only one of its two images. Both URLs must still appear,
            // quoted, in the serialized load script.
            sch.Columns.Add(new ResourceColumn { ShowTree = true, CollapseImageUrl = "collapse.gif" });
            sch.Columns.Add(new ResourceColumn { ShowTree = true, ExpandImageUrl = "expand.gif" });
            string load = ((JScriptSerializer)JScriptSerializer.FromType(typeof(Scheduler))).SerializeToScript(sch, new JScriptSerializer.Parameters { Control = sch });
            Assert.Contains("\"collapse.gif\"", load);
            Assert.Contains("\"expand.gif\"", load);
        }

        [Fact]
        public void NextAndPreviousPageMoveTheWindowByItsLength()
        {
            var sch = new Scheduler { TimeResolution = TimeResolutions.OneDay, NumberOfCols = 35 };
            sch.FirstDateTime = Monday;
            // With a fixed column count, a page is 35 days long, so next page moves forward 35
            // days and previous page moves back 35.
            sch.PressNextPage();
            Assert.Equal(Monday.AddDays(35), sch.FirstDateTime);
            sch.PressPreviousPage();
            Assert.Equal(Monday, sch.FirstDateTime);

            // With an end date instead of a column count, both ends move.
            sch.LastDateTime = Monday.AddDays(10);
            // With LastDateTime set, the window runs from Monday to Monday plus 10 days. Previous
            // page moves both ends back by those 10 days.
            sch.PressPreviousPage();
            Assert.Equal(Monday.AddDays(-10), sch.FirstDateTime);
            Assert.Equal(Monday, sch.LastDateTime);
        }

        [Fact]
        public void PagingFromTheFirstOfAMonthMovesByWholeMonths()
        {
            var sch = new Scheduler { TimeResolution = TimeResolutions.OneDay, NumberOfCols = 30 };
            sch.FirstDateTime = new DateTime(2025, 6, 1);
            // Thirty day columns from 1 June make a whole month. Next page goes to 1 July and
            // resizes to July's 31 days; previous page returns to June's 30.
            sch.PressNextPage();
            Assert.Equal(new DateTime(2025, 7, 1), sch.FirstDateTime);
            Assert.Equal(31, sch.NumberOfCols);
            sch.PressPreviousPage();
            Assert.Equal(new DateTime(2025, 6, 1), sch.FirstDateTime);
            Assert.Equal(30, sch.NumberOfCols);
        }

        [Fact]
        public void PreviousPageWithHiddenFreeTimeCountsBackShownColumns()
        {
            var sch = Hourly(FreeTimeMode.Hidden, 12);
            // The twelve shown columns are Monday 08:00 to 15:00 (eight columns) plus Tuesday
            // 08:00 to 11:00 (four columns), so the next page starts on Tuesday at 12:00.
            sch.PressNextPage();
            Assert.Equal(Monday.AddDays(1).AddHours(12), sch.FirstDateTime);
            // Counting twelve shown columns back from Tuesday 12:00, four on Tuesday and eight on
            // Monday, ends at Monday 08:00, not at the original midnight.
            sch.PressPreviousPage();
            Assert.Equal(Monday.AddHours(8), sch.FirstDateTime);
        }

        // The state the browser posts: every token ends with a backtick; "" before an object's
        // fields is a new object, a number refers to an object posted before.
        const string Null = "!(NU#LL$%";
        /// <summary>
        /// A null token adds only the backtick.
        /// </summary>
        static string T(params object[] tokens) { return string.Concat(tokens.Select(t => t + "`")); }
        /// <summary>
        /// Returns whole seconds from 1970-01-01 to the given date; the posted begin and end dates
        /// use this form.
        /// </summary>
        static long Sec(DateTime d) { return (long)(d - new DateTime(1970, 1, 1)).TotalSeconds; }
        static string New(string fields) { return T("") + fields; }
        /// <summary>
        /// An empty list is a single empty token. Otherwise the list is its count, followed by each
        /// element's tokens.
        /// </summary>
        static string List(params string[] elements) { return elements.Length == 0 ? T("") : T(elements.Length) + string.Concat(elements); }
        // allows, begin, end, displayText, itemID, layer, linkToIDs, style, text, tooltip
        static string Item(string id, DateTime begin, DateTime end) { return T(15, Sec(begin), Sec(end), Null, id, 0, "", "", "item " + id, Null); }
        // allowDrag, allowEdit, bodyStyle, childRows, displayTexts, expanded, headerStyle, height, items,
        // resourceID, sumItemsIntoOne, sumMode, sumStyle, sumText, sumTooltip, texts, visible
        static string Row(string id, string childRows, string items)
        {
            // The tokens follow the field order listed above. childRows and items are spliced in
            // as lists that are already built, sumTooltip is Null, and texts is a one-element list
            // holding "row " plus the id.
            return T("T", "T", "") + childRows + T("", "T", "", "") + items + T(id, "", 0, "", "", Null, 1, "row " + id, "T");
        }

        [Fact]
        public void PostedStateIsReadIntoRowsAndItemsAndItsDragEventMovesTheItem()
        {
            // Item 1 is posted as already dragged from row A1 to row B, one day later.
            DateTime begin = Monday.AddHours(8), end = Monday.AddHours(16);
            // ItemDragged (k): Move, the item (object 0), itself, old dates, old row A1 (object 1),
            // new dates, new row B (object 2).
            string events = T("k", 2) + New(Item("1", begin, end)) + T(0, Sec(begin), Sec(end)) + New(Row("A1", List(), List(T(0))))
                + T(Sec(begin.AddDays(1)), Sec(end.AddDays(1))) + New(Row("B", List(), List()));
            // In the rows list, A is new and its child list refers to object 1, row A1 from the
            // event. B is object 2 itself, so both reuse the objects created while the event was
            // read.
            string posted = T(1000) + events + T("", 1000, "Plan", "-", 0, "-", "-", "", Sec(Monday), 0, 0, Sec(Monday.AddDays(35)), 35, "", "300px")
                + List(New(Row("A", List(T(1)), List())), T(2)) + T(28800000, 57600000, "");

            var sch = new Scheduler { ID = "s" };
            new Page().Controls.Add(sch);
            SchedulerItemChangedEventArgs changed = null;
            sch.ItemChanged += (s, e) => changed = e;
            ((JScriptSerializer)JScriptSerializer.FromType(typeof(Scheduler))).DeserializeFromTable(sch, posted.Split('`'));
            // No page cycle runs here, so the initialized flag is set by reflection before the
            // callback handles the posted event.
            typeof(GoControl).GetField("isInitialized", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(sch, true);
            sch.RaiseCallbackEvent(null);

            Assert.Equal(new[] { "A", "B" }, sch.Rows.Select(r => r.ResourceID));
            Assert.Same(sch.Rows["A"], sch.Rows["A1"].Parent);
            // The drag leaves A1 empty and puts the item into B with dates one day later. It also
            // raises ItemChanged with the reason Dragged.
            Assert.Empty(sch.Rows["A1"].Items);
            SchedulerItem item = sch.Rows["B"].Items.Single();
            Assert.Equal(new[] { "1", "item 1" }, new[] { item.ItemID, item.Text });
            Assert.Equal(begin.AddDays(1), item.DateBegin);
            Assert.Equal(end.AddDays(1), item.DateEnd);
            Assert.Same(item, changed.Item);
            Assert.Equal(SchedulerItemChangeReason.Dragged, changed.Reason);
        }

        [Fact]
        public void NestedRowsAreFoundByKeyAlsoAfterTheirIdChanges()
        {
            var sch = new Scheduler();
            var a = new ResourceRow("A") { ResourceID = "A" };
            a.ChildRows.Add(new ResourceRow("child"));
            sch.Rows.Add(a);
            var deep = new ResourceRow("deep");
            // The child row has no ResourceID, so it is reached by the key A-0, and the row added
            // under it by A-0-0.
            sch.Rows["A-0"].ChildRows.Add(deep);
            Assert.Same(deep, sch.Rows["A-0-0"]);
            // Deep is 2 for a row on the third level.
            Assert.Equal(2, deep.Deep);
            // Setting an ID re-keys the row: it is found by X and no longer by its positional key.
            deep.ResourceID = "X";
            Assert.Same(deep, sch.Rows["X"]);
            Assert.False(sch.Rows.Contains("A-0-0"));
        }

        [Fact]
        public void SlotAllocatorGivesOverlappingItemsLanesAndTheirGroupTheLaneCount()
        {
            // As rows use it: lanes in the order items were added.
            var slots = new SlotAllocator<string> { KeepSortOrder = true };
            Action<string, int, int, int> add = (name, layer, from, to) => slots.AddItem(name, layer, Monday.AddHours(from), Monday.AddHours(to));
            // Items are added out of begin order, so c comes before a and b.
            add("c", 0, 5, 8);
            add("a", 0, 0, 4);
            add("b", 0, 2, 6);
            add("d", 0, 9, 10);
            add("e", 1, 9, 10);
            var lanes = slots.Items.ToDictionary(s => s.Item, s => s.Index + "/" + s.Count);
            // c, a and b overlap in a chain and share a group of two lanes. c and a do not meet,
            // so both take lane 0, and b takes lane 1. d and e have the same hours on different
            // layers and form a group of three lanes, with d at 0 and e at 2. MaxCount is the
            // largest group count.
            Assert.Equal("0/2 0/2 1/2 0/3 2/3", string.Join(" ", new[] { "a", "c", "b", "d", "e" }.Select(n => lanes[n])));
            Assert.Equal(3, slots.MaxCount);
        }
    }
}
