using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Text;
using System.Web.UI;
using PrivoTra.Web;
using PrivoTra.Web.Schedulers;
using PrivoTra.Web.Serialization;
using Xunit;

namespace PrivoTra.Tests
{
    /// <summary>
    /// What the browser posts (generated Serialize plus the go helpers of the Main script, run in
    /// node) must be read back by the server as it was sent.
    /// </summary>
    public class SerializerTests
    {
        /// <summary>
        /// Runs the Main scripts of both assemblies and then the given script in node, with just
        /// enough of window and document for them to load; returns what the script prints.
        /// </summary>
        internal static string RunScript(string script)
        {
            string file = Path.GetTempFileName() + ".js";
            File.WriteAllText(file, "var window=globalThis;window.addEventListener=function(){};var document={addEventListener:function(){}};\n"
                + HttpHandlerTests.Request("a=.&n=Main") + "\n" + HttpHandlerTests.Request("a=.Schedulers&n=Main") + "\n" + script);
            var node = Process.Start(new ProcessStartInfo("node", file) { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true });
            string output = node.StandardOutput.ReadToEnd(), error = node.StandardError.ReadToEnd();
            node.WaitForExit();
            File.Delete(file);
            Assert.True(node.ExitCode == 0, error);
            return output.TrimEnd('\n');
        }

        /// <summary>
        /// The server's Load([...]) of the control run on a new client object; no Loaded, which
        /// would draw into the page.
        /// </summary>
        private static string Init(GoControl control, string objectID)
        {
            var ser = (JScriptSerializer)JScriptSerializer.FromType(control.GetType());
            string load = ser.SerializeToScript(control, new JScriptSerializer.Parameters { Control = control, WillDeserialize = true });
            return objectID + "=new " + control.GetType().Name + "();with(" + objectID + "){" + load + "}" + objectID + ".eventsData=[];";
        }

        private static T OnPage<T>(T control) where T : Control
        {
            control.ID = "c";
            new Page().Controls.Add(control);
            return control;
        }

        [Fact]
        public void CommandStringsPostedByTheMenuAreReadBackAsSent()
        {
            string posted = RunScript(Init(OnPage(new ContextMenuBox()), "m")
                + "m.eventsData.push('Command',{Name:'a`b~1c<d~',Argument:null});console.log(m.Serialize());");

            var menu = OnPage(new ContextMenuBox());
            ActionEventArgs received = null;
            menu.Command += (s, e) => received = e;
            ((JScriptSerializer)JScriptSerializer.FromType(typeof(ContextMenuBox))).DeserializeFromTable(menu, posted.Split('`'));
            // Marked initialized, as the page cycle leaves it, so the callback only dispatches the events.
            typeof(GoControl).GetField("isInitialized", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(menu, true);
            menu.RaiseCallbackEvent(null);
            Assert.Equal("a`b~1c<d~", received.Name);
            Assert.Null(received.Argument);
            // A handler may answer the callback by going to a page of the site.
            menu.CallbackScript += (s, e) => e.Navigate("Project.aspx?id=1");
            Assert.Equal("window.open('Project.aspx?id=1','_self');", menu.GetCallbackResult());
        }

        class Box : Control, INamingContainer { }

        [Fact]
        public void MenuFindsItsLinkedControlInItsNamingContainer()
        {
            var box = new Box { ID = "box" };
            new Page().Controls.Add(box);
            var menu = new ContextMenuBox { ID = "m", LinkedControlID = "T" };
            box.Controls.Add(menu);
            box.Controls.Add(new Control { ID = "T" });
            Assert.Equal("\"box_T\"", menu.JScriptSerializeLinkedControlID());
        }

        [Fact]
        public void ClickedDateReferencesAndStylesPostedBySchedulerAreReadBackAsSent()
        {
            var sch = OnPage(new Scheduler());
            var row = new ResourceRow("Row");
            row.BodyStyle.BackColor = Color.Red; // a style in the plain form
            row.Items.Add(new SchedulerItem("first") { ItemID = "1" });
            row.Items.Add(new SchedulerItem("second") { ItemID = "2" });
            row.Items[1].Style.BackColor = Color.Blue; // in the script form
            row.Items[1].Style.CssClass = "big red";
            sch.Rows.Add(row);
            string posted = RunScript(Init(sch, "s")
                + "s.clickedItem=s.rows[0].items[1];s.clickedRow=null;s.clickedDateTime=Date.UTC(2025,5,3,12,30);console.log(s.Serialize());");

            var back = OnPage(new Scheduler());
            ((JScriptSerializer)JScriptSerializer.FromType(typeof(Scheduler))).DeserializeFromTable(back, posted.Split('`'));
            Assert.Same(back.Rows[0].Items[1], back.ClickedItem);
            Assert.Equal("second", back.ClickedItem.Text);
            Assert.Null(back.ClickedRow);
            Assert.Equal(new DateTime(2025, 6, 3, 12, 30, 0), back.ClickedDateTime);
            // Rows and items are read back as new objects, so their styles must travel too.
            Assert.Equal(Color.Red, back.Rows[0].BodyStyle.BackColor);
            Assert.Equal(Color.Blue, back.ClickedItem.Style.BackColor);
            Assert.Equal("big red", back.ClickedItem.Style.CssClass);
        }

        // A member posted by its own methods, one with a value of the server's, and a list of mixed
        // items that refers to an item twice.
        [JScriptSerializable]
        public class Probe
        {
            [JScriptSerializable] public string Tag { get; set; }
            public string JScriptSerializeTag() { return JScriptTools.QuoteString(Tag); }
            public string JScriptDeserializeTag(string posted) { return Tag = posted; }
            [JScriptSerializable] public int Count { get; set; }
            public object GetClientValueCount(Control control) { return Count * 10; }
            [JScriptSerializable(Reference = true, InnerValues = true)]
            [JScriptTypeItem(typeof(ProbeA)), JScriptTypeItem(typeof(ProbeB))]
            public System.Collections.ArrayList Items { get; } = new System.Collections.ArrayList();
        }
        [JScriptSerializable] public class ProbeA { [JScriptSerializable] public string Name { get; set; } }
        [JScriptSerializable] public class ProbeB { [JScriptSerializable] public string Name { get; set; } }

        [Fact]
        public void MembersPostedByMethodsWithServerValuesAndInReferencedListsAreReadBack()
        {
            var ser = (JScriptSerializer)JScriptSerializer.FromType(typeof(Probe));
            var script = new StringBuilder("function Probe(){}\n");
            ser.CreateScripts(script);
            string load = ser.SerializeToScript(new Probe { Tag = "tag", Count = 3 }, new JScriptSerializer.Parameters { WillDeserialize = true });
            string posted = RunScript(script + "var p=new Probe();with(p){" + load + "}console.log(p.Serialize());");
            var back = new Probe();
            ser.DeserializeFromTable(back, posted.Split('`'));
            Assert.Equal("tag", back.Tag);
            Assert.Equal(3, back.Count);

            // Items: a new ProbeA, a new ProbeB, then the first again by its index.
            string items = "3`" + "`ProbeA`a`" + "`ProbeB`b`" + "0`";
            ser.DeserializeFromTable(back, ("3`" + items + "tag`").Split('`'));
            Assert.Equal(3, back.Items.Count);
            Assert.Same(back.Items[0], back.Items[2]);
        }
    }
}
