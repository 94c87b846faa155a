/*
 * Extends a table-cell style with a background image, seven browser mouse-event handlers and an
 * optional context-menu link, and turns these settings into markup or script. Each handler sits at
 * a fixed index of onClientEvents that matches onClientNames. getEventCode is the one place where
 * a handler is read, and it appends the context-menu call for index 1. Output takes three forms:
 * AddAttributesToRender writes attributes on a server-rendered tag, ToAttributeString packs styles
 * and attributes into one string, and GetInitMethodName registers a client function that applies
 * them to an existing element. SaveViewState and LoadViewState share one array layout and must be
 * used as a pair.
 */
using System;
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.Design;
using System.Web.UI.WebControls;
using System.ComponentModel;
using System.Globalization;

namespace PrivoTra.Web {
  public class BackgroundInfo: TableItemStyle {

    /// <summary>
    /// Event names without the "on" prefix; position i names the handler stored in
    /// onClientEvents[i], so this order must match the indexes used by the OnClient properties.
    /// </summary>
    private static readonly string[] onClientNames = new string[] {
      "click", "contextmenu", "mousedown", "mouseup",
      "mousemove", "mouseover", "mouseout",
    };

    private string backImageUrl;
    private string resourceImage;
    private string contextMenuID;
    /// <summary>
    /// Shared by all instances, so each generated client function gets a distinct numeric suffix
    /// within the process.
    /// </summary>
    private static int methodID;
    /// <summary>
    /// Cached name of the registered init function; once it is set, later calls to
    /// GetInitMethodName return it without rebuilding the script.
    /// </summary>
    private string methodName;
    /// <summary>
    /// Sized from onClientNames; an unset handler is null rather than an empty string, because
    /// every setter turns empty input into null.
    /// </summary>
    private string[] onClientEvents = new string[onClientNames.Length];

    public BackgroundInfo() {
      // Starts view-state tracking at construction, so base style changes made afterwards are
      // recorded for SaveViewState.
      TrackViewState();
    }

    [DefaultValue(null)]
    [UrlProperty]
    [Localizable(true)]
    [Category("Appearance")]
    [Description("URL of an image file used as a background.")]
    [NotifyParentProperty(true)]
    [Editor("System.Web.UI.Design.UrlEditor, System.Design",
       typeof(UITypeEditor))]
    public string BackImageUrl {
      get { return backImageUrl; }
      set {
        if (string.IsNullOrEmpty(value)) value = null;
        backImageUrl = value;
        // A URL and a resource image exclude each other: a non-null URL clears the resource name,
        // while assigning null leaves the other source untouched.
        if (backImageUrl != null) resourceImage = null;
      }
    }

    [DefaultValue(null)]
    [NotifyParentProperty(true)]
    [Category("Appearance")]
    [Description("Name of a standard image used as a background.")]
    [TypeConverter(typeof(ResourceImageConverter))]
    public string ResourceImage {
      get { return resourceImage; }
      set {
        if (string.IsNullOrEmpty(value)) value = null;
        resourceImage = value;
        // Same exclusion as BackImageUrl: a non-null resource name discards any URL.
        if (resourceImage != null) backImageUrl = null;
      }
    }

    [Category("Client Events")]
    [Localizable(true)]
    [NotifyParentProperty(true)]
    [DefaultValue(null)]
    [Description("Client event called by a browser after a rectangle is " +
      "left-clicked.")]
    [Editor(typeof(MultilineStringEditor), typeof(UITypeEditor))]
    public string OnClientClick {
      get { return onClientEvents[0]; }
      set {
        if (string.IsNullOrEmpty(value)) value = null;
        onClientEvents[0] = value; 
      }
    }

    [Category("Client Events")]
    [Localizable(true)]
    [NotifyParentProperty(true)]
    [DefaultValue(null)]
    [Description("Client event called by a browser after a rectangle is " +
      "right-clicked.")]
    [Editor(typeof(MultilineStringEditor), typeof(UITypeEditor))]
    public string OnClientContextMenu {
      get { return onClientEvents[1]; }
      set {
        if (string.IsNullOrEmpty(value)) value = null;
        onClientEvents[1] = value; 
      }
    }

    [DefaultValue(null)]
    [NotifyParentProperty(true)]
    [Localizable(true)]
    [Category("Client Events")]
    [Description("Client event called by a browser after a " +
      "rectangle is clicked.")]
    [Editor(typeof(MultilineStringEditor), typeof(UITypeEditor))]
    public string OnClientMouseDown {
      get { return onClientEvents[2];}
      set  {
        if (string.IsNullOrEmpty(value)) value = null;
        onClientEvents[2] = value;
      }
    }

