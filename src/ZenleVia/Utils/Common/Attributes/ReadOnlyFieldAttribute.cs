using System;

namespace ZenleVia.Utils.Common.Attributes
{
    /// <summary>
    /// Shows a serialized field in the Inspector without letting it be edited. Only the Editor reads it.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class ReadOnlyFieldAttribute : Attribute { }
}
