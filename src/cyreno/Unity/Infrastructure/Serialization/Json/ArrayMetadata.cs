/*
 * Holds array facts used for JSON mapping; the element type falls back to JsonData when it is
 * unset.
 */
using System;

namespace cyreno.Unity.Infrastructure.Serialization.Json
{
    internal struct ArrayMetadata {
        
        private Type element_type;

        public Type ElementType {
            get {
                // A default struct has a null element type, so it reads as JsonData.
                if (this.element_type == null)
                    return typeof (JsonData);

                return this.element_type;
            }

            set { this.element_type = value; }
        }

        public bool IsArray { get; set; }
        
        public bool IsList { get; set; }
    }
}
