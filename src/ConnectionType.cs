// How a ConnectionData joins its two nodes: a one-way connection is travelled only from the node that owns it.
public enum ConnectionType
{
	OneWay,
	TwoWay,
}
