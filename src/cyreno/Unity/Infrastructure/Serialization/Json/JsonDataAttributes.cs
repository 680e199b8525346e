using System;

namespace cyreno.Unity.Infrastructure.Serialization.Json
{
    /// <summary>
    /// On a class: only the properties marked with JsonDataMember are mapped. A class without it
    /// maps every public read/write property, under its own name unless JsonDataMember names it.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class JsonDataContractAttribute : Attribute
    {
    }

    /// <summary>
    /// Maps the property under the JSON key Name (the property name when Name is not set).
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class JsonDataMemberAttribute : Attribute
    {
        public string Name { get; set; }
    }

    [AttributeUsage(AttributeTargets.Property)]
    public sealed class JsonDataMemberIgnoreAttribute : Attribute
    {
    }
}
