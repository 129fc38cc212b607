/*
 * Graph vertex that owns a list of its connections; each two-way edge is stored once as a single
 * ConnectionData shared by both ends.
 */
using System.Collections.Generic;
using UnityEngine;

public class Node : MonoBehaviour {
    public List<ConnectionData> Connections = new List<ConnectionData>();

    /// <summary>
    /// Returns false and adds nothing when an edge to that node is already found from this side; a
    /// one-way edge is registered only here, so only this node can traverse it.
    /// </summary>
    public bool SetupConnection(Node _otherNode, ConnectionType _connectionType, Spline _connectionSpline = null) {
        if (this.HasConnectionToNode(_otherNode))
            return false;

        ConnectionData tConnection = new ConnectionData(this, _otherNode, _connectionType, _connectionSpline);
        this.RegisterConnection(tConnection);
        if (_connectionType == ConnectionType.TwoWay)
            _otherNode.RegisterConnection(tConnection);
        return true;
    }

    /// <summary>
    /// A two-way edge is removed from both ends; a one-way edge only from this node's list.
    /// </summary>
    public bool RemoveConnection(Node _otherNode) {
        ConnectionData tOutConnData = null;
        if (!this.HasConnectionToNode(_otherNode, out tOutConnData))
            return false;

        this.DeregisterConnection(tOutConnData);
        if (tOutConnData.IsTwoWay() == true)
            tOutConnData.GetOtherNode(this).DeregisterConnection(tOutConnData);
        return true;
    }

    internal void RegisterConnection(ConnectionData _connection) {
        this.Connections.Add(_connection);
    }

    internal void DeregisterConnection(ConnectionData _connection) {
        this.Connections.Remove(_connection);
    }

    public bool HasConnectionToNode(Node _otherNode) {
        ConnectionData tConnection = null;
        return this.HasConnectionToNode(_otherNode, out tConnection);
    }

    /// <summary>
    /// Matches through GetOtherNode, so an edge counts whichever end this node is; a null or
    /// destroyed node returns false with a null out value.
    /// </summary>
    public bool HasConnectionToNode(Node _otherNode, out ConnectionData _outConnection) {
        _outConnection = null;
        if (!_otherNode)
            return false;

        for (int i = 0; i < this.Connections.Count; ++i) {
            if (this.Connections[i].GetOtherNode(this) == _otherNode) {
                _outConnection = this.Connections[i];
                return true;
            }
        }

        return false;
    }
}
