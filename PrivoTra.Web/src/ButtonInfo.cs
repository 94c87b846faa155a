/*
 * Describes a Next or Previous navigation button whose text, tooltip, type, image and style can be
 * edited as an expandable designer property, and renders it as HTML. The constructor fixes
 * defaults from the image kind, and the ShouldSerialize/Reset pairs compare against those defaults
 * so that only changed values are persisted. Render writes either a button element with an onclick
 * script or a link with a javascript: href around text or an image. The string overload captures
 * that markup for serialization into client script.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.Globalization;
using System.IO;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using PrivoTra.Core;
using PrivoTra.Web.Properties;

namespace PrivoTra.Web {
  [ParseChildren(true)]
  [TypeConverter(typeof(ExpandableObjectConverter))]
  public class ButtonInfo {

    private readonly string defaultText;
    private readonly string defaultTitle;
    private readonly ButtonInfoImage image;

    private ButtonType buttonType;
    private ButtonType defaultButtonType;
    private string clientScript;
    private string imageUrl;
    private string text;
    private string title;
    private bool visible;
    private TableItemStyle style;

    public ButtonInfo(ButtonType defaultButtonType, ButtonInfoImage image,
      string defaultTitle, string clientScript) {

      // Only Next and Previous are accepted. The default texts are HTML entities written without
      // encoding, so they display as ">>" and "<<".
      switch (image) {
        case ButtonInfoImage.Next:
          defaultText = "&gt;&gt;";
          break;
        case ButtonInfoImage.Previous:
          defaultText = "&lt;&lt;";
          break;
        default:
          throw new ArgumentUnexpectedValueException("image");
      }
      text = defaultText;
      title = this.defaultTitle = defaultTitle;
      buttonType = this.defaultButtonType = defaultButtonType;
      this.clientScript = clientScript;
      this.image = image;
      visible = true;
      style = new TableItemStyle();
    }

    /// <summary>
    /// Designer summary: the StrHidden resource text when the button is hidden, otherwise the type
    /// name plus the text for non-image buttons; a Link button for Next gives "Link
    /// &amp;gt;&amp;gt;".
    /// </summary>
    public override string ToString() {
      if (!Visible) return Resources.StrHidden;
      string res = ButtonType.ToString();
      if (ButtonType != ButtonType.Image) res += ' ' + Text;
      return res;
    }

    [NotifyParentProperty(true)]
    [Localizable(true)]
    [Category("Appearance")]
    [Description("Text displayed on a button of hyperlink or button " +
      "type.")]
    public string Text {
      get { return text; }
      set { text = value; }
    }

    public bool ShouldSerializeText() {
      return defaultText != text;
    }

    public void ResetText() {
      text = defaultText;
    }

    [DefaultValue(true)]
    [NotifyParentProperty(true)]
    [Category("Appearance")]
    [Description("Determines if the button must be displayed in a control.")]
    public bool Visible {
      get { return visible; }
      set { visible = value; }
    }

    [Localizable(true)]
    [Category("Appearance")]
    [Description("Text displayed as a tooltip after a mouse coursor is placed" + 
      " over a button.")]
    public string Title {
      get { return title; }
      set { title = value; }
    }

    public bool ShouldSerializeTitle() {
      return defaultTitle != title;
    }

    public void ResetTitle() {
      title = defaultTitle;
    }
    
    [Browsable(false)]
    [DesignerSerializationVisibility(
      DesignerSerializationVisibility.Hidden)]
    public string ClientScript {
      get { return clientScript; }
      set { clientScript = value; }
    }
    
    [Localizable(true)]
    [DefaultValue(null)]
    [UrlProperty]
    [Category("Appearance")]
    [NotifyParentProperty(true)]
    [Description("URL of a file containing an image displaying as a button.")]
    [Editor("System.Web.UI.Design.UrlEditor, System.Design",
      typeof(UITypeEditor))]
    public string ImageUrl {
      get { return imageUrl; }
      set { 
        if (string.IsNullOrEmpty(value)) {
          value = null;
        } else {
          // A non-empty URL forces the Image type; clearing the URL leaves the type as it is.
          buttonType = ButtonType.Image;
        }
        imageUrl = value;
      }
    }

    [Category("Appearance")]
    [NotifyParentProperty(true)]
    [Description("Determines a method of rendering a button in a browser " + 
      "(hyperlink, button or a clickable image).")]
    public ButtonType ButtonType {
      get { return buttonType; }
      set { buttonType = value; }
    }

    public bool ShouldSerializeButtonType() {
      return defaultButtonType != buttonType;
    }

    public void ResetButtonType() {
      buttonType = defaultButtonType;
    }

    [Category("Styles")]
    [NotifyParentProperty(true)]
    [PersistenceMode(PersistenceMode.InnerProperty)]
    [Description("Determines different attributes controlling a way a button " + 
      "is rendered (color, font, background etc.).")]
    public TableItemStyle Style {
      get { return style; }
    }

    public void Render(Control control, HtmlTextWriter writer) {
      if (!Visible) return;
      string img;
      switch (image) {
        case ButtonInfoImage.Next:
          // Names of embedded resources, served through GetWebResourceUrl when no ImageUrl is set.
          img = "PrivoTra.Web.Properties.ButtonNext.gif";
          break;
        case ButtonInfoImage.Previous:
          img = "PrivoTra.Web.Properties.ButtonPrevious.gif";
          break;
        default:
          throw new ArgumentUnexpectedValueException("img");
      }
      // clientScript is a composite format string. For a GoControl, {0} becomes its ObjectID, so
      // "{0}.Next()" with ObjectID "g1" becomes "g1.Next()".
      string script = clientScript;
      GoControl goControl = control as GoControl;
      if (goControl != null) {
        script = string.Format(CultureInfo.InvariantCulture,
          script, goControl.ObjectID);
      }
      // The built-in images are rendered at 28 by 12 pixels.
      Render(control, writer, script, img, 28, 12);
    }

    private void Render(Control control, HtmlTextWriter writer,
      string script, string img, int width, int height) {

      if (control == null) throw new ArgumentNullException("control");
      if (writer == null) throw new ArgumentNullException("writer");
      // A null script is rejected, so a visible button needs a ClientScript.
      if (script == null) throw new ArgumentNullException("script");
      if (!Visible) return;
      if (!string.IsNullOrEmpty(Title))
        writer.AddAttribute(HtmlTextWriterAttribute.Title, Title);
      // Title and style attributes are queued before the next tag opens, so they land on the outer
      // button or a element, not on the img.
      Style.AddAttributesToRender(writer);      
      if (ButtonType == ButtonType.Button) {
        writer.AddAttribute(HtmlTextWriterAttribute.Type, "button");
        writer.AddAttribute(HtmlTextWriterAttribute.Onclick, script);
        writer.RenderBeginTag(HtmlTextWriterTag.Button);
        writer.Write(Text);
        writer.RenderEndTag();
        return;
      } else {
        // Link and image types both use an anchor, and the script runs through the javascript:
        // URL.
        writer.AddAttribute(HtmlTextWriterAttribute.Href, "javascript:" + script);
        writer.RenderBeginTag(HtmlTextWriterTag.A);
        if (ButtonType == ButtonType.Image) {
          if (ImageUrl != null) {
            img = control.ResolveUrl(ImageUrl);
          } else {
            img = control.Page.ClientScript.GetWebResourceUrl(GetType(), img);
          }
          writer.AddAttribute(HtmlTextWriterAttribute.Src, img);
          writer.AddAttribute(HtmlTextWriterAttribute.Border, "0");
          // Width and height are set only for the built-in images, leaving a custom image at its
          // own size.
          if (ImageUrl == null) {
            writer.AddAttribute(HtmlTextWriterAttribute.Width,
              width.ToString(CultureInfo.InvariantCulture));
            writer.AddAttribute(HtmlTextWriterAttribute.Height,
              height.ToString(CultureInfo.InvariantCulture));
          }
          writer.RenderBeginTag(HtmlTextWriterTag.Img);
          writer.RenderEndTag();
        } else {
          writer.Write(Text);
        }
        writer.RenderEndTag();
      }
    }

    /// <summary>
    /// Returns the button's markup as a string, empty when the button is hidden;
    /// ButtonInfoSerializer quotes this into client script.
    /// </summary>
    internal string Render(Control control) {
      if (!Visible) return "";
      StringWriter sw = new StringWriter(CultureInfo.InvariantCulture);
      HtmlTextWriter hw = new HtmlTextWriter(sw);
      Render(control, hw);
      return sw.ToString();
    }
  }
}
