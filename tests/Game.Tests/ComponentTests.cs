using System;
using System.IO;
using System.Linq;
using System.Reflection;
using BELMEZA.Minigame;
using SVGImporter;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Xunit;

// Each small component placed as a scene or prefab would place it (fields set, then the object
// activated), frames run, the effect checked.
public class ComponentTests : IDisposable
{
	/// <summary>
	/// StandIn.Reset clears objects, scenes, prefabs, log, log handlers and the quit flag and
	/// reloads PlayerPrefs; AudioController.StopAll is called as well before each test.
	/// </summary>
	public ComponentTests() { StandIn.Reset(); AudioController.StopAll(); }
	public void Dispose() => StandIn.Reset();

	// An inactive object gets its components first and wakes when activated, as in a loading scene.
	static GameObject Go(string name, params Type[] types)
	{
		var go = new GameObject(name);
		go.SetActive(false);
		foreach (Type t in types) go.AddComponent(t);
		return go;
	}

	// Orthographic, size 5 at the origin: the view is x within 2.81, y within 5.
	static Camera MainCamera()
	{
		var cam = new GameObject("Main Camera", typeof(Camera)) { tag = "MainCamera" }.GetComponent<Camera>();
		cam.orthographic = true;
		return cam;
	}

	/// <summary>
	/// StandIn.Run runs round(seconds times 60) frames and at least one: 0.4 s gives 24 frames, 0.3
	/// s gives 18, and it stops early if the game asked to quit.
	/// </summary>
	static void Frames(float seconds) => StandIn.Run(seconds);

	/// <summary>
	/// Passes when the vectors differ by less than 0.001 in length; the message shows both.
	/// </summary>
	static void AssertNear(Vector3 expected, Vector3 actual) => Assert.True((expected - actual).magnitude < 1e-3f, expected + " != " + actual);

	[Fact]
	public void AnimationEventRunsTheListenerOfItsName()
	{
		GameObject screen = Go("GameOver", typeof(Animator), typeof(AnimEventListener));
		screen.GetComponent<Animator>().AddState("FadeIn", 0.5f).AddEvent("FadeIn", 0.5f, "Dispatch", "completeFadeIn").DefaultState("FadeIn");
		int done = 0;
		screen.GetComponent<AnimEventListener>().Listen("completeFadeIn", () => done++);
		screen.SetActive(true);
		// The event sits at 0.5 s of a 0.5 s state: not fired after 0.4 s, fired exactly once by
		// 0.7 s.
		Frames(0.4f);
		Assert.Equal(0, done);
		Frames(0.3f);
		Assert.Equal(1, done);
	}

	[Fact]
	public void RelayPassesAnimationEventsToRegisteredCallbacksAndCustomEvents()
	{
		GameObject intro = Go("Intro", typeof(Animator), typeof(AnimEventRelay));
		int custom = 0, finished = 0;
		var ev = new UnityEvent();
		ev.AddListener(() => custom++);
		intro.GetComponent<AnimEventRelay>().Set("CustomCallback", new[] { ev });
		intro.GetComponent<Animator>().AddState("Intro", 1f).AddEvent("Intro", 0.5f, "CustomTrigger", 0).AddEvent("Intro", 1f, "OnIntroFinished").DefaultState("Intro");
		intro.SetActive(true);
		AnimRelayDelegate onFinished = () => finished++;
		// Registered twice, yet the test expects the callback to run once when IntroFinished
		// arrives.
		intro.GetComponent<AnimEventRelay>().RegisterCallback(onFinished, AnimationRelayEvents.IntroFinished);
		intro.GetComponent<AnimEventRelay>().RegisterCallback(onFinished, AnimationRelayEvents.IntroFinished);
		Frames(0.7f);
		// After 0.7 s only the custom trigger at 0.5 s has fired (index 0 picks the first event in
		// CustomCallback); the finish event at 1 s fires before 1.2 s.
		Assert.Equal((1, 0), (custom, finished));
		Frames(0.5f);
		Assert.Equal((1, 1), (custom, finished));
	}

