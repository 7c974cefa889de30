/*
 * Draws the game map as an immediate-mode GUI overlay: clickable boxes joined by lines, with door
 * markers and the entities in each room. Each OnGUI pass builds the styles once and rebuilds the
 * cached layout when the number of cached rectangles differs from the node count. It then draws
 * connections first and nodes over them. The layout gives nodes breadth-first layers from a start
 * room, orders each layer by where its parents sit, spreads siblings apart and centers the graph
 * on screen. Manager events clear the cache, so boxes are re-measured after entities move.
 */
using ZenleVia.FiveNightsHosBengansMormor.Entities;
using ZenleVia.FiveNightsHosBengansMormor.Managers;
using ZenleVia.Util.DevCon;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace ZenleVia.FiveNightsHosBengansMormor {
    [RequireComponent(typeof(FNHBMManager))]
    public class MapVisualizer : MonoBehaviour {
        public event Action<MapNode> OnNodeClicked;

        private FNHBMManager Manager;
        /// <summary>
        /// Screen rectangle for every laid-out node, and also the set of nodes that DrawConnections
        /// and DrawNodes iterate; emptying it makes the next OnGUI rebuild the layout.
        /// </summary>
        private Dictionary<MapNode, Rect> nodeRects = new Dictionary<MapNode, Rect>();

        // -- Styles --
        private GUIStyle boxStyle;
        private GUIStyle entityStyle;
        /// <summary>
        /// A 1x1 white texture, stretched and tinted through GUI.color, that draws lines, arrow
        /// markers and door squares.
        /// </summary>
        private Texture2D lineTex;

        // -- Layout Constants --
        private float minNodeWidth = 120f;
        private float minNodeHeight = 50f;
        private float nodePadding = 10f; // Internal padding within a node
        private float siblingPadding = 20f; // Space between siblings
        private float ySpacing = 100f;   // Vertical space between levels

        void Awake() {
            Manager = GetComponent<FNHBMManager>();
            // Clearing instead of recalculating here defers the rebuild to OnGUI, where the styles
            // needed for measuring exist; box sizes change when entities change rooms.
            Manager.OnEntityMoved += (entity, from, to, isQuiet) => nodeRects.Clear();
            Manager.OnNightStarted += () => nodeRects.Clear();
            lineTex = new Texture2D(1, 1);
            lineTex.SetPixel(0, 0, Color.white);
            lineTex.Apply();
        }

        void OnGUI() {
            if (Manager == null || Manager.GameMap == null || Manager.GameMap.Nodes.Count == 0) return;

            // GUI.skin can only be read inside OnGUI, so the styles are built on the first drawn
            // frame; CalculateNodeSize needs both of them.
            if (boxStyle == null) {
                boxStyle = new GUIStyle(GUI.skin.box) {
                    alignment = TextAnchor.UpperCenter,
                    fontSize = 12,
                    fontStyle = FontStyle.Bold
                };
                boxStyle.normal.textColor = Color.white;
                boxStyle.hover.textColor = Color.white;
                boxStyle.active.textColor = Color.white;

                entityStyle = new GUIStyle(GUI.skin.label) {
                    alignment = TextAnchor.MiddleCenter,
                    fontSize = 11
                };
                entityStyle.normal.textColor = Color.yellow;
            }

            // Re-calculate layout if needed
            if (nodeRects.Count != Manager.GameMap.Nodes.Count) {
                CalculateLayeredLayout();
            }

            DrawConnections();
            DrawNodes();
        }

        private string GetNodeLabel(MapNode node) {
            string label = $"{node.Name} (D{node.Depth})";
            if (Manager.GameMap != null && node == Manager.GameMap.Root)
                label += " [Player]";
            return label;
        }

        /// <summary>
        /// Rebuilds nodeRects in three passes: it assigns layers, places each layer horizontally,
        /// then centers everything and converts the positions to screen rectangles.
        /// </summary>
        private void CalculateLayeredLayout() {
            nodeRects.Clear();
            List<MapNode> allNodes = Manager.GameMap.Nodes;
            if (allNodes.Count == 0) return;

            // 1. Identify Visual Parents & Layers
            var visualChildren = new Dictionary<MapNode, List<MapNode>>();
            foreach (var n in allNodes) {
                visualChildren[n] = new List<MapNode>();
            }

            // visualChildren[x] gets every node with a connection into x, plus x's partners on
            // two-way connections. For one-way A to B, A becomes B's child; for A and B linked
            // both ways, each is the other's child.
            foreach (var node in allNodes) {
                foreach (var neighbor in node.Connections) {
                    if (!visualChildren[neighbor].Contains(node)) visualChildren[neighbor].Add(node);
                    if (neighbor.Connections.Contains(node) && !visualChildren[node].Contains(neighbor)) visualChildren[node].Add(neighbor);
                }
            }

            // Breadth-first layering starting at the bedroom (or the first node)
            var layerAssignments = new Dictionary<MapNode, int>();
            // Layering starts from the node named Bedroom when one exists, otherwise from the
            // first node in the list.
            MapNode startNode = allNodes.Find(n => n.Name == "Bedroom") ?? allNodes[0];
            var queue = new Queue<MapNode>();
            queue.Enqueue(startNode);
            layerAssignments[startNode] = 0;
            var visited = new HashSet<MapNode> { startNode };

            while (queue.Count > 0) {
                MapNode current = queue.Dequeue();
                foreach (var child in visualChildren[current]) {
                    if (!visited.Contains(child)) {
                        visited.Add(child);
                        // A node's layer is its fewest hops from the start along visualChildren,
                        // because the node that reaches it first sets it.
                        layerAssignments[child] = layerAssignments[current] + 1;
                        queue.Enqueue(child);
                    }
                }
            }

            // Nodes that were not reached go on the first layer
            foreach (var node in allNodes) {
                if (!layerAssignments.ContainsKey(node)) layerAssignments[node] = 0;
            }

            int maxLayerRef = layerAssignments.Values.Max();
            Dictionary<int, List<MapNode>> layers = new Dictionary<int, List<MapNode>>();
            for (int i = 0; i <= maxLayerRef; i++) layers[i] = new List<MapNode>();
            foreach (var kvp in layerAssignments) layers[kvp.Value].Add(kvp.Key);

            // Sort First Layer
            if (layers.ContainsKey(0)) layers[0].Sort((a, b) => a.Name.CompareTo(b.Name));

            // Sort Subsequent Layers based on Visual Parent's Order
            for (int i = 1; i <= maxLayerRef; i++) {
                List<MapNode> currentLayer = layers[i];
                List<MapNode> previousLayerNodes = layers[i - 1];

                // Orders nodes by the mean index of their parents in the layer above, with names
                // breaking ties; nodes with no parent there score 999 and go last.
                currentLayer.Sort((a, b) => {
                    float scoreA = GetVisualParentScore(a, previousLayerNodes, visualChildren);
                    float scoreB = GetVisualParentScore(b, previousLayerNodes, visualChildren);
                    if (scoreA != scoreB) return scoreA.CompareTo(scoreB);
                    return a.Name.CompareTo(b.Name);
                });
            }

            // 2. Layout Pass (X positions)
            Dictionary<MapNode, float> xPositions = new Dictionary<MapNode, float>();
            Dictionary<MapNode, Vector2> nodeSizes = new Dictionary<MapNode, Vector2>();

            foreach (var node in allNodes) {
                nodeSizes[node] = CalculateNodeSize(node);
            }

            // 2a. Place Layer 0
            float currentX = 0f;
            // Packs layer 0 left to right from x 0 and stores box centers: widths 120 and 150 give
            // centers 60 and 215 (120 + 20 + 75).
            foreach (var node in layers[0]) {
                xPositions[node] = currentX + nodeSizes[node].x / 2;
                currentX += nodeSizes[node].x + siblingPadding;
            }

            // 2b. Place Subsequent Layers
            for (int i = 1; i <= maxLayerRef; i++) {
                List<MapNode> currentLayer = layers[i];
                List<MapNode> prevLayer = layers[i - 1];

                for (int j = 0; j < currentLayer.Count; j++) {
                    MapNode node = currentLayer[j];
                    // Centers the node under the mean x of its parents above; with no parent, it
                    // goes at 0 if it is first, else just right of the previous node.
                    float bestX = GetVisualParentAvgX(node, prevLayer, xPositions, visualChildren);
                    if (float.IsNaN(bestX)) {
                        if (j == 0) bestX = 0;
                        else {
                            MapNode prev = currentLayer[j - 1];
                            bestX = xPositions[prev] + nodeSizes[prev].x / 2 + siblingPadding + nodeSizes[node].x / 2;
                        }
                    }
                    xPositions[node] = bestX;
                }

                currentLayer.Sort((a, b) => xPositions[a].CompareTo(xPositions[b]));

                // Pushes each node right until it clears its left neighbor: two 120-wide nodes at
                // 100 and 150 need a gap of 140, so the right one moves to 240. Sorting by x first
                // lets one pass do this, and a push can cascade along the layer.
                for (int j = 0; j < currentLayer.Count - 1; j++) {
                    MapNode left = currentLayer[j];
                    MapNode right = currentLayer[j + 1];
                    float requiredGap = nodeSizes[left].x / 2 + siblingPadding + nodeSizes[right].x / 2;
                    if (xPositions[right] < xPositions[left] + requiredGap) {
                        xPositions[right] = xPositions[left] + requiredGap;
                    }
                }
            }

            // 3. Centering
            if (xPositions.Count > 0) {
                float minX = float.MaxValue;
                float maxX = float.MinValue;
                foreach (var kvp in xPositions) {
                    float halfW = nodeSizes[kvp.Key].x / 2;
                    float left = kvp.Value - halfW;
                    float right = kvp.Value + halfW;
                    if (left < minX) minX = left;
                    if (right > maxX) maxX = right;
                }
                // Moves the center of the boxes' outer edges to mid-screen: edges 0 and 400 on a
                // 1000-wide screen give an offset of 300. The screen width is read only when the
                // layout is rebuilt.
                float offset = (Screen.width / 2f) - ((minX + (maxX - minX) / 2f));
                float startY = 50f;

                foreach (var kvp in xPositions) {
                    MapNode node = kvp.Key;
                    Vector2 size = nodeSizes[node];

                    int currentDisplayLayer = layerAssignments[node];

                    float screenX = kvp.Value + offset;
                    // Rows start 50 pixels down and step by ySpacing, so layer 2 sits at y 250.
                    float screenY = startY + (currentDisplayLayer * ySpacing);

                    nodeRects[node] = new Rect(screenX - size.x / 2, screenY, size.x, size.y);
                }
            }
        }

        /// <summary>
        /// Fits the label above the entity lines with nodePadding on each side, adds 5 pixels of
        /// gap when entities are present, and never goes below minNodeWidth by minNodeHeight. The
        /// entity text is built as in DrawNodes, so what is measured matches what is drawn.
        /// </summary>
        private Vector2 CalculateNodeSize(MapNode node) {
            string label = GetNodeLabel(node);
            Vector2 labelSize = boxStyle.CalcSize(new GUIContent(label));
            var entitiesHere = Manager.GetEntities().Where(e => e.CurrentRoom == node).ToList();
            string entityText = "";
            if (entitiesHere.Count > 0) {
                entityText = string.Join("\n", entitiesHere.Select(e => $"{e.Name} (Lv{e.ThreatLevel})"));
            }
            Vector2 entitySize = entityStyle.CalcSize(new GUIContent(entityText));
            float width = Mathf.Max(labelSize.x, entitySize.x) + (nodePadding * 2);
            float height = labelSize.y + entitySize.y + (nodePadding * 2);
            if (entitiesHere.Count > 0) height += 5f;
            width = Mathf.Max(width, minNodeWidth);
            height = Mathf.Max(height, minNodeHeight);
            return new Vector2(width, height);
        }

        /// <summary>
        /// Returns the average index of node's parents within layerAbove: parents at indices 0 and
        /// 2 give 1. With no parent there it returns 999, which sorts the node after every node
        /// that has one.
        /// </summary>
        private float GetVisualParentScore(MapNode node, List<MapNode> layerAbove, Dictionary<MapNode, List<MapNode>> visualTree) {
            float score = 0f;
            int count = 0;
            for (int i = 0; i < layerAbove.Count; i++) {
                MapNode potentialParent = layerAbove[i];
                if (visualTree[potentialParent].Contains(node)) {
                    score += i;
                    count++;
                }
            }
            return count > 0 ? score / count : 999f;
        }

        /// <summary>
        /// Averages the placed x positions of child's parents in layerAbove, returning NaN when
        /// there are none so the caller can fall back to sibling placement.
        /// </summary>
        private float GetVisualParentAvgX(MapNode child, List<MapNode> layerAbove, Dictionary<MapNode, float> parentPositions, Dictionary<MapNode, List<MapNode>> visualTree) {
            float total = 0f;
            int count = 0;
            foreach (var p in layerAbove) {
                if (visualTree[p].Contains(child) && parentPositions.ContainsKey(p)) {
                    total += parentPositions[p];
                    count++;
                }
            }
            return count > 0 ? total / count : float.NaN;
        }

        /// <summary>
        /// Draws each stored connection once per direction, so a two-way link gets two overlapping
        /// lines and a marker near each end.
        /// </summary>
        private void DrawConnections() {
            foreach (var nodeEntry in nodeRects.Keys) {
                Rect rectA = nodeRects[nodeEntry];
                foreach (var neighbor in nodeEntry.Connections) {
                    if (nodeRects.ContainsKey(neighbor)) {
                        Rect rectB = nodeRects[neighbor];
                        DrawLine(rectA.center, rectB.center, Color.white, 2f);

                        // Arrow to Target
                        Vector2 dir = (rectB.center - rectA.center).normalized;
                        // Puts a 6-pixel square 25 pixels short of the target's center along the
                        // line, showing which end the connection points to.
                        Vector2 arrowPos = rectB.center - (dir * 25f);
                        GUI.color = Color.white;
                        GUI.DrawTexture(new Rect(arrowPos.x - 3, arrowPos.y - 3, 6, 6), lineTex);

                        // Door Indicator
                        if (nodeEntry.HasDoorTo(neighbor, out bool isOpen)) {
                            Vector2 midPoint = (rectA.center + rectB.center) / 2f;
                            float doorSize = 14f;
                            Rect doorRect = new Rect(midPoint.x - (doorSize / 2), midPoint.y - (doorSize / 2), doorSize, doorSize);
                            Color doorColor = isOpen ? Color.green : Color.red;

                            // Draw black background BEFORE coloring for the outline effect
                            GUI.color = Color.black;
                            GUI.DrawTexture(new Rect(doorRect.x - 2, doorRect.y - 2, doorRect.width + 4, doorRect.height + 4), lineTex);

                            GUI.color = doorColor;
                            GUI.DrawTexture(doorRect, lineTex);
                        }
                    }
                }
            }
            GUI.color = Color.white;
        }

        private void DrawNodes() {
            foreach (var kvp in nodeRects) {
                MapNode node = kvp.Key;
                Rect r = kvp.Value;

                // Tints a box cyan while the pointer is over it; GUI.Button returns true on the
                // click event, which raises OnNodeClicked.
                bool isHover = r.Contains(Event.current.mousePosition);
                GUI.color = isHover ? Color.cyan : Color.white;

                string label = GetNodeLabel(node);
                if (GUI.Button(r, label, boxStyle)) {
                    Debug.Log("Clicked on: " + node.Name);
                    OnNodeClicked?.Invoke(node);
                }
                GUI.color = Color.white;

                var entitiesHere = Manager.GetEntities().Where(e => e.CurrentRoom == node).ToList();
                if (entitiesHere.Count > 0) {
                    string entityText = string.Join("\n", entitiesHere.Select(e => $"{e.Name} (Lv{e.ThreatLevel})"));
                    float labelHeight = boxStyle.CalcSize(new GUIContent(label)).y;
                    // Sets the entity lines below the label with the same 5-pixel gap that
                    // CalculateNodeSize reserved.
                    Rect entityRect = new Rect(r.x, r.y + labelHeight + 5, r.width, r.height - labelHeight - 5);
                    GUI.Label(entityRect, entityText, entityStyle);
                }
            }
        }

        /// <summary>
        /// Draws a thick line by rotating the GUI matrix around pointA and stretching the texture
        /// along x from there. Vector3.Angle is unsigned (0 to 180), so the angle is negated when B
        /// lies above A, because GUI y grows downward. The matrix and color are restored afterward.
        /// </summary>
        private void DrawLine(Vector2 pointA, Vector2 pointB, Color color, float width) {
            Color savedColor = GUI.color;
            Matrix4x4 savedMatrix = GUI.matrix;
            GUI.color = color;
            float angle = Vector3.Angle(pointB - pointA, Vector2.right);
            if (pointA.y > pointB.y) angle = -angle;
            float length = Vector3.Distance(pointA, pointB);
            GUIUtility.RotateAroundPivot(angle, pointA);
            GUI.DrawTexture(new Rect(pointA.x, pointA.y - width / 2, length, width), lineTex);
            GUI.matrix = savedMatrix;
            GUI.color = savedColor;
        }


        // Commands

        [ConsoleCommand("ToggleMapVisualizer", "Enables or disables the Map Visualizer overlay.")]
        void EnableMapVisualizerCommand(Action<string, bool> response, bool enable) {
            // Disabling the component stops Unity calling OnGUI, which hides the overlay; the
            // cached layout is kept.
            this.enabled = enable;
            response?.Invoke($"MapVisualizer {(enable ? "enabled" : "disabled")}.", true);
        }
    }
}
