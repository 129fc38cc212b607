/*
 * Holds one edge of the node graph: its two end nodes, an optional spline for its shape and
 * whether it can be traveled both ways.
 */
using System;
using UnityEngine;
using Object = UnityEngine.Object;

[Serializable]
public class ConnectionData {
    public Node nodeA;
    public Node nodeB;
    public Spline splinePath;

    public ConnectionType connectionType;

    public ConnectionData(Node _nodeA, Node _nodeB, ConnectionType _connectionType, Spline _connectionSpline) {
        this.nodeA = _nodeA;
        this.nodeB = _nodeB;
        this.splinePath = _connectionSpline;
        this.connectionType = _connectionType;
    }

    /// <summary>
    /// Travel cost for pathfinding: the spline's length when a spline is set, otherwise the
    /// straight distance between the two nodes.
    /// </summary>
    public float GetCost()
    {
        if(splinePath)
            return splinePath.Length;
        return Vector3.Distance(nodeA.transform.position, nodeB.transform.position);
    }

    /// <summary>
    /// Returns the opposite end from either side, and null for a node that is neither end.
    /// </summary>
    public Node GetOtherNode(Node _fromNode)
    {
        if(_fromNode == nodeA)
            return nodeB;
        if(_fromNode == nodeB)
            return nodeA;

        return null;
    }

    public bool IsTwoWay()
    {
        return this.connectionType == ConnectionType.TwoWay;
    }
    /// <summary>
    /// Removes this edge from the lists of both ends that still exist.
    /// </summary>
    public void DestroyConnection()
    {
        if(nodeA)
            nodeA.DeregisterConnection(this);
        if(nodeB)
            nodeB.DeregisterConnection(this);
    }
}