	[Fact]
	public void AlienPopsOutAfterItsWaitAndItsAnimationHidesItAgain()
	{
		GameObject alien = Go("Alien", typeof(Animator), typeof(AnimGameObjectNotifier));
		alien.GetComponent<Animator>().AddState("PopOut", 1f).AddEvent("PopOut", 1f, "DisableGameObject").DefaultState("PopOut");
		GameObject aliens = Go("Aliens", typeof(OverworldAliens));
		aliens.GetComponent<OverworldAliens>().Set("aliens", new[] { alien });
		aliens.SetActive(true);
		Frames(9.9f); // popOutTimeMax (10 s) before the first
		Assert.False(alien.activeSelf);
		// 9.9 s is 594 frames, just short of the 10 s wait; 0.2 s more crosses it and the alien
		// shows, then the 1 s PopOut state's DisableGameObject event hides it.
		Frames(0.2f);
		Assert.True(alien.activeSelf);
		Frames(1f);
		Assert.False(alien.activeSelf);
	}

	[Fact]
	public void CollisionRelayReportsEnterStayAndExitOfATrigger()
	{
		GameObject player = Go("Player", typeof(BoxCollider2D), typeof(CollisionEventRelay));
		var ev = new CollisionEventRelay.TriggerEvent2D();
		var seen = new System.Collections.Generic.List<string>();
		ev.AddListener((c, phase) => seen.Add(c.name + " " + phase));
		player.GetComponent<CollisionEventRelay>().Set("trigger2DEventRelay", ev);
		GameObject gate = Go("Gate", typeof(BoxCollider2D));
		gate.GetComponent<BoxCollider2D>().isTrigger = true;
		gate.transform.position = new Vector3(5f, 0f, 0f);
		player.SetActive(true);
		gate.SetActive(true);
		StandIn.Frame();
		// Moved from 5 units away to 0.5 so the two boxes overlap: the first frame reports Enter,
		// the second Stay, and the frame after moving back reports Exit.
		gate.transform.position = new Vector3(0.5f, 0f, 0f);
		StandIn.Frame();
		StandIn.Frame();
		gate.transform.position = new Vector3(5f, 0f, 0f);
		StandIn.Frame();
		Assert.Equal(new[] { "Gate Enter", "Gate Stay", "Gate Exit" }, seen);
	}

	[Fact]
	public void CameraShakesInTheGivenDirectionAndComesBack()
	{
		GameObject cam = Go("Camera", typeof(DirectionalCameraShake));
		cam.transform.localPosition = new Vector3(1f, 2f, -10f);
		cam.SetActive(true);
		// Shakes toward the left: x should dip below 0.95 while y stays at 2, and after 0.1 s more
		// (6 frames) the camera is back at its start.
		cam.GetComponent<DirectionalCameraShake>().Init(Vector3.left);
		StandIn.Frame();
		cam.GetComponent<DirectionalCameraShake>().Init(Vector3.up); // ignored while shaking
		float minX = 1f;
		// The frame runs after each check, so the first check follows the frame run after Init.
		for (int i = 0; i < 4; i++, StandIn.Frame())
		{
			minX = Mathf.Min(minX, cam.transform.localPosition.x);
			Assert.Equal(2f, cam.transform.localPosition.y);
		}
		Assert.True(minX < 0.95f);
		Frames(0.1f);
		Assert.Equal(new Vector3(1f, 2f, -10f), cam.transform.localPosition);
	}

	// A drag moves the camera by its length in pixels times the pan speed, however many frames it takes; a new
	// touch starts from where it lands.
	[Fact]
	public void CameraPansAsFarAsEachDrag()
	{
		var bounds = new GameObject("Bounds", typeof(BoxCollider)).GetComponent<BoxCollider>();
		bounds.size = new Vector3(100f, 1f, 100f);
		GameObject cam = Go("Camera", typeof(CameraPanner));
		cam.GetComponent<CameraPanner>().Set("panSpeed", 0.01f).Set("smoothSpeed", 1f).Set("cameraBounds", bounds);
		cam.SetActive(true);
		StandIn.Frame();
		StandIn.Press(new Vector2(600f, 900f));
		StandIn.Frame();
		StandIn.Move(new Vector2(500f, 900f));
		StandIn.Frame();
		StandIn.Move(new Vector2(400f, 900f));
		StandIn.Frame();
		StandIn.Release();
		StandIn.Frame();
		// Worked: the drag goes 600 to 400 in x, 200 px times 0.01 is 2, and the camera moves +2
		// in x, against the finger; the second drag's 200 px upward moves it 2 toward -z. The 100
		// by 100 bounds are large enough not to clamp either move.
		AssertNear(new Vector3(2f, 0f, 0f), cam.transform.position);
		StandIn.Press(new Vector2(100f, 300f));
		StandIn.Frame();
		StandIn.Move(new Vector2(100f, 500f));
		StandIn.Frame();
		StandIn.Release();
		StandIn.Frame();
		AssertNear(new Vector3(2f, 0f, -2f), cam.transform.position);
	}

