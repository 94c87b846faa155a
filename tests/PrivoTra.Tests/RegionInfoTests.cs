/*
 * Checks that a region's styles, attributes and client handlers come back unchanged after a save
 * and load of view state, and that a background style's init script sets the class and image when
 * it runs. Reload passes one region's SaveViewState result to another region's LoadViewState, and
 * the copy, merge and plain-form tests build on it. The script-form test edits the saved string
 * before loading it, to mimic a browser laying the text out anew. The background test reads the
 * page's registered script blocks through a non-public ClientScriptManager method, strips the
 * script tags and CDATA markers, and runs the rest with SerializerTests.RunScript.
 */
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Web.UI;
using PrivoTra.Web;
using Xunit;

namespace PrivoTra.Tests
{
    /// <summary>
    /// Styles, attributes and handlers of a region as they are stored and read back from their
    /// data, in the plain and the script form, and the init script of a background style.
    /// </summary>
    public class RegionInfoTests
    {
        /// <summary>
        /// Does a round trip through view state and returns into, so a call can be chained. When
        /// into is new, the test sees only what SaveViewState wrote.
        /// </summary>
        static T Reload<T>(T region, T into) where T : RegionInfo
        {
            into.LoadViewState(region.SaveViewState());
            return into;
        }

        [Fact]
        public void ScriptFormKeepsTheSpacesOfValuesAndHandlersButNotThoseABrowserAdds()
        {
            var region = new MouseRegionInfo(null, "Click", true) { CssClass = "big red" };
            region.EventClick.ClientScript = "if(done)return false;alert('a \"b\" c');";
            // Some browsers give the function's text back laid out anew.
            string data = ((string)region.SaveViewState()).Replace("function(goc,e){", "function (goc, e) {\n  ").Replace("\";", "\";\n  ");
            // The saved value is cast to a string and altered with Replace. A space and line break
            // go in after the function header, and a line break after each quote-semicolon pair.
            var back = new MouseRegionInfo(null, "Click", true);
            // Loading must drop only that added layout, while the space inside "big red" and the
            // escaped quotes inside the handler survive.
            back.LoadViewState(data);
            Assert.Equal("big red", back.CssClass);
            Assert.Equal("if(done)return false;alert('a \"b\" c');", back.EventClick.ClientScript);
        }

        [Fact]
        public void PlainFormReadsBackEmptyValues()
        {
            // The image URL is stored beside an empty resource image name.
            var region = new RegionInfo { BackImageUrl = "back.gif", ForeColor = Color.Red };
            var back = Reload(region, new RegionInfo());
            Assert.Equal("back.gif", back.BackImageUrl);
            Assert.Equal(Color.Red, back.ForeColor);
        }

        [Fact]
        public void CopyAndMergeKeepTheEntriesOfATargetNotYetParsed()
        {
            var other = new RegionInfo { BackColor = Color.Blue, ForeColor = Color.Green };
            // copied is loaded from state, so its entries are not yet parsed. CopyFrom must take
            // other's back colour and fore colour, replacing red with green, and keep the CssClass
            // that other leaves unset.
            var copied = Reload(new RegionInfo { ForeColor = Color.Red, CssClass = "c" }, new RegionInfo());
            copied.CopyFrom(other);
            Assert.Equal(new[] { Color.Blue, Color.Green }, new[] { copied.BackColor, copied.ForeColor });
            Assert.Equal("c", copied.CssClass);

            var merged = Reload(new RegionInfo { ForeColor = Color.Red }, new RegionInfo());
            // MergeWith only fills what the target lacks: the back colour comes from other, but
            // the loaded red fore colour wins over other's green.
            merged.MergeWith(other);
            Assert.Equal(new[] { Color.Blue, Color.Red }, new[] { merged.BackColor, merged.ForeColor });
        }

        [Fact]
        public void BackgroundInitScriptSetsTheClassAndTheImage()
        {
            var page = new Page();
            // Passing the page to GetInitMethodName gives the function name, and the script blocks
            // read from page.ClientScript below must define that function.
            string name = new BackgroundInfo { CssClass = "big", BackImageUrl = "http://host/back.gif" }.GetInitMethodName(page);
            var sw = new StringWriter();
            typeof(ClientScriptManager).GetMethod("WriteClientScriptBlocks", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(page.ClientScript, new object[] { new HtmlTextWriter(sw) });
            string script = sw.ToString().Replace("<script type=\"text/javascript\">", "").Replace("</script>", "").Replace("//<![CDATA[", "").Replace("//]]>", "");
            // The stub element has an empty style object. Calling the function with false must set
            // its className and style.backgroundImage.
            string output = SerializerTests.RunScript(script + "var e={style:{}};" + name + "(e,false);console.log(e.className+' '+e.style.backgroundImage);");
            Assert.Equal("big url(http://host/back.gif)", output);
        }
    }
}
