using System;

namespace PrivoTra.Web.Serialization
{
	/// <summary>
	/// クラスライブラリアセンブリに埋め込まれた JavaScript リソースを、
	/// <see cref="HttpHandler"/> により出力される
	/// クラスライブラリアセンブリのスクリプトコードに埋め込むことを示します。
	/// </summary>
	/// <threadsafety static="true" instance="true" />
	[AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
	public sealed class JScriptResourceAttribute : Attribute, IComparable<JScriptResourceAttribute>
	{
		/// <summary>
		/// Larger values are emitted later, and several attributes per assembly are ordered by this
		/// value.
		/// </summary>
		private readonly int priority;
		/// <summary>
		/// Not validated here. It must match the embedded resource name exactly, including case.
		/// </summary>
		private readonly string resourceFileName;
		/// <summary>
		/// Defaults to false. It is the only settable member, so it is given as a named argument in
		/// the attribute usage.
		/// </summary>
		private bool performSubstitution;
		/// <summary>
		/// 指定した優先順位と埋め込みリソースファイルのリソース名で
		/// <see cref="JScriptResourceAttribute"/> クラスの新しいインスタンスを初期化します。
		/// </summary>
		/// <param name="priority">
		/// javascript 出力の優先順位。およそ出力の位置です。
		/// この値が大きいほど出力位置が遅くなります。
		/// </param>
		/// <param name="resourceFileName">
		/// クラスライブラリアセンブリに埋め込まれたリソースのリソース名。
		/// 大文字小文字が区別されます。
		/// </param>
		public JScriptResourceAttribute(int priority, string resourceFileName)
		{
			this.priority = priority;
			this.resourceFileName = resourceFileName;
		}
		/// <summary>
		/// 優先順位。およそ出力の位置です。
		/// この値が大きいほど出力位置が遅くなります。
		/// </summary>
		public int Priority { get { return priority; } }
		/// <summary>
		/// クラスライブラリに埋め込まれたリソースのリソース名。大文字小文字が区別されます。
		/// </summary>
		public string ResourceFileName { get { return resourceFileName; } }
		/// <summary>
		/// テキストの中の式を置き換えるかどうかを取得または設定します。
		/// 式の書式は次の形式です:
		/// </summary>
		/// <remarks>
		/// <list>
		///		<item><code>&lt;% = WebResource("<c>resourceFileName</c>") %&gt;</code>:
		///			<c>resourceFileName</c> という名前のリソースを参照する Web リソース URL。
		///		</item>
		///		<item><code>&lt;% = Image("<c>name</c>|<c>args</c>...") %&gt;</code>:
		///			<c>name</c> で指定される画像を、<c>|</c> で連ねた引数 <c>args</c> で生成する URL。
		///</item>
		///	</list>
		///	</remarks>
		public bool PerformSubstitution
		{
			get { return performSubstitution; }
			set { performSubstitution = value; }
		}

		int IComparable<JScriptResourceAttribute>.CompareTo(JScriptResourceAttribute other)
		{
			// A negative result sorts this resource before other, so lower priorities come first.
			return priority - other.priority;
		}
	}
}