    [NotifyParentProperty(true)]
    [Localizable(true)]
    [DefaultValue(null)]
    [Category("Client Events")]
    [Description("Client event called by a browser after a mouse button is " +
      "released on a rectangle.")]
    [Editor(typeof(MultilineStringEditor), typeof(UITypeEditor))]
    public string OnClientMouseUp {
      get { return onClientEvents[3]; }
      set {
        if (string.IsNullOrEmpty(value)) value = null;
        onClientEvents[3] = value; 
      }
    }

    [Localizable(true)]
    [DefaultValue(null)]
    [NotifyParentProperty(true)]
    [Category("Client Events")]
    [Description("Client event called by a browser when a mouse is " +
      "moved over a rectangle.")]
    [Editor(typeof(MultilineStringEditor), typeof(UITypeEditor))]
    public string OnClientMouseMove {
      get { return onClientEvents[4]; }
      set {
        if (string.IsNullOrEmpty(value)) value = null;
        onClientEvents[4] = value; 
      }
    }

    [DefaultValue(null)]
    [Localizable(true)]
    [NotifyParentProperty(true)]
    [Category("Client Events")]
    [Description("Client event called by a browser when a mouse is moved " +
      "over a rectangle.")]
    [Editor(typeof(MultilineStringEditor), typeof(UITypeEditor))]
    public string OnClientMouseOver {
      get { return onClientEvents[5]; }
      set {
        if (string.IsNullOrEmpty(value)) value = null;
        onClientEvents[5] = value; 
      }
    }

    [DefaultValue(null)]
    [Localizable(true)]
    [NotifyParentProperty(true)]
    [Category("Client Events")]
    [Editor(typeof(MultilineStringEditor), typeof(UITypeEditor))]
    [Description("Client event called by a browser when a mouse is " +
      "moved out a rectangle.")]
    public string OnClientMouseOut {
      get { return onClientEvents[6]; }
      set {
        if (string.IsNullOrEmpty(value)) value= null;
        onClientEvents[6] = value; 
      }
    }

    [Category("Behavior")]
    [DefaultValue(null)]
    [NotifyParentProperty(true)]
    [TypeConverter(typeof(ControlIDConverter))]
    [Description("Identifier of an object representing context menu " +
      "displayed when this object's rectangle is right-clicked.")]
    [IDReferenceProperty(typeof(ContextMenuBox))]
    public string ContextMenuID {
      get { return contextMenuID; }
      set {
        if(string.IsNullOrEmpty(value)) value = null; 
        contextMenuID = value;
      }
    }

    /// <summary>
    /// Returns the handler text for event index nr, or null when there is none. For the contextmenu
    /// entry (index 1), if ContextMenuID resolves through owner.FindControl to a ContextMenuBox, it
    /// appends a call that shows that menu and returns false; e is the client expression for the
    /// event object. Example: no handler, menu ObjectID "m1" and e "event" give
    /// "m1.ShowForEvent(event,this);return false;". If the ID does not resolve, the stored handler
    /// is returned unchanged.
    /// </summary>
    private string getEventCode(int nr, Control owner, string/*!*/ e) {
      var handler = onClientEvents[nr];
      if (nr == 1 && ContextMenuID != null) {
        ContextMenuBox contextMenu = owner.FindControl(ContextMenuID)
          as ContextMenuBox;
        if (contextMenu != null) {
          // A missing handler becomes "" so the menu call can still be appended, which makes index
          // 1 non-null even without a user handler.
          if (handler == null) handler = "";
          handler += (contextMenu.ObjectID + ".ShowForEvent(" + e + 
          ",this);return false;");
        }
      }
      return handler;
    }

    protected override void FillStyleAttributes(CssStyleCollection attributes,
      IUrlResolutionService urlResolver) {

      base.FillStyleAttributes(attributes, urlResolver);
      // Only a Control resolver provides the Page needed for resource images; with any other
      // resolver the background-image entry stays as the base method left it.
      Control urlOwner = urlResolver as Control;
      if (urlOwner != null) {
        // ResourceImage wins over BackImageUrl. The stored values are bare URLs; ToAttributeString
        // and GetInitMethodName add the url() wrapper themselves.
        if (ResourceImage != null) {
          attributes[HtmlTextWriterStyle.BackgroundImage] =
            WebTools.GetResourceImageUrl(urlOwner.Page, ResourceImage);
        } else if (BackImageUrl != null) {
          attributes[HtmlTextWriterStyle.BackgroundImage] =
            urlResolver.ResolveClientUrl(BackImageUrl);
        } else {
          // Removing the key ensures no background-image entry survives when neither source is
          // set.
          attributes.Remove(HtmlTextWriterStyle.BackgroundImage);
        }
      }
    }