	[Fact]
	public void DisableInFinalKeepsItsObjectHidden()
	{
		// Hidden as soon as the object is created active, and activating it again leaves it
		// hidden.
		GameObject debugLabel = new GameObject("DebugLabel", typeof(DisableInFinal));
		Assert.False(debugLabel.activeSelf);
		debugLabel.SetActive(true);
		Assert.False(debugLabel.activeSelf);
	}

	[Fact]
	public void FaceCameraTurnsTheObjectToTheCamera()
	{
		MainCamera();
		GameObject sign = Go("Sign", typeof(FaceCamera));
		sign.transform.position = new Vector3(10f, 10f, 10f);
		sign.SetActive(true);
		StandIn.Frame();
		// The camera sits at the origin, so from (10, 10, 10) the sign's forward points back along
		// (-1, -1, -1).
		AssertNear(new Vector3(-1f, -1f, -1f).normalized, sign.transform.forward);
	}

	[Fact]
	public void FollowerCopiesTheChosenAxesOfTheBakedBoneNamedUnderItsTarget()
	{
		GameObject rig = new GameObject("Character"), hand = new GameObject("Hand"), baked = new GameObject("Baked", typeof(BakedTransforms));
		hand.transform.SetParent(rig.transform);
		baked.transform.SetParent(rig.transform);
		baked.GetComponent<BakedTransforms>().transforms = new[] { hand.transform };
		GameObject prop = Go("Prop", typeof(FollowTransform));
		var follow = prop.GetComponent<FollowTransform>();
		follow.target = rig.transform;
		// The follower finds Hand under the target through the BakedTransforms list; includeY
		// false keeps the prop at its own y of 7 while x and z follow the bone each frame.
		follow.targetChildName = "Hand";
		follow.includeY = false;
		prop.transform.position = new Vector3(0f, 7f, 0f);
		prop.SetActive(true);
		hand.transform.position = new Vector3(3f, 1f, 2f);
		StandIn.Frame();
		Assert.Equal(new Vector3(3f, 7f, 2f), prop.transform.position);
		hand.transform.position = new Vector3(4f, 1f, 5f);
		StandIn.Frame();
		Assert.Equal(new Vector3(4f, 7f, 5f), prop.transform.position);
	}

	[Fact]
	public void ParticlesPauseAfterTheirTimeAndResumeAfterTheDuration()
	{
		GameObject smoke = Go("Smoke", typeof(ParticleSystem), typeof(PFXPauseResume));
		var pfx = smoke.GetComponent<ParticleSystem>();
		smoke.GetComponent<PFXPauseResume>().Set("pfxToPause", pfx); // pause after 1 s, for 3 s
		smoke.SetActive(true);
		Frames(0.9f);
		Assert.True(pfx.isPlaying);
		Frames(0.2f);
		// The pause starts between 0.9 s and 1.1 s; with a 3 s pause the particles are still
		// paused at 3.9 s and playing again by 4.1 s.
		Assert.True(pfx.isPaused);
		Frames(2.8f);
		Assert.True(pfx.isPaused);
		Frames(0.2f);
		Assert.True(pfx.isPlaying);
	}

	[Fact]
	public void AnimationSoundPlaysOnlyInViewAndStopsWithItsObject()
	{
		MainCamera();
		new GameObject("AudioController", typeof(AudioController));
		GameObject cow = Go("Cow", typeof(PlaySoundNotify));
		cow.transform.position = new Vector3(10f, 0f, 0f);
		cow.SetActive(true);
		var notify = cow.GetComponent<PlaySoundNotify>();
		notify.TriggerSound("Moo_Loop");
		// At x 10 the cow is outside the camera's 2.81 half-width, so no sound; at the origin it
		// is in view.
		Assert.False(AudioController.IsPlaying("Moo_Loop"));
		cow.transform.position = Vector3.zero;
		notify.TriggerSound("Moo_Loop");
		Assert.True(AudioController.IsPlaying("Moo_Loop"));
		notify.TriggerSoundStop("Moo_Loop");
		Assert.False(AudioController.IsPlaying("Moo_Loop"));
		notify.TriggerSound("Moo_Loop");
		UnityEngine.Object.Destroy(cow);
		// Destroying the object stops its loop once a frame has run.
		StandIn.Frame();
		Assert.False(AudioController.IsPlaying("Moo_Loop"));
	}

