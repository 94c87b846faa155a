using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Text;
using System.Runtime.CompilerServices;
using PrivoTra.Web.Serialization;
using System.Security.Permissions;

namespace PrivoTra.Web
{
    using Properties;
    /// <summary>
    /// Serves as a base class for all forms controls.
    /// </summary>
    [MySerializable, JSDoc, AspNetHostingPermission(SecurityAction.LinkDemand, Level = AspNetHostingPermissionLevel.Minimal),
    AspNetHostingPermission(SecurityAction.InheritanceDemand, Level = AspNetHostingPermissionLevel.Minimal)]
    public abstract class GoControl : BaseDataBoundControl, IPostBackEventHandler, ICallbackEventHandler
    {
        /// <summary>
        /// Contains value of a client object type used when an instance of a control is rendered.
        /// </summary>
        internal readonly string clientObjectType;
        /// <summary>
        /// Filled elsewhere; stays null when nothing was queued, and InvokeEvents then only
        /// initializes.
        /// </summary>
        internal Queue<EventData> eventDatas;
        private EventInfo refreshing;
        private EventInfo<ActionEventArgs> action;
        private EventHandler<CallbackScriptEventArgs> callbackScript;
        private EventHandler preSerialize;
        /// <summary>
        /// Initializes a new instance of the <see cref="GoControl"/> class.
        /// </summary>
        /// <param name="tag">An <see cref="T:System.Web.UI.HtmlTextWriterTag"/> that represents the HTML
        /// element that the server control renders as.</param>
        /// <param name="clientObjectType">Type of client object (created in JavaScript) that represents
        /// this control</param>
        protected GoControl(HtmlTextWriterTag tag, string clientObjectType)
        {
            tagKey = tag;
            this.clientObjectType = clientObjectType;
        }
        /// <summary>
        /// Called for both postbacks and callbacks. It initializes first so that state posted from
        /// the browser is deserialized before any queued handler runs, even if the page events that
        /// would normally trigger initialization have not fired yet.
        /// </summary>
        private void InvokeEvents()
        {
            if (!isInitialized)
                OnInitialize();
            if (eventDatas == null)
                return;
            // Handlers run in queue order. Each serializer decides which handler its args are
            // dispatched to.
            foreach (EventData item in eventDatas)
            {
                // invoke particular eent on server side
                item.Serializer.InvokeEvent(this, item.Args);
            }
        }
        /// <summary>
        /// Both values are in milliseconds and are also the designer defaults of CallbackTimeout
        /// and ProgressTimeout.
        /// </summary>
        private const int DefaultCallbackTimeout = 5000, DefaultProgressTimeout = 300;
        /// <summary>
        /// Gets <seealso cref="EventInfo{TArgs}"/> class for a particular event. The result can depends of <see cref="DuringSerialization"/> property.
        /// </summary>
        /// <typeparam name="TArgs">Type of arguments for an event handler delegate.</typeparam>
        /// <param name="info">Variable contained <seealso cref="EventInfo{TArgs}"/> instance.</param>
        /// <param name="actionHandler">Event handler delegate.</param>
        /// <returns>Instance of <see cref="EventInfo{TArgs}"/> class for a particular event.</returns>
        protected EventInfo<TArgs> GetEvent<TArgs>(ref EventInfo<TArgs> info, EventHandler<TArgs> actionHandler)
            where TArgs : EventArgs
        {
            // no event info, create a new one
            if (info == null && !DuringSerialization)
                info = new EventInfo<TArgs>(this, actionHandler);
            // While serialization or deserialization is running, no instance is created, so a
            // member never touched before stays null instead of being emitted as a new empty
            // event.
            return info;
        }
        /// <summary>
        /// Gets <seealso cref="EventInfo"/> class for a particular event. The result can depends of <see cref="DuringSerialization"/> property.
        /// </summary>
        /// <param name="info">Variable contained <seealso cref="EventInfo"/> instance.</param>
        /// <param name="actionHandler">Event handler delegate.</param>
        /// <returns>Instance of <see cref="EventInfo{TArgs}"/> class for a particular event.</returns>
        protected EventInfo GetEvent(ref EventInfo info, EventHandler actionHandler)
        {
            // no event info, create a new one
            if (info == null && !DuringSerialization)
                info = new EventInfo(this, actionHandler);
            return info;
        }
        /// <summary>
        /// Gets <seealso cref="ClientEventInfo"/> class for a particular event. The result can depends of <see cref="DuringSerialization"/> property.
        /// </summary>
        /// <param name="info">Variable contained <seealso cref="ClientEventInfo"/> instance.</param>
        /// <returns>Instance of <see cref="ClientEventInfo"/> class for a particular event.</returns>
        protected ClientEventInfo GetEvent(ref ClientEventInfo info)
        {
            // if there is no event info, create a new one
            if (info == null && !DuringSerialization)
                info = new ClientEventInfo(this);
            return info;
        }
        /// <summary>
        /// An event is called to refresh a client object.
        /// </summary>
        [JSDoc, Category("Action"), Description("An event is called to refresh a client object.")]
        public event EventHandler Refreshing
        {
            add { EventRefreshing.Action += value; }
            remove { EventRefreshing.Action -= value; }
        }
        /// <summary>
        /// Configuration of a Refreshing event handler. Called to refresh a client object.
        /// </summary>
        [JScriptSerializableAttribute(LowPriority = true), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible),
        PersistenceMode(PersistenceMode.InnerProperty), Category("Events"),
        Description("Configuration of a Refreshing event handler. Called to refresh a client object.")]
        public EventInfo EventRefreshing
        {
            get
            {
                // The delegate is passed only when the info is first created, so a later read
                // keeps the original handler.
                return GetEvent(ref refreshing, delegate(object sender, EventArgs e)
                {
                    // on the server side just set property to refresh client object
                    RefreshClientControl();
                });
            }
        }
        /// <summary>
        /// An event called from a client code and allowing to execute arbitrary server action.
        /// </summary>
        [Category("Action"), Description("An event called from a client code and allowing to execute arbitrary server action."), JSDoc]
        public event EventHandler<ActionEventArgs> Action
        {
            add { EventAction.Action += value; }
            remove { EventAction.Action -= value; }
        }
        /// <summary>
        /// Configuration of a Action event handler.
        /// </summary>
        [JScriptSerializableAttribute(LowPriority = true), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible),
        PersistenceMode(PersistenceMode.InnerProperty), Category("Events"),
        Description("Configuration of a Action event handler.")]
        public EventInfo<ActionEventArgs> EventAction
        {
            // With no server-side default handler, the action does nothing on the server until a
            // handler is added through Action.
            get { return GetEvent(ref action, null); }
        }
        /// <summary>
        /// An event preparing JavaScript code executed by a client browser after a callback.
        /// </summary>
        [Category("Misc"), Description("An event preparing JavaScript code executed by a client browser after a callback.")]
        public event EventHandler<CallbackScriptEventArgs> CallbackScript
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { callbackScript += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { callbackScript -= value; }
        }
        /// <summary>
        /// Sends the callback script to the <see cref="CallbackScript"/> event.
        /// </summary>
        /// <param name="args">An <see cref="CallbackScriptEventArgs"/> object that contains the event data.</param>
        protected virtual void OnCallbackScript(CallbackScriptEventArgs args)
        {
            if (callbackScript != null)
            {
                // Only if a handler actually appended script is a terminating semicolon added.
                // Empty output stays empty, so no stray ';' is emitted.
                int origLength = args.ClientScript.Length;
                callbackScript(this, args);
                if (origLength != args.ClientScript.Length)
                    args.ClientScript.Append(';');
            }
        }
        /// <summary>
        /// The event is invoked just before properties will be serialized to the client object.
        /// </summary>
        [Category("Misc"), Description("The event is invoked just before properties will be serialized to the client object.")]
        public event EventHandler PreSerialize
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { preSerialize += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { preSerialize -= value; }
        }
        /// <summary>
        /// Sends the PreSerialize script to the <see cref="PreSerialize"/> event.
        /// </summary>
        /// <param name="args">An <see cref="EventArgs"/> object that contains the event data.</param>
        protected virtual void OnPreSerialize(EventArgs args)
        {
            // The script object is a global variable named ObjectID. If it equalled the ID or
            // ClientID it would clash with the element of the same name in the browser, so that
            // case is rejected before anything is emitted.
            if (ObjectID == ID || ObjectID == ClientID)
                throw new InvalidOperationException(Resources.ExInvalidObjectID);
            // Smart navigation is rejected because the emitted scripts are not supported under it.
            if (Page.SmartNavigation)
                throw new NotSupportedException(Resources.ExSmartNavigationNotSupported);
            if (preSerialize != null)
                preSerialize(this, args);
        }
        #region fields
        private string objectID;
        private PostbackMode postbackMode;
        private bool isInitialized;
        #endregion fields
        /// <summary>
        /// An identifier of a calendar JavaScript object handling a control on a client.
        /// </summary>
        [Description("An identifier of a calendar JavaScript object handling a control on a client."),
        Category("Misc")]
        public string ObjectID
        {
            get
            {
                // With no explicit value the name is derived. For example, a ClientID of
                // "ctl00_Grid.1" gives "ctl00_Grid_1Obj", because '/' and '.' cannot appear in a
                // script identifier.
                if (objectID == null)
                    return ClientID.Replace('/', '_').Replace('.', '_') + "Obj";
                return objectID;
            }
            set
            {
                // Null, empty or blank resets to the derived default. Any other value is stored
                // trimmed, so " cal " becomes "cal".
                if (string.IsNullOrWhiteSpace(value))
                    objectID = null;
                else
                    objectID = value.Trim();
            }
        }
        /// <summary>
        /// Gets value that indicates whether property ObjectID should be serialized.
        /// </summary>
        /// <returns>true if property ObjectID should be serialized; otherwise, <see langword="false"/>.</returns>
        public bool ShouldSerializeObjectID()
        {
            // True only when an explicit value was set; the derived default is never persisted.
            return objectID != null;
        }
        /// <summary>
        /// Gets or sets value that indicates the way how web browser will execute
        /// the requests (especially callback requests) back to the server.
        /// </summary>
        [DefaultValue(PostbackMode.PostbackInAjax), Category("Behavior"),
        JScriptSerializable(JScriptSerializeOptions.Serializable),
        Description("Gets or sets value that indicates the way how web browser will execute "
         + "the requests (especially callback requests) back to the server.")]
        public PostbackMode PostbackMode
        {
            get
            {
                // PostbackInAjax is a stored setting only. While serializing it is resolved to
                // Always inside an ASP.NET AJAX update panel and to Custom elsewhere, so the
                // browser never receives PostbackInAjax itself.
                if (DuringSerialization && postbackMode == PostbackMode.PostbackInAjax)
                {
                    if (this.IsInnerMSAjaxUpdatePanel())
                        return PostbackMode.Always;
                    else
                        return PostbackMode.Custom;
                }

                return postbackMode;
            }
            set { postbackMode = value; }
        }
        /// <summary>
        /// Gets or sets time in milliseconds for waiting on the server respond.
        /// </summary>
        [DefaultValue(DefaultCallbackTimeout), Category("Behavior"), JSDoc(GetOnly = true),
        JScriptSerializable(JScriptSerializeOptions.Serializable),
        Description("Gets or sets time in milliseconds for waiting on the server respond.")]
        public int CallbackTimeout
        {
            get { return callbackTimeout; }
            set { callbackTimeout = value; }
        }
        /// <summary>
        /// Gets or sets time in milliseconds since server is requested for appearing progress image
        /// that indicates waiting for response.
        /// </summary>
        [DefaultValue(DefaultProgressTimeout), Category("Behavior"),
        JScriptSerializable(JScriptSerializeOptions.Serializable),
        Description("Gets or sets time in milliseconds since server is requested for appearing progress image "
        + "that indicates waiting for response.")]
        public int ProgressTimeout
        {
            get { return progressTimeout; }
            set { progressTimeout = value; }
        }
        /// <summary>
        /// Gets or sets HTML code used as a progress during executing server requesting.
        /// </summary>
        [Category("Appearance"), Description("Gets or sets HTML code used as a progress during executing server requesting."),
        DefaultValue(null)]
        public string ProgressHtml { get; set; }
        /// <summary>
        /// Gets or sets url to the image that appears during executing server requesting.
        /// </summary>
        [Category("Appearance"),
        Description("Gets or sets url to the image that appears during executing server requesting."),
        Editor("System.Web.UI.Design.UrlEditor, System.Design", typeof(UITypeEditor)), UrlProperty, Localizable(true),
        DefaultValue(null)]
        public string ProgressImageUrl { get; set; }
        /// <summary>
        /// Invokes the server events queued for this control.
        /// </summary>
        /// <param name="eventArgument">Ignored.</param>
        public void RaisePostBackEvent(string eventArgument)
        {
            InvokeEvents();
        }
        /// <summary>
        /// Invokes the server events queued for this control.
        /// </summary>
        /// <param name="eventArgument">Ignored.</param>
        public void RaiseCallbackEvent(string eventArgument)
        {
            InvokeEvents();
        }
        /// <summary>
        /// Arbitrary JavaScript code executed on a client browser after callback.
        /// </summary>
        /// <returns>Arbitrary JavaScript code executed on a client browser after callback</returns>
        public string GetCallbackResult()
        {
            // Runs the same ObjectID and smart-navigation checks and the PreSerialize handlers
            // before the callback response is built.
            OnPreSerialize(EventArgs.Empty);
            StringBuilder sb = new StringBuilder();
            sb.Append("with(");
            sb.Append(ObjectID);
            sb.AppendLine("){");
            // Remembers where handler output starts, so a semicolon is appended only when a
            // handler wrote something.
            int length = sb.Length;

            CallbackScriptEventArgs args = new CallbackScriptEventArgs(sb);
            OnCallbackScript(args);
            // A cancelled callback returns an empty response, and nothing is serialized.
            if (args.Cancel)
                return "";
            if (length != sb.Length)
                args.ClientScript.Append(';');

            // A navigation request replaces the whole response with window.open. Any script a
            // handler appended is discarded. Single quotes in the URL are escaped so they cannot
            // end the string literal.
            if (args.navigateTarget != null)
                return "window.open('" + args.navigateUrl.OriginalString.Replace("'", @"\'")
                     + "','" + args.navigateTarget + "');";

            Serialize(sb);

            // Order matters: properties are serialized first, then AfterSerializing, then the
            // derived initialization, and Loaded(true) comes last. The true marks a callback
            // refresh, as opposed to Loaded(false) on the first render.
            sb.AppendLine("AfterSerializing();");
            RenderInitClientObject(args.ClientScript);
            sb.AppendLine("Loaded(true);");
            sb.AppendLine("}");
            string trace = WebTools.GetTraceText();
            if (trace != null)
                sb.AppendLine(trace);
            return sb.ToString();
        }
        #region OnInitialize[LoadData]
        /// <summary>
        /// Raises the <see cref="E:System.Web.UI.Control.Init"/> event.
        /// </summary>
        /// <param name="e">An <see cref="T:System.EventArgs"/> object that contains the event data.</param>
        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            // Initialization is hooked to InitComplete, and to LoadComplete as a fallback, so that
            // controls added late still get initialized. Page_InitComplete ignores whichever of
            // the two runs second.
            if (!isInitialized)
            {
                Page.InitComplete += Page_InitComplete;
                // Control state is required so the page keeps control-state handling for this
                // control even when view state is disabled.
                Page.RegisterRequiresControlState(this);
            }
        }
        /// <summary>
        /// Raises the <see cref="E:Load"/> event.
        /// </summary>
        /// <param name="e">The <see cref="T:System.EventArgs"/> object that contains the event data.</param>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            if (!isInitialized)
            {
                Page.LoadComplete += Page_InitComplete;
                Page.RegisterRequiresControlState(this);
            }
        }
        void Page_InitComplete(object sender, EventArgs e)
        {
            if (!isInitialized)
                OnInitialize();
        }
        /// <summary>
        /// Provides initialization and load data for a control.
        /// </summary>
        protected virtual void OnInitialize()
        {
            // The flag is set first so that no later page event or InvokeEvents call initializes
            // the control a second time.
            isInitialized = true;

            //establish the object model in browser
            WebTools.RegisterGoScript(Page, typeof(GoControl), null);

            // Only controls without a caching key keep state in the browser. Lazily loaded
            // controls get no hidden field and no submit hook.
            if (WillDeserialize)
            {
                // register event handler to be informed before render the page (for serialization an other purposes)
                Page.PreRenderComplete += new EventHandler(Page_PreRenderComplete);
                Page.ClientScript.RegisterHiddenField(ClientID + "_state", "");
                // On submit the browser object writes its state into the hidden field
                // "<ClientID>_state", which is read back on the next postback.
                Page.ClientScript.RegisterOnSubmitStatement(typeof(GoControl), ObjectID, ObjectID + ".OnCommit();");
                // if postback was done, i.e. some form was submitted
                // send data from state collection to control member
                if (Page.IsPostBack)
                {
                    // The state is a backtick-separated table. A missing or empty field leaves the
                    // server properties unchanged.
                    string data = Page.Request[ClientID + "_state"];
                    if (!string.IsNullOrEmpty(data))
                        Deserialize(data.Split('`'));
                }
            }
        }
        /// <summary>
        /// Gets or sets key for initialization of Ajax constructed subcontrol. Should not be manually managed.
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string CachingInitializationKey
        {
            get { return cachingInitializationKey; }
            set
            {
                // An empty key is normalized to null, which means no lazy loading.
                if (string.IsNullOrEmpty(value))
                    value = null;
                cachingInitializationKey = value;
            }
        }
        /// <summary>
        /// Gets value of property <see cref="CachingInitializationKey"/>.
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual bool WillDeserialize
        {
            // A control deserializes posted state only when no caching key is set.
            get { return CachingInitializationKey == null; }
        }
        private void Serialize(StringBuilder sb)
        {
            //if designer is active, serialization can casuse some exception
            if (!DesignMode)
            {
                Type type = GetType();
                if (JScriptSerializableAttribute.Exists(type, true))
                {
                    JScriptSerializer ser = (JScriptSerializer)JScriptSerializer.FromType(type);
                    SerializingControl();
                    JScriptSerializer.Parameters param = new JScriptSerializer.Parameters();
                    param.WillDeserialize = WillDeserialize;
                    param.Control = this;
                    try
                    {
                        // A counter rather than a flag, so nested serialization stays marked until
                        // the outermost call ends. The finally block restores it if the serializer
                        // throws.
                        duringSerialization++;
                        sb.Append(ser.SerializeToScript(this, param));
                    }
                    finally
                    {
                        duringSerialization--;
                    }
                }
            }
        }
        #endregion
        private string cachingInitializationKey;
        private void Page_PreRenderComplete(object sender, EventArgs e)
        {
            // Inside an update panel during partial rendering, the script is emitted into the
            // go_script attribute by AddAttributesToRender instead of being registered on the
            // page.
            if (this.IsInnerMSAjaxPartialRendering())
                return; // the update panel. Serialize/deserialize it in the inner update panel.

            OnPreSerialize(EventArgs.Empty);

            string key = CachingInitializationKey;
            if (key == null)
            {
                var sb = new StringBuilder();
                EmitInitScript(sb);
                Page.ClientScript.RegisterStartupScript(typeof(GoControl), ObjectID, sb.ToString(), true);
            }
            else
            {
                // use lazy load, starting initialization by browser later, after the page is fully rendered
                string name = "__lateInit_" + key;
                // The generated function is cached under the key only once. Later requests with
                // the same key reuse the cached script, even if this instance's properties differ.
                if (!HttpHandler.CacheContainsData(key))
                {
                    var sb = new StringBuilder();
                    sb.Append("function ");
                    sb.Append(name);
                    sb.Append("() {");
                    EmitInitScript(sb);
                    sb.Append('}');
                    HttpHandler.AddDataToCache(key, sb.ToString());
                }
                // The cached script is included by URL, and only a call to the named function is
                // registered as startup script. The object is therefore built after the include
                // has loaded.
                Page.ClientScript.RegisterClientScriptInclude(typeof(GoControl), key,
                    HttpHandler.GetCacheDataUrl(GetType(), key));
                Page.ClientScript.RegisterStartupScript(typeof(GoControl), ObjectID, name+"();", true);
            }
        }
        /// <summary>
        /// Raises the <see cref="E:System.Web.UI.Control.PreRender"/> event.
        /// </summary>
        /// <param name="e">An <see cref="T:System.EventArgs"/> object that contains the event data.</param>
        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            // Unsubscribes first, so the handler registered in OnInitialize does not run a second
            // time after this direct call.
            Page.PreRenderComplete -= Page_PreRenderComplete;
            Page_PreRenderComplete(this, EventArgs.Empty);
        }
        /// <summary>
        /// Renders the HTML opening tag of the control to the specified writer.
        /// </summary>
        /// <param name="writer">An <see cref="T:System.Web.UI.HtmlTextWriter"/> that represents the output stream to render HTML content on the client.</param>
        protected override void AddAttributesToRender(HtmlTextWriter writer)
        {
            base.AddAttributesToRender(writer);
            // inner update panel
            if (this.IsInnerMSAjaxPartialRendering())
            {
                // construct data there
                var sb = new StringBuilder();
                EmitInitScript(sb);
                // write it into the attribute
                writer.AddAttribute("go_script", sb.ToString());
            }
        }
        private void EmitInitScript(StringBuilder sb)
        {
            // The order is fixed: the object is created, its properties are assigned, derived code
            // runs, and then Loaded(false) marks the initial render.
            sb.Append(ObjectID);
            sb.Append("=new ");
            sb.Append(clientObjectType);
            sb.AppendLine("();");
            sb.Append("with(");
            sb.Append(ObjectID);
            sb.AppendLine("){");
            Serialize(sb);
            RenderInitClientObject(sb);
            sb.AppendLine("Loaded(false);");
            sb.AppendLine("}");
        }
        /// <summary>
        /// Here derived control should render particular code for initialization of a client object on a client browser.
        /// </summary>
        /// <param name="script">A <see cref="StringBuilder"/> where is script stored.</param>
        protected virtual void RenderInitClientObject(
            StringBuilder script)
        {
        }
        /// <summary>
        /// Notifies control that serialization process is running. Allows computing some properties
        /// depending on <see cref="PostbackMode"/> property.
        /// </summary>
        protected virtual void SerializingControl()
        {
        }
        /// <summary>
        /// Informs that a client object should be completely refreshed (i.e. by configured <see cref="Refreshing"/> event).
        /// </summary>
        public void RefreshClientControl()
        {
            forceRefresh = true;
        }
        #region forceRefresh, duringSerialization
        private bool forceRefresh;
        private int duringSerialization;
        /// <summary>
        /// Gets or sets value, if a client component should be completely refreshed.
        /// This property can be used instead of <see cref="RefreshClientControl"/>.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
        public bool ForceRefreshClientControl
        {
            get { return forceRefresh; }
            set { forceRefresh = value; }
        }
        /// <summary>
        /// Gets value if a client component serialization is running.
        /// </summary>
        [Browsable(false)]
        public bool DuringSerialization
        {
            get { return duringSerialization > 0; }
        }
        /// <summary>
        /// Returns 0 when the type carries no serializable attribute. Otherwise it returns what the
        /// serializer reports for the table.
        /// </summary>
        private int Deserialize(string[] table)
        {
            int result;
            Type type = GetType();
            if (JScriptSerializableAttribute.Exists(type, true))
            {
                JScriptSerializer ser = (JScriptSerializer)JScriptSerializer.FromType(type);
                try
                {
                    // Marks deserialization so that GetEvent creates no event infos while
                    // properties are being assigned.
                    duringSerialization++;
                    result = ser.DeserializeFromTable(this, table);
                }
                finally
                {
                    duringSerialization--;
                }
            }
            else
                return 0;
            return result;
        }
        #endregion
        #region progress: callbackTimeout, progressTimeout
        private int callbackTimeout = DefaultCallbackTimeout,
            progressTimeout = DefaultProgressTimeout;
        #endregion
        private HtmlTextWriterTag tagKey;
        /// <summary>
        /// Gets the HTML tag key associated with the control.
        /// </summary>
        protected override HtmlTextWriterTag TagKey
        {
            get { return tagKey; }
        }
        /// <summary>
        /// Always throws NotSupportedException because the control does not support data source binding.
        /// </summary>
        protected override void PerformSelect()
        {
            // Data binding is disabled, so a DataBind that reaches selection fails loudly.
            throw new NotSupportedException();
        }
        /// <summary>
        /// Always throws NotSupportedException because the control does not support data source binding.
        /// </summary>
        protected override void ValidateDataSource(object dataSource)
        {
            throw new NotSupportedException();
        }
        /// <summary>
        /// Adds computed values that are not plain properties, so the browser also receives the
        /// callback function, the progress code, ClientID and UniqueID.
        /// </summary>
        internal sealed class MySerializableAttribute : JScriptSerializableAttribute
        {
            protected internal override void Initialize(JScriptSerializer serializer)
            {
                GetValueSerializerHandler<GoControl, string>
                    callbackFn = delegate(GoControl instance)
                    {
                        // The browser calls CallbackFn(v). The response goes to
                        // <ObjectID>.response, and the script returned by GetCallbackResult is
                        // evaluated there.
                        return instance.Page.ClientScript.GetCallbackEventReference(instance,
                            "v", instance.ObjectID + ".response", "\"\"");
                    },
                    progressCode = delegate(GoControl instance)
                    {
                        // ProgressHtml wins over ProgressImageUrl. An image URL is prefixed with
                        // '!' so the browser can tell it from HTML. When neither is set, null is
                        // returned.
                        if (!string.IsNullOrEmpty(instance.ProgressHtml))
                            return instance.ProgressHtml;
                        if (!string.IsNullOrEmpty(instance.ProgressImageUrl))
                            return '!' + instance.ResolveClientUrl(instance.ProgressImageUrl);
                        return null;
                    },
                    clientId = delegate(GoControl instance)
                    {
                        return instance.ClientID;
                    },
                    uniqueId = delegate(GoControl instance)
                    {
                        return instance.UniqueID;
                    };
                serializer.Add("CallbackFn", new JScriptCodeSerializableAttribute(
                    JScriptSerializeOptions.Serializable) { Arguments = "v" }, callbackFn);
                serializer.Add("ProgressCode", JScriptSerializableAttribute.Serializable, progressCode);
                serializer.Add("ClientID", JScriptSerializableAttribute.Serializable, clientId);
                serializer.Add("UniqueID", JScriptSerializableAttribute.Serializable, uniqueId);
            }
        }
        internal struct EventData
        {
            public readonly EventSerializer Serializer;
            public readonly EventArgs Args;
            public EventData(EventSerializer serializer, EventArgs args)
            {
                Serializer = serializer;
                Args = args;
            }
        }
    }
}
