/*
 * Supplies design-time support for the Scheduler control. On initialization it passes the host's
 * IWebApplication service to HttpHandler.AddHttpHandlerConfig, adds a scheduler action list after
 * the base ones, and offers five named auto formats. Each SchedulerAutoFormat carries only its
 * name and a 700x500 pixel preview size, and Apply maps that name to a SchedulerColorsSchema that
 * it loads into the control.
 */
namespace PrivoTra.Web.Schedulers.Design {
  using System;
  using System.ComponentModel;
  using System.ComponentModel.Design;
  using System.Security.Permissions;
  using System.Web.UI.Design;
  using System.Web.UI.WebControls;
  using System.Web.UI;

  [SecurityPermission(SecurityAction.Demand, Flags=SecurityPermissionFlag.UnmanagedCode)]
  [SupportsPreviewControl(true)]
  class SchedulerDesigner : ControlDesigner {
    /// <summary>
    /// Built on the first read of AutoFormats and reused on every later read.
    /// </summary>
    DesignerAutoFormatCollection autoFormats;

    public override void Initialize(IComponent component) {
      base.Initialize(component);
      var webApplication = (IWebApplication)GetService(typeof(IWebApplication));
      HttpHandler.AddHttpHandlerConfig(webApplication);
    }

    public override DesignerActionListCollection ActionLists {
      get {
        // A new collection is built on every read, with the base lists first and the scheduler
        // list last.
        var actionLists = new DesignerActionListCollection();
        actionLists.AddRange(base.ActionLists);
        actionLists.Add(new SchedulerActionList(this));
        return actionLists;
      }                
    }

    public override DesignerAutoFormatCollection AutoFormats {
      get {
        if (autoFormats == null) {
          autoFormats = new DesignerAutoFormatCollection();
          // Each name here must match a case label in SchedulerAutoFormat.Apply exactly, or
          // applying that format changes nothing.
          autoFormats.Add(new SchedulerAutoFormat("Standard"));
          autoFormats.Add(new SchedulerAutoFormat("None"));
          autoFormats.Add(new SchedulerAutoFormat("Blue"));
          autoFormats.Add(new SchedulerAutoFormat("Chocolate"));
          autoFormats.Add(new SchedulerAutoFormat("Black & White"));
        }
        return autoFormats;
      }
    }

    public void SetDirty() {
      // Lets other designer code mark the control's tag as changed through one public call.
      Tag.SetDirty(true);
    }
  }

  class SchedulerAutoFormat : DesignerAutoFormat {
    public SchedulerAutoFormat(string name) : base(name) {
      Style.Width = Unit.Pixel(700);
      Style.Height = Unit.Pixel(500);
    }

    public override void Apply(Control control) {
      var scheduler = control as Scheduler;
      // Controls other than a Scheduler are left untouched, and an unknown name falls through the
      // switch with no effect.
      if (scheduler == null) return;
      switch (Name)
      {
        case "Standard":
          scheduler.LoadColorsSchema(SchedulerColorsSchema.Standard);
          break;
        case "None":
          scheduler.LoadColorsSchema(SchedulerColorsSchema.None);
          break;
        case "Blue":
          scheduler.LoadColorsSchema(SchedulerColorsSchema.Blue);
          break;
        case "Chocolate":
          scheduler.LoadColorsSchema(SchedulerColorsSchema.Chocolate);
          break;
        case "Black & White":
          scheduler.LoadColorsSchema(SchedulerColorsSchema.BlackAndWhite);
          break;
      }
    }
  }
}
