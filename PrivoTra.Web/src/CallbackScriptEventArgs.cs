using System;
using System.ComponentModel;
using System.Text;

namespace PrivoTra.Web
{
	/// <summary>
	/// コールバック応答が返ってくる際に、
	/// コールバック応答用 javascript の内容を取得したり、
	/// ブラウザのナビゲーション先を指定したりします。
	/// </summary>
	public class CallbackScriptEventArgs : CancelEventArgs
	{
		private readonly StringBuilder script;
		/// <summary>
		/// 指定した変更可能な文字列でコールバック応答クライアントスクリプトを表現する
		/// <see cref="CallbackScriptEventArgs"/> クラスの新しいインスタンスを初期化します。
		/// </summary>
		/// <param name="script">
		/// イベントの利用者側で変更されるコールバック応答クライアントスクリプト。
		/// </param>
		public CallbackScriptEventArgs(StringBuilder script)
		{
			this.script = script;
		}
		/// <summary>
		/// 処理されるコールバック応答を含んだクライアントスクリプトを取得します。
		/// </summary>
		public StringBuilder ClientScript { get { return script; } }

		internal Uri navigateUrl;
		internal string navigateTarget;
		/// <summary>
		/// 指定されたページに対して、
		/// クライアント側でナビゲート操作を行います。
		/// </summary>
		/// <param name="url">ナビゲート先の URL 文字列。</param>
		public void Navigate(string url)
		{
			Navigate(new Uri(url, UriKind.RelativeOrAbsolute));
		}
		/// <summary>
		/// 指定されたページに対して、
		/// クライアント側でナビゲート操作を行います。
		/// ターゲットは <c>_self</c> です。
		/// </summary>
		/// <param name="url">ナビゲートの移行先の <c>uri</c> 表現。</param>
		public void Navigate(Uri url)
		{
			Navigate(url, "_self");
		}
		/// <summary>
		/// 指定されたページを、指定されたウィンドウに開きます。
		/// </summary>
		/// <param name="url">ナビゲート先の URL 文字列。</param>
		/// <param name="target">ナビゲート先のウィンドウ名。</param>
		public void Navigate(string url, string target)
		{
			Navigate(new Uri(url, UriKind.RelativeOrAbsolute), target);
		}
		/// <summary>
		/// 指定された URL を、指定されたウィンドウに開きます。
		/// </summary>
		/// <param name="url">ナビゲートの移行先の <c>uri</c> 表現。</param>
		/// <param name="target">ナビゲート先のウィンドウ名。</param>
		/// <exception cref="ArgumentNullException">
		/// <paramref name="url"/> または <paramref name="target"/> が null です。
		/// </exception>
		public void Navigate(Uri url, string target)
		{
			if (url == null)
				throw new ArgumentNullException("url");
			if (target == null)
				throw new ArgumentNullException("target");
			navigateUrl = url;
			navigateTarget = target;
		}
	}
}
