using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Globalization;
using System.Web;
using System.Web.UI;

namespace PrivoTra.Web
{
	/// <include path='docs/doc[@for="EventInfo_1a"]/*' file='Doc/Web/all.xml'/>
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public class EventInfo<TArgs> : ClientEventInfo where TArgs : EventArgs
	{
		/// <summary>
		/// Callbacks are the default, but DenyServerEvent takes precedence over this setting in
		/// GetMethodBody and ToJavaString.
		/// </summary>
		private bool useCallback = true;
		private bool denyServerEvent;
		/// <summary>
		/// Both delegates are untyped so that the generic and the plain Action events can share
		/// these fields; Invoke casts them back to a handler type.
		/// </summary>
		internal Delegate action;
		internal Delegate defaultAction;

		/// <include path='docs/doc[@for="EventInfo_1a.EventInfo_1a1"]/*' file='Doc/Web/all.xml'/>
		public EventInfo(GoControl control, Delegate action)
			: base(control)
		{
			// The constructor's delegate is kept apart from subscribed handlers, and Invoke runs
			// it after them.
			defaultAction = action;
		}

		/// <include path='docs/doc[@for="EventInfo_1a.ToString"]/*' file='Doc/Web/all.xml'/>
		public override string ToString()
		{
			// The first matching setting wins: a postback URL is shown as the URL itself, then
			// client script, then the server mode.
			if (PostBackUrl != null)
				return PostBackUrl;
			if (ClientScript != null)
				return "Client script";
			if (DenyServerEvent)
				return "Deny server event";
			if (UseCallback)
				return "Callback event";
			return "Postback event";
		}

		/// <include path='docs/doc[@for="EventInfo_1a.UseCallback"]/*' file='Doc/Web/all.xml'/>
		[Category("Behavior")]
		[NotifyParentProperty(true)]
		[DefaultValue(true)]
		[Description("Determines how an event is to be passed to a server object.")]
		public bool UseCallback
		{
			get { return useCallback; }
			set { useCallback = value; }
		}

		/// <include path='docs/doc[@for="EventInfo_1a.ForceServerEvent"]/*' file='Doc/Web/all.xml'/>
		[Browsable(false)]
		[Obsolete("Use a DenyServerEvent property instead")]
		public bool ForceServerEvent
		{
			// This is the inverse view of denyServerEvent, so setting ForceServerEvent to true
			// clears DenyServerEvent.
			get { return !denyServerEvent; }
			set { denyServerEvent = !value; }
		}

		/// <include path='docs/doc[@for="EventInfo_1a.ShouldSerializeForceServerEvent"]/*' file='Doc/Web/all.xml'/>
		public bool ShouldSerializeForceServerEvent()
		{
			// Keeps the obsolete alias out of persisted markup; DenyServerEvent carries the value
			// instead.
			return false;
		}

		/// <include path='docs/doc[@for="EventInfo_1a.DenyServerEvent"]/*' file='Doc/Web/all.xml'/>
		[Category("Behavior")]
		[NotifyParentProperty(true)]
		[DefaultValue(false)]
		[Description("Denies calling a server event after invoking a given client event.")]
		public bool DenyServerEvent
		{
			get { return denyServerEvent; }
			set { denyServerEvent = value; }
		}

		internal override string GetMethodBody(IUrlResolutionService uri)
		{
			// The server call is appended after the base body, so a base body X becomes
			// Xthis.callback(); with UseCallback and Xthis.postback(); without it; a denied event
			// adds nothing.
			string result = base.GetMethodBody(uri);
			if (!DenyServerEvent)
			{
				if (UseCallback)
				{
					result += "this.callback();";
				}
				else
				{
					result += "this.postback();";
				}
			}
			return result;
		}

		/// <include path='docs/doc[@for="EventInfo_1a.ToJavaString"]/*' file='Doc/Web/all.xml'/>
		public override string ToJavaString(IUrlResolutionService urs)
		{
			string result = base.ToJavaString(urs);
			// Applies only when the base gives no text: a denied event maps to go.None, a callback
			// to an empty string, and a postback to the word postback.
			if(result == null)
			{
				if(DenyServerEvent)
				{
					result = "go.None";
				}
				else if(UseCallback)
				{
					result = "";
				}
				else
				{
					result = "postback";
				}
			}
			return result;
		}

		/// <include path='docs/doc[@for="EventInfo_1a.Action"]/*' file='Doc/Web/all.xml'/>
		public event EventHandler<TArgs> Action { add { action = Delegate.Combine(action, value); } remove { action = Delegate.Remove(action, value); } }
	
		/// <include path='docs/doc[@for="EventInfo_1a.Invoke"]/*' file='Doc/Web/all.xml'/>
		public virtual void Invoke(TArgs args)
		{
			// Subscribed handlers run before the default action, and both receive the owning
			// control as sender.
			if (action != null)
			{
				((EventHandler<TArgs>)action)(control, args);
			}
			if (defaultAction != null)
			{
				((EventHandler<TArgs>)defaultAction)(control, args);
			}
		}

		internal override void InvokeMe(EventArgs args)
		{
			// Arguments of any type other than TArgs fail the cast with an InvalidCastException.
			Invoke((TArgs)args);
		}
	}

