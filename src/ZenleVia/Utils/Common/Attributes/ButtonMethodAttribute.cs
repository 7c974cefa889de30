using System;

namespace ZenleVia.Utils.Common.Attributes
{
    /// <summary>
    /// Shows a button in the Inspector that calls the method. Only the Editor reads it.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public class ButtonMethodAttribute : Attribute
    {
        public string Label { get; }

        public ButtonMethodAttribute(string label)
        {
            Label = label;
        }
    }
}
