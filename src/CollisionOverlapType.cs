// The phase of a physics overlap that a CollisionEventRelay passes on.
public enum CollisionOverlapType
{
	Enter,
	Stay,
	Exit,
}
