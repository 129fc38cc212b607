// What an animation tells code through an AnimEventRelay.
public enum AnimationRelayEvents
{
	IntroFinished,
	OutroFinished,
	FasterFinished,
	GameFailed,
	GameSucceeded,
	ShowOutro,
}
