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

	// The popup window UI: one window a popup kind, hidden until a popup shows.
	public static PopupWindowUI Popups(Transform parent)
	{
		GameObject root = UI(parent, "Popups");
		var ui = root.AddComponent<PopupWindowUI>();
		ui.popups = new[]
		{
			PopupWindow(root.transform, PopupWindowContainer.PopupIDs.Default, false),
			PopupWindow(root.transform, PopupWindowContainer.PopupIDs.YesNo, true),
			PopupWindow(root.transform, PopupWindowContainer.PopupIDs.ExtraLife, true),
			PopupWindow(root.transform, PopupWindowContainer.PopupIDs.AllShieldsReward, false, "ALL SHIELDS WON!", "You won 3 tokens!"),
		};
		return ui;
	}

	// A window shows the popup's title and message, or (given here) localised texts of its own.
	static PopupWindowContainer PopupWindow(Transform parent, PopupWindowContainer.PopupIDs id, bool withCancel, string title = null, string message = null)
	{
		GameObject go = UI(parent, "Popup_" + id);
		var window = go.AddComponent<PopupWindowContainer>();
		window.popupID = id;
		Text titleLabel = Label(go.transform, "Txt_Title", title ?? ""), messageLabel = Label(go.transform, "Txt_Message", message ?? "");
		if (title == null)
		{
			window.titleText = titleLabel;
			window.messageText = messageLabel;
		}
		else
		{
			Loc(titleLabel);
			Loc(messageLabel);
		}
		window.imageParent = UI(go.transform, "Image").transform;
		window.buttonText = Button(go.transform, "Btn_Confirm", "OK", window.ConfirmPressed).GetComponentInChildren<Text>();
		if (withCancel)
			window.cancelButton = Button(go.transform, "Btn_Cancel", "Cancel", window.CancelPressed).gameObject;
		go.SetActive(false);
		return window;
	}

	// A screen's UI panel, hidden at first; a blocking one is full-screen (its Image keeps taps off the map while it shows).
	public static GameObject Page(Transform canvas, string name, bool blocking, params Type[] components)
	{
		GameObject go = UI(canvas, name, components);
		if (blocking)
		{
			var rt = (RectTransform)go.transform;
			rt.position = new Vector3(540f, 960f, 0f);
			rt.sizeDelta = new Vector2(1080f, 1920f);
			go.AddComponent<Image>();
		}
		go.SetActive(false);
		return go;
	}

	public static Panel PanelOf(GameObject go, PanelID id)
	{
		Panel panel = go.GetComponent<Panel>() ?? go.AddComponent<Panel>();
		panel.id = id;
		return panel;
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

	// A label that follows the language: its text is its locale id (the tables match UI rows by their English text).
	public static Text Loc(Text label, string id = null)
	{
		(label.GetComponent<LocaleTextUI>() ?? label.gameObject.AddComponent<LocaleTextUI>()).Set("localeId", id ?? label.text);
		return label;
	}

	// Localises every label under root whose text the tables hold (popup windows excepted: their code sets their texts).
	public static void Localise(Transform root)
	{
		if (LocManager.Instance == null) return;
		foreach (Text label in root.GetComponentsInChildren<Text>(true))
		{
			string s;
			if (label.GetComponentInParent<PopupWindowContainer>() == null && label.GetComponent<LocaleTextUI>() == null && LocManager.Instance.Get(label.text, out s))
				Loc(label);
		}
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
		GameObject go = GameScenes.Go(parent, name);
		go.transform.localPosition = new Vector3(0f, y, -10f);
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