	[Fact]
	public void SoundStartsWhenItsObjectComesIntoViewAndStopsWhenItLeaves()
	{
		MainCamera();
		new GameObject("AudioController", typeof(AudioController));
		GameObject plane = Go("Plane", typeof(PlaySoundOnAppear));
		plane.GetComponent<PlaySoundOnAppear>().Set("sound", "Plane_Loop").Set("stopWhenOffScreen", true);
		plane.transform.position = new Vector3(-10f, 0f, 0f);
		plane.SetActive(true);
		StandIn.Frame();
		Assert.False(AudioController.IsPlaying("Plane_Loop"));
		plane.transform.position = Vector3.zero;
		StandIn.Frame();
		Assert.True(AudioController.IsPlaying("Plane_Loop"));
		// y 6 is beyond the half-height of 5, so the plane leaves the view and its sound stops.
		plane.transform.position = new Vector3(0f, 6f, 0f);
		StandIn.Frame();
		Assert.False(AudioController.IsPlaying("Plane_Loop"));
	}

	[Fact]
	public void TextureScrollsAlongItsCurveAndSpeedWhileVisible()
	{
		GameObject water = Go("Water", typeof(MeshRenderer));
		// Looked up by name in the Game assembly; x follows the linear curve with slope 1, y moves
		// 0.5 a second.
		water.AddComponent(Type.GetType("ScrollingUVsAnimCurve, Game"))
			.Set("xAxis", true).Set("animCurveX", AnimationCurve.Linear(0f, 0f, 2f, 2f)).Set("yOffsetSpeed", 0.5f);
		water.SetActive(true);
		var renderer = water.GetComponent<Renderer>();
		Frames(0.5f);
		// Worked: after 0.5 s x is 0.5 and y 0.25; after 1.25 s y is 0.625 and x is 0.25, which is
		// 1.25 without its whole part. While the renderer is not visible the offset stays put.
		// Reading material returns the same per-renderer copy each time, so the test sees the
		// component's writes.
		AssertNear(new Vector2(0.5f, 0.25f), renderer.material.mainTextureOffset);
		Frames(0.75f);
		AssertNear(new Vector2(0.25f, 0.625f), renderer.material.mainTextureOffset);
		renderer.isVisible = false;
		Frames(1f);
		AssertNear(new Vector2(0.25f, 0.625f), renderer.material.mainTextureOffset);
	}

	[Fact]
	public void BakedBoneHeightPicksTheFaceTexture()
	{
		GameObject bone = new GameObject("BakedBone"), face = Go("Face", typeof(SkinnedMeshRenderer), typeof(TextureSwapOnBlendShape));
		var textures = new[] { "Neutral", "Happy", "Sad" }.Select(n => new Texture2D { name = n }).ToArray();
		var swap = face.GetComponent<TextureSwapOnBlendShape>();
		swap.bakedBone = bone.transform;
		swap.renderers = new[] { face.GetComponent<SkinnedMeshRenderer>() };
		swap.shapes = textures.Select(t => new TextureSwapOnBlendShape.ShapeInfo { texture = t }).ToArray();
		swap.swapCooldown = 0.1f;
		bone.transform.localPosition = new Vector3(0f, 0.02f, 0f);
		face.SetActive(true);
		StandIn.Frame();
		Texture Shown() => face.GetComponent<SkinnedMeshRenderer>().material.mainTexture;
		// The bone at y 0.02 picks the third texture; at 0.015 the last texture is kept, and 0.01
		// picks the second once the 0.1 s cooldown has passed.
		Assert.Same(textures[2], Shown());
		bone.transform.localPosition = new Vector3(0f, 0.015f, 0f); // between shapes: kept
		Frames(0.2f);
		Assert.Same(textures[2], Shown());
		bone.transform.localPosition = new Vector3(0f, 0.01f, 0f);
		StandIn.Frame();
		Assert.Same(textures[1], Shown());
	}

