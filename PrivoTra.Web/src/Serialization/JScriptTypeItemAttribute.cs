using System;

namespace PrivoTra.Web.Serialization
{
	/// <summary>
	/// プロパティの項目型を、サーバ側からクライアント側へのシリアライズのために指定します。
	/// <see cref="JScriptSerializer"/> クラスから参照されます。
	/// </summary>
	/// <threadsafety static="true" instance="true" />
	[AttributeUsage(AttributeTargets.Property, AllowMultiple = true)]
	public sealed class JScriptTypeItemAttribute : Attribute
	{
		/// <summary>
		/// AllowMultiple lets one property declare several item types. The type is stored unchecked
		/// and may be null.
		/// </summary>
		private readonly Type itemType;
		/// <summary>
		/// 項目型を持つ <see cref="JScriptTypeItemAttribute"/> クラスの
		/// 新しいインスタンスを初期化します。
		/// <see cref="JScriptTypeItemAttribute.ItemType"/>プロパティ値が指定されます。
		/// </summary>
		public JScriptTypeItemAttribute(Type itemType)
		{
			this.itemType = itemType;
		}
		/// <summary>
		/// 項目型。
		/// </summary>
		public Type ItemType { get { return itemType; } }
	}
}
