// A callback registered on an AnimEventRelay.
public delegate void AnimRelayDelegate();
