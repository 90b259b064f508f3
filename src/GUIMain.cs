/*
 * Every text layout under Resources/GUI is parsed once at Awake into a table keyed by layout name,
 * and OnGUI draws layouts in a fixed order so that later ones lie over earlier ones and a popup is
 * always on top. Whether a layout takes input is set through GUI.enabled: an open popup or a
 * freeze disables all but the popup, the non-freezable layout and, when named, the tutor. While a
 * layout is drawn, _drawingHandler names the handler that receives presses, so drawComponent and
 * the radio, check and button code can route presses without knowing the handler. Scroll offsets
 * and list counts live in each group's ListItemDetail, read by drawing and changed by drags.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

/// <summary>
/// Holds the GUI layouts (Resources/GUI) and draws, each frame, the current state of the scene's
/// event handler, the scene's panels, the tutor, a non-freezable overlay and the popups. A handler is
/// asked to draw each component first; what it leaves is drawn here, and a pressed button goes to
/// the handler's onButtonPressed.
/// </summary>
public class GUIMain : MonoBehaviour
{
	/// <summary>
	/// Per group list state: the step between copies of the group's components, how many copies are
	/// drawn, the scroll offset, and whether drags may scroll.
	/// </summary>
	public class ListItemDetail
	{
		public float _nextItemDeltaX;
		public float _nextItemDeltaY;
		public int _curItemCount;
		public float _scrolledX;
		public float _scrolledY;
		public bool _disableScroll;
	}

	/// <summary>
	/// In _texture2DList the first texture is the normal look and the last is the pressed, disabled
	/// or selected look.
	/// </summary>
	public class GUIComponent
	{
		public string _name;
		public string _type;
		public Rect _rect;
		public Texture2D[] _texture2DList;
		public string _text;
		public bool _visible = true;
		public bool _disabled;
		public bool _selected;
	}

	public class GUIComponentGroup
	{
		public string _groupName;
		public Rect _groupRect;
		public bool _visible = true;
		public bool _isList;
		public ListItemDetail _listItemDetail = new ListItemDetail();
		public GUIComponent[] _componentList;
	}

	public class NonFreezableGUIComponentGroup
	{
		public GUIComponentGroupData _guiComponentGroupData;
	}

	public static GUIStyle _middleCenterLabel = new GUIStyle { alignment = TextAnchor.MiddleCenter };
	public static GUIStyle _middleLeftLabel = new GUIStyle { alignment = TextAnchor.MiddleLeft };
	public static GUIStyle _middleRightLabel = new GUIStyle { alignment = TextAnchor.MiddleRight };
	public static GUIStyle _middleRightNumLabel = new GUIStyle { alignment = TextAnchor.MiddleRight };
	public static GUIStyle _upperLeftLabel = new GUIStyle { alignment = TextAnchor.UpperLeft };

	/// <summary>
	/// Keyed by the name on a file's "layout" line; a later file with the same name replaces the
	/// earlier one.
	/// </summary>
	Dictionary<string, GUIComponentGroupData> _layouts = new Dictionary<string, GUIComponentGroupData>();

	public static GUIMain Instance { get; private set; }

	public bool _freezeGUI;
	public Texture2D _dummyTexture;
	public bool EnableGUILayout { get { return useGUILayout; } set { useGUILayout = value; } }
	public bool useGUILayout = true;

	/// <summary>The scene's event handler, whose current state is the screen.</summary>
	public GUIStateHandler _sceneHandler;
	/// <summary>Handlers whose layouts are drawn under every screen of the scene.</summary>
	public List<GUIStateHandler> _panels = new List<GUIStateHandler>();

	/// <summary>
	/// The one layout still given input while the GUI is frozen.
	/// </summary>
	string _nonFreezableName;
	/// <summary>
	/// Set only while drawLayout draws a component and null otherwise, so a press reported outside
	/// drawing reaches no handler.
	/// </summary>
	GUIStateHandler _drawingHandler;

	void Awake()
	{
		Instance = this;
		foreach (TextAsset asset in Resources.LoadAll<TextAsset>("GUI"))
		{
			GUIComponentGroupData data = GUIComponentGroupData.parse(asset.text);
			_layouts[data._name] = data;
		}
	}

	void OnDestroy()
	{
		if (Instance == this)
		{
			Instance = null;
		}
	}

	public GUIComponentGroupData getLayout(string name)
	{
		GUIComponentGroupData data;
		return _layouts.TryGetValue(name, out data) ? data : null;
	}

	/// <summary>
	/// Searches every layout and returns the shared group itself, so changes a caller makes show on
	/// the next draw; with repeated group names the first one found wins.
	/// </summary>
	public GUIComponentGroup getGUIComponentGroup(string groupName)
	{
		foreach (GUIComponentGroupData data in _layouts.Values)
		{
			foreach (GUIComponentGroup group in data._componentGroupdList)
			{
				if (group._groupName == groupName)
				{
					return group;
				}
			}
		}
		return null;
	}

	public GUIComponent getGUIComponent(GUIComponentGroup group, string name)
	{
		if (group == null)
		{
			return null;
		}
		return Array.Find(group._componentList, c => c._name == name);
	}

	public void setGUIComponentSelectState(GUIComponentGroup group, string name, bool selected)
	{
		GUIComponent component = getGUIComponent(group, name);
		if (component != null)
		{
			component._selected = selected;
		}
	}

	/// <summary>Selects one radio button of a group and clears the group's others.</summary>
	public void selectGUIComponent(GUIComponentGroup group, string name)
	{
		GUIComponent component = getGUIComponent(group, name);
		if (component == null)
		{
			return;
		}
		// A radio group is every component of the same type in the group: the pressed one becomes
		// selected and all others are cleared.
		foreach (GUIComponent other in group._componentList)
		{
			if (other._type == component._type)
			{
				other._selected = other == component;
			}
		}
	}

	public void setFreezeGUI(bool freeze)
	{
		_freezeGUI = freeze;
	}

	public void setNonFreezableComponentGroup(string name)
	{
		_nonFreezableName = name;
	}

	public NonFreezableGUIComponentGroup getNonFreezableGUIComponentGroup(string name)
	{
		// A new wrapper is built on each call; its data is null for an unknown layout name.
		return new NonFreezableGUIComponentGroup { _guiComponentGroupData = getLayout(name) };
	}

	public GUIStyle getGUIStyle()
	{
		// Each call returns a fresh style, so the backgrounds drawNormalButton sets never leak
		// into other buttons.
		return new GUIStyle();
	}

	public void playButtonSound()
	{
		if (GameConfig.EnableSoundEffect)
		{
			Debug.Log("button sound");
		}
	}

	public bool drawDummyButton(Rect rect)
	{
		// An invisible button that reports a tap over the rect without drawing anything.
		return GUI.Button(rect, string.Empty, GUIStyle.none);
	}

	public void drawScaleTexture(Rect rect, Texture2D texture)
	{
		GUI.DrawTexture(rect, texture);
	}

	/// <summary>Draws the texture shaking a little, to draw the eye.</summary>
	public void helpDrawTextureVibrate(Rect rect, Texture2D texture)
	{
		// The sine swings the x position up to 2 pixels either way, quickly, while time runs.
		rect.x += Mathf.Sin(Time.time * 40f) * 2f;
		GUI.DrawTexture(rect, texture);
	}

	public void drawNormalButton(GUIComponentGroup group, int listItemIndex, GUIComponent component)
	{
		// Copy i of a list is shifted by i steps; with a step of 0,60 copy 2 is drawn 120 lower.
		Rect rect = component._rect;
		rect.x += listItemIndex * group._listItemDetail._nextItemDeltaX;
		rect.y += listItemIndex * group._listItemDetail._nextItemDeltaY;
		Texture2D[] textures = component._texture2DList;
		if (component._disabled)
		{
			// A disabled button shows its last texture and is no button at all, so it cannot be
			// pressed.
			GUI.DrawTexture(rect, textures[textures.Length - 1]);
			return;
		}
		GUIStyle style = getGUIStyle();
		style.normal.background = textures[0];
		style.active.background = textures[textures.Length - 1];
		if (GUI.Button(rect, string.Empty, style))
		{
			onButtonPressed(group, listItemIndex, component);
		}
	}

	/// <summary>A press goes to the handler drawing the group now.</summary>
	public void onButtonPressed(GUIComponentGroup group, int listItemIndex, GUIComponent component)
	{
		// The sound plays even when no handler is drawing to receive the press.
		playButtonSound();
		if (_drawingHandler != null)
		{
			_drawingHandler.onButtonPressed(group, listItemIndex, component);
		}
	}

	public void resetScrollPos(GUIComponentGroup group)
	{
		group._listItemDetail._scrolledX = 0;
		group._listItemDetail._scrolledY = 0;
	}

	public void fixScrollPos(GUIComponentGroup group, bool reset)
	{
		if (reset)
		{
			resetScrollPos(group);
		}
		ListItemDetail detail = group._listItemDetail;
		// The largest offset is the content length minus the visible size; 10 items at a step of
		// 60 in a group 300 high allow 0 to 300, and content that fits allows only 0.
		detail._scrolledX = Mathf.Clamp(detail._scrolledX, 0, Mathf.Max(0, detail._curItemCount * detail._nextItemDeltaX - group._groupRect.width));
		detail._scrolledY = Mathf.Clamp(detail._scrolledY, 0, Mathf.Max(0, detail._curItemCount * detail._nextItemDeltaY - group._groupRect.height));
	}

	/// <summary>A drag by dx,dy: the content follows it.</summary>
	public void onScroll(GUIComponentGroup group, float dx, float dy)
	{
		if (group._listItemDetail._disableScroll)
		{
			return;
		}
		// The offset moves against the drag, so dragging upward (negative dy) raises the offset
		// and shows later items.
		group._listItemDetail._scrolledX -= dx;
		group._listItemDetail._scrolledY -= dy;
		// A group that is no list is a handler's scroll view; the handler clamps it.
		if (group._isList)
		{
			fixScrollPos(group, false);
		}
	}

	public void callBuyCashBox()
	{
		// Opens the cash variant of the change box, with no popup place and no button name.
		GUIStateHandler.attachComponentTo<GUICashGoldChangeStateHandler>(gameObject).display(true, string.Empty, string.Empty);
	}

	public void callBuyGoldBox(string popupPlace, string openBtn, string extra)
	{
		GUIStateHandler.attachComponentTo<GUICashGoldChangeStateHandler>(gameObject).display(false, popupPlace, openBtn);
	}

	void OnGUI()
	{
		if (_dummyTexture != null)
		{
			// The dummy texture fills the whole screen behind every layout.
			GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), _dummyTexture);
		}
		bool popupShown = GUIPopupStateHandler.Instance != null && GUIPopupStateHandler.Instance.hasPopup();
		// Under a popup or a freeze the scene state and panels are drawn but take no input.
		bool input = !popupShown && !_freezeGUI;
		if (_sceneHandler != null && _sceneHandler.CurStateHandler != null)
		{
			drawLayout(_sceneHandler.CurStateHandler, null, input);
		}
		foreach (GUIStateHandler panel in _panels)
		{
			drawLayout(panel, null, input);
		}
		GUITutorStateHandler tutor = GUITutorStateHandler.Instance;
		if (tutor != null && tutor.CurStateHandler != null)
		{
			// The tutor's current lesson is asked before the tutor; while frozen, the tutor keeps
			// input only when it is the non-freezable layout.
			drawLayout(tutor, tutor.CurStateHandler, !popupShown && (!_freezeGUI || _nonFreezableName == tutor.getName()));
		}
		// The overlay is skipped when it is the tutor, so the tutor is never drawn twice.
		if (_freezeGUI && _nonFreezableName != null && (tutor == null || _nonFreezableName != tutor.getName()))
		{
			// The overlay is found among all state handlers by its getName, on each frame it is
			// drawn.
			GUIStateHandler overlay = findHandler(_nonFreezableName);
			if (overlay != null)
			{
				drawLayout(overlay, null, !popupShown);
			}
		}
		if (popupShown)
		{
			// The popup is drawn last and always takes input.
			drawLayout(GUIPopupStateHandler.Instance, null, true);
		}
	}

	GUIStateHandler findHandler(string name)
	{
		foreach (GUIStateHandler handler in FindObjectsOfType<GUIStateHandler>())
		{
			if (handler.getName() == name)
			{
				return handler;
			}
		}
		return null;
	}

	/// <summary>Draws a handler's layout; a sub handler (a tutor lesson) is asked before it.</summary>
	void drawLayout(GUIStateHandler handler, GUIStateHandler subHandler, bool input)
	{
		// The layout is chosen by the main handler's name; a sub handler only takes part in
		// drawing and presses.
		GUIComponentGroupData data = getLayout(handler.getName());
		if (data == null)
		{
			return;
		}
		GUIStateHandler inputHandler = subHandler != null ? subHandler : handler;
		GUI.enabled = input;
		foreach (GUIComponentGroup group in data._componentGroupdList)
		{
			if (!group._visible)
			{
				continue;
			}
			GUI.BeginGroup(group._groupRect);
			// A group that is no list is drawn once, as copy 0, so its components keep their
			// rects.
			int count = group._isList ? group._listItemDetail._curItemCount : 1;
			if (group._isList)
			{
				// The inner group moves the content back by the scroll offset and grows by the
				// same amount, so scrolled items keep their positions relative to it while the
				// outer group clips them.
				GUI.BeginGroup(new Rect(-group._listItemDetail._scrolledX, -group._listItemDetail._scrolledY, group._groupRect.width + group._listItemDetail._scrolledX, group._groupRect.height + group._listItemDetail._scrolledY));
			}
			for (int i = 0; i < count; i++)
			{
				foreach (GUIComponent component in group._componentList)
				{
					if (!component._visible)
					{
						continue;
					}
					// The press target is assigned again before each call, so whatever a handler's
					// own drawing did to it, presses always reach inputHandler.
					_drawingHandler = inputHandler;
					// When the sub handler draws the component itself, the main handler is not
					// asked.
					if (subHandler != null && subHandler.onDummyDrawComponent(group, i, component))
					{
						continue;
					}
					_drawingHandler = inputHandler;
					// A component the handler does not draw itself is drawn from the layout.
					if (!handler.onDummyDrawComponent(group, i, component))
					{
						_drawingHandler = inputHandler;
						drawComponent(group, i, component);
					}
				}
			}
			if (group._isList)
			{
				GUI.EndGroup();
			}
			GUI.EndGroup();
			// A drag over a group with a step (a list, or a handler's scroll view) scrolls it.
			Event e = Event.current;
			// Drags are checked after the groups are closed, in layout coordinates; only groups
			// with a step scroll, and never while input is off.
			if (input && e.type == EventType.MouseDrag && (group._listItemDetail._nextItemDeltaX != 0 || group._listItemDetail._nextItemDeltaY != 0) && group._groupRect.Contains(e.mousePosition))
			{
				onScroll(group, e.delta.x, e.delta.y);
			}
		}
		// Restored so the next layout, or any later drawing, starts enabled and routes no presses.
		GUI.enabled = true;
		_drawingHandler = null;
	}

	void drawComponent(GUIComponentGroup group, int listItemIndex, GUIComponent component)
	{
		Rect rect = component._rect;
		rect.x += listItemIndex * group._listItemDetail._nextItemDeltaX;
		rect.y += listItemIndex * group._listItemDetail._nextItemDeltaY;
		Texture2D[] textures = component._texture2DList;
		switch (component._type)
		{
		case "texture":
			GUI.DrawTexture(rect, textures[0]);
			break;
		case "label":
			GUI.Label(rect, component._text, _middleCenterLabel);
			break;
		case "button":
			drawNormalButton(group, listItemIndex, component);
			break;
		case "radio":
		case "check":
			// A selected radio or check shows its last texture.
			GUI.DrawTexture(rect, textures[component._selected ? textures.Length - 1 : 0]);
			if (!component._disabled && GUI.Button(rect, component._name, GUIStyle.none))
			{
				// A radio selects itself and clears the others of its group; a check flips its own
				// state; either way the press is then reported.
				if (component._type == "radio")
				{
					selectGUIComponent(group, component._name);
				}
				else
				{
					component._selected = !component._selected;
				}
				onButtonPressed(group, listItemIndex, component);
			}
			break;
		}
	}
}

/// <summary>
/// The component groups of one layout, read from a text file in Resources/GUI:
/// <c>layout NAME</c>, then <c>group NAME x y w h [hidden] [list] [step=dx,dy]</c>, each followed by its
/// components <c>NAME TYPE x y w h [tex=a,b@WxH] [text=GROUP:ID] [hidden] [disabled] [selected]</c>.
/// Textures are blank placeholders, named as given, of the component's size unless @WxH says otherwise.
/// </summary>
public class GUIComponentGroupData
{
	public string _name;
	public GUIMain.GUIComponentGroup[] _componentGroupdList;

	/// <summary>
	/// Lines are read in order: each component goes to the latest group, so a component line before
	/// any group line fails because there is no list to add it to.
	/// </summary>
	public static GUIComponentGroupData parse(string text)
	{
		GUIComponentGroupData data = new GUIComponentGroupData();
		List<GUIMain.GUIComponentGroup> groups = new List<GUIMain.GUIComponentGroup>();
		List<GUIMain.GUIComponent> components = null;
		foreach (string rawLine in text.Split('\n'))
		{
			string[] words = rawLine.Trim().Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
			if (words.Length == 0 || words[0].StartsWith("#"))
			{
				continue;
			}
			if (words[0] == "layout")
			{
				data._name = words[1];
				continue;
			}
			if (words[0] == "group")
			{
				// The components gathered so far belong to the group before this one and are
				// stored on it first.
				closeGroup(groups, components);
				GUIMain.GUIComponentGroup group = new GUIMain.GUIComponentGroup { _groupName = words[1], _groupRect = readRect(words, 2) };
				foreach (string option in words)
				{
					group._visible &= option != "hidden";
					group._isList |= option == "list";
					if (option.StartsWith("step="))
					{
						// "step=0,60" gives each list copy 0 across and 60 down.
						string[] step = option.Substring(5).Split(',');
						group._listItemDetail._nextItemDeltaX = float.Parse(step[0], CultureInfo.InvariantCulture);
						group._listItemDetail._nextItemDeltaY = float.Parse(step[1], CultureInfo.InvariantCulture);
					}
				}
				groups.Add(group);
				components = new List<GUIMain.GUIComponent>();
				continue;
			}
			GUIMain.GUIComponent component = new GUIMain.GUIComponent { _name = words[0], _type = words[1], _rect = readRect(words, 2) };
			// Without tex= the component has one texture named after the component.
			string textures = words[0];
			foreach (string option in words)
			{
				component._visible &= option != "hidden";
				component._disabled |= option == "disabled";
				component._selected |= option == "selected";
				if (option.StartsWith("tex="))
				{
					textures = option.Substring(4);
				}
				else if (option.StartsWith("text="))
				{
					string[] groupAndId = option.Substring(5).Split(':');
					// "text=Item:12" fetches text 12 of the Item group; the group name must match
					// a TextResGroupEnum member exactly.
					component._text = TextResLang.get((GameConfig.TextResGroupEnum)Enum.Parse(typeof(GameConfig.TextResGroupEnum), groupAndId[0]), int.Parse(groupAndId[1]));
				}
			}
			// "tex=a,b" gives two textures, a as the normal look and b as the last look.
			component._texture2DList = Array.ConvertAll(textures.Split(','), name => makeTexture(name, component._rect));
			components.Add(component);
		}
		// The last group gets its components here, since no later group line closes it.
		closeGroup(groups, components);
		data._componentGroupdList = groups.ToArray();
		return data;
	}

	static void closeGroup(List<GUIMain.GUIComponentGroup> groups, List<GUIMain.GUIComponent> components)
	{
		if (components != null)
		{
			groups[groups.Count - 1]._componentList = components.ToArray();
		}
	}

	static Rect readRect(string[] words, int start)
	{
		float[] values = new float[4];
		for (int i = 0; i < 4; i++)
		{
			values[i] = float.Parse(words[start + i], CultureInfo.InvariantCulture);
		}
		return new Rect(values[0], values[1], values[2], values[3]);
	}

	static Texture2D makeTexture(string spec, Rect rect)
	{
		string[] parts = spec.Split('@');
		// By default the texture takes the rect's size, cut to whole pixels (80.5 gives 80);
		// "name@64x32" makes it 64 by 32.
		int width = (int)rect.width, height = (int)rect.height;
		if (parts.Length > 1)
		{
			string[] size = parts[1].Split('x');
			width = int.Parse(size[0]);
			height = int.Parse(size[1]);
		}
		return new Texture2D(width, height) { name = parts[0] };
	}
}
