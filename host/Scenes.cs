// The scene builders: each scene's objects created in code and wired as the inspector would.
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public static class Scenes
{
	public const string Boot = "Boot";

	public static void Register()
	{
		StandIn.RegisterScene(Boot, BuildBoot);
		MapPanels.Register();
		GameScenes.Register();
		Minigames.Register();
		ExtremeMedievalTrainMinigames.Register();
		OutdoorsRioSpaceMinigames.Register();
		TrackWaterWinterMinigames.Register();
		StandIn.RegisterScene("Overworld", Overworld.Build);
		StandIn.RegisterScene("Shop", () => { });
	}

	static void BuildBoot()
	{
		GameObject loc = new GameObject("LocManager");
		loc.AddComponent<LocManager>();
		loc.AddComponent<LocNotifier>();
		GameObject canvas = UI(null, "Canvas", typeof(Canvas));
		var startup = new GameObject("GameStartup").AddComponent<GameStartup>();
		startup.popupUI = Popups(canvas.transform);
		startup.loadingUIContainer = UI(canvas.transform, "LoadingUI");
		startup.loadingUIContainer.SetActive(false);
	}

	// The popup window UI: one window a popup kind (Default, YesNo), hidden until a popup shows.
	public static PopupWindowUI Popups(Transform parent)
	{
		GameObject root = UI(parent, "Popups");
		var ui = root.AddComponent<PopupWindowUI>();
		ui.popups = new[]
		{
			PopupWindow(root.transform, PopupWindowContainer.PopupIDs.Default, false),
			PopupWindow(root.transform, PopupWindowContainer.PopupIDs.YesNo, true),
			PopupWindow(root.transform, PopupWindowContainer.PopupIDs.ExtraLife, true),
		};
		return ui;
	}

	static PopupWindowContainer PopupWindow(Transform parent, PopupWindowContainer.PopupIDs id, bool withCancel)
	{
		GameObject go = UI(parent, "Popup_" + id);
		var window = go.AddComponent<PopupWindowContainer>();
		window.popupID = id;
		window.titleText = Label(go.transform, "Txt_Title", "");
		window.messageText = Label(go.transform, "Txt_Message", "");
		window.imageParent = UI(go.transform, "Image").transform;
		window.buttonText = Button(go.transform, "Btn_Confirm", "OK", window.ConfirmPressed).GetComponentInChildren<Text>();
		if (withCancel)
			window.cancelButton = Button(go.transform, "Btn_Cancel", "Cancel", window.CancelPressed).gameObject;
		go.SetActive(false);
		return window;
	}

	public static GameObject UI(Transform parent, string name, params Type[] components)
	{
		var go = new GameObject(name, typeof(RectTransform));
		foreach (Type t in components) go.AddComponent(t);
		if (parent != null) go.transform.SetParent(parent, false);
		return go;
	}

	public static Text Label(Transform parent, string name, string text)
	{
		Text label = UI(parent, name).AddComponent<Text>();
		label.text = text;
		return label;
	}

	public static Button Button(Transform parent, string name, string label, UnityAction onClick)
	{
		GameObject go = UI(parent, name);
		go.AddComponent<Image>();
		var button = go.AddComponent<Button>();
		Label(go.transform, "Txt_Label", label);
		button.onClick.AddListener(onClick);
		return button;
	}

	// A child of parent (none: a prefab root of its own) at local (x, y), shown or hidden.
	public static GameObject Child(Transform parent, string name, float x = 0f, float y = 0f, bool active = true)
	{
		GameObject go = GameScenes.Go(parent, name);
		go.transform.localPosition = new Vector3(x, y, 0f);
		go.SetActive(active);
		return go;
	}

	// A box collider of that size on the object, a trigger unless told otherwise.
	public static BoxCollider2D Box(GameObject go, float width, float height, bool isTrigger = true)
	{
		var box = go.AddComponent<BoxCollider2D>();
		box.size = new Vector2(width, height);
		box.isTrigger = isTrigger;
		return box;
	}

	// A minigame's own orthographic camera (size 5), 10 in front of its parent's origin and y above it: it shows local
	// (x, y) at screen (540 + 192 x, 960 + 192 (y - its y)).
	public static GameObject MinigameCamera(Transform parent, string name, float y = 0f)
	{
		GameObject go = Child(parent, name, 0f, y);
		go.transform.localPosition += Vector3.back * 10f;
		go.AddComponent<Camera>().orthographic = true;
		return go;
	}

	// An AnimEventRelay whose CustomTrigger(0) (an animation event) calls custom0.
	public static void Relay(GameObject go, UnityAction custom0)
	{
		var callback = new UnityEvent();
		callback.AddListener(custom0);
		GameScenes.SetField(go.AddComponent<AnimEventRelay>(), "CustomCallback", new[] { callback });
	}
}
