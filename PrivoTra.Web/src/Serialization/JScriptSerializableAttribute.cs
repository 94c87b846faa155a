using System;
using System.Reflection;
using System.Collections.Generic;

namespace PrivoTra.Web.Serialization
{
    /// <summary>
    /// Indicates that all properties and enumeration constants (no inherited)
    /// are subject to serialization and later deserialization in JavaScript.
    /// </summary>
    // applicable on class, enum to serialize all properties/enum members
    // applicable on property to serialize one particular property (bad practice)
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Enum | AttributeTargets.Property | AttributeTargets.Event)]
    public class JScriptSerializableAttribute : Attribute
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="JScriptSerializableAttribute"/> class.
        /// </summary>
        public JScriptSerializableAttribute()
        {
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="JScriptSerializableAttribute"/> class.
        /// </summary>
        /// <param name="options">Options indicating whether and how could be a particular member
        /// serialized and deserialized.</param>
        public JScriptSerializableAttribute(
            JScriptSerializeOptions options)
        {
            this.options = options;
        }
        /// <summary>
        /// Gets value containing options indicating whether and how could be a particular member
        /// serialized and deserialized.
        /// </summary>
        public JScriptSerializeOptions Options
        {
            get { return options; }
        }
        /// <summary>
        /// Reads only an attribute declared directly on the member. Inherited attributes are
        /// ignored, unlike Exists with inherit set to true.
        /// </summary>
        internal static JScriptSerializableAttribute Get(MemberInfo member)
        {
            return (JScriptSerializableAttribute)GetCustomAttribute(
                member, typeof(JScriptSerializableAttribute), false);
        }
        internal static bool Exists(MemberInfo member, bool inherit)
        {
            object[] attributes = GetCustomAttributes(member, typeof(
                JScriptSerializableAttribute), inherit);
            return attributes != null && attributes.Length > 0;
        }
        #region fields
        private bool innerValues, reference, isDefault, lowPriority;
        private object defaultValue;
        /// <summary>
        /// Without an explicit option the member is both serialized and deserialized. This is the
        /// setting SerializableDeserializable relies on.
        /// </summary>
        private readonly JScriptSerializeOptions
            options = JScriptSerializeOptions.Serializable
            | JScriptSerializeOptions.Deserializable;
        #endregion
        /// <summary>
        /// Gets or sets value that indicates whethet value of a serialized
        /// <see cref="List{T}"/> should be serialized as stream of pairs of item values.
        /// </summary>
        public bool InnerValues
        {
            get { return innerValues; }
            set { innerValues = value; }
        }
        /// <summary>
        /// Gets or sets default value that is not serialized to a JavaScript object.
        /// </summary>
        public object DefaultValue
        {
            get { return defaultValue; }
            set { defaultValue = value; }
        }
        /// <summary>
        /// Gets or sets value indicating whethet property should not be deserialized from JavaScript object.
        /// </summary>
        public bool IsDefault
        {
            get { return isDefault; }
            set { isDefault = value; }
        }
        /// <summary>
        /// Gets or sets value that indicates whether a serialized object should be serialized as object reference
        /// if possible.
        /// </summary>
        /// <remarks>The object reference is achieved as hidden element id.</remarks>
        public bool Reference
        {
            get { return reference; }
            set { reference = value; }
        }
        /// <summary>
        /// Gets or sets value, that indicates that the property will be set after all properties with normal priority was set).
        /// </summary>
        public bool LowPriority
        {
            get { return lowPriority; }
            set { lowPriority = value; }
        }
        /// <summary>
        /// Defines predefined <see cref="JScriptSerializableAttribute"/> instance with serialize-only setting.
        /// </summary>
        public static readonly JScriptSerializableAttribute Serializable =
                new JScriptSerializableAttribute(JScriptSerializeOptions.Serializable);
        /// <summary>
        /// Defines predefined <see cref="JScriptSerializableAttribute"/> instance
        /// with serialize and deserialize on setting.
        /// </summary>
        public static readonly JScriptSerializableAttribute SerializableDeserializable =
                new JScriptSerializableAttribute();
        internal bool IsSerializable
        {
            get
            {
                // The options are flags, so a member can be serializable, deserializable, both, or
                // neither.
                return (Options & JScriptSerializeOptions.Serializable) != 0;
            }
        }
        internal bool IsDeserializable
        {
            get
            {
                return (Options & JScriptSerializeOptions.Deserializable) != 0;
            }
        }
        /// <summary>
        /// Gets or sets code line that will be incorporated into the serialize script.
        /// </summary>
        public string Emit { get; set; }
        /// <summary>
        /// When is overrinded in a derived class, called by framework to prepare a serializer (add mapping of data).
        /// </summary>
        /// <param name="serializer">A data serializer.</param>
        protected internal virtual void Initialize(JScriptSerializer serializer)
        {
        }
    }
}