    public override void AddAttributesToRender(HtmlTextWriter writer, 
      WebControl owner) {

      if (writer == null) throw new ArgumentNullException("writer");
      // Walks indexes from last to first, so attributes are added from onmouseout down to onclick;
      // "event" is the implicit event variable of an inline handler.
      int i = onClientEvents.Length;
      while (--i >= 0) {
        string res = getEventCode(i, owner, "event");
        if (res != null) 
          writer.AddAttribute("on" + onClientNames[i], res);
      }
      // The base method writes the class attribute.
      base.AddAttributesToRender(writer, owner);
    }

    /// <summary>
    /// Builds "styles`attributes": semicolon-separated style declarations, then a backtick, then
    /// space-separated class and on-event attributes. Example: a style entry background-color:red,
    /// CssClass "c" and a click handler "f()" give background-color:red`class="c" onclick="f()".
    /// The backtick appears only when a class or handler exists.
    /// </summary>
    public string ToAttributeString(Control owner) {
      CssStyleCollection styles = GetStyleAttributes(owner);
      StringBuilder sb = new StringBuilder();
      foreach (string key in styles.Keys) {
        if (sb.Length > 0) sb.Append(';');
        sb.Append(key);
        sb.Append(':');
        if(key == "background-image") {
          sb.Append("url(");
          sb.Append(styles[key]);
          sb.Append(')');
        } else {
          sb.Append(styles[key]);
        }
      }
      // Alignment is appended as a text-align declaration using the enum name, so
      // HorizontalAlign.Center gives text-align:Center.
      if(HorizontalAlign != HorizontalAlign.NotSet) {
        if (sb.Length > 0)
          sb.Append(';');
        sb.Append("text-align:");
        sb.Append(HorizontalAlign);
      }
      // classAdded records whether the backtick separator has been written; the first attribute
      // gets the backtick and each later one a space.
      bool classAdded = false;
      if (!string.IsNullOrEmpty(CssClass)) {
        if (!classAdded) {
          classAdded = true;
          sb.Append('`');
        } else {
          sb.Append(' ');
        }
        sb.Append("class");
        sb.Append("=\"");
        sb.Append(CssClass);
        sb.Append('"');
      }
      int i = onClientEvents.Length;
      while (--i >= 0) {
        string res = getEventCode(i, owner, "event");
        if (res != null) {
          if (!classAdded) {
            classAdded = true;
            sb.Append('`');
          } else {
            sb.Append(' ');
          }
          sb.Append("on");
          sb.Append(onClientNames[i]);
          sb.Append("=\"");
          // Handler text is attribute-encoded because it sits inside double quotes; CssClass is
          // written without encoding.
          sb.Append(HttpUtility.HtmlAttributeEncode(res));
          sb.Append('"');
        }
      }
      return sb.ToString();
    }

    /// <summary>
    /// Builds and registers, once per instance, a client script. It defines one function per
    /// handler, such as _initAttrElem0click(e), and an init function _initAttrElem0(e,b) that
    /// copies this style and class onto element e. When b is true, the init function also attaches
    /// the handler functions to e.onclick and the other events. The name is returned so callers can
    /// emit calls to it; owner must belong to a Page.
    /// </summary>
    public string/*!*/ GetInitMethodName(Control/*!*/ owner) {
      if (methodName == null) {
        methodName = "_initAttrElem" + (methodID ++);
        StringBuilder sb = new StringBuilder();
        bool hasHandler = false;
        int i = onClientEvents.Length;
        string res;
        while (--i >= 0) {
          // Here "e" is the parameter name of the generated handler function.
          res = getEventCode(i, owner, "e");
          if (res != null) {
            hasHandler = true;
            sb.Append("function ");
            sb.Append(methodName);
            sb.Append(onClientNames[i]);
            sb.Append("(e){");
            sb.Append(res);
            sb.Append('}');
          }
        }
        sb.Append("function ");
        sb.Append(methodName);
        sb.Append("(e,b){");
        CssStyleCollection styles = GetStyleAttributes(owner);
        foreach (string key in styles.Keys) {
          sb.Append("e.style['");
          string s = key;
          int ni;
          // Converts a CSS name to its script style property: in "background-color" the '-' is at
          // 10, so "background" is appended, then 'c' as 'C', leaving "olor", which gives
          // "backgroundColor".
          while ((ni = s.IndexOf('-')) >= 0) {
            sb.Append(s, 0, ni);
            sb.Append(char.ToUpper(s[ni + 1], CultureInfo.InvariantCulture));
            s = s.Substring(ni + 2);
          }
          sb.Append(s);
          sb.Append("']='");
          // As in ToAttributeString, the bare URL gets its url() wrapper only here.
          sb.Append(key == "background-image" ? "url(" + styles[key] + ")" : styles[key]);
          sb.Append("';");
        }
        if (!string.IsNullOrEmpty(CssClass)) {
          sb.Append("e.className='");
          sb.Append(CssClass);
          sb.Append("';");
        }
        // Handler assignment is wrapped in if(b) and omitted entirely when no handler exists.
        if (hasHandler) {
          sb.Append("if(b){");
          i = onClientEvents.Length;
          while (--i >= 0) {
            // The event argument does not matter here; the call only tests whether index i yields
            // a handler, matching the functions emitted above.
            if (getEventCode(i, owner, "") != null) {
              sb.Append("e.on");
              sb.Append(onClientNames[i]);
              sb.Append('=');
              sb.Append(methodName);
              sb.Append(onClientNames[i]);
              sb.Append(';');
            }
          }
          sb.Append('}');
        }
        sb.Append('}');
        // Registered with this type and the unique method name as key, with script tags added, so
        // the block is added to the page at most once per name.
        owner.Page.ClientScript.RegisterClientScriptBlock(GetType(),
          methodName, sb.ToString(), true);
      }
      return methodName;
    }

