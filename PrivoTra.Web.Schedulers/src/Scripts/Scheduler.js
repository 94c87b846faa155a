// Scheduler client: draws the plan from the state Load receives and sends the user's actions to the
// server as events. The generated code before this file has already added Load/Serialize to these
// prototypes, so they are declared here and only extended.
function Scheduler() { GoControl.call(this); }
function ResourceRow() {}
function ResourceColumn() {}
function SchedulerItem() {}
function SchedulerRegion() {}
go.Inherit(Scheduler, GoControl, "GoControl");

(function () {
var P = Scheduler.prototype;

function px(u) { return parseFloat(u) || 0; }
function esc(s) { return s == null ? "" : String(s).replace(/&/g, "&amp;").replace(/</g, "&lt;").replace(/>/g, "&gt;").replace(/"/g, "&quot;"); }
function sec(ms) { return Math.round(ms / 1000) * 1000; }
// An absolutely placed div; every part of the control is one, so the list, the time line and the grid line up to the pixel.
function mk(parent, css, html) {
	var e = document.createElement("div");
	e.style.cssText = "position:absolute;overflow:hidden;" + (css || "");
	if (html != null) e.innerHTML = html;
	parent.appendChild(e);
	return e;
}
function box(e, x, y, w, h) {
	e.style.left = x + "px"; e.style.top = y + "px";
	e.style.width = Math.max(w, 0) + "px"; e.style.height = Math.max(h, 0) + "px";
	return e;
}

// Values of SchedulerItemDragMode / SchedulerItemResizeMode that RenderInitClientObject assigns; OnlyMe is the default.
P.dragItemNoneMode = 0; P.dragItemOnlyMeMode = 1; P.dragItemAllItemsMode = 2; P.dragItemChildrenMode = 3;
P.dragItemChildrenIncrementOrderMode = 4; P.dragItemOnlyChangeRowsMode = 5;
P.resizeItemNoneMode = 0; P.resizeItemOnlyMeMode = 1; P.resizeItemWithNeighbourMode = 2;
P.resizeItemIncrementOrderMode = 3; P.resizeItemMoveNeighboursMode = 4;
P.dragItemMode = P.dragItemOnlyMeMode; P.resizeFirstItemMode = P.resizeItemOnlyMeMode; P.resizeLastItemMode = P.resizeItemOnlyMeMode;

// f0: lower time line, f1: upper; both are called as f(sch, displayColumn) with this = the scheduler.
P.InitRuler = function (f0, f1) { this.ruler0 = f0; this.ruler1 = f1; };
P.InitArrows = function (rt, up, dn) { this.arrowRt = rt; };

// Display column (fractional) -> Date, as the server's Scheduler.CalcDateTime.
P.CalcDateTime = function (v) {
	var f = Math.floor(v);
	return this.calcDT(this.mapCol(f) + v - f);
};
// Date or ms -> display column (fractional). A time in hidden free time gives the next shown column.
P.CalcColumnExact = function (dt) {
	dt = +dt;
	var n = this.numberOfCols, s, e, v;
	for (v = 0; v < n; v++) {
		s = +this.calcDT(this.mapCol(v));
		e = +this.calcDT(this.mapCol(v) + 1);
		if (dt < s) return v ? v : (dt - s) / (e - s);
		if (dt < e) return v + (dt - s) / (e - s);
	}
	return n + (dt - e) / (e - s);
};
P.CalcColumn = function (dt) { return Math.floor(this.CalcColumnExact(dt)); };
P.snap = function (c) { var k = this.nSubCells || 1; return Math.round(c * k) / k; };

ResourceRow.prototype.HasChildren = function () { return this.childRows.length > 0; };
ResourceRow.prototype.GetText = function (i) { return this.texts && this.texts[i] || ""; };
ResourceRow.prototype.SetText = function (i, s) {
	if (!this.texts) this.texts = [];
	while (this.texts.length <= i) this.texts.push("");
	this.texts[i] = s;
};

P.Loaded = function (isRefresh) {
	GoControl.prototype.Loaded.call(this, isRefresh);
	// Free-time bands are rebuilt by the server on every serialization, so they are kept apart and never posted back.
	var all = this.regions, i;
	this.regions = []; this.tempRegions = [];
	for (i = 0; i < all.length; i++) (all[i].temporary ? this.tempRegions : this.regions).push(all[i]);
	this.draw();
};

P.PressPreviousPage = function () { this.raiseEvent("ButtonPressed", { Button: SchedulerButton.PreviousPage }); };
P.PressNextPage = function () { this.raiseEvent("ButtonPressed", { Button: SchedulerButton.NextPage }); };

// Column x positions: collapsed free-time columns (the temporary collapsed regions) are narrow.
P.layoutCols = function () {
	var n = this.numberOfCols, cw = px(this.cellWidth), narrow = [], xs = [0], i, j, r;
	for (i = 0; i < this.tempRegions.length; i++) {
		r = this.tempRegions[i];
		if (r.collapsed) for (j = Math.floor(r.firstColumn); j < r.lastColumn; j++) narrow[j] = 1;
	}
	for (i = 0; i < n; i++) xs.push(xs[i] + (narrow[i] ? px(this.collapsedCellWidth) : cw));
	this.xs = xs;
	this.gridW = xs[n] + cw;
};
P.X = function (c) {
	var xs = this.xs, n = xs.length - 1, f = Math.floor(c);
	if (f < 0) return c * px(this.cellWidth);
	if (f >= n) return xs[n] + (c - n) * px(this.cellWidth);
	return xs[f] + (c - f) * (xs[f + 1] - xs[f]);
};
P.colAt = function (x) {
	var xs = this.xs, n = xs.length - 1, i;
	if (x < 0) return x / px(this.cellWidth);
	for (i = 0; i < n; i++) if (x < xs[i + 1]) return i + (x - xs[i]) / (xs[i + 1] - xs[i]);
	return n + (x - xs[n]) / px(this.cellWidth);
};
// The visible rows in tree order, each with its top and height (row height times its lanes).
P.layoutRows = function () {
	var me = this, vis = [], y = 0, rh = px(this.rowHeight);
	function walk(rows, parent, deep, shown) {
		for (var i = 0; i < rows.length; i++) {
			var r = rows[i], s = shown && r.visible, j;
			r.Parent = parent; r.Deep = deep; r.Scheduler = me;
			for (j = 0; j < r.items.length; j++) { r.items[j].Row = r; r.items[j].Scheduler = me; }
			if (s) { r.top = y; r.h = (px(r.height) || rh) * Math.max(1, r.hItems); y += r.h; vis.push(r); }
			walk(r.childRows, r, deep + 1, s && r.expanded);
		}
	}
	walk(this.rows, null, 0, true);
	this.visRows = vis;
	this.gridH = y;
};
P.rowAt = function (y) {
	for (var i = 0; i < this.visRows.length; i++) {
		var r = this.visRows[i];
		if (y >= r.top && y < r.top + r.h) return r;
	}
	return null;
};
P.rowText = function (r, i) {
	var d = r.displayTexts && r.displayTexts[i];
	return (d ? (this.behaviorOptions & SchedulerBehaviorOptions.EncodeResourceDisplayText ? esc(d) : d) : "") + esc(r.GetText(i));
};

P.draw = function () {
	var el = this.element(), me = this, rw = px(this.resourcesWidth), hTop;
	if (!el) return;
	this.editing = null;
	this.layoutCols(); this.layoutRows();
	el.innerHTML = "";
	if (!this.pointHooked) {
		// Clicked* are set from the pointer before the parts' own handlers (menus, mouse events) run.
		this.pointHooked = true;
		el.addEventListener("mousedown", function (ev) { me.pointAt(ev); }, true);
		el.addEventListener("contextmenu", function (ev) { me.pointAt(ev); }, true);
	}
	hTop = this.drawTimeLine(el, rw + 4);
	this.drawResources(el, rw, hTop);
	this.drawGrid(el, rw + 4, hTop);
};
// The display column of the present time (wall clock, as the server's dates), or null outside the window.
P.nowColumn = function () {
	var c = this.CalcColumnExact(Date.now() - new Date().getTimezoneOffset() * 60000);
	return c >= 0 && c <= this.numberOfCols ? c : null;
};

// Caption (previous button, caption, next button) and time line: upper labels (f1), lower labels (f0), then a
// 5px row of ticks over the header line. Returns their height.
P.drawTimeLine = function (el, gx) {
	var me = this, vo = this.viewOptions, n = this.numberOfCols, xs = this.xs, l0 = [], l1 = [], bold = true, v, e, capH = 0;
	for (v = 0; v < n; v++) {
		l0.push(this.ruler0.call(this, this, v));
		l1.push(this.ruler1.call(this, this, v));
		if (l1[v] != null && String(l1[v]).indexOf("`") >= 0) bold = false;
	}
	l0.push(""); l1.push("");
	var vline = this.vline = function (i) { return bold && l1[i] != null ? me.verticalLine0 : l0[i] != null ? me.verticalLine1 : me.verticalLine2; };
	if (vo & SchedulerViewOptions.ShowCaption) {
		e = mk(el, "left:" + gx + "px;top:0;right:0", "<table cellpadding=0 cellspacing=0 style='width:100%;border-collapse:collapse'><tr><td>" +
			this.previousButton + "</td><td style='width:100%'>" + this.caption + "</td><td>" + this.nextButton + "</td></tr></table>");
		this.captionStyle.apply(e, this);
		capH = e.offsetHeight;
	}
	var tl = mk(el, "left:" + gx + "px;top:" + capH + "px;right:0");
	this.timeLineStyle.apply(tl, this);
	e = mk(tl, "position:static;white-space:nowrap", "0");
	var lh = e.offsetHeight + 2, up = vo & SchedulerViewOptions.ShowFirstTimeline ? lh : 0, tlH = up + lh + 5;
	tl.removeChild(e);
	tl.style.height = tlH + "px";
	var ti = this.tlIn = mk(tl, "left:0;top:0;height:" + tlH + "px;width:" + this.gridW + "px");
	function labels(arr, top, upper) {
		for (var i = 0; i < n; i++) {
			if (arr[i] == null) continue;
			var j = i + 1, s = String(arr[i]), k = s.indexOf("`"), x = xs[i], d;
			while (arr[j] == null) j++;
			d = mk(ti, "white-space:nowrap;padding-left:2px;box-sizing:border-box");
			if (!upper) d.style.borderLeft = bold && l1[i] != null ? me.verticalLine0 : me.verticalLine1;
			else if (k < 0) d.style.borderLeft = me.verticalLine0;
			else {
				// "width`label": the month changes inside the cell at that offset.
				x += px(s.substr(0, k));
				box(mk(ti, "border-left:" + me.verticalLine0), x, top, 0, lh);
				s = s.substr(k + 1);
			}
			box(d, x, top, xs[j] - x, lh).innerHTML = s;
		}
	}
	if (up) labels(l1, 0, true);
	labels(l0, up, false);
	for (v = 0; v <= n; v++) box(mk(ti, "border-left:" + vline(v)), xs[v], up + lh, 0, 5);
	box(mk(ti, "border-bottom:" + this.horizontalHeaderLine), 0, tlH - 1, this.gridW, 0);
	if (vo & SchedulerViewOptions.ShowNowIndicatorInTimeline && this.nowColumn() != null) this.nowIndicatorStyle.apply(box(mk(ti, "background-color:Red"), this.X(this.nowColumn()) - 1, 0, 2, tlH), this);
	return capH + tlH;
};

// Resource header (the column headers at the bottom of the space beside caption and time line), splitter, and
// resource list: one line per visible row, the tree column indented with its expand/collapse image.
P.drawResources = function (el, rw, hTop) {
	var me = this, bo = this.behaviorOptions, rh = px(this.rowHeight), cols = this.columns, cx = [0], j, e;
	for (j = 0; j < cols.length; j++) cx.push(cx[j] + px(cols[j].width));
	var hd = mk(el, "left:0;top:0;width:" + rw + "px;height:" + hTop + "px");
	this.resourceHeaderStyle.apply(hd, this);
	for (j = 0; j < cols.length; j++) (function (c, j) {
		var last = j == cols.length - 1 ? ";border-right:" + me.verticalResourceLine : "";
		var h = box(mk(hd, "box-sizing:border-box;white-space:nowrap;line-height:" + (rh - 2) + "px;border-top:" + me.horizontalHeaderLine +
			";border-bottom:" + me.horizontalHeaderLine + ";border-left:" + me.verticalResourceLine + last, c.text), cx[j], hTop - rh, cx[j + 1] - cx[j], rh);
		c.headerStyle.apply(h, me);
		if (bo & SchedulerBehaviorOptions.ResizeableResourceColumns) mk(h, "right:0;top:0;width:4px;height:100%;cursor:col-resize").addEventListener("mousedown", function (ev) {
			me.dragLine(ev, px(c.width), function (w) {
				c.width = w + "px";
				me.draw();
				me.raiseEvent("ColumnWidthChanged", { Column: c, NewWidth: c.width });
			});
		});
	})(cols[j], j);
	e = mk(el, "left:" + rw + "px;top:0;width:4px;height:100%;background-color:" + this.splitterColor + (bo & SchedulerBehaviorOptions.ResizeableResourcesPanel ? ";cursor:col-resize" : ""));
	if (bo & SchedulerBehaviorOptions.ResizeableResourcesPanel) e.addEventListener("mousedown", function (ev) {
		me.dragLine(ev, rw, function (w) {
			me.resourcesWidth = w + "px";
			me.draw();
			me.raiseEvent("ResourcesWidthChanged", {});
		});
	});
	var ls = this.listDiv = mk(el, "left:0;top:" + hTop + "px;width:" + rw + "px;bottom:0");
	this.resourceListStyle.apply(ls, this);
	var li = this.listIn = mk(ls, "left:0;top:0;width:" + cx[cols.length] + "px;height:" + this.gridH + "px");
	ls.addEventListener("wheel", function (ev) { me.bodyDiv.scrollTop += ev.deltaY; ev.preventDefault(); });
	this.visRows.forEach(function (r) {
		var rd = box(mk(li, "box-sizing:border-box;border-bottom:" + me.horizontalLine), 0, r.top, cx[cols.length], r.h);
		r.headerStyle.apply(rd, me);
		cols.forEach(function (c, j) {
			var last = j == cols.length - 1 ? ";border-right:" + me.verticalResourceLine : "", html = "", img, ind;
			var cd = box(mk(rd, "box-sizing:border-box;white-space:nowrap;line-height:" + (r.h - 1) + "px;border-left:" + me.verticalResourceLine + last), cx[j], 0, cx[j + 1] - cx[j], r.h - 1);
			c.rowsStyle.apply(cd, me);
			if (c.showTree) {
				img = r.HasChildren() ? (r.expanded ? c.expandImageUrl : c.collapseImageUrl) : c.noExpandImageUrl;
				img = img && img.split("|@")[0];
				ind = px(c.treeIndent);
				html = "<span style='display:inline-block;width:" + (r.Deep + (img ? 0 : 1)) * ind + "px'></span>";
				if (img) html += "<span style='display:inline-block;width:" + ind + "px;text-align:center'><img src='" + img + "' style='vertical-align:middle;cursor:pointer'></span>";
			}
			cd.innerHTML = html + "<span>" + (me.rowText(r, c.dataIndex) || "&nbsp;") + "</span>";
			if (img) cd.getElementsByTagName("img")[0].addEventListener("click", function () { me.toggleRow(r); });
			cd.addEventListener("dblclick", function (ev) {
				if (ev.target.tagName == "IMG" || !(bo & SchedulerBehaviorOptions.EditableResourceText) || !r.allowEdit || !c.allowEdit) return;
				var old = r.GetText(c.dataIndex);
				me.editBox(cd, old, function (s) {
					var a = { Row: r, Column: c, NewText: s, OldText: old, Cancel: false };
					if (me.RowTextEditing) me.RowTextEditing(a);
					if (a.Cancel) return me.draw();
					r.SetText(c.dataIndex, a.NewText);
					me.draw();
					me.raiseEvent("RowTextEdited", a);
				});
			});
		});
	});
};

// Grid: free time, rows, lines, regions, sum bars, items, now indicator, link lines; scrolled to
// FirstVisibleRow / FirstVisibleCell.
P.drawGrid = function (el, gx, hTop) {
	var me = this, vo = this.viewOptions, n = this.numberOfCols, xs = this.xs, boxes = {}, v, e;
	var bd = this.bodyDiv = mk(el, "left:" + gx + "px;top:" + hTop + "px;right:0;bottom:0;overflow-x:" + (vo & SchedulerViewOptions.InvisibleHorizontalScrollBar ? "hidden" : "auto") + ";overflow-y:" + (vo & SchedulerViewOptions.InvisibleVerticalScrollBar ? "hidden" : "auto"));
	this.bodyStyle.apply(bd, this);
	var bi = this.bodyIn = mk(bd, "left:0;top:0;width:" + this.gridW + "px;height:" + this.gridH + "px");
	this.tempRegions.forEach(function (r) {
		r.style.apply(box(mk(bi), me.X(r.firstColumn), 0, me.X(r.lastColumn) - me.X(r.firstColumn), me.gridH), me);
	});
	this.visRows.forEach(function (r) {
		r.bodyStyle.apply(box(mk(bi, "box-sizing:border-box;border-bottom:" + me.horizontalLine), 0, r.top, me.gridW, r.h), me);
	});
	for (v = 0; v <= n; v++) box(mk(bi, "border-left:" + this.vline(v)), xs[v], 0, 0, this.gridH);
	this.regions.forEach(function (r) {
		var a = r.firstRow ? me.visRows.indexOf(r.firstRow) : 0, b = r.lastRow ? me.visRows.indexOf(r.lastRow) : me.visRows.length - 1, y;
		if (a < 0 || b < a) return;
		y = me.visRows[a].top;
		e = box(mk(bi), me.X(r.firstColumn), y, me.X(r.lastColumn) - me.X(r.firstColumn), me.visRows[b].top + me.visRows[b].h - y);
		me.defaultRegionStyle.apply(e, me);
		r.style.apply(e, me);
	});
	this.visRows.forEach(function (r) { if (r.sumMode) me.drawSum(bi, r); });
	this.visRows.forEach(function (r) {
		r.items.forEach(function (it) { boxes[it.itemID] = me.drawItem(bi, r, it); });
	});
	if (vo & SchedulerViewOptions.ShowNowIndicatorInBody && this.nowColumn() != null) this.nowIndicatorStyle.apply(box(mk(bi, "background-color:Red"), this.X(this.nowColumn()) - 1, 0, 2, this.gridH), this);
	if (this.linkLineMode != LinkLineMode.Invisible) this.drawLinks(bi, boxes);

	bd.addEventListener("scroll", function () { me.scrolled(); });
	bd.scrollLeft = xs[Math.min(this.firstVisibleCell, n)] || 0;
	bd.scrollTop = this.visRows[this.firstVisibleRow] ? this.visRows[this.firstVisibleRow].top : 0;
	this.scrolled();
};

P.scrolled = function () {
	var bd = this.bodyDiv, r;
	this.tlIn.style.left = -bd.scrollLeft + "px";
	this.listIn.style.top = -bd.scrollTop + "px";
	this.firstVisibleCell = Math.max(0, Math.floor(this.colAt(bd.scrollLeft) + 0.001));
	r = this.rowAt(bd.scrollTop);
	this.firstVisibleRow = r ? this.visRows.indexOf(r) : 0;
};

// One box per run of overlapping items of the row's children (all descendants with AllLevels), or one box over all with SumItemsIntoOne.
P.drawSum = function (bi, r) {
	if (this.viewOptions & SchedulerViewOptions.HideExpandedRowSum && r.expanded && r.HasChildren()) return;
	var me = this, spans = [], runs = [], i, s, last;
	(function collect(rows) {
		rows.forEach(function (c) {
			c.items.forEach(function (it) { spans.push([me.CalcColumnExact(it.dateBegin), me.CalcColumnExact(it.dateEnd)]); });
			if (r.sumMode == ResourceRowSumMode.AllLevels) collect(c.childRows);
		});
	})(r.childRows);
	spans.sort(function (a, b) { return a[0] - b[0]; });
	for (i = 0; i < spans.length; i++) {
		s = spans[i];
		if (last && (r.sumItemsIntoOne || s[0] <= last[1])) last[1] = Math.max(last[1], s[1]);
		else runs.push(last = [s[0], s[1]]);
	}
	runs.forEach(function (s) {
		var e = box(mk(bi, "box-sizing:border-box;white-space:nowrap;border:1px solid Gray;line-height:" + (r.h - 6) + "px"),
			me.X(s[0]), r.top + 2, Math.max(me.X(s[1]) - me.X(s[0]), 3), r.h - 4);
		r.sumStyle.apply(e, me);
		e.innerHTML = esc(r.sumText);
		e.title = r.sumTooltip || "";
	});
};

P.drawItem = function (bi, r, it) {
	var me = this, lanes = Math.max(1, it.nCount), h = r.h / lanes, y = r.top + it.nItem * h;
	var x1 = this.X(this.CalcColumnExact(it.dateBegin)), w = Math.max(this.X(this.CalcColumnExact(it.dateEnd)) - x1, 3);
	if (x1 + w <= 0 || x1 >= this.gridW) return null;
	var cursor = this.viewOptions & SchedulerViewOptions.HandCursorOnItem ? "pointer" : "", e = mk(bi, "box-sizing:border-box;white-space:nowrap;line-height:" + (h - 6) + "px;cursor:" + cursor);
	if (this.itemStyle == SchedulerItemStyle.SmallBox) box(e, x1, y + h / 2 - 4, w, 8);
	else {
		box(e, x1, y + 2, w, h - 4);
		e.innerHTML = (it.displayText ? (this.behaviorOptions & SchedulerBehaviorOptions.EncodeItemDisplayText ? esc(it.displayText) : it.displayText) + " " : "") + esc(it.text);
		[].forEach.call(e.getElementsByTagName("img"), function (m) { m.style.verticalAlign = "top"; m.style.maxHeight = "100%"; });
	}
	this.defaultItemStyle.apply(e, this);
	it.style.apply(e, this);
	e.title = it.tooltip || "";
	e.schItem = it;
	e.addEventListener("mousedown", function (ev) { me.itemDown(ev, it, e); });
	e.addEventListener("mousemove", function (ev) {
		if (me.dragging) return;
		var x = ev.clientX - e.getBoundingClientRect().left;
		e.style.cursor = it.allows & SchedulerItemAllows.ChangePeriod && r.allowDrag && (x < 5 || x > e.offsetWidth - 5) ? "col-resize" : cursor;
	});
	e.addEventListener("dblclick", function () {
		if (!(me.behaviorOptions & SchedulerBehaviorOptions.EditableItemText) || !(it.allows & SchedulerItemAllows.TextEdit)) return;
		me.editBox(e, it.text, function (s) {
			var a = { Item: it, NewText: s, OldText: it.text, Cancel: false };
			if (me.ItemTextEditing) me.ItemTextEditing(a);
			if (a.Cancel) return me.draw();
			it.text = a.NewText;
			me.draw();
			me.raiseEvent("ItemTextEdited", a);
		});
	});
	return e;
};

// Link lines from the end of an item to the begin of each item it links to: across, down or up, across to an arrow.
P.drawLinks = function (bi, boxes) {
	var me = this;
	this.visRows.forEach(function (r) {
		r.items.forEach(function (it) {
			(it.linkToIDs || []).forEach(function (id) {
				var a = boxes[it.itemID], b = boxes[id];
				if (!a || !b) return;
				var x1 = a.offsetLeft + a.offsetWidth, y1 = a.offsetTop + a.offsetHeight / 2, x2 = b.offsetLeft, y2 = b.offsetTop + b.offsetHeight / 2;
				var xm = x2 - 6 >= x1 ? x2 - 6 : x1 + 6, line = "border-top:" + me.linkLine;
				box(mk(bi, line), x1, y1, xm - x1, 0);
				box(mk(bi, "border-left:" + me.linkLine), xm, Math.min(y1, y2), 0, Math.abs(y2 - y1));
				box(mk(bi, line), Math.min(xm, x2), y2, Math.abs(x2 - xm), 0);
				if (me.linkLineMode == LinkLineMode.ShowArrow && me.arrowRt) box(mk(bi, "", "<img src='" + me.arrowRt + "'>"), x2 - 7, y2 - 3, 7, 7);
			});
		});
	});
};

// Sets ClickedRow, ClickedItem, ClickedColumn and ClickedDateTime from the pointer.
P.pointAt = function (ev) {
	var t = ev.target, it = null, inList = false, inBody = false, r, x, y;
	for (; t && t != this.element(); t = t.parentNode) {
		if (t.schItem && !it) it = t.schItem;
		if (t == this.listDiv) inList = true;
		if (t == this.bodyDiv) inBody = true;
	}
	this.clickedItem = it; this.clickedRow = null; this.clickedColumn = null; this.clickedDateTime = 0;
	if (!inList && !inBody) return;
	r = (inList ? this.listIn : this.bodyIn).getBoundingClientRect();
	x = ev.clientX - r.left; y = ev.clientY - r.top;
	this.clickedRow = it ? it.Row : this.rowAt(y);
	if (inList) {
		for (var j = 0, cx = 0; j < this.columns.length; j++) {
			cx += px(this.columns[j].width);
			if (x < cx) { this.clickedColumn = this.columns[j]; break; }
		}
	} else {
		var k = this.nSubCells || 1;
		this.clickedDateTime = sec(+this.CalcDateTime(Math.floor(this.colAt(x) * k) / k));
	}
};

P.toggleRow = function (r) {
	var a = { Row: r, NewExpanded: !r.expanded, Cancel: false };
	if (this.RowExpandedChanging) this.RowExpandedChanging(a);
	if (a.Cancel) return;
	r.expanded = a.NewExpanded;
	this.draw();
	this.raiseEvent("RowExpandedChanged", a);
};

// Drags an item (Move) or one of its edges (ChangeBegin / ChangeEnd), in steps of a cell / nSubCells.
P.itemDown = function (ev, it, e) {
	var me = this, r = it.Row, al = it.allows, bo = this.behaviorOptions, n = this.numberOfCols, A = SchedulerItemAllows, mode;
	var x = ev.clientX - e.getBoundingClientRect().left;
	if (ev.button !== 0 || this.editing || !r.allowDrag) return;
	if (x < 5 && al & A.ChangePeriod && this.resizeFirstItemMode) mode = SchedulerItemChangeMode.ChangeBegin;
	else if (x > e.offsetWidth - 5 && al & A.ChangePeriod && this.resizeLastItemMode) mode = SchedulerItemChangeMode.ChangeEnd;
	else if (al & (A.ChangeTime | A.ChangeResource) && this.dragItemMode) mode = SchedulerItemChangeMode.Move;
	else return;
	ev.preventDefault();
	var x0 = ev.clientX, y0 = ev.clientY, c0 = this.colAt(x0 - this.bodyIn.getBoundingClientRect().left);
	var fc = this.CalcColumnExact(it.dateBegin), lc = this.CalcColumnExact(it.dateEnd), nf = fc, nl = lc, row = r, moved = false, top0 = e.offsetTop;
	function move(mv) {
		var b = me.bodyIn.getBoundingClientRect(), c = me.colAt(mv.clientX - b.left), t, dc;
		moved = moved || Math.abs(mv.clientX - x0) > 2 || Math.abs(mv.clientY - y0) > 2;
		if (!moved) return;
		me.dragging = true;
		nf = fc; nl = lc; row = r;
		if (mode == SchedulerItemChangeMode.Move) {
			dc = al & A.ChangeTime && me.dragItemMode != me.dragItemOnlyChangeRowsMode ? me.snap(c - c0) : 0;
			nf += dc; nl += dc;
			if (!(bo & SchedulerBehaviorOptions.AllowDraggingOutside)) {
				if (nf < 0) { nl -= nf; nf = 0; }
				if (nl > n) { nf -= nl - n; nl = n; }
			}
			t = al & A.ChangeResource ? me.rowAt(mv.clientY - b.top) : null;
			if (t && t.allowDrag && (bo & SchedulerBehaviorOptions.AllowChangeLevelItem || t.Deep == r.Deep)) row = t;
		} else {
			c = me.snap(c);
			if (!(bo & SchedulerBehaviorOptions.AllowDraggingOutside)) c = Math.min(Math.max(c, 0), n);
			if (mode == SchedulerItemChangeMode.ChangeBegin && c < lc) nf = c;
			if (mode == SchedulerItemChangeMode.ChangeEnd && c > fc) nl = c;
		}
		e.style.left = me.X(nf) + "px";
		e.style.width = Math.max(me.X(nl) - me.X(nf), 3) + "px";
		e.style.top = top0 - r.top + row.top + "px";
	}
	function up() {
		document.removeEventListener("mousemove", move);
		document.removeEventListener("mouseup", up);
		me.dragging = false;
		if (!moved) return;
		if (nf == fc && nl == lc && row == r) return me.draw();
		var a = { Mode: mode, DraggingItem: it, Item: it, OldBegin: it.dateBegin, OldEnd: it.dateEnd, OldRow: r,
			NewBegin: nf == fc ? it.dateBegin : sec(+me.CalcDateTime(nf)), NewEnd: nl == lc ? it.dateEnd : sec(+me.CalcDateTime(nl)), NewRow: row, Cancel: false };
		if (!(bo & SchedulerBehaviorOptions.AllowOverlapItems)) row.items.forEach(function (o) {
			if (o !== it && o.dateBegin < a.NewEnd && a.NewBegin < o.dateEnd) a.Cancel = true;
		});
		if (!a.Cancel && me.ItemDragging) me.ItemDragging(a);
		if (a.Cancel) return me.draw();
		it.dateBegin = a.NewBegin; it.dateEnd = a.NewEnd;
		if (a.NewRow != r) { r.items.splice(r.items.indexOf(it), 1); a.NewRow.items.push(it); }
		me.draw();
		me.raiseEvent("ItemDragged", a);
	}
	document.addEventListener("mousemove", move);
	document.addEventListener("mouseup", up);
};

// Drags a vertical line (splitter or column border) and hands the new width, at least 10px, to done.
P.dragLine = function (ev, w0, done) {
	var el = this.element(), left = el.getBoundingClientRect().left, x0 = ev.clientX;
	var g = mk(el, "top:0;height:100%;width:2px;background-color:Gray;z-index:9;left:" + (x0 - left) + "px");
	ev.preventDefault(); ev.stopPropagation();
	function move(mv) { g.style.left = mv.clientX - left + "px"; }
	function up(mv) {
		document.removeEventListener("mousemove", move);
		document.removeEventListener("mouseup", up);
		el.removeChild(g);
		var w = Math.max(10, Math.round(w0 + mv.clientX - x0));
		if (w != w0) done(w);
	}
	document.addEventListener("mousemove", move);
	document.addEventListener("mouseup", up);
};

// An input over host; Enter or leaving it commits a changed text, Escape cancels.
P.editBox = function (host, text, done) {
	var me = this, i = document.createElement("input");
	i.value = text || "";
	i.style.cssText = "position:absolute;left:0;top:0;width:100%;height:100%;box-sizing:border-box;font:inherit;z-index:9";
	host.appendChild(i);
	i.focus(); i.select();
	this.editing = i;
	function end(ok) {
		if (me.editing !== i) return;
		me.editing = null;
		if (ok && i.value != (text || "")) done(i.value);
		else me.draw();
	}
	i.addEventListener("keydown", function (ev) {
		if (ev.keyCode == 13) { ev.preventDefault(); end(true); }
		else if (ev.keyCode == 27) end(false);
	});
	i.addEventListener("blur", function () { end(true); });
	i.addEventListener("mousedown", function (ev) { ev.stopPropagation(); });
	i.addEventListener("dblclick", function (ev) { ev.stopPropagation(); });
};
})();
