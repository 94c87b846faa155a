namespace PrivoTra.Web
{
	using System;
	using System.ComponentModel;
	using System.Web.UI;
	using System.Web.UI.WebControls;
	using System.ComponentModel.Design;
	using System.Drawing.Design;
	using PrivoTra.Web.Properties;

	/// <include file='PrivoTra.Web.xml' path='PrivoTraWeb/ClientEventInfo/*'/>
	[TypeConverter(typeof(System.ComponentModel.ExpandableObjectConverter))]
	public class ClientEventInfo
	{
		/// <exclude/>
		public ClientEventInfo(GoControl control)
		{
			this.control = control;
		}

		/// <exclude/>
		public override string ToString()
		{
			return PostBackUrl != null ? PostBackUrl : "Client script";
		}

		/// <include file='PrivoTra.Web.xml' path='PrivoTraWeb/ClientEventInfo/ClientScript/*'/>
		[Localizable(true), DefaultValue(null), NotifyParentProperty(true), Category("Behavior"), Description("A JavaScript code executed on client side of an object handling this event.")]
		[Editor(typeof(System.ComponentModel.Design.MultilineStringEditor), typeof(UITypeEditor))]
		public string ClientScript
		{
			get { return clientScript; }
			set
			{
				// Empty strings become null, so the null checks in ToJavaString treat them as
				// unset.
				if (string.IsNullOrEmpty(value)) value = null;
				clientScript = value;
			}
		}

		/// <include file='PrivoTra.Web.xml' path='PrivoTraWeb/ClientEventInfo/ArgumentName/*'/>
		[NotifyParentProperty(true), Localizable(true), Category("Behavior"), Description("Name of a JavaScript variable to contain arguments of an event call."), DefaultValue("args")]
		public string ArgumentName
		{
			get { return argumentName; }
			set { argumentName = value; }
		}
		/// <include file='PrivoTra.Web.xml' path='PrivoTraWeb/ClientEventInfo/PostBackUrl/*'/>
		[Editor("System.Web.UI.Design.UrlEditor, System.Design", typeof(UITypeEditor))]
		[Localizable(true), Description("Contains URI of an ASPX or HTML page to be opened in a browser after this event."), Category("Behavior"), DefaultValue(null), NotifyParentProperty(true), UrlProperty()]
		public string PostBackUrl
		{
			get { return postBackUrl; }
			set
			{
				if (string.IsNullOrEmpty(value)) value = null;
				postBackUrl = value;
			}
		}
		/// <include file='PrivoTra.Web.xml' path='PrivoTraWeb/ClientEventInfo/PostBackTarget/*'/>
		[DefaultValue("_self"), Category("Behavior"), NotifyParentProperty(true)]
		[TypeConverter(typeof(System.Web.UI.WebControls.TargetConverter))]
		[Description("Determines a frame a page pointed to by a PostBackUrl property will be opened in.")]
		public string PostBackTarget
		{
			get { return postBackTarget; }
			set
			{
				if (string.IsNullOrEmpty(value)) value = null;
				postBackTarget = value;
			}
		}

		/// <exclude/>
		public virtual string ToJavaString(IUrlResolutionService urs)
		{
			// Returns null when there is neither script nor URL, so no handler is emitted.
			if (ClientScript != null || PostBackUrl != null)
				return "function(" + ArgumentName + "){" + GetMethodBody(urs) + '}';
			return null;
		}

		internal virtual string GetMethodBody(IUrlResolutionService urs)
		{
			string s;
			if (ClientScript != null)
			{
				s = ClientScript;
				if (!ClientScript.EndsWith(";", StringComparison.Ordinal)) s += ';';
			}
			else s = "";
			if (PostBackUrl != null)
			{
				string url = urs.ResolveClientUrl(PostBackUrl).Replace("'", "\\'");
				bool inWith = false;
				// Each {expr} in the URL becomes a concatenated script expression; "a{x}b" becomes
				// "a'+x+'b". Expressions are evaluated inside with() on the control object.
				for (int i = url.IndexOf('{'); i >= 0; i = url.IndexOf('{', i))
				{
					var j = url.IndexOf('}', i);
					if (j < 0) break;
					string u1 = url.Substring(0, i) + "'+" + url.Substring(i + 1, j - i - 1) + "+'";
					url = u1 + url.Substring(j + 1);
					// The search goes on after the part that has been replaced.
					i = u1.Length; inWith = true;
				}
				if (inWith) s += "with(" + control.ObjectID + "){";
				s += "window.open('" + url + "','" + PostBackTarget + "');";
				if (inWith) s += '}';
			}
			return s;
		}

		/// <exclude/>
		internal virtual void InvokeMe(EventArgs args)
		{
		}

		internal readonly GoControl control;
		private string clientScript;
		private string postBackUrl;
		private string argumentName = "args";
		private string postBackTarget = "_self";
	}
}
