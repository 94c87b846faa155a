using System.Reflection;
using System.Web.UI;
using PrivoTra.Web.Serialization;

[assembly: AssemblyTitle("PrivoTra.Web.Schedulers")]
[assembly: AssemblyVersion("1.0.0.0")]
[assembly: TagPrefix("PrivoTra.Web.Schedulers", "sch")]

[assembly: WebResource("PrivoTra.Web.Schedulers.Properties.Expanded.jpg", "image/jpeg")]
[assembly: WebResource("PrivoTra.Web.Schedulers.Properties.Collapsed.jpg", "image/jpeg")]

[assembly: JScriptResource(100, "PrivoTra.Web.Schedulers.Scripts.Scheduler.js")]
