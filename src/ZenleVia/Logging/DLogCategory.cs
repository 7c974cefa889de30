namespace ZenleVia.Logging
{
    /// <summary>
    /// A named, coloured category that DLogger writes in front of its messages.
    /// </summary>
    public class DLogCategory
    {
        public string Name { get; }
        public string ColorHex { get; }

        public DLogCategory(string name, string colorHex)
        {
            Name = name;
            ColorHex = colorHex;
        }

        public override string ToString() => $"<color={ColorHex}>[{Name}]</color>";
    }
}
