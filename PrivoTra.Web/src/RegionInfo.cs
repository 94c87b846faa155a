using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Globalization;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace PrivoTra.Web
{
    #region Region info.

    /// <summary>
    /// The expandable converter shows this type as a property whose sub-properties can be expanded
    /// and edited. All of its state lives in bag, apart from the lazily created Font object and the
    /// image-changed flag.
    /// </summary>
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class RegionInfo
    {
        /// <summary>
        /// Internal so that the FontStyleInfo and MouseRegionEventInfo objects built from it can
        /// share it, which means their settings land in the same Data string.
        /// </summary>
        internal DataBag bag = new DataBag();

        public RegionInfo() { }

        /// <summary>
        /// The flag is passed straight to the bag; this class never reads it again.
        /// </summary>
        public RegionInfo(Boolean serializeScript)
        {
            this.bag.SerializeScript = serializeScript;
        }

        /// <summary>
        /// Returns the text before the first '&lt;' in Data, or "" when nothing is stored. For
        /// example, Data "a&lt;b" gives "a".
        /// </summary>
        public override String ToString()
        {
            String str = this.bag.Data;
            if (String.IsNullOrEmpty(str)) return "";
            return str.Substring(0, str.IndexOf('<'));
        }

        [Description("Background color of the control applied with this style.")]
        [DefaultValue(typeof(Color), "")]
        [NotifyParentProperty(true)]
        [Category("Appearance")]
        public Color BackColor
        {
            get
            {
                // A missing or empty entry maps to Color.Empty, and the setter removes the key for
                // Color.Empty instead of storing it, so an unset color leaves no trace in the bag.
                String str = this.bag.GetValue(0, "background-color", null);
                if (String.IsNullOrEmpty(str)) return Color.Empty;
                return ColorTranslator.FromHtml(str);
            }
            set
            {
                if (value.IsEmpty) this.bag.ResetValue(0, "background-color");
                else this.bag.SetValue(0, "background-color", ColorTranslator.ToHtml(value));
            }
        }

        [Description("Foreground color of the control applied with this style.")]
        [DefaultValue(typeof(Color), "")]
        [NotifyParentProperty(true)]
        [Category("Appearance")]
        public Color ForeColor
        {
            get
            {
                String str = this.bag.GetValue(0, "color", null);
                if (String.IsNullOrEmpty(str)) return Color.Empty;
                return ColorTranslator.FromHtml(str);
            }
            set
            {
                if (value.IsEmpty) this.bag.ResetValue(0, "color");
                else this.bag.SetValue(0, "color", ColorTranslator.ToHtml(value));
            }
        }

        [Description("Gets or sets the border style of the Web server control.")]
        [DefaultValue(typeof(LineInfo), "")]
        [NotifyParentProperty(true)]
        [Category("Appearance")]
        public LineInfo Border
        {
            get
            {
                // Both parsing and formatting use the invariant culture, so the stored border text
                // does not depend on the server's culture.
                return LineInfo.Parse(this.bag.GetValue(0, "border", null), CultureInfo.InvariantCulture);
            }
            set
            {
                if (value == LineInfo.Empty) this.bag.ResetValue(0, "border");
                else this.bag.SetValue(0, "border", value.ToString(CultureInfo.InvariantCulture));
            }
        }

        /// <summary>
        /// Reads and writes go through Border. The setter parses the current border, swaps in only
        /// the color and stores the whole border again, so style and width are kept.
        /// </summary>
        [Browsable(false)]
        public Color BorderColor
        {
            get
            {
                return this.Border.Color;
            }
            set
            {
                this.Border = new LineInfo(this.Border.Style, this.Border.Width, value);
            }
        }

        public Boolean ShouldSerializeBorderColor()
        {
            return false; // bacause "Border" property does not serialize this value.
        }

        /// <summary>
        /// Works like BorderColor: only the style changes, and the border is rebuilt from its
        /// current width and color.
        /// </summary>
        [Browsable(false)]
        public BorderStyle BorderStyle
        {
            get
            {
                return this.Border.Style;
            }
            set
            {
                this.Border = new LineInfo(value, this.Border.Width, this.Border.Color);
            }
        }

        public Boolean ShouldSerializeBorderStyle()
        {
            return false; // bacause "Border" property does not serialize this value.
        }

        /// <summary>
        /// Works like BorderColor: only the width changes, and the border is rebuilt from its
        /// current style and color.
        /// </summary>
        [Browsable(false)]
        public Unit BorderWidth
        {
            get
            {
                return this.Border.Width;
            }
            set
            {
                this.Border = new LineInfo(this.Border.Style, value, this.Border.Color);
            }
        }

        public Boolean ShouldSerializeBorderWidth()
        {
            return false; // bacause "Border" property does not serialize this value.
        }

        [Description("CSS class name applied to the user of this style.")]
        [DefaultValue("")]
        [NotifyParentProperty(true)]
        [Category("Appearance")]
        public String CssClass
        {
            get
            {
                // The CSS class lives in section 1, apart from the section 0 style entries. It
                // reads back as "" rather than null when unset.
                return this.bag.GetValue(1, "class", "");
            }
            set
            {
                if (String.IsNullOrEmpty(value)) this.bag.ResetValue(1, "class");
                else this.bag.SetValue(1, "class", value);
            }
        }

        [Description("The font used for the text in controls applied with this style.")]
        [NotifyParentProperty(true)]
        [Category("Appearance")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public FontStyleInfo Font
        {
            get
            {
                // Created on first access and handed the same bag, so font settings are saved and
                // restored with the rest of Data.
                if (this.font == null) this.font = new FontStyleInfo(this.bag);
                return this.font;
            }
        }
        private FontStyleInfo font;

        [Description("Gets or sets the horizontal alignment of the contents in the region.")]
        [DefaultValue(HorizontalAlign.NotSet)]
        [NotifyParentProperty(true)]
        [Category("Appearance")]
        public HorizontalAlign HorizontalAlign
        {
            get
            {
                String str = this.bag.GetValue(0, "text-align", null);
                if (String.IsNullOrEmpty(str)) return HorizontalAlign.NotSet;
                // The value is stored as the enum member name (for example "Center" from ToString)
                // and read back by name. Text that is not a member name makes Enum.Parse throw.
                return (HorizontalAlign)Enum.Parse(typeof(HorizontalAlign), str);
            }
            set
            {
                if (value == HorizontalAlign.NotSet) this.bag.ResetValue(0, "text-align");
                else this.bag.SetValue(0, "text-align", value.ToString());
            }

        }

        [Description("URL of an image file used as a background.")]
        [DefaultValue(null)]
        [Editor("System.Web.UI.Design.UrlEditor, System.Design", typeof(UITypeEditor))]
        [Localizable(true)]
        [NotifyParentProperty(true)]
        [Category("Appearance")]
        [UrlProperty()]
        public String BackImageUrl
        {
            get
            {
                // Maps a stored "" to null, because setting ResourceImage writes "" into this key.
                String str = this.bag.GetValue(2, "B", null);
                if (String.IsNullOrEmpty(str)) return null;
                return str;
            }
            set
            {
                // Keys B and R in section 2 exclude each other: setting one to a non-empty value
                // writes "" into the other. Clearing one removes both keys only when the other is
                // also empty. For example, after ResourceImage = "x" gives B="" and R="x", setting
                // BackImageUrl = null leaves R alone and ResourceImage stays "x".
                if (String.IsNullOrEmpty(value))
                {
                    if (String.IsNullOrEmpty(this.bag.GetValue(2, "R", null)))
                    {
                        this.bag.ResetValue(2, "B");
                        this.bag.ResetValue(2, "R");
                    }
                }
                else
                {
                    this.bag.SetValue(2, "B", value);
                    this.bag.SetValue(2, "R", "");
                }
                this.imageChanged = true;
            }
        }

        [Description("Name of a standard image used as a background.")]
        [DefaultValue(null)]
        [TypeConverter(typeof(ResourceImageConverter))]
        [NotifyParentProperty(true)]
        [Category("Appearance")]
        public String ResourceImage
        {
            get
            {
                String str = this.bag.GetValue(2, "R", null);
                if (String.IsNullOrEmpty(str)) return null;
                return str;
            }
            set
            {
                if (String.IsNullOrEmpty(value))
                {
                    if (String.IsNullOrEmpty(this.bag.GetValue(2, "B", null)))
                    {
                        this.bag.ResetValue(2, "B");
                        this.bag.ResetValue(2, "R");
                    }
                }
                else
                {
                    this.bag.SetValue(2, "B", "");
                    this.bag.SetValue(2, "R", value);
                }
                this.imageChanged = true;
            }
        }

        Boolean imageChanged;
        /// <summary>
        /// Rebuilds the section 0 background-image entry only when an image setter has run since
        /// the last call. MouseRegionInfo overrides this to also update its event objects.
        /// </summary>
        internal virtual void checkStyles(IUrlResolutionService owner)
        {
            if (this.imageChanged)
            {
                // The flag is cleared first, so a later call with a different owner does not
                // recompute anything until an image setter runs again.
                this.imageChanged = false;
                Control control = owner as Control;
                // ResourceImage takes priority but needs an owner that is a Control, because the
                // URL is built from its Page. Otherwise BackImageUrl is resolved through the
                // owner. When the owner is null or there is no usable image, the style is removed.
                if (this.ResourceImage != null && control != null)
                    this.bag.SetValue(0, "background-image", "url(" + WebTools.GetResourceImageUrl(control.Page, this.ResourceImage) + ")");
                else if (this.BackImageUrl != null && owner != null)
                    this.bag.SetValue(0, "background-image", "url(" + owner.ResolveClientUrl(this.BackImageUrl) + ")");
                else
                    this.bag.ResetValue(0, "background-image");
            }
        }

        public void AddAttributesToRender(HtmlTextWriter writer, IUrlResolutionService owner)
        {
            if (writer == null) throw new ArgumentNullException("writer");
            this.checkStyles(owner);
            this.bag.AddAttributesToRender(writer);
        }

        /// <summary>
        /// Drops the last character of Data, keeps the text before the first '&lt;' and, if there
        /// is text between the first and last '&lt;', appends a backtick and that middle text. For
        /// example, "x&lt;y&lt;z;" becomes "x&lt;y&lt;z", with end=1 and start=3, so the result is
        /// "x" + "`y" = "x`y".
        /// </summary>
        public String ToAttributeString(IUrlResolutionService owner)
        {
            this.checkStyles(owner);
            String str = this.bag.Data;
            if (String.IsNullOrEmpty(str)) return "";
            str = str.Substring(0, str.Length - 1);
            Int32 end = str.IndexOf('<');
            Int32 start = str.LastIndexOf('<');
            String res = str.Substring(0, end);
            if (start > end + 1) res += '`' + str.Substring(end + 1, start - end - 1);
            return res;
        }

        /// <summary>
        /// Returns the full Data text after refreshing the background image, with null mapped to
        /// "".
        /// </summary>
        internal String ToData(IUrlResolutionService owner)
        {
            this.checkStyles(owner);
            String str = this.bag.Data;
            if (String.IsNullOrEmpty(str)) return "";
            return str;
        }

        /// <summary>
        /// Both copying and merging are handed to the bag as a whole, so font and event settings
        /// stored in it come along too.
        /// </summary>
        public void CopyFrom(RegionInfo info) // for inherited classes and postback control
        {
            this.bag.CopyFrom(info.bag);
        }

        public void MergeWith(RegionInfo info) // for inherited classes
        {
            this.bag.MergeFrom(info.bag);
        }

        public void Reset()
        {
            this.bag.Reset();
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Boolean IsEmpty
        {
            get
            {
                return this.bag.IsEmpty;
            }
        }

        /// <summary>
        /// The view state is just the Data string. LoadViewState casts it back, so state that is
        /// not a string throws InvalidCastException. Loading replaces Data directly and does not
        /// set the image-changed flag.
        /// </summary>
        public Object SaveViewState()
        {
            return this.bag.Data;
        }

        public void LoadViewState(Object state)
        {
            this.bag.Data = (String)state;
        }
    }

    #endregion

    /// <summary>
    /// Adds per-action client-event settings and a context-menu ID to a region. Each event object
    /// keeps its settings in the inherited bag.
    /// </summary>
    public class MouseRegionInfo : RegionInfo
    {
        public MouseRegionInfo(GoControl control, String eventName)
        {
            this.control = control;
            this.eventName = eventName;
        }

        public MouseRegionInfo(GoControl control, String eventName, Boolean serializeScript)
            : base(serializeScript)
        {
            this.control = control;
            this.eventName = eventName;
        }

        /// <summary>
        /// Passed as the sender when MouseAction is raised, instead of this region object.
        /// </summary>
        internal readonly GoControl control;

        internal readonly String eventName;

        /// <summary>
        /// Indexed by (Int32)MouseRegionAction and created on first use. Its length is
        /// eventsLength, so action values must lie in 0–7.
        /// </summary>
        MouseRegionEventInfo[] events;

        const Int32 eventsLength = 8;

        /// <summary>
        /// Walks indices 7 down to 0 and refreshes only actions that have stored settings. Checking
        /// filled first avoids creating event objects for actions that were never configured.
        /// </summary>
        internal override void checkStyles(IUrlResolutionService owner)
        {
            base.checkStyles(owner);
            Int32 index = eventsLength;
            while (--index >= 0)
                if (this.filled(index))
                    getEvent((MouseRegionAction)index).checkStyles(this);
        }

        event EventHandler<MouseRegionEventArgs> MouseActionDelegate;
        /// <summary>
        /// Explicit accessors expose the private delegate field, which OnMouseAction invokes.
        /// </summary>
        public event EventHandler<MouseRegionEventArgs> MouseAction
        {
            add { MouseActionDelegate += value; }
            remove { MouseActionDelegate -= value; }
        }

        public void OnMouseAction(MouseRegionEventArgs args)
        {
            // With no subscribers this does nothing. Handlers receive the owning control as
            // sender.
            if (MouseActionDelegate != null) MouseActionDelegate(this.control, args);
        }

        /// <summary>
        /// An action counts as configured when section 2 holds its index with a 'P' suffix, an 'M'
        /// suffix or no suffix. For example, nr 3 checks "3P", "3M" and "3". The context-menu
        /// action also counts when ContextMenuID is set, even without those keys.
        /// </summary>
        private Boolean filled(Int32 nr)
        {
            String str = nr.ToString(CultureInfo.InvariantCulture);
            if (this.bag.GetValue(2, str + 'P', null) != null) return true;
            if (this.bag.GetValue(2, str + 'M', null) != null) return true;
            if (this.bag.GetValue(2, str, null) != null) return true;
            if (nr == (Int32)MouseRegionEventInfo.ContextMenuAction && !String.IsNullOrEmpty(this.ContextMenuID)) return true;
            return false;
        }

        private MouseRegionEventInfo getEvent(MouseRegionAction action)
        {
            if (events == null) events = new MouseRegionEventInfo[eventsLength];
            // Each event object is given the shared bag and its action, so reading any Event
            // property creates that slot once and keeps it.
            if (events[(Int32)action] == null) events[(Int32)action] = new MouseRegionEventInfo(this.bag, action);
            return events[(Int32)action];
        }

        [Description("Contains configuration of the client event called by a browser after a rectangle is left-clicked.")]
        [PersistenceMode(PersistenceMode.InnerProperty)]
        [NotifyParentProperty(true)]
        [Category("Client Events")]
        public MouseRegionEventInfo EventClick
        {
            get { return getEvent(MouseRegionAction.Click); }
        }

        [Description("Contains configuration of the client event called by a browser after a rectangle is left-double clicked.")]
        [PersistenceMode(PersistenceMode.InnerProperty)]
        [NotifyParentProperty(true)]
        [Category("Client Events")]
        public MouseRegionEventInfo EventDblClick
        {
            get { return getEvent(MouseRegionAction.DblClick); }
        }

        [Description("Contains configuration of the client event called by a browser after a rectangle is right-clicked.")]
        [PersistenceMode(PersistenceMode.InnerProperty)]
        [NotifyParentProperty(true)]
        [Category("Client Events")]
        public MouseRegionEventInfo EventContextMenu
        {
            get { return getEvent(MouseRegionAction.ContextMenu); }
        }

        [Description("Contains configuration of the client event called by a browser after a rectangle is clicked.")]
        [PersistenceMode(PersistenceMode.InnerProperty)]
        [NotifyParentProperty(true)]
        [Category("Client Events")]
        public MouseRegionEventInfo EventMouseDown
        {
            get { return getEvent(MouseRegionAction.MouseDown); }
        }

        [Description("Contains configuration of the client event called by a browser when a mouse is moved over a rectangle.")]
        [PersistenceMode(PersistenceMode.InnerProperty)]
        [NotifyParentProperty(true)]
        [Category("Client Events")]
        public MouseRegionEventInfo EventMouseMove
        {
            get { return getEvent(MouseRegionAction.MouseMove); }
        }

        [Description("Contains configuration of the client event called by a browser after a mouse button is released on a rectangle.")]
        [PersistenceMode(PersistenceMode.InnerProperty)]
        [NotifyParentProperty(true)]
        [Category("Client Events")]
        public MouseRegionEventInfo EventMouseUp
        {
            get { return getEvent(MouseRegionAction.MouseUp); }
        }

        [Description("Contains configuration of the client event called by a browser when a mouse is moved over a rectangle.")]
        [PersistenceMode(PersistenceMode.InnerProperty)]
        [NotifyParentProperty(true)]
        [Category("Client Events")]
        public MouseRegionEventInfo EventMouseOver
        {
            get { return getEvent(MouseRegionAction.MouseOver); }
        }

        [Description("Contains configuration of the client event called by a browser when a mouse is moved out of a rectangle.")]
        [PersistenceMode(PersistenceMode.InnerProperty)]
        [NotifyParentProperty(true)]
        [Category("Client Events")]
        public MouseRegionEventInfo EventMouseOut
        {
            get { return getEvent(MouseRegionAction.MouseOut); }
        }

        [Description("Identifier of an object representing context menu displayed when this object's rectangle is right-clicked.")]
        [DefaultValue(null)]
        [IDReferenceProperty(typeof(ContextMenuBox))]
        [TypeConverter(typeof(ContextMenuControlConverter))]
        [NotifyParentProperty(true)]
        [Category("Behavior")]
        public String ContextMenuID
        {
            get
            {
                // Returns null when unset. The setter removes the key for an empty value rather
                // than storing "".
                return this.bag.GetValue(2, "C", null);
            }
            set
            {
                if (String.IsNullOrEmpty(value))
                    this.bag.ResetValue(2, "C");
                else
                    this.bag.SetValue(2, "C", value);
            }
        }

        /// <summary>
        /// Each of these obsolete properties forwards to the matching event's ClientScript, and
        /// reading one creates that event object. Their ShouldSerialize methods return false, so
        /// the designer persists the script only through the Event inner properties.
        /// </summary>
        [Browsable(false)]
        [Obsolete("The EventMouseDown.ClientScript property should be used instead.")]
        public String OnClientMouseDown
        {
            get { return this.EventMouseDown.ClientScript; }
            set { this.EventMouseDown.ClientScript = value; }
        }

        public Boolean ShouldSerializeOnClientMouseDown()
        {
            return false;
        }

        [Browsable(false)]
        [Obsolete("The EventMouseUp.ClientScript property should be used instead.")]
        public String OnClientMouseUp
        {
            get { return this.EventMouseUp.ClientScript; }
            set { this.EventMouseUp.ClientScript = value; }
        }

        public Boolean ShouldSerializeOnClientMouseUp()
        {
            return false;
        }

        [Browsable(false)]
        [Obsolete("The EventMouseMove.ClientScript property should be used instead.")]
        public String OnClientMouseMove
        {
            get { return this.EventMouseMove.ClientScript; }
            set { this.EventMouseMove.ClientScript = value; }
        }

        public Boolean ShouldSerializeOnClientMouseMove()
        {
            return false;
        }

        [Browsable(false)]
        [Obsolete("The EventMouseOut.ClientScript property should be used instead.")]
        public String OnClientMouseOut
        {
            get { return this.EventMouseOut.ClientScript; }
            set { this.EventMouseOut.ClientScript = value; }
        }

        public Boolean ShouldSerializeOnClientMouseOut()
        {
            return false;
        }

        [Browsable(false)]
        [Obsolete("The EventMouseOver.ClientScript property should be used instead.")]
        public String OnClientMouseOver
        {
            get { return this.EventMouseOver.ClientScript; }
            set { this.EventMouseOver.ClientScript = value; }
        }

        public Boolean ShouldSerializeOnClientMouseOver()
        {
            return false;
        }

        [Browsable(false)]
        [Obsolete("The EventClick.ClientScript property should be used instead.")]
        public String OnClientClick
        {
            get { return this.EventClick.ClientScript; }
            set { this.EventClick.ClientScript = value; }
        }

        public Boolean ShouldSerializeOnClientClick()
        {
            return false;
        }

        [Browsable(false)]
        [Obsolete("The EventContextMenu.ClientScript property should be used instead.")]
        public String OnContextMenu
        {
            get { return this.EventContextMenu.ClientScript; }
            set { this.EventContextMenu.ClientScript = value; }
        }

        public Boolean ShouldSerializeOnContextMenu()
        {
            return false;
        }

        /// <summary>
        /// Limits the designer's control-ID list for ContextMenuID to ContextMenuBox instances.
        /// </summary>
        class ContextMenuControlConverter : ControlIDConverter
        {
            protected override Boolean FilterControl(Control control)
            {
                return control is ContextMenuBox;
            }
        }
    }

    #region Menu items

    /// <summary>
    /// Base for menu items. Both design-time render hooks do nothing unless a derived item
    /// overrides them.
    /// </summary>
    [PrivoTra.Web.Serialization.JScriptSerializable]
    public abstract class MenuBoxItem
    {
        internal virtual void RenderHDesign(ContextMenuBox aMenuBox, HtmlTextWriter output)
        {
        }
        internal virtual void RenderDesign(ContextMenuBox aMenuBox, HtmlTextWriter output)
        {
        }
    }
    #endregion
}
