// ContextMenuBox (a menu shown at the pointer) and MenuBox (a menu bar filling its rendered table).
function ContextMenuBox() { }
function MenuBox() { }
function MenuBoxItem() { }
function MenuActionItem() { }
function MenuSeparatorItem() { }
go.Inherit(ContextMenuBox, GoControl, "GoControl");
go.Inherit(MenuBox, ContextMenuBox, "ContextMenuBox");
go.Inherit(MenuActionItem, MenuBoxItem, "MenuBoxItem");
go.Inherit(MenuSeparatorItem, MenuBoxItem, "MenuBoxItem");

// The open popups, each {div, level}; a popup opened from a row of level n has level n.
go.menus = [];
go.HideMenus = function (level) {
	for (var i = go.menus.length - 1; i >= 0; i--)
		if (go.menus[i].level >= level) {
			var d = go.menus[i].div;
			d.parentNode.removeChild(d);
			go.menus.splice(i, 1);
		}
};
// A press outside every menu closes the open ones.
document.addEventListener("mousedown", function (ev) {
	for (var e = ev.target; e; e = e.parentNode)
		if (e.className == "go_menu" || e.className == "go_menubar") return;
	go.HideMenus(0);
}, true);

// Menus by the client ID of their LinkedControlID. The document listens, so the link outlives an
// UpdatePanel's partial update that replaces the element.
go.linked = {};
document.addEventListener("contextmenu", function (ev) {
	for (var e = ev.target; e && e.id !== undefined; e = e.parentNode)
		if (e.id && go.linked[e.id]) {
			go.linked[e.id].ShowForEvent(ev, e);
			ev.preventDefault();
			return;
		}
});

ContextMenuBox.prototype.Loaded = function (isRefresh) {
	GoControl.prototype.Loaded.call(this, isRefresh);
	if (this.linkedControlID) go.linked[this.linkedControlID] = this;
};
// Shows the menu at the pointer unless the MenuActivate script cancels it; false stops the
// browser's own menu.
ContextMenuBox.prototype.ShowForEvent = function (e, element) {
	var a = { Cancel: false, Event: e, Element: element };
	if (this.MenuActivate && (this.MenuActivate(a) === false || a.Cancel)) return false;
	this.popup(this.items, e.pageX, e.pageY, 0);
	return false;
};
// Hover colours for MenuBoxStyle None, Blue, Gray.
ContextMenuBox.prototype.hoverColors = ["#D0D0D0", "#FFEEC2", "#C1D2EE"];
ContextMenuBox.prototype.popup = function (items, x, y, level, leftX) {
	go.HideMenus(level);
	var div = document.createElement("div"), sx = window.pageXOffset, sy = window.pageYOffset;
	div.className = "go_menu";
	div.style.cssText = (this.font || "") + ";position:absolute;left:0;top:0;z-index:10000;cursor:default;"
		+ "border:1px solid #808080;box-shadow:2px 2px 3px rgba(0,0,0,.3);background-color:" + (this.backColor || "White");
	div.oncontextmenu = function () { return false; };
	if (this.appearable) div.style.opacity = 0;
	div.appendChild(this.table(items, false, level + 1));
	document.body.appendChild(div);
	var w = div.offsetWidth, h = div.offsetHeight, de = document.documentElement;
	if (x + w > sx + de.clientWidth) x = Math.max(sx, (leftX == null ? x : leftX) - w);
	if (y + h > sy + de.clientHeight) y = Math.max(sy, sy + de.clientHeight - h);
	div.style.left = x + "px";
	div.style.top = y + "px";
	if (this.appearable) {
		div.style.transition = "opacity .2s";
		div.offsetWidth;
		div.style.opacity = 1;
	}
	go.menus.push({ div: div, level: level });
};
// A table of items: one row (menu bar) or one row per item (popup or vertical MenuBox). Rows
// open their sub-menus as popups of the given level.
ContextMenuBox.prototype.table = function (items, horizontal, level) {
	var t = document.createElement("table"), row, c, margin = document.getElementById("go_menu24box_" + ["None", "Blue", "Gray"][this.menuStyle]);
	t.cellSpacing = 0;
	t.cellPadding = 3;
	t.style.font = "inherit";
	for (var i = 0; i < items.length; i++) {
		var item = items[i];
		if (horizontal) {
			if (!row) row = t.insertRow(-1);
			if (item instanceof MenuSeparatorItem) {
				row.insertCell(-1).innerHTML = "<div style=\"width:1px;height:1em;background-color:gray\"></div>";
				continue;
			}
			c = row.insertCell(-1);
			c.innerHTML = "&nbsp;" + item.text + "&nbsp;";
			c.style.whiteSpace = "nowrap";
			this.hookItem(c, item, level, true);
			continue;
		}
		row = t.insertRow(-1);
		c = row.insertCell(-1);
		c.style.width = "20px";
		if (margin) c.style.background = "url(" + margin.src + ") repeat-y";
		if (item instanceof MenuSeparatorItem) {
			c = row.insertCell(-1);
			c.colSpan = 3;
			c.innerHTML = "<div style=\"height:1px;overflow:hidden;background-color:lightgrey\"></div>";
			continue;
		}
		if (item.imageUrl) c.innerHTML = "<img src=\"" + item.imageUrl.split("|@")[0] + "\" style=\"display:block;margin:auto\">";
		c = row.insertCell(-1);
		c.innerHTML = item.text;
		c.style.whiteSpace = "nowrap";
		row.insertCell(-1).innerHTML = item.key || "";
		row.insertCell(-1).innerHTML = item.subItems.length ? "&#9656;" : "";
		this.hookItem(row, item, level, false);
	}
	return t;
};
ContextMenuBox.prototype.hookItem = function (el, item, level, horizontal) {
	var self = this;
	if (!item.enabled) {
		el.style.color = "GrayText";
		return;
	}
	function open() {
		go.HideMenus(level);
		if (!item.subItems.length) return;
		var r = el.getBoundingClientRect(), sx = window.pageXOffset, sy = window.pageYOffset;
		if (horizontal) self.popup(item.subItems, r.left + sx, r.bottom + sy, level);
		else self.popup(item.subItems, r.right + sx, r.top + sy, level, r.left + sx);
	}
	el.onmouseover = function () {
		el.style.backgroundColor = self.hoverColors[self.menuStyle];
		// A bar item opens its sub-menu on hover only while another one is open.
		if (!horizontal || go.menus.length) open();
	};
	el.onmouseout = function () { el.style.backgroundColor = ""; };
	el.onclick = function () {
		if (item.subItems.length) {
			if (horizontal) open();
			return;
		}
		go.HideMenus(0);
		self.act(item);
	};
};
// Runs what a chosen item stands for: its script, its URL, or the server Command event.
ContextMenuBox.prototype.act = function (item) {
	if (item.onClientAction) item.onClientAction.call(this);
	else if (item.navigateUrl) window.open(item.navigateUrl.split("|@")[0], item.target || "_self");
	else if (item.commandName != null) this.raiseEvent("Command", { Name: item.commandName, Argument: item.commandArgument });
};

// The server renders <table id=ClientID><tr><td></td></tr></table>; the bar goes into the cell.
MenuBox.prototype.Loaded = function (isRefresh) {
	ContextMenuBox.prototype.Loaded.call(this, isRefresh);
	var e = this.element();
	if (!e) return;
	var td = e.rows[0].cells[0], t = this.table(this.items, this.horizontal, 0);
	t.className = "go_menubar";
	td.innerHTML = "";
	td.appendChild(t);
};
