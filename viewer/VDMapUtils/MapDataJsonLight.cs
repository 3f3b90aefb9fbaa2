/*
 * FindPath first sets every out value to an empty default, then asks ShortestRoute for a node
 * list. A found route goes to VDPathDescriptor.DescribePath for the instructions, distances,
 * floors and remarkable nodes. Then the end destination's shape ids are read and each node becomes
 * a PathwayPoint. ShortestRoute builds new Node objects from the building's node points on every
 * call. It links edges both ways as neighbours, keeps only the walkable directions as exits, and
 * runs Dijkstra from every node of the start destination. The first settled node that serves the
 * end destination closes the route.
 */
using System.Collections.Generic;
using System.Linq;
using VDMapUtils.Map;
using VDUtils;

namespace VDMapUtils
{
    /// <summary>
    /// The map the viewer shows: the building, its full floors (in the building's floor order),
    /// topics, hidden topics and categories; it finds routes on the building's walkway graph.
    /// </summary>
    public class MapDataJsonLight
    {
        public BuildingJson Building { get; set; }
        public FloorFullJson[] Floors { get; set; }
        public TopicJson[] Topics { get; set; }
        public Dictionary<int, HiddenTopic> HiddenTopics { get; set; }
        public Dictionary<int, Category> Categories { get; set; }

        /// <summary>
        /// The shortest route from a node of the start destination to a node of the end destination,
        /// described by VDPathDescriptor; null, with empty outs, when there is none.
        /// </summary>
        public PathwayPoint[] FindPath(int startDestinationId, int endDestinationId, out int? shapeId,
                                       out List<List<string>> instructions, out List<List<string>> instructionsSms,
                                       out int[] floorIds, out int[] shapeIds, out float distance, out List<float> distances,
                                       out int nbRemarkablePoints, bool showDestinationName, bool isJumpFloorException)
        {
            // The defaults mean a null return still leaves non-null lists and arrays in the outs.
            shapeId = null;
            instructions = new List<List<string>>();
            instructionsSms = new List<List<string>>();
            floorIds = new int[0];
            shapeIds = new int[0];
            distance = 0;
            distances = new List<float>();
            nbRemarkablePoints = 0;

            List<Node> route = ShortestRoute(startDestinationId, endDestinationId);
            if (route == null)
            {
                return null;
            }

            List<int> floors;
            List<int> invisibleFloors;
            List<Node> importantNodes;
            // DescribePath gets the route's last node along with the whole route.
            VDPathDescriptor.DescribePath(route[route.Count - 1], route, endDestinationId, false, out instructions, out instructionsSms,
                                          out distance, out distances, out floors, out invisibleFloors, out importantNodes,
                                          showDestinationName, isJumpFloorException, false);

            floorIds = floors.ToArray();
            nbRemarkablePoints = importantNodes.Count;
            // A destination without a shape list gives an empty shapeIds and leaves shapeId null.
            List<ShapeId> shapes = Building.Destinations[endDestinationId].ShapeIndexes.ActualShapeList ?? new List<ShapeId>();
            shapeIds = shapes.Select(s => s.Id).ToArray();
            if (shapeIds.Length > 0)
            {
                shapeId = shapeIds[0];
            }

            // Remarkable is true for route nodes that are also in importantNodes.
            return route.Select(n => new PathwayPoint { NodeId = n.Id, Position = n.Position, Remarkable = importantNodes.Contains(n) }).ToArray();
        }

        /// <summary>
        /// Dijkstra from every node of the start destination at once; each node of the route gets its
        /// distance along it.
        /// </summary>
        private List<Node> ShortestRoute(int startDestinationId, int endDestinationId)
        {
            var nodes = new Dictionary<int, Node>();
            var exits = new Dictionary<Node, List<Node>>();
            // New nodes on every call, so distances left by an earlier search never carry over.
            foreach (NodePoint point in Building.NodePoints.Values)
            {
                var node = new Node
                {
                    Id = point.Id,
                    Name = point.Name,
                    Floor = point.Floor,
                    Position = point.Position,
                    SinglePathReference = point.SinglePathReference,
                    DestinationsId = new List<int>(point.DestinationReference ?? new List<int>()),
                    EdgeNodes = new List<Node>()
                };
                nodes[node.Id] = node;
                exits[node] = new List<Node>();
            }

            foreach (Path edge in Building.PathEdges.Values)
            {
                Node start, finish;
                // An edge naming a point that is not in NodePoints is skipped.
                if (!nodes.TryGetValue(edge.StartPointId, out start) || !nodes.TryGetValue(edge.FinishPointId, out finish))
                {
                    continue;
                }
                // EdgeNodes is the undirected neighbour list, without duplicates, whatever the
                // direction of the edge.
                if (!start.EdgeNodes.Contains(finish)) start.EdgeNodes.Add(finish);
                if (!finish.EdgeNodes.Contains(start)) finish.EdgeNodes.Add(start);
                // Exits follow the direction: BothWays adds both ways, StartToFinish only start to
                // finish, and FinishToStart only finish to start.
                if (edge.PathDirection != DirectionOption.FinishToStart) exits[start].Add(finish);
                if (edge.PathDirection != DirectionOption.StartToFinish) exits[finish].Add(start);
            }

            var previous = new Dictionary<Node, Node>();
            var queue = new PriorityQueue<Node, float>();
            // Every node serving the start destination is a source at distance 0; a null previous
            // marks a source and ends the walk back.
            foreach (Node node in nodes.Values.Where(n => n.DestinationsId.Contains(startDestinationId)))
            {
                node.DistanceToStart = 0;
                previous[node] = null;
                queue.Enqueue(node, 0);
            }

            var done = new HashSet<Node>();
            while (queue.Count > 0)
            {
                Node current = queue.Dequeue();
                // A node can be queued more than once; only its first dequeue is handled, and
                // later copies are skipped.
                if (!done.Add(current))
                {
                    continue;
                }
                // The route ends at the first dequeued node serving the end destination; if a
                // start node serves it too, the route is that single node.
                if (current.DestinationsId.Contains(endDestinationId))
                {
                    var route = new List<Node>();
                    // Walking back through previous and inserting each node at the front gives
                    // start-to-end order.
                    for (Node n = current; n != null; n = previous[n])
                    {
                        route.Insert(0, n);
                    }
                    return route;
                }
                foreach (Node next in exits[current])
                {
                    // Straight-line length in 3D; for example, a node at 4 with a neighbour 3 away
                    // offers 7.
                    float length = current.DistanceToStart + UnityEngine.Vector3.Distance(current.Position, next.Position);
                    // A node with no previous entry has no tentative distance yet, so any length
                    // is taken; otherwise only a shorter one replaces it.
                    if (!done.Contains(next) && (!previous.ContainsKey(next) || length < next.DistanceToStart))
                    {
                        next.DistanceToStart = length;
                        previous[next] = current;
                        queue.Enqueue(next, length);
                    }
                }
            }

            // Null when no node serving the end destination can be reached, including when no node
            // serves the start.
            return null;
        }
    }
}
