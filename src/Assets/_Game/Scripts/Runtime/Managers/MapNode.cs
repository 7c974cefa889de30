using System;
using System.Collections.Generic;

namespace ZenleVia.FiveNightsHosBengansMormor.Managers
{
    /// <summary>
    /// A room of the house. Its links lead to the rooms an entity can move to; BakeMapDirections sorts them by depth.
    /// </summary>
    public class MapNode
    {
        public string Name { get; }

        /// <summary>How many rooms away from the player's room (set by FNHBMManager.BakeMapDirections).</summary>
        public int Depth { get; set; }

        public List<MapNode> Connections { get; } = new List<MapNode>();
        public List<MapNode> ForwardNodes { get; } = new List<MapNode>();
        public List<MapNode> BackwardNodes { get; } = new List<MapNode>();
        public List<MapNode> SidewaysNodes { get; } = new List<MapNode>();

        /// <summary>The rooms that link into this one, in the order they were linked.</summary>
        public List<MapNode> BackLinks { get; } = new List<MapNode>();

        private readonly Dictionary<MapNode, Func<bool>> doors = new Dictionary<MapNode, Func<bool>>();

        public MapNode(string name)
        {
            Name = name;
        }

        public void Connect(MapNode other)
        {
            ConnectOneWay(other);
            other.ConnectOneWay(this);
        }

        public void ConnectOneWay(MapNode target)
        {
            Connections.Add(target);
            target.BackLinks.Add(this);
        }

        /// <summary>Puts a door on the link to the target; its state is read from isOpen each time it is asked.</summary>
        public void AddDoor(MapNode target, Func<bool> isOpen)
        {
            doors[target] = isOpen;
        }

        public bool HasDoorTo(MapNode target, out bool isOpen)
        {
            isOpen = true;

            if (target == null || !doors.TryGetValue(target, out Func<bool> door))
                return false;

            isOpen = door();
            return true;
        }
    }
}
