// Browser runtime of PrivoTra.Web: the go helpers, region styles and the GoControl base.
// It follows the generated code in the "Main" script, so the constructors the generated code
// extends are hoisted function declarations.
var ss = "Script error: ";

var go = {
	None: function () { },
	// A string from the Load table; the server writes 0 for null.
	DeserStr: function (t, i) {
		var v = t[i];
		return v === 0 || v === undefined ? null : v;
	},
	// One posted string token with its closing backtick (the server undoes ~2, ~1, ~0).
	SerializeStr: function (s) {
		if (s == null) return "!(NU#LL$%`";
		return String(s).replace(/~/g, "~0").replace(/`/g, "~1").replace(/</g, "~2") + "`";
	},
	SerializeObj: function (v) {
		if (v == null) return "`";
		if (typeof v == "string") return "!" + go.SerializeStr(v);
		return String(v) + "`";
	},
	// Index of x in arr as a string, "" when missing, "-" (the null reference) for null.
	FindArr: function (arr, x) {
		if (x == null) return "-";
		for (var i = 0; i < arr.length; i++)
			if (arr[i] === x) return String(i);
		return "";
	},
	// The same label as WebTools.GetHourName; h = hours, may be fractional or over 24.
	GetHourName: function (h, ampm) {
		var m = Math.round(h * 60), hh = Math.floor(m / 60) % 24, mm = m % 60;
		var sup = mm == 0 ? "" : "<sup>" + mm + "</sup>";
		if (!ampm) return hh + sup;
		if (!sup) sup = hh < 12 ? "<sup>am</sup>" : "<sup>pm</sup>";
		return (hh == 0 ? 12 : hh > 12 ? hh - 12 : hh) + sup;
	},
	SystemAMPM: function () {
		return !!new Intl.DateTimeFormat([], { hour: "numeric" }).resolvedOptions().hour12;
	},
	// DateTime.AddMonths on a UTC date: the day is cut to the length of the new month.
	addMonths: function (d, n) {
		var y = d.getUTCFullYear(), m = d.getUTCMonth() + n;
		var r = new Date(d.getTime());
		r.setUTCDate(1);
		r.setUTCFullYear(y + Math.floor(m / 12), (m % 12 + 12) % 12, 1);
		var last = new Date(Date.UTC(r.getUTCFullYear(), r.getUTCMonth() + 1, 0)).getUTCDate();
		r.setUTCDate(Math.min(d.getUTCDate(), last));
		return r;
	},
	// Column c of a period of `months` months, as MonthlyBase.CalcDateTime does it.
	AddMonths: function (ms, c, months) {
		var i = Math.floor(c), d = new Date(ms);
		var r = go.addMonths(d, months * i - d.getUTCMonth() % months);
		if (i != c) r = new Date(r.getTime() + Math.floor((c - i) * (go.addMonths(r, months) - r)));
		return r;
	},
	TraceBox: function (html) {
		var box = document.getElementById("go_TraceBox");
		if (!box) {
			box = document.createElement("div");
			box.id = "go_TraceBox";
			box.style.cssText = "position:fixed;right:4px;bottom:4px;width:40%;max-height:30%;overflow:auto;z-index:10001;"
				+ "background:#FFFFE0;border:1px solid gray;font:8pt Tahoma,sans-serif;padding:2px";
			box.title = "Trace (double-click to clear)";
			box.ondblclick = function () { box.innerHTML = ""; };
			document.body.appendChild(box);
		}
		box.insertAdjacentHTML("beforeend", html + "<hr>");
		box.scrollTop = box.scrollHeight;
	},
	Inherit: function (derived, base, baseName) {
		Object.setPrototypeOf(derived.prototype, base.prototype);
		derived.prototype[baseName + "_Load"] = base.prototype.Load;
		derived.prototype[baseName + "_Serialize"] = base.prototype.Serialize;
	},
	attachEvent: function (element, type, listener) {
		element.addEventListener(type, function (ev) {
			if (listener.call(element, ev) === false) {
				ev.preventDefault();
				ev.stopPropagation();
			}
		});
	},
	decode: function (s) {
		var map = { "&quot;": "\"", "&#39;": "'", "&lt;": "<", "&gt;": ">", "&amp;": "&" };
		return s.replace(/&(quot|#39|lt|gt|amp);/g, function (m) { return map[m]; });
	},
	form: function () {
		return window.theForm || document.forms[0];
	},
	// The control whose callback is running, with its progress box and timers.
	waiting: null,
	endWait: function () {
		var w = go.waiting;
		if (!w) return;
		clearTimeout(w.progress);
		clearTimeout(w.timeout);
		if (w.box) w.box.parentNode.removeChild(w.box);
		go.waiting = null;
	},
	// After a partial update of an ASP.NET AJAX UpdatePanel, runs the init script that controls
	// inside the panel put into their go_script attribute.
	hookAjax: function () {
		if (go.ajaxHooked || !(window.Sys && Sys.WebForms && Sys.WebForms.PageRequestManager)) return;
		go.ajaxHooked = true;
		Sys.WebForms.PageRequestManager.getInstance().add_pageLoaded(go.runScripts);
	},
	runScripts: function () {
		var list = document.querySelectorAll("[go_script]");
		for (var i = 0; i < list.length; i++) {
			var s = list[i].getAttribute("go_script");
			list[i].removeAttribute("go_script");
			(0, eval)(s);
		}
	}
};
window.addEventListener("load", function () { go.hookAjax(); });

// Style, attributes, handlers and data for an element, in one of the two forms the server
// writes: "css<attrs<data<" or function(goc,e){...}.
function RegionInfo(data) {
	this.data = data;
}
RegionInfo.prototype = {
	// {css, attr, data} maps, parsed as DataBag does it.
	maps: function () {
		if (this.parsed) return this.parsed;
		var p = this.parsed = { css: {}, attr: {}, data: {} }, s = this.data, i = 0, j, k;
		if (typeof s == "function") {
			s = s.toString();
			i = s.indexOf("{") + 1;
			while (i < s.length && s.charAt(i) != "}") {
				if (s.substr(i, 8) == "e.style.") {
					j = s.indexOf("=", i);
					k = s.indexOf("\";", j);
					p.css[s.substring(i + 8, j).replace(/[A-Z]/g, function (c) { return "-" + c.toLowerCase(); })] = s.substring(j + 2, k);
					i = k + 2;
				} else if (s.substr(i, 2) == "e.") {
					j = s.indexOf("=", i);
					k = s.indexOf("\";", j);
					var key = s.substring(i + 2, j);
					p.attr[key == "className" ? "class" : key] = s.substring(j + 2, k);
					i = k + 2;
				} else if (s.substr(i, 19) == "goc.attachEvent(e,\"") {
					j = s.indexOf("\"", i + 19);
					k = s.indexOf("/*#*/});", j);
					p.attr["on" + s.substring(i + 19, j)] = s.substring(j + 18, k);
					i = k + 8;
				} else if (s.charAt(i) == "\"") {
					j = s.indexOf("\";\"", i);
					k = s.indexOf("\";", j + 3);
					p.data[s.substring(i + 1, j)] = s.substring(j + 3, k);
					i = k + 2;
				} else i++;
			}
			return p;
		}
		function section(map, divV, div) {
			while (i < s.length && s.charAt(i) != "<") {
				j = s.indexOf(div, i);
				var v = j + 1 + (divV == "\"" ? 1 : 0);
				k = s.indexOf(divV, v);
				map[s.substring(i, j)] = s.substring(v, k);
				i = k + 1;
				if (s.charAt(i) == " ") i++;
			}
			i++;
		}
		section(p.css, ";", ":");
		section(p.attr, "\"", "=");
		section(p.data, ";", "=");
		return p;
	},
	apply: function (element, goc) {
		if (typeof this.data == "function") {
			this.data(goc || GoControl.prototype, element);
			return;
		}
		var p = this.maps(), n;
		for (n in p.css) element.style.setProperty(n, p.css[n]);
		for (n in p.attr) {
			var v = go.decode(p.attr[n]);
			if (n == "class") element.className = v;
			else if (n.substr(0, 2) == "on") go.attachEvent(element, n.substr(2), new Function("event", v));
			else element.setAttribute(n, v);
		}
	},
	getData: function (key) {
		var v = this.maps().data[key];
		return v === undefined ? null : v;
	},
	getStyle: function (cssName) {
		var v = this.maps().css[cssName];
		return v === undefined ? null : v;
	},
	// The server reads a posted row, column, item or region back as a new object, so the data is
	// posted as it came; "`" (unchanged) only for an empty region.
	Serial: function () {
		return this.data ? go.SerializeStr(this.data.toString()) : "`";
	}
};
var RegionInfo_Empty = new RegionInfo("");

// The base of every control's client object.
function GoControl() { }
GoControl.prototype.element = function () {
	return document.getElementById(this.clientID);
};
GoControl.prototype.AfterSerializing = function () { };
GoControl.prototype.Loaded = function (isRefresh) {
	if (!this.eventsData) this.eventsData = [];
	go.hookAjax();
};
GoControl.prototype.attachEvent = function (element, type, listener) {
	go.attachEvent(element, type, listener);
};
// Queues a server event and runs its handler (callback, postback, go.None or page script).
// An event the handler did not send to the server is dropped.
GoControl.prototype.raiseEvent = function (name, args) {
	var h = this[name];
	if (!h || h === go.None) return;
	var n = this.eventsData.length;
	this.eventsData.push(name, args);
	h.call(this, args);
	if (this.eventsData[n] === name && this.eventsData[n + 1] === args) this.eventsData.splice(n, 2);
};
GoControl.prototype.RaiseAction = function (name, argument) {
	this.raiseEvent("Action", { Name: name, Argument: argument });
};
// A MouseRegionInfo event: name is its "<Name>Click", action the MouseRegionAction number.
GoControl.prototype.mouseE = function (name, action, isCallback) {
	this.eventsData.push(name, { Action: action });
	if (isCallback) this.callback(); else this.postback();
};
GoControl.prototype.OnCommit = function () {
	var f = document.getElementById(this.clientID + "_state");
	if (f && this.eventsData) f.value = this.Serialize();
};
GoControl.prototype.callback = function () {
	// Inside an UpdatePanel the server asks for a (partial) postback instead.
	if (this.postbackMode == PostbackMode.Always) return this.postback();
	this.OnCommit();
	// WebForm_DoCallback posts the snapshot WebForm_InitCallback took; take it again with the
	// state, then empty the field so that other controls' callbacks don't post it again.
	window.__theFormPostData = "";
	window.__theFormPostCollection = [];
	WebForm_InitCallback();
	var f = document.getElementById(this.clientID + "_state");
	if (f) f.value = "";
	go.endWait();
	var w = go.waiting = { control: this }, self = this;
	if (this.progressCode)
		w.progress = setTimeout(function () { self.showProgress(w); }, this.progressTimeout);
	w.timeout = setTimeout(go.endWait, this.callbackTimeout);
	this.callbackFn("");
};
GoControl.prototype.showProgress = function (w) {
	var b = w.box = document.createElement("div"), e = this.element(), r;
	b.innerHTML = this.progressCode.charAt(0) == "!" ? "<img src=\"" + this.progressCode.substr(1) + "\">" : this.progressCode;
	b.style.cssText = "position:fixed;z-index:10002;left:50%;top:40%";
	if (e) {
		r = e.getBoundingClientRect();
		b.style.left = (r.left + r.width / 2) + "px";
		b.style.top = (r.top + Math.min(r.height / 2, 40)) + "px";
	}
	document.body.appendChild(b);
};
// WebForm_DoCallback's callback: `this` is not the control. The text is script that reloads the
// control (with(<ObjectID>){Load(...);...}), a window.open, or empty.
GoControl.prototype.response = function (text, ctx) {
	go.endWait();
	if (text) (0, eval)(text);
};
GoControl.prototype.postback = function () {
	if (window.__doPostBack) return __doPostBack(this.uniqueID, "");
	var f = go.form();
	if (!f.onsubmit) this.OnCommit();
	else if (f.onsubmit() === false) return;
	var names = ["__EVENTTARGET", "__EVENTARGUMENT"], values = [this.uniqueID, ""];
	for (var i = 0; i < 2; i++) {
		var inp = f.elements[names[i]];
		if (!inp) {
			inp = document.createElement("input");
			inp.type = "hidden";
			inp.name = names[i];
			f.appendChild(inp);
		}
		inp.value = values[i];
	}
	f.submit();
};
