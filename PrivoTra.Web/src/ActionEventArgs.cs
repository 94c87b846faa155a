using System;

namespace PrivoTra.Web
{
	/// <summary>
	/// [JSDoc]
	/// <see cref="VirtualTreeNode.Action"/>, <see cref="TabStrip.Action"/> のイベントの引数になる
	/// action パラメータを表現します。
	/// </summary>
	/// <threadsafety static="true" instance="true" />
	[JSDoc]
	public class ActionEventArgs : System.EventArgs
	{
		/// <summary>
		/// Both values are stored as given, without null checks.
		/// </summary>
		private readonly string name, argument;
		/// <summary>
		/// 指定した名前と引数で
		/// <see cref="ActionEventArgs"/> クラスの
		/// 新しいインスタンスを初期化します。
		/// </summary>
		/// <param name="name">名前。これは通常ボタンやリンクの各要素の機能を表現します。</param>
		/// <param name="argument">上の名前別の引数。</param>
		public ActionEventArgs(string name, string argument)
		{
			this.name = name;
			this.argument = argument;
		}
		/// <summary><see cref="VirtualTreeNode.Action"/>, <see cref="TabStrip.Action"/>
		/// の名前パラメータです。
		/// </summary>
		[JSDoc]
		public string Name { get { return name; } }
		/// <summary><see cref="VirtualTreeNode.Action"/>, <see cref="TabStrip.Action"/>
		/// の引数パラメータです。
		/// </summary>
		[JSDoc]
		public string Argument { get { return argument; } }
	}
}
