using System.Reflection;
using System.Web.UI;
using PrivoTra.Web.Serialization;

[assembly: AssemblyTitle("PrivoTra.Web")]
[assembly: AssemblyVersion("1.0.0.0")]
[assembly: TagPrefix("PrivoTra.Web", "go")]

[assembly: WebResource("PrivoTra.Web.Properties.ButtonNext.gif", "image/gif")]
[assembly: WebResource("PrivoTra.Web.Properties.ButtonPrevious.gif", "image/gif")]
[assembly: WebResource("PrivoTra.Web.Properties.MarginNone.gif", "image/gif")]
[assembly: WebResource("PrivoTra.Web.Properties.MarginBlue.gif", "image/gif")]
[assembly: WebResource("PrivoTra.Web.Properties.MarginGray.gif", "image/gif")]
[assembly: WebResource("PrivoTra.Web.Properties.Blue.background.gif", "image/gif")]
[assembly: WebResource("PrivoTra.Web.Properties.Gray.background.gif", "image/gif")]

[assembly: JScriptResource(1, "PrivoTra.Web.Scripts.Go.js")]
[assembly: JScriptResource(2, "PrivoTra.Web.Scripts.Menu.js")]
