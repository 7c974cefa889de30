using System;

namespace ZenleVia.Util.DevCon
{
    /// <summary>
    /// Marks a static or instance method as a developer console command. The method's first parameter is
    /// <c>Action&lt;string, bool&gt; response</c>; the rest are typed by the user.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public class ConsoleCommandAttribute : Attribute
    {
        public string Name { get; }
        public string Description { get; }

        public ConsoleCommandAttribute(string name, string description)
        {
            Name = name;
            Description = description;
        }
    }
}