	[Fact]
	public void SceneAudioObjectRestoresTheSavedMute()
	{
		using (var play = new Play())
		{
			play.Start();
			play.Type("wait 1");
			// The saved mute is 1 while live audio is unmuted; creating the object active runs its
			// wake-up at once, which applies the saved mute and zeroes the volume.
			SaveState.Save("AudioMuted", 1);
			GameStateManager.ToggleAudioMuted(false);
			Assert.Equal(1f, AudioController.GlobalVolume);
			new GameObject("Audio", typeof(ToggleAudioOnAwake));
			Assert.Equal(0f, AudioController.GlobalVolume);
			Assert.True(GameStateManager.GetAudioMuted());
		}
	}

	[Fact]
	public void ButtonPlaysItsUISound()
	{
		new GameObject("AudioController", typeof(AudioController));
		GameObject back = new GameObject("Btn_Back", typeof(Button), typeof(UIAudioTrigger));
		// The listener is wired by hand here; invoking onClick plays the back sound.
		back.GetComponent<Button>().onClick.AddListener(back.GetComponent<UIAudioTrigger>().PlayBack);
		back.GetComponent<Button>().onClick.Invoke();
		Assert.True(AudioController.IsPlaying("UI_Back"));
	}

	[Fact]
	public void EnabledAnimatorShowsItsFirstPoseAtOnce()
	{
		GameObject character = Go("Character", typeof(Animator), typeof(AnimEventListener), typeof(UpdateAnimatorOnEnable));
		character.GetComponent<Animator>().AddState("Idle", 1f, true).AddEvent("Idle", 0f, "Dispatch", "pose").DefaultState("Idle");
		int posed = 0;
		character.GetComponent<AnimEventListener>().Listen("pose", () => posed++);
		character.SetActive(true);
		// The pose event at time 0 fires during SetActive without a frame, and the next frame does
		// not fire it again.
		Assert.Equal(1, posed);
		StandIn.Frame();
		Assert.Equal(1, posed);
	}

	[Fact]
	public void CameraTakesTheSizeGivenForA43Screen()
	{
		// 1536 by 2048 is a 3:4 portrait screen, so the rig gives its child camera orthoSize43;
		// finally restores the default size other tests rely on.
		Screen.width = 1536; Screen.height = 2048;
		try
		{
			GameObject rig = Go("CameraRig", typeof(CameraAspectAdjustments)), cam = Go("Camera", typeof(Camera));
			cam.transform.SetParent(rig.transform);
			rig.GetComponent<CameraAspectAdjustments>().Set("childCamera", cam.GetComponent<Camera>()).Set("orthoSize43", 6f).Set("orthoSize189", 4f);
			cam.SetActive(true);
			rig.SetActive(true);
			Assert.Equal(6f, cam.GetComponent<Camera>().orthographicSize);
		}
		finally { Screen.width = 1080; Screen.height = 1920; }
	}

	[Fact]
	public void UICameraIsTheOneTaggedUICameraElseTheMainCamera()
	{
		Camera main = MainCamera();
		// With no camera tagged UICamera the main camera is returned; once one exists, that one is
		// returned.
		Assert.Same(main, main.GetUICamera());
		var ui = new GameObject("UICamera", typeof(Camera)) { tag = "UICamera" };
		Assert.Same(ui.GetComponent<Camera>(), main.GetUICamera());
	}

