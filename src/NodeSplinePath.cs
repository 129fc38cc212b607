/*
 * Builds one continuous spline along the A* route between two nodes by copying the spline points
 * of each connection on that route. NodeList records each route node with its distance along the
 * path, and Length is the distance of the last one. SetDestination searches the route, destroys
 * the spline points from the previous path, instantiates copies of the new points under this
 * object's Spline and then updates the spline. Every connection on a found route must have a
 * spline assigned.
 */
using System.Collections.Generic;
using UnityEngine;


[RequireComponent(typeof(Spline))]
public class NodeSplinePath : MonoBehaviour
{
    public float Length { get; private set; }
    public float BufferLength { get; private set; }
    public Node FromNode { get; private set; }
    public Node TargetNode { get; private set; }

    public List<NodePathData> NodeList;

    protected Spline pathSpline;
    protected List<SplineNode> lastSegment = new List<SplineNode>();

    protected class PathData
    {
        public Spline Spline;
        public bool Reversed;

        public PathData(Spline _spline, bool _reversed)
        {
            this.Spline = _spline;
            this.Reversed = _reversed;
        }
    }

    public class NodePathData
    {
        public Node Node;
        public float NodeDistance;

        public NodePathData(Node _node, float _nodeDistance)
        {
            this.Node = _node;
            this.NodeDistance = _nodeDistance;
        }
    }

    private void Awake()
    {
        Length = 0f;
        BufferLength = 0f;

        pathSpline = GetComponent<Spline>();

        NodeList = new List<NodePathData>();
    }

    public virtual void SetDestination(Node _fromNode, Node _toNode)
    {
        // Asking again for the same endpoints keeps the current spline untouched.
        if (TargetNode == _toNode && FromNode == _fromNode)
            return;

        List<SplineNode> pathing = new List<SplineNode>();

        // NodeList is passed by reference, so GetPathBetween replaces it with a fresh list even
        // when no route is found.
        bool foundPath = GetPathBetween(_fromNode, _toNode, out NodeList, out pathing);

        if (foundPath == true)
        {
            ClearSpline();
            foreach (var node in pathing)
            {
                AppendNode(node);
            }

            Length = 0f;
            if (NodeList.Count > 0)
                Length = NodeList[NodeList.Count - 1].NodeDistance;

            TargetNode = _toNode;
        }

        // Runs whether or not a route was found.
        pathSpline.UpdateSpline();
    }

    bool GetPathBetween(Node _from, Node _to, out List<NodePathData> _outNodes, out List<SplineNode> _outSplineNodes)
    {
        // Because NodeList is the out argument, this assignment replaces the field, and the
        // NodeList.Add calls below fill this new list.
        _outNodes = new List<NodePathData>();
        _outSplineNodes = new List<SplineNode>();
        var curLength = 0f;

        List<Node> result = new List<Node>();
        var found = NodeMap.SearchAStar(_from, _to, ref result);
        if (found)
        {
            for (int i = 0; i < result.Count; ++i)
            {
                // Each node's distance is the sum of the spline lengths before it: with segments
                // of 5 and 3, the three nodes get 0, 5 and 8.
                NodeList.Add(new NodePathData(result[i], curLength));

                if (result.IsValidIndex(i + 1))
                {
                    // Get Spline Connection when there is another node after this one
                    ConnectionData connection = null;
                    result[i].HasConnectionToNode(result[i + 1], out connection);
                    curLength += connection.splinePath.Length;
                    // Convert Array to List and reverse if we go from nodeB to nodeA
                    List<SplineNode> addNodeData = new List<SplineNode>(connection.splinePath.splineNodesArray);
                    // A two-way spline is stored from nodeB to nodeA, so it is reversed when the
                    // route leaves from nodeB.
                    if (connection.IsTwoWay() && connection.nodeB == result[i])
                        addNodeData.Reverse();
                    // Add each node to our return dataset
                    // Except when its the first node (its a connector node)
                    var start = i == 0 ? 0 : 1;
                    for (int j = start; j < addNodeData.Count; ++j)
                    {
                        _outSplineNodes.Add(addNodeData[j]);
                    }
                }
            }
        }
        return found;
    }

    /// <summary>
    /// Copies a segment's points into lastSegment, reversed when asked; a null segment leaves
    /// lastSegment as it was.
    /// </summary>
    void SetLastSegment(Spline _segment, bool _reverse = false)
    {
        if (!_segment)
            return;

        lastSegment.Clear();

        List<SplineNode> buildSegment = new List<SplineNode>(_segment.SplineNodes);
        if (_reverse)
            buildSegment.Reverse();

        foreach (var node in buildSegment)
        {
            this.lastSegment.Add(node);
        }
    }

    /// <summary>
    /// The copy becomes a child of the path spline but keeps the source point's world position.
    /// </summary>
    void AppendNode(SplineNode _node)
    {
        SplineNode newNode = Instantiate(_node, this.pathSpline.transform);

        newNode.transform.position = _node.transform.position;

        pathSpline.splineNodesArray.Add(newNode);
    }


    /// <summary>
    /// Removes and destroys the copied points one at a time until the spline has none left.
    /// </summary>
    void ClearSpline()
    {
        while (pathSpline.splineNodesArray.Count > 0)
        {
            var destroyNode = pathSpline.splineNodesArray[0];
            pathSpline.splineNodesArray.RemoveAt(0);
            Destroy(destroyNode.gameObject);
        }
    }
}
