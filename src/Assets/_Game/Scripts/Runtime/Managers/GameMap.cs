using System.Collections.Generic;

namespace ZenleVia.FiveNightsHosBengansMormor.Managers
{
    /// <summary>
    /// The rooms of the house. The first room added is the root, the player's room.
    /// </summary>
    public class GameMap
    {
        public List<MapNode> Nodes { get; } = new List<MapNode>();

        public MapNode Root => Nodes.Count > 0 ? Nodes[0] : null;

        /// <summary>The room of that name, or null.</summary>
        public MapNode this[string name] => Nodes.Find(n => n.Name == name);

        public void AddRange(IEnumerable<MapNode> nodes)
        {
            Nodes.AddRange(nodes);
        }
    }
}
