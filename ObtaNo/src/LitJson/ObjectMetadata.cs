#region Header
/**
 * ObjectMetadata.cs
 *   Type metadata for objects.
 **/
#endregion


using System;
using System.Collections.Generic;


namespace LitJson
{
    /// <summary>
    /// Describes how an object type maps to JSON: whether it is a dictionary, what type its values
    /// take, and its properties keyed by name.
    /// </summary>
    internal struct ObjectMetadata
    {
        private Type element_type;
        private Boolean is_dictionary;
        private IDictionary<string, PropertyMetadata> properties;

        public Type ElementType
        {
            get
            {
                // An unset element type falls back to JsonData.
                if (element_type == null)
                    return typeof(JsonData);

                return element_type;
            }

            set { element_type = value; }
        }

        public bool IsDictionary
        {
            get { return is_dictionary; }
            set { is_dictionary = value; }
        }

        public IDictionary<string, PropertyMetadata> Properties
        {
            // Properties is null on a default struct until it is assigned.
            get { return properties; }
            set { properties = value; }
        }
    }
}