    /// <include path='docs/doc[@for="EventInfo"]/*' file='Doc/Web/all.xml'/>
    public class EventInfo : EventInfo<EventArgs>
    {
        /// <include path='docs/doc[@for="EventInfo.EventInfo"]/*' file='Doc/Web/all.xml'/>
        public EventInfo(GoControl control, Delegate action)
            : base(control, action)
        {
        }

        /// <include path='docs/doc[@for="EventInfo.Action"]/*' file='Doc/Web/all.xml'/>
        public new event EventHandler Action { add { action = Delegate.Combine(action, value); } remove { action = Delegate.Remove(action, value); } }

        /// <include path='docs/doc[@for="EventInfo.Invoke"]/*' file='Doc/Web/all.xml'/>
        public override void Invoke(EventArgs args)
		{
			// Both fields are invoked as plain EventHandler delegates.
			if (action != null)
			{
				((EventHandler) action) (control, args);
			}
			if (defaultAction != null)
			{
				((EventHandler) defaultAction) (control, args);
			}
		}

		internal override void InvokeMe(EventArgs args)
		{
			Invoke(args);
		}
    }

	/// <summary>
	/// Holds the settings for one mouse action of a region in a DataBag instead of in fields. Slot
	/// 2 holds mode, URL and target under the action's number plus a letter, and slot 1 holds the
	/// script under the DOM event name.
	/// </summary>
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public class MouseRegionEventInfo
	{
		private readonly DataBag bag;
		private readonly string actionName;
		private readonly string eventName;
		internal readonly MouseRegionAction action;

		internal MouseRegionEventInfo(DataBag bag, MouseRegionAction action)
		{
			this.bag = bag;
			this.action = action;
			// For an action whose value is 3, the keys are 3M, 3P and 3T; for the name,
			// ContextMenu gives oncontextmenu and MouseDown gives onmousedown.
			actionName = ((int) action).ToString(CultureInfo.InvariantCulture);
			eventName = "on" + (action).ToString().ToLowerInvariant();
		}

		/// <include path='docs/doc[@for="MouseRegionEventInfo.ToString"]/*' file='Doc/Web/all.xml'/>
		public override string ToString()
		{
			if (PostBackUrl != null)
				return PostBackUrl;
			if (ClientScript != null)
				return "Client script";
			return Mode + " event";
		}

		/// <include path='docs/doc[@for="MouseRegionEventInfo.Mode"]/*' file='Doc/Web/all.xml'/>
		[Category("Behavior")]
		[NotifyParentProperty(true)]
		[DefaultValue(MouseEventMode.None)]
		[Description("Determines a way a server event is called by a browser.")]
		public MouseEventMode Mode
		{
			get
			{
				// A missing or empty entry means None; stored values are the enum's integer
				// written in invariant culture.
				string s = bag.GetValue(2, actionName + 'M', null);
				if (string.IsNullOrEmpty(s))
					return MouseEventMode.None;
				return (MouseEventMode) int.Parse(s, CultureInfo.InvariantCulture);
			}
			set
			{
				// Setting None removes the entry instead of storing it, so the bag holds no
				// default values.
				if (value == MouseEventMode.None)
					bag.ResetValue(2, actionName + 'M');
				else
					bag.SetValue(2, actionName + 'M', ((int) value).ToString(CultureInfo.InvariantCulture));
			}
		}

		[Category("Behavior")]
		[NotifyParentProperty(true)]
		[Localizable(true)]
		[DefaultValue((string)null)]
		[Description("A JavaScript code executed on client side of an object handling this event.")]
		[Editor(typeof(System.ComponentModel.Design.MultilineStringEditor), typeof(UITypeEditor))]
		public string ClientScript
		{
			get
			{
				string s = this.script;
				if (string.IsNullOrEmpty(s))
					return null;
				int i = s.LastIndexOf("/* */", StringComparison.Ordinal);
				if (i < 0)
					return null;
				return s.Substring(0, i);
			}
			set
			{
				if (string.IsNullOrEmpty(value))
					this.script = null;
				else
					this.script = value + "/* */";
			}
		}

		private string script
		{
			get
			{
				string result = bag.GetValue(1, eventName, null);
				// When the bag does not serialize scripts itself, the text is kept
				// HTML-attribute-encoded and is decoded on read.
				if (!bag.SerializeScript)
					result = WebTools.HtmlAttributeDecode(result);
				return result;
			}

			set
			{
				if (string.IsNullOrEmpty(value))
				{
					bag.ResetValue(1, eventName);
				}
				else
				{
					if (!bag.SerializeScript)
					{
						value = HttpUtility.HtmlAttributeEncode(value);
					}
					bag.SetValue(1, eventName, value);
				}
			}
		}

		[Category("Behavior")]
		[NotifyParentProperty(true)]
		[Localizable(true)]
		[DefaultValue((string)null)]
		[UrlProperty]
		[Description("Contains a URL of an ASPX or HTML page to be opened in a browser after this event.")]
		[Editor("System.Web.UI.Design.UrlEditor, System.Design", typeof(UITypeEditor))]
		public string PostBackUrl
		{
			get
			{
				return bag.GetValue(2, actionName + 'P', null);
			}
			set
			{
				if (string.IsNullOrEmpty(value))
				{
					bag.ResetValue(2, actionName + 'P');
				}
				else
				{
					bag.SetValue(2, actionName + 'P', value);
				}
			}
		}

		[Category("Behavior")]
		[NotifyParentProperty(true)]
		[DefaultValue("_self")]
		[Description("Determines a frame a page pointed to by a PostBackUrl property will be opened in.")]
		[TypeConverter(typeof(System.Web.UI.WebControls.TargetConverter))]
		public string PostBackTarget
		{
			get
			{
				// An absent entry falls back to _self, and setting null or empty removes the
				// entry, which restores that default.
				return bag.GetValue(2, actionName + 'T', "_self");
			}
			set
			{
				if (string.IsNullOrEmpty(value))
				{
					bag.ResetValue(2, actionName + 'T');
				}
				else
				{
					bag.SetValue(2, actionName + 'T', value);
				}
			}
		}

        internal static MouseRegionAction ContextMenuAction
        {
            get
            {
                // Opera is served through mousedown instead of the contextmenu event, and
                // calcScript then adds a check for the right button.
                if (WebTools.UserAgent == UserAgent.Opera)
                    return MouseRegionAction.MouseDown;
                else
                    return MouseRegionAction.ContextMenu;
            }
        }

		private void calcScript(MouseRegionInfo owner, string e)
		{
			bool need = false;
			// Starts from the stored script, which keeps any user script together with its marker,
			// and appends generated parts in this order: URL navigation, context menu, server
			// call.
			string inner = this.script;
			if (inner == null) inner = "";
			if (this.PostBackUrl != null)
			{
				// Single quotes are escaped because the URL is placed inside a single-quoted
				// JavaScript string.
				string url = owner.control.ResolveClientUrl(PostBackUrl).Replace("'", "\\'");
				bool inWith = false;
				int i1 = url.IndexOf('{') , i2;
				while (i1 >= 0)
				{
					i2 = url.IndexOf('}', i1);
					if (i2 < 0) break;
					// Each {expr} becomes '+expr+' so the expression is joined into the string at
					// run time. For example, page.aspx?id={Id} becomes page.aspx?id='+Id+' and
					// yields window.open('page.aspx?id='+Id+'','_self'). A { with no closing }
					// stops the scan and stays literal.
					string str = url.Substring(0, i1) + "'+" + url.Substring(i1 + 1, i2 - i1 - 1) + "+'";
					url = str + url.Substring(i2 + 1);
					// The scan resumes after the rewritten part, so the inserted quotes are not
					// scanned again.
					i1 = str.Length;
					inWith = true;
					i1 = url.IndexOf('{', i1);
				}

				// When placeholders were found, the code is wrapped in with(ObjectID){...} so that
				// names such as Id resolve against the control's client object.
				if (inWith) inner += "with(" + owner.control.ObjectID + "){";
				inner = inner + "window.open('" + url + "','" + PostBackTarget + "');";
				if (inWith) inner += '}';
				need = true;
			}

			if (
				action == ContextMenuAction &&
				owner.ContextMenuID != null
				)
			{
				// The menu ID is resolved through the owner control's FindControl; if the result
				// is not a ContextMenuBox, nothing is added.
				ContextMenuBox cm = owner.control.FindControl(owner.ContextMenuID) as ContextMenuBox;
                if (cm != null)
                {
                    if (WebTools.UserAgent == UserAgent.Opera)
                        inner += "if(" + e + ".button==2){";
                    inner = inner + cm.ObjectID + ".ShowForEvent(" + e + ",this);return false;";
                    if (WebTools.UserAgent == UserAgent.Opera)
                        inner += '}';
                    need = true;
                }
			}

			// Modes other than Callback and Postback, such as None, add no server call.
			switch(Mode)
			{
				case MouseEventMode.Callback:
					// The last argument of the client mouseE call selects a callback (true) or a
					// postback (false).
					inner = inner + owner.control.ObjectID + ".mouseE('" + owner.eventName + "'," + (int) action + ",true);";
					need = true;
					break;
				
				case MouseEventMode.Postback:
					inner = inner + owner.control.ObjectID + ".mouseE('" + owner.eventName + "'," + (int) action + ",false);";
					need = true;
					break;
			}

			// The stored script is rewritten only when something was generated, so a lone user
			// script stays exactly as entered.
			if (need) this.script = inner;
		}

		internal void checkStyles(MouseRegionInfo owner)
		{
			calcScript(owner, "event");
		}
	}
}
