/*
 * Holds all map nodes and searches paths between them with A*, using connection costs for the
 * distance travelled and straight-line distance as the estimate. Awake collects the nodes that
 * carry an OverworldStation into TrainStations. The search only follows edges found in a node's
 * own Connections list, so a one-way edge is traversed only from the node that created it. Node
 * ids are indexes into AllNodes.
 */
using System.Collections.Generic;
using BELMEZA.Minigame;
using UnityEngine;

public class NodeMap : MonoBehaviour
{
    public Node[] AllNodes;
    public Node[] SafetyNodes;

    public List<OverworldStation> TrainStations { get; set; }

    private void Awake()
    {
        TrainStations = new List<OverworldStation>();
        for (int i = 0; i < AllNodes.Length; ++i)
        {
            OverworldStation station = AllNodes[i].GetComponent<OverworldStation>();
            if (station)
                TrainStations.Add(station);
        }
    }

    /// <summary>
    /// Returns true and fills _outNodes from start to goal, both included; null endpoints give
    /// false with an empty list, and equal endpoints give a one-node path.
    /// </summary>
    public static bool SearchAStar(Node _from, Node _to, ref List<Node> _outNodes)
    {
        _outNodes = new List<Node>();
        if (!_from || !_to)
            return false;

        // Quick out condition: target = current
        if (_from == _to)
        {
            _outNodes.Add(_to);
            return true;
        }

        List<Node> toSearch = new List<Node>(); // the next nodes we look around
        List<Node> processedNodes = new List<Node>(); // a list to store what nodes we checked already

        var search = new Dictionary<Node, SearchData>(); // what node can be reached and what node is the parent

        // initialize with start node (stored at index 0)
        var curNode = _from;
        toSearch.Add(_from);
        // add the start node: g = 0, f = euclidean_distance(to)
        search.Add(_from, new SearchData(0.0f, Vector3.Distance(_from.transform.position, _to.transform.position), null));

        bool haveFoundTarget = false;
        while (toSearch.Count > 0)
        {
            // The goal counts as found only when it becomes the cheapest open node, not when first
            // reached, so a cheaper route found later can still replace it.
            if (curNode.gameObject == _to.gameObject)
            {
                haveFoundTarget = true;
                break;
            }

            toSearch.Remove(curNode);
            processedNodes.Add(curNode);

            for (int i = 0; i < curNode.Connections.Count; ++i)
            {
                var curConnection = curNode.Connections[i];
                var otherNode = curConnection.GetOtherNode(curNode);
                if (processedNodes.Contains(otherNode) == true)
                    continue;

                // keep the cheaper way to a node already reached
                float gCost = search[curNode].GCost + curConnection.GetCost();
                // Example: A to C directly costs 10 and A to B to C costs 3 plus 4; C is first
                // stored with g 10 from A, then replaced with g 7 and parent B when B is expanded.
                if (search.ContainsKey(otherNode) && search[otherNode].GCost <= gCost)
                    continue;

                if (!toSearch.Contains(otherNode))
                    toSearch.Add(otherNode);
                search[otherNode] = new SearchData(gCost, Vector3.Distance(otherNode.transform.position, _to.transform.position), curNode);
            }
            // When the open list empties, this returns null and the loop ends without finding the
            // target.
            curNode = GetLowestFCostNode(ref toSearch, ref search);
        }

        if (haveFoundTarget == true)
        {
            // backtracing the way we came from that should contain the AStar path
            curNode = _to;
            _outNodes.Add(curNode);
            // Only the start node has a null parent, so walking parents from the goal ends there;
            // reversing then puts the start first.
            while (search[curNode].nodeParent)
            {
                curNode = search[curNode].nodeParent;
                _outNodes.Add(curNode);
            }
            _outNodes.Reverse();
        }
        return haveFoundTarget;
    }

    private static Node GetLowestFCostNode(ref List<Node> _openList, ref Dictionary<Node, SearchData> _searchData)
    {
        // Open nodes whose F cost is at or above this starting value are never chosen.
        float tLowFCost = 10000000.0f;
        Node tRetrunNode = null;

        for (int i = 0; i < _openList.Count; ++i)
        {
            var tCurSearch = _searchData[_openList[i]];
            if (tCurSearch.FCost < tLowFCost)
            {
                tLowFCost = tCurSearch.FCost;
                tRetrunNode = _openList[i];
            }
        }
        return tRetrunNode;
    }

    /// <summary>
    /// Linear scan over AllNodes; null when the list is empty or every node is at least a million
    /// units away.
    /// </summary>
    public Node GetClosestNode(Vector3 _position)
    {
        float closestDist = 1000000.0f;
        Node closestNode = null;
        for (int i = 0; i < AllNodes.Length; ++i)
        {
            var curDist = Vector3.Distance(AllNodes[i].transform.position, _position);
            if (curDist < closestDist)
            {
                closestDist = curDist;
                closestNode = AllNodes[i];
            }
        }
        return closestNode;
    }

    public Node GetNodeFromID(int _nodeId)
    {
        if (AllNodes.IsValidIndex(_nodeId))
        {
            return AllNodes[_nodeId];
        }
        return null;
    }

    public int GetNodeID(Node _node)
    {
        for (int i = 0; i < AllNodes.Length; ++i)
        {
            if (AllNodes[i] == _node)
                return i;
        }

        // -1 when the node is not in AllNodes.
        return -1;
    }

    /// <summary>
    /// Per-node A* record: G is the cost from the start, H the straight-line distance to the goal,
    /// F their sum used for ordering, and nodeParent the previous node on the best known route.
    /// </summary>
    public class SearchData
    {
        public float FCost;
        public float GCost;
        public float HCost;

        public Node myNode;
        public Node nodeParent;

        public SearchData(float _gCost, float _hCost, Node _parent)
        {
            this.FCost = _gCost + _hCost;
            this.GCost = _gCost;
            this.HCost = _hCost;
            this.nodeParent = _parent;
        }
    }
}
