/*
 * Runs the script handler in process on a built request and checks the text it writes. Request is
 * the shared helper; the tests check both assemblies' main scripts and the code letter of one
 * event.
 */
using System.Diagnostics;
using System.IO;
using System.Web;
using PrivoTra.Web;
using Xunit;

namespace PrivoTra.Tests
{
    public class HttpHandlerTests
    {
        /// <summary>
        /// Runs the handler for a request with the given query and returns what it wrote.
        /// </summary>
        internal static string Request(string query)
        {
            var sw = new StringWriter();
            var ctx = new HttpContext(new HttpRequest("", "http://localhost/Reserved.Go.axd", query), new HttpResponse(sw));
            new HttpHandler().ProcessRequest(ctx);
            // Flush moves the buffered response into the StringWriter; without it the returned
            // text may be empty.
            ctx.Response.Flush();
            return sw.ToString();
        }

        [Theory]
        [InlineData(".", "function GoControl(")]
        [InlineData(".Schedulers", "function Scheduler(")]
        public void MainScriptOfEachAssemblyHoldsGeneratedAndWrittenCodeAndParses(string assembly, string written)
        {
            string script = Request("a=" + assembly + "&n=Main");
            Assert.Contains(".prototype.Load = function(t,idx)", script);
            Assert.Contains(written, script);
            string file = Path.GetTempFileName() + ".js";
            File.WriteAllText(file, script);
            // Needs node on the path; --check only parses the file, and UseShellExecute false is
            // required to redirect standard error.
            var node = Process.Start(new ProcessStartInfo("node", "--check " + file) { UseShellExecute = false, RedirectStandardError = true });
            // Read before WaitForExit, so a full error pipe cannot keep node from exiting.
            string error = node.StandardError.ReadToEnd();
            node.WaitForExit();
            File.Delete(file);
            Assert.True(node.ExitCode == 0, error);
        }

        [Fact]
        public void ContextMenuBoxEventsFollowThoseOfItsBase()
        {
            // Command is the first event after GoControl's Action (b) and Refreshing (c).
            string script = Request("a=.&n=Main");
            int load = script.IndexOf("ContextMenuBox.prototype.Load");
            int command = script.IndexOf("this.Command_serialize", load);
            // The first 11 characters of the line after the serializer must spell exactly this
            // declaration.
            Assert.Equal("var s=\"d`\";", script.Substring(script.IndexOf('\n', command) + 1, 11));
        }
    }
}
