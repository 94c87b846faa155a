using System.Web.UI;
using System.Collections.Generic;
using System.ComponentModel;

namespace PrivoTra.Web
{
    using Serialization;
    /// <summary>
    /// Offers the resource image names as a pick list for string properties, while free text is
    /// still accepted.
    /// </summary>
    internal class ResourceImageConverter : StringConverter
    {
        /// <summary>
        /// Returns a collection of standard values for the data type this validator is designed for.
        /// </summary>
        /// <param name="context">An <see cref="T:System.ComponentModel.ITypeDescriptorContext"/> that provides a format context.</param>
        /// <returns>A <see cref="T:System.ComponentModel.TypeConverter.StandardValuesCollection"/> that holds a standard set of valid values,
        /// or null if the data type does not support a standard set of values.</returns>
        public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            List<string> list = new List<string>();
            // The leading null gives the list an empty first choice that clears the property.
            list.Insert(0, null);
            list.AddRange(WebTools.ResourceImages);
            return new StandardValuesCollection(list);
        }
        /// <summary>
        /// Returns whether this object supports a standard set of values that can be picked from a list.
        /// </summary>
        /// <param name="context">An <see cref="T:System.ComponentModel.ITypeDescriptorContext"/> that provides a format context.</param>
        /// <returns>true if <see cref="M:System.ComponentModel.TypeConverter.GetStandardValues"/> should
        /// be called to find a common set of values the object supports; otherwise, false.</returns>
        public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
        {
            return true;
        }
    }
}