	[Fact]
	public void LineRunsThroughThePointsOfItsContainer()
	{
		GameObject rail = Go("Rail", typeof(LineRenderer), typeof(StraightLine));
		for (int i = 0; i < 3; i++)
		{
			var point = new GameObject("Point" + i);
			point.transform.SetParent(rail.transform);
			point.transform.position = new Vector3(i, 2f * i, 0f);
		}
		var line = rail.GetComponent<StraightLine>();
		line.loop = true;
		line.offset = new Vector3(0f, 0f, 1f);
		rail.SetActive(true);
		// Read by reflection because the stub LineRenderer exposes no way to get its positions
		// back.
		var positions = (Vector3[])typeof(LineRenderer).GetField("positions", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(rail.GetComponent<LineRenderer>());
		// Three child points at (i, 2i, 0) with the z offset of 1 added; loop repeats the first
		// point, giving four positions.
		Assert.Equal(new[] { new Vector3(0, 0, 1), new Vector3(1, 2, 1), new Vector3(2, 4, 1), new Vector3(0, 0, 1) }, positions);
	}

	[Fact]
	public void BannerAndRendererTakeTheTintOfTheCurrentWorld()
	{
		using (var play = new Play())
		{
			play.Start();
			play.ToMap();
			play.Type("tap 873 1708"); // the Medieval station's popup
			play.Type("wait 4");
			// With the Medieval station's popup open, the banner takes the Medieval entry's blue;
			// during the Medieval round the flag's material takes green.
			GameObject banner = Go("Banner", typeof(SVGRenderer), typeof(BannerTint));
			banner.GetComponent<BannerTint>().Set("tintColors", new[] {
				new BannerTint.TintInfo { minigame = MinigameType.Extreme, color = Color.red },
				new BannerTint.TintInfo { minigame = MinigameType.Medieval, color = Color.blue } });
			banner.SetActive(true);
			Assert.Equal(Color.blue, banner.GetComponent<SVGRenderer>().color);
			play.Type("click Btn_Play");
			play.Type("wait 2"); // a Medieval round: no map
			GameObject flag = Go("Flag", typeof(MeshRenderer), typeof(RendererTintPerMinigame));
			flag.GetComponent<RendererTintPerMinigame>().Set("tintColors", new[] {
				new RendererTintPerMinigame.TintInfo { minigame = MinigameType.Medieval, color = Color.green } });
			flag.SetActive(true);
			Assert.Equal(Color.green, flag.GetComponent<MeshRenderer>().material.color);
		}
	}

	/// <summary>
	/// Test double that records the last drag position it was given.
	/// </summary>
	class Crate : MonoBehaviour, IDWDraggable, IDWDragConditionCanDrag
	{
		public Vector3 at;
		public void OnDragBegin(Vector3 pos, TouchCamera cam) => at = pos;
		public void OnDragUpdate(Vector3 pos) => at = pos;
		public void OnDragEnd(Vector3 pos) => at = pos;
		public bool AutoMove() => true;
		public bool IsSlippy() => false;
		public bool CanDrag() => true;
	}

	[Fact]
	public void DragsOnAHandleGoToTheObjectItRedirectsTo()
	{
		GameObject crate = new GameObject("Crate", typeof(Crate));
		var drag = new GameObject("Handle", typeof(DragEventListener)).GetComponent<DragEventListener>();
		drag.RegisterDragEventRedirect(crate);
		drag.OnDragUpdate(new Vector3(1f, 2f, 0f));
		Assert.Equal(new Vector3(1f, 2f, 0f), crate.GetComponent<Crate>().at);
		Assert.True(drag.CanDrag() && drag.AutoMove() && drag.IsValidDrag(Vector3.zero));
		drag.UnregisterDragEventRedirect();
		drag.OnDragUpdate(Vector3.zero);
		// After the redirect is removed, updates no longer reach the crate and CanDrag turns
		// false.
		Assert.Equal(new Vector3(1f, 2f, 0f), crate.GetComponent<Crate>().at);
		Assert.False(drag.CanDrag());
	}

	[Fact]
	public void ReleaseDebugConsoleRemovesItselfAndOnScreenLogsGoNowhere()
	{
		GameObject console = new GameObject("DebugConsole", typeof(DebugConsole));
		StandIn.Frame();
		// The component has removed itself after one frame; a destroyed component converts to
		// false.
		Assert.False(console.GetComponent<DebugConsole>());
		new DebugLogging(DebugLogging.DebugTypes.OnScreen).Log("on screen");
		Assert.DoesNotContain("on screen", StandIn.Log);
	}

	[Fact]
	public void SuperLoggerWritesToItsFileAndTheConsole()
	{
		// A unique temp folder per run, deleted with its contents at the end.
		string path = Path.Combine(Path.GetTempPath(), "superlogger-" + Guid.NewGuid().ToString("N"), "log.txt");
		var log = new SuperLogger(SuperLogger.LogType.File | SuperLogger.LogType.Console, path);
		log.Debug("a");
		log.Warn("b");
		log.Error("c");
		Assert.Equal(new[] { "[DEBUG]: a", "[WARN]: b", "[ERROR]: c" }, File.ReadAllLines(path));
		// Console lines go through the log writer, which prefixes warnings and errors with their
		// type and plain logs with nothing.
		Assert.Equal(new[] { "a", "Warning: b", "Error: c" }, StandIn.Log);
		Directory.Delete(Path.GetDirectoryName(path), true);
	}
}
