/*
 * Serves an endpoint that returns embedded web resources, a per-assembly assembled script, strings
 * held in a static cache, or generated PNG arrow images, chosen by the query variables a, n, p and
 * t. The URL builders produce the same query shape that ProcessRequest parses. They shorten
 * assembly names that start with "PrivoTra.Web" and append the assembly version as t. For each
 * assembly, PrepareMap runs on its first request and the result is kept in the static map under a
 * lock, while web resource bytes are read on their first write. Cached strings must be registered
 * with AddDataToCache before a request names them, or the dictionary lookup throws.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Web;

namespace PrivoTra.Web
{
	/// <summary>
	/// PrivoTra コンポーネント用の各種リソース(Web リソースやスクリプトなど)へのリクエストを処理します。
	/// </summary>
	/// <remarks>
	/// <para><see cref="HttpHandler"/> は <c>Reserved.Go.axd</c> へのリクエストを処理し、
	/// クライアントサイドコンポーネントからデータへの URL として参照されます。
	/// </para>
	/// <para>web.config に <see cref="HttpHandler"/> が登録されている必要があります。
	/// <see cref="AddHttpHandlerConfig"/> メソッドで登録できます。
	/// </para>
	/// <para><see cref="HttpHandler"/> は、以下のリソースを提供します:</para>
	/// <list>
	/// <item>Web リソース (クラスライブラリに埋め込まれたリソース)</item>
	/// <item>スクリプト(クラスライブラリごとに組み立てられる <c>Main</c>)</item>
	/// <item>キャッシュデータ: <see cref="AddDataToCache"/> で <see cref="HttpHandler"/> に登録されます。</item>
	/// <item>画像: <c>dn</c>, <c>up</c>, <c>rt</c>, <c>lt</c> の 4 方向の三角形。</item>
	/// </list>
	/// </remarks>
	public class HttpHandler : System.Web.IHttpHandler
	{
		/// <summary>
		/// Shape of one entry in a per-assembly resource map: the content type to send and a
		/// routine that writes the body.
		/// </summary>
		private abstract class ResData
		{
			public abstract string ContentType { get; }
			public abstract void Write(HttpResponse response);
		}
		/// <summary>
		/// Serves one WebResourceAttribute entry by reading the named manifest resource from its
		/// assembly.
		/// </summary>
		private class WebResData : ResData
		{
			private readonly System.Web.UI.WebResourceAttribute attr;
			private readonly System.Reflection.Assembly ass;
			/// <summary>
			/// Filled on the first Write and reused by every later request for the same resource.
			/// </summary>
			private byte[] data;
			public WebResData(System.Reflection.Assembly ass, System.Web.UI.WebResourceAttribute attr)
			{
				this.attr = attr;
				this.ass = ass;
			}
			public override string ContentType
			{
				get { return attr.ContentType; }
			}
			public override void Write(HttpResponse response)
			{
				// The lock makes concurrent first requests read the stream only once; after that
				// the filled array is written outside the lock.
				lock (this)
				{
					if (data == null)
					{
						using (System.IO.Stream s = ass.GetManifestResourceStream(attr.WebResource))
						{
							data = new byte[s.Length];
							s.Read(data, 0, data.Length);
						}
					}
				}
				response.OutputStream.Write(data, 0, data.Length);
			}
		}
		/// <summary>
		/// Holds the script text that PrepareMap assembles and stores under the key "Main".
		/// </summary>
		private class ScriptResData : ResData
		{
			private readonly string script;
			public ScriptResData(string script)
			{
				this.script = script;
			}
			public override string ContentType
			{
				get { return "application/x-javascript"; }
			}
			public override void Write(HttpResponse response)
			{
				response.Write(script);
			}
		}

		/// <summary>
		/// Maps each assembly to its name-to-resource map; ProcessRequest reads and fills it only
		/// inside lock (map).
		/// </summary>
		private static readonly Dictionary<System.Reflection.Assembly, Dictionary<string, ResData>>
			map = new Dictionary<System.Reflection.Assembly, Dictionary<string, ResData>>();

		/// <summary>
		/// <c>web.config</c> の <code>&lt;httpHandlers&gt;</code> 要素に
		/// <c>Reserved.Go.axd</c> を処理する項目があるかどうかを確認し、なければ追加して保存します。
		/// </summary>
		public static void AddHttpHandlerConfig(System.Web.UI.Design.IWebApplication webApp)
		{
			if (webApp == null)
				throw new ArgumentNullException("webApp");
			System.Configuration.Configuration cfg
				= webApp.OpenWebConfiguration(false);
			System.Web.Configuration.HttpHandlersSection httpHandlers
				= (System.Web.Configuration.HttpHandlersSection)
				cfg.GetSection("system.web/httpHandlers");
			// An entry counts as present only when verb, path and type string all match exactly;
			// any other entry for the same path does not stop a new one being added.
			foreach (System.Web.Configuration.HttpHandlerAction action
				in httpHandlers.Handlers)
			{
				if (action.Verb == "*"
					&& action.Path == "Reserved.Go.axd"
					&& action.Type == "PrivoTra.Web.HttpHandler, PrivoTra.Web")
				{
					return;
				}
			}
			httpHandlers.Handlers.Add(
				new System.Web.Configuration.HttpHandlerAction(
				"Reserved.Go.axd",
				"PrivoTra.Web.HttpHandler, PrivoTra.Web",
				"*",
				false));
			// Writes the added handler entry back to web.config.
			cfg.Save();
		}
		private static string GetWebResourceUrl(System.Reflection.Assembly ass, string resourceName)
		{
			string[] commaSeparated = ass.FullName.Split(',');
			string an = commaSeparated[0];
			string anPrefix = an + '.';
			// 12 is the length of "PrivoTra.Web"; the bare library name becomes ".", which
			// ProcessRequest expands and then trims back to "PrivoTra.Web".
			if (an.StartsWith("PrivoTra.Web", StringComparison.Ordinal))
			{
				an = an.Substring(12);
				if (string.IsNullOrEmpty(an))
					an = ".";
			}
			// The "_" added to n matches the '_' key prefix PrepareMap gives web resources,
			// keeping them apart from "Main".
			if (resourceName.StartsWith(anPrefix, StringComparison.Ordinal))
				resourceName = resourceName.Substring(anPrefix.Length);
			// AppDomainAppVirtualPath is "/" for a root application and has no trailing slash
			// otherwise, so the slash is added only when missing.
			string appPath = HttpRuntime.AppDomainAppVirtualPath;
			if (!appPath.EndsWith("/", StringComparison.Ordinal))
				appPath += '/';
			// Because t carries the version, a new assembly version yields a new URL and does not
			// hit responses cached for up to 365 days.
			return appPath
				+ "Reserved.Go.axd?a="
				+ an
				+ "&n=_"
				+ resourceName
				+ "&t="
				+ commaSeparated[1].Substring(commaSeparated[1].IndexOf("Version=", StringComparison.Ordinal) + 8);
		}
		private static Dictionary<string, ResData>
			PrepareMap(System.Reflection.Assembly ass)
		{
			// Web リソースのマップ。
			//  JScript リソースは動的に組み立てる必要がある。
			//  リソースの直接出力は解決済み URL で要求が来る。
			//  動的 JScript は「Main」という文字列で埋め込んでおく。
			Dictionary<string, ResData> map = new Dictionary<string, ResData>();
			string[] commaSeparated = ass.FullName.Split(',');
			string anPrefix = commaSeparated[0] + '.';
			System.Web.UI.WebResourceAttribute[] webResArray
				= (System.Web.UI.WebResourceAttribute[])
				System.Attribute.GetCustomAttributes(ass, typeof(System.Web.UI.WebResourceAttribute));
			foreach (System.Web.UI.WebResourceAttribute attr in webResArray)
			{
				string n = attr.WebResource;
				// Stripping the same prefix as GetWebResourceUrl makes the map key equal the n
				// value those URLs carry.
				if (n.StartsWith(anPrefix, StringComparison.Ordinal))
					n = n.Substring(anPrefix.Length);
				map['_' + n] = new WebResData(ass, attr);
			}

			// Web スクリプトのリソースは、組み替える必要がある。
			StringBuilder builder = new StringBuilder();
			// Scripts from every serializer builder come first, ahead of any JScriptResource text.
			foreach (Serialization.IJScriptSerializerBuilder serializerBuilder
				in Serialization.JScriptSerializer.FromAssembly(ass))
			{
				serializerBuilder.CreateScripts(builder);
			}
			Serialization.JScriptResourceAttribute[] jsResArray
				= (Serialization.JScriptResourceAttribute[])
				System.Attribute.GetCustomAttributes(ass, typeof(Serialization.JScriptResourceAttribute));
			// Sorting uses the attribute's CompareTo, so lower Priority values are written earlier
			// in Main.
			Array.Sort(jsResArray);
			foreach (Serialization.JScriptResourceAttribute attr in jsResArray)
			{
				using (System.IO.Stream inputStream = ass.GetManifestResourceStream(attr.ResourceFileName))
				using (System.IO.StreamReader reader = new System.IO.StreamReader(inputStream))
				{
					string data = reader.ReadToEnd();
					if (attr.PerformSubstitution)
						PrepareFile(data, builder, ass);
					else
						builder.Append(data);
					// A newline after each resource keeps the last line of one file from running
					// into the next.
					builder.AppendLine();
				}
			}
			map["Main"] = new ScriptResData(builder.ToString());
			return map;
		}
		/// <summary>
		/// A reference must start with "&lt;% =" followed directly by WebResource(" or Image(" and
		/// end with ") %&gt;.
		/// </summary>
		private const string prefixRef = "<% =";
		private const string prefixResourceRef = "WebResource(\"";
		private const string prefixImageRef = "Image(\"";
		private const string suffixRef = "\") %>";

		/// <summary>
		/// Copies js to output, replacing each reference with a URL; Image("arr|dn|7|4|#000")
		/// becomes a URL with n=arr and p=dn|7|4|#000 through GetImagePath.
		/// </summary>
		private static void PrepareFile(string js, StringBuilder output, System.Reflection.Assembly ass)
		{
			int ptr = 0;
			int index = js.IndexOf(prefixRef, StringComparison.Ordinal);
			while (index >= 0)
			{
				// Copies the plain text between the previous reference and this one.
				output.Append(js.Substring(ptr, index - ptr));
				index += prefixRef.Length;
				if (js.Substring(index, prefixResourceRef.Length) == prefixResourceRef)
				{
					index += prefixResourceRef.Length;
					int endQuote = js.IndexOf(suffixRef, index, StringComparison.Ordinal);
					string resName = js.Substring(index, endQuote - index);
					output.Append(GetWebResourceUrl(ass, resName));
					// Moving ptr past the suffix drops the whole reference text from the output.
					ptr = endQuote + suffixRef.Length;
				}
				else if (js.Substring(index, prefixImageRef.Length) == prefixImageRef)
				{
					index += prefixImageRef.Length;
					int endQuote = js.IndexOf(suffixRef, index, StringComparison.Ordinal);
					string imageRef = js.Substring(index, endQuote - index);
					int imNamePos = imageRef.IndexOf('|');
					string[] imArgs = imageRef.Substring(imNamePos + 1).Split('|');
					output.Append(GetImagePath(imageRef.Substring(0, imNamePos), imArgs));
					ptr = endQuote + suffixRef.Length;
				}
				else
				{
					// Not a reference: the marker is kept as it was written.
					output.Append(prefixRef);
					// Resuming just after "<% =" lets the following text be copied in the next
					// round.
					ptr = index;
				}
				index = js.IndexOf(prefixRef, ptr, StringComparison.Ordinal);
			}
			// Copies whatever follows the last reference.
			output.Append(js.Substring(ptr));
		}
		/// <summary>
		/// Strings registered by AddDataToCache by name, shared by all requests and guarded by
		/// locking on this dictionary.
		/// </summary>
		private static Dictionary<string, string> cachedData = new Dictionary<string, string>();

		#region IHttpHandler メンバ

		/// <summary>
		/// HTTP リクエスト中の変数 <c>a</c> (アセンブリ), <c>n</c> (名前), <c>p</c> (画像パラメータ) に従って、
		/// 対応するリソースを出力します。
		/// </summary>
		public void ProcessRequest(HttpContext context)
		{
			// Responses are publicly cacheable, vary on a, n, p and t and expire 365 days after
			// this request.
			HttpCachePolicy cache = context.Response.Cache;
			cache.SetCacheability(HttpCacheability.Public);
			cache.VaryByParams["a"] = true;
			cache.VaryByParams["n"] = true;
			cache.VaryByParams["p"] = true;
			cache.VaryByParams["t"] = true;
			cache.SetOmitVaryStar(true);
			cache.SetExpires(DateTime.Now + TimeSpan.FromDays(365));
			// Keeps the server cache from honoring client headers that would invalidate it before
			// expiry.
			cache.SetValidUntilExpires(true);

			System.Reflection.Assembly ass = null;

			string aName = context.Request["a"];
			if (aName != null)
			{
				// "P" selects a generated image and skips assembly loading.
				if (aName == "P")
				{
					ProcessPict(context);
					return;
				}

				// Reverses the shortening done by the URL builders: ".Ext" becomes
				// "PrivoTra.Web.Ext" and "." becomes "PrivoTra.Web".
				if (aName.StartsWith(".", StringComparison.Ordinal))
					aName = "PrivoTra.Web" + aName;
				if (aName.EndsWith(".", StringComparison.Ordinal))
					aName = aName.Substring(0, aName.Length - 1);
				ass = System.Reflection.Assembly.Load(aName);
			}

			string rName = context.Request["n"];
			// An empty or missing n means the assembled Main script.
			if (string.IsNullOrEmpty(rName))
				rName = "Main";

			// Without a, the name is looked up in cachedData; an unregistered name throws
			// KeyNotFoundException.
			if (ass == null)
			{
				// アセンブリ指定のないリクエストには、キャッシュに登録されたデータを返す。
				string cs;
				lock (cachedData)
					cs = cachedData[rName];
				context.Response.ContentType = "application/x-javascript";
				context.Response.Write(cs);
				return;
			}

			ResData resData;
			lock (map)
			{
				Dictionary<string, ResData> d;
				// The map for an assembly is built while holding the lock, so concurrent first
				// requests build it only once; an unknown n throws on the lookup below.
				if (!map.TryGetValue(ass, out d))
					map[ass] = d = PrepareMap(ass);
				resData = d[rName];
			}
			context.Response.ContentType = resData.ContentType;
			// Writing happens outside the map lock; WebResData takes its own lock for the first
			// read.
			resData.Write(context.Response);
		}

		/// <summary>このハンドラのインスタンスを再利用できるかどうかを示します。常に <c>true</c> です。</summary>
		public bool IsReusable
		{
			// The handler has no instance fields, so one instance can serve many requests.
			get { return true; }
		}
		#endregion
		/// <summary><paramref name="name"/> という名前のデータがキャッシュに登録されているかどうかを返します。</summary>
		public static bool CacheContainsData(string name)
		{
			lock (cachedData)
				return cachedData.ContainsKey(name);
		}
		/// <summary><paramref name="name"/> という名前で <paramref name="data"/> を登録します。</summary>
		public static void AddDataToCache(string name, string data)
		{
			lock (cachedData)
				cachedData[name] = data;
		}

		/// <summary>指定したキャッシュ名で登録された文字列を参照する URL を、指定した型のアセンブリのバージョン付きで生成します。</summary>
		public static string GetCacheDataUrl(Type type, string name)
		{
			if (type == null)
				throw new ArgumentNullException("type");
			string siteRoot = HttpRuntime.AppDomainAppVirtualPath;
			if (!siteRoot.EndsWith("/", StringComparison.Ordinal))
				siteRoot += '/';
			string[] commaSeparated = type.Assembly.FullName.Split(',');
			// The URL has no a parameter, so ProcessRequest serves it from cachedData; name is
			// inserted unencoded.
			return siteRoot + "Reserved.Go.axd?n=" + name + "&t="
				+ commaSeparated[1].Substring(commaSeparated[1].IndexOf("Version=", StringComparison.Ordinal) + 8);
		}

		/// <summary>
		/// Builds the script URL for a type's assembly; null or "Main" become an empty n, which
		/// ProcessRequest turns back into "Main".
		/// </summary>
		internal static string GetScriptUrl(Type type, string name)
		{
			if (name == null || name == "Main")
				name = "";
			System.Reflection.Assembly ass = type.Assembly;

			string[] commaSeparated = ass.FullName.Split(',');
			string anPath = commaSeparated[0];
			if (anPath.StartsWith("PrivoTra.Web", StringComparison.Ordinal))
			{
				anPath = anPath.Substring(12);
				if (string.IsNullOrEmpty(anPath))
					anPath = ".";
			}
			string appPath = HttpRuntime.AppDomainAppVirtualPath;
			if (!appPath.EndsWith("/", StringComparison.Ordinal))
				appPath += '/';
			return appPath
				+ "Reserved.Go.axd?a="
				+ anPath
				+ "&n="
				+ name
				+ "&t="
				+ commaSeparated[1].Substring(commaSeparated[1].IndexOf("Version=", StringComparison.Ordinal) + 8);
		}

		/// <summary>
		/// 指定した名前と引数で生成される画像の URL を返します。
		/// </summary>
		public static string GetImagePath(string name, params string[] args)
		{
			// The version comes from this handler's assembly, since images are drawn here.
			string[] commaSeparated = typeof(HttpHandler).Assembly.FullName.Split(',');
			string appPath = HttpRuntime.AppDomainAppVirtualPath;
			if (!appPath.EndsWith("/", StringComparison.Ordinal))
				appPath += '/';
			// Arguments are joined with "|", and ProcessPict splits them back apart in the same
			// order.
			return appPath
				+ "Reserved.Go.axd?a=P&n="
				+ name
				+ "&p=" + string.Join("|", args)
				+ "&t="
				+ commaSeparated[1].Substring(commaSeparated[1].IndexOf("Version=", StringComparison.Ordinal) + 8);
		}

		private static void ProcessPict(HttpContext context)
		{
			context.Response.ContentType = "image/png";
			string name = context.Request["n"];
			string ps = context.Request["p"];
			// A missing or empty p yields no arguments.
			string[] args = (string.IsNullOrEmpty(ps) ? new string[0] : ps.Split('|'));
			// Only "arr" draws anything; any other name gets an image/png content type with an
			// empty body.
			switch (name)
			{
				case "arr":
					drawArrow(context, args);
					break;
			}
		}
		private const int maxArrowSize = 64;
		/// <summary>
		/// Arguments are direction, width, height and color; ["dn","7","4","#808080"] fills the
		/// triangle (6,0), (0,0), (3,3), which points down.
		/// </summary>
		private static void drawArrow(HttpContext context, string[] args)
		{
			int w = int.Parse(args[1], CultureInfo.InvariantCulture);
			int h = int.Parse(args[2], CultureInfo.InvariantCulture);
			// The controls ask for arrows a few pixels wide; a larger bitmap is refused.
			if (w > maxArrowSize || h > maxArrowSize)
				throw new HttpException(400, "Image size out of range");
			System.Drawing.Color c;
			// A color that starts with a digit is read as a decimal ARGB integer; anything else
			// goes through ColorTranslator.FromHtml, such as "#ff0000" or a color name.
			if (char.IsDigit(args[3], 0))
				c = System.Drawing.Color.FromArgb(int.Parse(args[3], CultureInfo.InvariantCulture));
			else
				c = System.Drawing.ColorTranslator.FromHtml(args[3]);

			System.Drawing.Point[] pts = null;
			// An unknown direction leaves pts null, so the image stays fully transparent.
			switch (args[0])
			{
				// w - 1 and h - 1 are the last pixel indexes; the apex sits at the middle of the
				// opposite edge.
				case "dn": pts = new System.Drawing.Point[] {
					new System.Drawing.Point(w - 1, 0),
					new System.Drawing.Point(0, 0),
					new System.Drawing.Point(w / 2, h - 1) };
					break;
				case "up": pts = new System.Drawing.Point[] {
					new System.Drawing.Point(w - 1, h - 1),
					new System.Drawing.Point(0, h - 1),
					new System.Drawing.Point(w / 2, 0) };
					break;
				case "rt": pts = new System.Drawing.Point[] {
					new System.Drawing.Point(0, h - 1),
					new System.Drawing.Point(0, 0),
					new System.Drawing.Point(w - 1, h / 2) };
					break;
				case "lt": pts = new System.Drawing.Point[] {
					new System.Drawing.Point(w - 1, h - 1),
					new System.Drawing.Point(w - 1, 0),
					new System.Drawing.Point(0, h / 2) };
					break;
			}
			using (System.Drawing.Bitmap bmp = new System.Drawing.Bitmap(w, h, System.Drawing.Imaging.PixelFormat.Format32bppArgb))
			{
				using (System.Drawing.SolidBrush brush = new System.Drawing.SolidBrush(c))
				using (System.Drawing.Graphics graphics = System.Drawing.Graphics.FromImage(bmp))
				{
					// Clearing to transparent gives alpha 0 outside the triangle in the 32-bit
					// ARGB PNG.
					graphics.Clear(System.Drawing.Color.Transparent);
					if (pts != null)
					{
						graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
						graphics.FillPolygon(brush, pts);
					}
				}
				// The PNG is encoded into a MemoryStream, which can seek, and then copied to the
				// response stream.
				using (System.IO.MemoryStream mem = new System.IO.MemoryStream())
				{
					bmp.Save(mem, System.Drawing.Imaging.ImageFormat.Png);
					mem.Seek(0, System.IO.SeekOrigin.Begin);
					mem.WriteTo(context.Response.OutputStream);
				}
			}
		}
	}
}
