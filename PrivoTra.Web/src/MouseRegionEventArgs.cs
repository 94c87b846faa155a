using System;

namespace PrivoTra.Web
{
	/// <summary>
	/// [JSDoc]
	/// 一定の UI 要素上のマウス操作による、
	/// サーバサイドイベントの引数になる情報を表現します。
	/// </summary>
	/// <threadsafety static="true" instance="true" />
	[JSDoc]
	public class MouseRegionEventArgs : EventArgs
	{
		/// <summary>
		/// Stored unchecked, so any MouseRegionAction value is accepted, including one that is not
		/// a defined member.
		/// </summary>
		private readonly MouseRegionAction action;
		/// <summary>
		/// 指定したマウス操作で
		/// <see cref="MouseRegionEventArgs"/> クラスの新しいインスタンスを初期化します。
		/// </summary>
		/// <param name="action">マウス操作。</param>
		public MouseRegionEventArgs(MouseRegionAction action)
		{
			this.action = action;
		}
		/// <summary>
		/// 行われたマウス操作です。
		/// </summary>
		[JSDoc]
		public MouseRegionAction Action { get { return action; } }
	}
}