    /// <summary>
    /// CopyFrom only merges non-null values and skips contextMenuID, so the fields are then
    /// assigned directly to copy the images and menu ID exactly; the handlers are copied element by
    /// element into the clone's own array.
    /// </summary>
    public BackgroundInfo Clone() {
      BackgroundInfo clone = new BackgroundInfo();
      clone.CopyFrom(this);
      clone.resourceImage = resourceImage;
      clone.backImageUrl = backImageUrl;
      clone.contextMenuID = contextMenuID;
      onClientEvents.CopyTo(clone.onClientEvents, 0);
      return clone;
    }

    /// <summary>
    /// Declared with new, so it runs only when called through a BackgroundInfo reference; a call
    /// through a Style reference runs the base Reset alone.
    /// </summary>
    public new void Reset() {
      base.Reset();
      resourceImage = null;
      backImageUrl = null;
      contextMenuID = null;
      ResetEvents();
    }

    public void ResetEvents() {
      var i = onClientEvents.Length;
      while (--i >= 0) {
        onClientEvents[i] = null;
      }
    }

    [Browsable(false)]
    [DesignerSerializationVisibility(
      DesignerSerializationVisibility.Hidden)]
    public new bool IsEmpty {
      get {
        return (resourceImage == null && backImageUrl == null && IsEmptyEvents 
          && contextMenuID == null && base.IsEmpty);
      }
    }

    [Browsable(false)]
    [DesignerSerializationVisibility(
      DesignerSerializationVisibility.Hidden)]
    public bool IsEmptyEvents {
      get {
        foreach (var e in onClientEvents) if (e != null) return false;
        return true;
      }
    }

    /// <summary>
    /// Merges rather than replaces. The image pair is taken only when the source has one of them,
    /// so a source without an image keeps this instance's image. Each handler is taken only when
    /// the source's is non-null, and contextMenuID is not copied.
    /// </summary>
    public override void CopyFrom(Style s) {
      base.CopyFrom(s);

      BackgroundInfo rect = s as BackgroundInfo;
      if (rect != null) {
        if (rect.resourceImage != null || rect.backImageUrl != null) {
          resourceImage = rect.resourceImage;
          backImageUrl = rect.backImageUrl;
        }
        int i = onClientEvents.Length;
        while (--i >= 0) {
          if (rect.onClientEvents[i] != null) {
          onClientEvents[i] = rect.onClientEvents[i];
          }
        }
      }
    }

    /// <summary>
    /// Returns null when nothing is set, which LoadViewState maps back to Reset. Otherwise it
    /// returns five entries in a fixed order that LoadViewState reads by position; the handler
    /// array object itself is stored.
    /// </summary>
    public object SaveViewState() {
      if (IsEmpty) return null;
      return new object[] {
        backImageUrl, resourceImage, contextMenuID, onClientEvents,
        base.SaveViewState()
      };
    }

    public void LoadViewState(object state) {
      if (state == null) {
        Reset();
      } else {
        object[] arr = (object[])state;
        backImageUrl = (string)arr[0];
        resourceImage = (string)arr[1];
        contextMenuID = (string)arr[2];
        // Replaces the handler array with the saved one, so its length is expected to match
        // onClientNames.
        onClientEvents = (string[])arr[3];
        base.LoadViewState(arr[4]);
      }
    }

    [Browsable(false)]
    [DesignerSerializationVisibility(
      DesignerSerializationVisibility.Hidden)]
    public bool IsBackground {
      // True when either background source is set; the setters keep at most one of them non-null.
      get { return !string.IsNullOrEmpty(BackImageUrl) 
        || !string.IsNullOrEmpty(ResourceImage); }
    }

    /// <summary>
    /// Clears both sources without touching handlers, the menu ID or the base style.
    /// </summary>
    public void ResetBackground() {
      backImageUrl = null;
      resourceImage = null;
    }

  }

}
