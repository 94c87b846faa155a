/*
 * Serializes a control's events, each one built from a property and that property's position in
 * the owning JScriptSerializer's event list. The emitted browser script appends, for every raised
 * event, a short letter code of that position plus any arguments. When that data comes back,
 * DeserializeFromTable decodes the codes, rebuilds the EventArgs and queues them on the GoControl
 * for a later InvokeEvent. Client events only travel to the browser. Server adds a callback and an
 * argument-free code, ServerArgs adds constructor arguments, and Style carries a MouseRegionInfo
 * and reports the mouse action.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Reflection;
using System.Collections;
using System.Globalization;
using System.Web.UI;

namespace PrivoTra.Web.Serialization {
    internal abstract class EventSerializer : IJScriptSerializer {
        /// <summary>
        /// 26, the count of lowercase letters; event positions are written with the digits a to z.
        /// </summary>
        protected const int NBASE = 'z' - 'a' + 1;

        /// <summary>
        /// Script member name: Client strips the leading Event from the property name, and Style
        /// strips the trailing Style.
        /// </summary>
        private string name;
        /// <summary>
        /// Position in serializer.events, which DeserializeFromTable looks up after it decodes a
        /// code.
        /// </summary>
        private readonly int index;
        private readonly PropertyInfo pi;

        public abstract void SerializeToScript(IJScriptSerializerWriter writer, object value);
        public abstract string CreateDeserializeScript(StringBuilder script);
        protected abstract EventArgs CreateArgs(IJScriptSerializerReader reader);
        public abstract void InvokeEvent(GoControl goc, EventArgs args);

        public EventSerializer(int index, PropertyInfo pi) {
            this.index = index;
            this.pi = pi;
            this.name = pi.Name;
        }

        /// <summary>
        /// Ignores expr. The generated loop walks this.eventsData as name/argument pairs and calls
        /// each name's _serialize function, then empties the list so each event is sent once. The
        /// returned expression adds a closing backtick after all the codes.
        /// </summary>
        public string CreateSerializeScript(StringBuilder script, string expr) {
            if (script == null)
                throw new ArgumentNullException("script");
            script.AppendLine("var ev=\"\";");
            script.AppendLine("for (var i = 0; i<this.eventsData.length; i+=2)");
            script.AppendLine("    ev += this[this.eventsData[i]+\"_serialize\"](this.eventsData[i+1], map);");
            script.AppendLine("this.eventsData = [];");
            return "ev+\"`\"";
        }

        /// <summary>
        /// The base version makes the serialize function return the code string at once. ServerArgs
        /// and Style open a variable instead, so EndSerializeFunction can append more.
        /// </summary>
        protected virtual void BeginSerializeFunction(StringBuilder script) {
            script.Append("return \"");
        }
        protected virtual void EndSerializeFunction(StringBuilder script) {
        }

        protected void SerializeFunction(StringBuilder script, string suffix) {
            script.Append("this.");
            script.Append(name);
            if (suffix != null)
                script.Append(suffix);
            script.AppendLine("_serialize=function(args,map){");
            BeginSerializeFunction(script);
            // Writes index+1 in base 26, least significant letter first. Index 0 gives n=1, which
            // is "b"; index 25 gives n=26, which is "a" then "b", so "ab". The +1 keeps every code
            // non-empty, since n=0 would write nothing and end the read loop.
            for (int n = index + 1; n > 0; n /= NBASE)
                script.Append((char)('a' + n % NBASE));
            script.AppendLine("`\";");
            EndSerializeFunction(script);
            script.AppendLine("}");
        }

        public object DeserializeFromTable(IJScriptSerializerReader reader) {
            JScriptSerializer serializer = null;
            // The reader's current value is the control whose events are being restored.
            GoControl goc = (GoControl)reader.CurrentValue;
            while (true) {
                string s = reader.Read();
                // A null or empty token ends the event list.
                if (string.IsNullOrEmpty(s))
                    break;
                int eventIndex = 0;
                // Reverses SerializeFunction by reading from the last letter: "ab" gives 1, then
                // 26*1+0=26, and the decrement yields index 25.
                for (int i = s.Length - 1; i >= 0; i--)
                    eventIndex = NBASE * eventIndex + (s[i] - 'a');
                eventIndex--;
                // Looked up once, on the first event, from the control's runtime type.
                if (serializer == null)
                    serializer = (JScriptSerializer)JScriptSerializer.FromType(goc.GetType());
                EventSerializer eventSerializer = serializer.events[eventIndex];
                // CreateArgs reads any further tokens of this event, so the loop resumes at the
                // next code; a null result drops the event.
                EventArgs args = eventSerializer.CreateArgs(reader);
                if (args != null) {
                    if (goc.eventDatas == null)
                        goc.eventDatas = new Queue<GoControl.EventData>();
                    // Events are queued here rather than raised, and the queue is created on first
                    // use.
                    goc.eventDatas.Enqueue(new GoControl.EventData(eventSerializer, args));
                }
            }
            // Nothing is assigned from the return value; the queue is the whole effect.
            return null;
        }

        /// <summary>
        /// An event handled only in the browser. Its property must be named Event plus the script
        /// name, or the constructor throws; for example, EventClick becomes Click.
        /// </summary>
        public class Client : EventSerializer {
            public Client(int index, PropertyInfo pi)
                : base(index, pi) {
                if (!name.StartsWith("Event", StringComparison.Ordinal))
                    throw new InvalidOperationException();
                name = name.Substring("Event".Length);
            }

            public override void SerializeToScript(IJScriptSerializerWriter writer, object value) {
                if (value == null)
                    throw new ArgumentNullException("value");
                if (writer == null)
                    throw new ArgumentNullException("writer");
                // Reads the ClientEventInfo from the control and writes its script text, or an
                // empty string when it is unset.
                ClientEventInfo clientEvent = (ClientEventInfo)pi.GetValue(value, null);
                string info = null;
                if (clientEvent != null)
                    info = clientEvent.ToJavaString((IUrlResolutionService)value);
                if (info == null)
                    info = "";
                writer.Write(info);
            }

            protected virtual void DeserializeScript(StringBuilder script) {
                if (script == null)
                    throw new ArgumentNullException("script");
                script.AppendLine("=null;");
            }

            /// <summary>
            /// The generated script reads the next table entry into this.Name and falls back to the
            /// default from DeserializeScript when that entry is undefined. It returns null because
            /// the script assigns the member itself.
            /// </summary>
            public override string CreateDeserializeScript(StringBuilder script) {
                if (script == null)
                    throw new ArgumentNullException("script");
                script.Append("this.");
                script.Append(name);
                script.AppendLine("=t[idx[0]++];");
                script.Append("if(typeof(this.");
                script.Append(name);
                script.Append(")=='undefined')this.");
                script.Append(name);
                DeserializeScript(script);
                return null;
            }

            /// <summary>
            /// Client events are never read back, so no arguments or invocation exist for them.
            /// </summary>
            protected override EventArgs CreateArgs(IJScriptSerializerReader reader) {
                throw new NotSupportedException();
            }

            public override void InvokeEvent(GoControl goc, EventArgs args) {
                throw new NotSupportedException();
            }
        }

        /// <summary>
        /// The default becomes this.callback, and a _serialize function is added that returns only
        /// the event code. CreateArgs therefore reads no tokens and yields EventArgs.Empty.
        /// </summary>
        public class Server : Client {
            public Server(int index, PropertyInfo pi)
                : base(index, pi) {
            }

            protected override void DeserializeScript(StringBuilder script) {
                script.AppendLine("=this.callback;");
                SerializeFunction(script, null);
            }

            protected override EventArgs CreateArgs(IJScriptSerializerReader reader) {
                return EventArgs.Empty;
            }

            /// <summary>
            /// Invokes the ClientEventInfo read from the control's property, passing the queued
            /// arguments.
            /// </summary>
            public override void InvokeEvent(GoControl goc, EventArgs args) {
                ClientEventInfo clientEvent = (ClientEventInfo)pi.GetValue(goc, null);
                clientEvent.InvokeMe(args);
            }
        }

        /// <summary>
        /// The property must be of type EventInfo&lt;T&gt;, or the constructor throws. The
        /// parameters of the first constructor returned for T define the values the browser sends
        /// and their order.
        /// </summary>
        public class ServerArgs : Server {
            readonly Arg[] args;
            private readonly ConstructorInfo ci;

            public ServerArgs(int index, PropertyInfo pi)
                : base(index, pi) {
                Type argsType = pi.PropertyType;
                if (!argsType.IsGenericType)
                    throw new InvalidOperationException();
                if (argsType.GetGenericTypeDefinition() != typeof(EventInfo<>))
                    throw new InvalidOperationException();
                argsType = argsType.GetGenericArguments()[0];
                ci = argsType.GetConstructors()[0];
                ParameterInfo[] pis = ci.GetParameters();
                args = new Arg[pis.Length];
                for (int i = 0; i < pis.Length; i++) {
                    IJScriptSerializer serializer = JScriptSerializer.FromType(pis[i].ParameterType);
                    // A JScriptSerializer is wrapped in ReferenceSerializer; any other serializer
                    // is used as it is.
                    if (serializer is JScriptSerializer)
                        serializer = new JScriptSerializer.ReferenceSerializer(serializer);
                    args[i] = new Arg(serializer, pis[i].Name);
                }
            }

            protected override void BeginSerializeFunction(StringBuilder script) {
                script.Append("var s=\"");
            }
            /// <summary>
            /// Appends each argument's serialized expression after the event code, in constructor
            /// order, reading args.Name with the capitalized name.
            /// </summary>
            protected override void EndSerializeFunction(StringBuilder script) {
                for (int i = 0; i < args.Length; i++) {
                    string expr = args[i].Serializer.CreateSerializeScript(script, "args." + args[i].Name);
                    script.Append("s+=");
                    script.Append(expr);
                    script.AppendLine(";");
                }
                script.AppendLine("return s;");
            }

            protected override EventArgs CreateArgs(IJScriptSerializerReader reader) {
                bool isValid = true;
                object[] objs = new object[args.Length];
                for (int i = 0; i < args.Length; i++) {
                    try {
                        object obj = args[i].Serializer.DeserializeFromTable(reader);
                        // Every argument is still read after a Missing.Value, so the reader stays
                        // aligned on the next event code. The event is then dropped through a null
                        // result.
                        if (obj == Missing.Value)
                            isValid = false;
                        objs[i] = obj;
                    }
                    catch (Exception ex) {
                        // The message names the failing parameter as its declaring type plus the
                        // argument name.
                        throw new InvalidOperationException(string.Format(CultureInfo.InvariantCulture, Properties.Resources.ExDeserializingError, ci.DeclaringType + "." + args[i].Name, ex.Message), ex);
                    }
                }
                if (!isValid)
                    return null;
                return (EventArgs)ci.Invoke(objs);
            }

            private struct Arg {
                public readonly IJScriptSerializer Serializer;
                public readonly string Name;

                public Arg(IJScriptSerializer serializer, string name) {
                    Serializer = serializer;
                    // Capitalizes the first letter, so a parameter named x is read from args.X in
                    // the script.
                    Name = char.ToUpperInvariant(name[0]) + name.Substring(1);
                }
            }
        }

        /// <summary>
        /// The property name must end in Style. MouseStyle gives the name Mouse, the script member
        /// mouseStyle and the serialize function MouseClick_serialize.
        /// </summary>
        public class Style : EventSerializer {
            public Style(int index, PropertyInfo pi)
                : base(index, pi) {
                if (!name.EndsWith("Style", StringComparison.Ordinal))
                    throw new InvalidOperationException();
                name = name.Substring(0, name.Length - "Style".Length);
            }

            public override void SerializeToScript(IJScriptSerializerWriter writer, object value) {
                if (value == null)
                    throw new ArgumentNullException("value");
                if (writer == null)
                    throw new ArgumentNullException("writer");
                MouseRegionInfo mri = (MouseRegionInfo)pi.GetValue(value, null);
                if (mri == null)
                    writer.Write("");
                else {
                    string info = mri.ToData(writer.Control);
                    if (string.IsNullOrEmpty(info))
                        writer.Write("");
                    else {
                        // Data already in script form is written as it is; plain text is quoted
                        // first.
                        if (!mri.bag.SerializeScript)
                            info = JScriptTools.QuoteString(info);
                        writer.Write(info);
                    }
                }
            }

            public override string CreateDeserializeScript(StringBuilder script) {
                if (script == null)
                    throw new ArgumentNullException("script");
                script.AppendLine("var ris=t[idx[0]++];");
                script.Append("this.");
                script.Append(char.ToLowerInvariant(name[0]));
                script.Append(name.Substring(1));
                // An undefined entry becomes RegionInfo_Empty instead of a new RegionInfo.
                script.AppendLine("Style=typeof(ris)=='undefined'?RegionInfo_Empty:new RegionInfo(ris);");
                SerializeFunction(script, "Click");
                return null;
            }

            protected override void BeginSerializeFunction(StringBuilder script) {
                script.Append("var s=\"");
            }
            /// <summary>
            /// Appends the numeric mouse action and a backtick; this is the token that CreateArgs
            /// parses.
            /// </summary>
            protected override void EndSerializeFunction(StringBuilder script) {
                script.AppendLine("s+=args.Action+\"`\";");
                script.AppendLine("return s;");
            }

            protected override EventArgs CreateArgs(IJScriptSerializerReader reader) {
                // Parses that token as an invariant-culture integer; for example, "2" gives
                // ContextMenu.
                return new MouseRegionEventArgs((MouseRegionAction)int.Parse(reader.Read(), CultureInfo.InvariantCulture));
            }

            /// <summary>
            /// Passes the arguments to OnMouseAction of the control's MouseRegionInfo.
            /// </summary>
            public override void InvokeEvent(GoControl goc, EventArgs args) {
                MouseRegionInfo mri = (MouseRegionInfo)pi.GetValue(goc, null);
                mri.OnMouseAction((MouseRegionEventArgs)args);
            }
        }
    }
}
