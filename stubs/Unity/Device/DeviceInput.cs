// Stand-in for the device (touch screen, keys and display): runs command lines (tap, drag, type, key, wait, screen, quit), sends the pointer events and prints the visible UI.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using TMPro;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine
{
	public static class DeviceInput
	{
		public const int FramesPerCommand = 10;
		public const float FrameSeconds = 1f / 30f;
		public const int DragSteps = 10;

		private static TextWriter output = Console.Out;

		public static TextWriter Output
		{
			get { return output; }
			set { output = value ?? Console.Out; }
		}

		public static void RunConsole()
		{
			RunConsole(Console.In, Console.Out);
		}

		public static void RunConsole(TextReader input, TextWriter output)
		{
			Output = output;
			string line;
			while (!EngineLoop.QuitRequested && (line = input.ReadLine()) != null)
			{
				try
				{
					Execute(line);
				}
				catch (Exception e)
				{
					Debug.LogException(e);
				}
				Output.Flush();
			}
		}

		public static bool Execute(string line)
		{
			string command = (line ?? string.Empty).Trim();
			if (command.Length == 0 || command.StartsWith("#"))
			{
				return true;
			}
			int space = command.IndexOfAny(new[] { ' ', '\t' });
			string argument = space < 0 ? string.Empty : command.Substring(space + 1).Trim();
			string[] words = argument.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
			string name = space < 0 ? command : command.Substring(0, space);
			switch (name.ToLowerInvariant())
			{
				case "tap":
					return argument.Length > 0 ? Tap(Unquote(argument)) : Usage("tap PATH");
				case "drag":
					return Drag(argument);
				case "type":
					return Type(argument);
				case "key":
					return words.Length == 1 ? Key(words[0]) : Usage("key NAME");
				case "wait":
					return words.Length == 1 ? Wait(words[0]) : Usage("wait SECONDS");
				case "screen":
					PrintScreen();
					return true;
				case "quit":
					EngineLoop.QuitRequested = true;
					return true;
				default:
					return Error("unknown command '" + name + "' (tap PATH, drag PATH PATH, type PATH TEXT, key NAME, wait SECONDS, screen, quit)");
			}
		}

		private static string Unquote(string text)
		{
			return text.Length >= 2 && text[0] == '"' && text[text.Length - 1] == '"' ? text.Substring(1, text.Length - 2) : text;
		}

		private static bool Drag(string argument)
		{
			if (argument.StartsWith("\""))
			{
				int close = argument.IndexOf('"', 1);
				if (close > 0 && close + 1 < argument.Length)
				{
					return Drag(argument.Substring(1, close - 1), Unquote(argument.Substring(close + 1).Trim()));
				}
			}
			string[] words = argument.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
			for (int split = 1; split < words.Length; split++)
			{
				string from = string.Join(" ", words, 0, split);
				string to = string.Join(" ", words, split, words.Length - split);
				if (words.Length == 2 || (Find(from) != null && Find(to) != null))
				{
					return Drag(from, to);
				}
			}
			return Usage("drag PATH PATH (quote a path that holds spaces)");
		}

		private static bool Usage(string usage)
		{
			return Error("usage: " + usage);
		}

		private static bool Error(string message)
		{
			Output.WriteLine("error: " + message);
			return false;
		}

		private static void Frames(int count)
		{
			for (int i = 0; i < count && !EngineLoop.QuitRequested; i++)
			{
				EngineLoop.Tick(FrameSeconds);
			}
		}

		private static bool Key(string name)
		{
			KeyCode key;
			if (!Enum.TryParse(name, true, out key) || int.TryParse(name, out _))
			{
				return Error("no key named '" + name + "'");
			}
			Input.SetKeyPressed(key);
			Frames(FramesPerCommand);
			return true;
		}

		private static bool Wait(string seconds)
		{
			float value;
			if (!float.TryParse(seconds, NumberStyles.Float, CultureInfo.InvariantCulture, out value) || value < 0f)
			{
				return Usage("wait SECONDS");
			}
			EngineLoop.Run(value, FrameSeconds);
			return true;
		}

		#region Pointer

		private static bool Tap(string path)
		{
			GameObject target = FindTarget(path);
			if (target == null)
			{
				return false;
			}
			if (HandlerObject<IPointerDownHandler>(target) == null && HandlerObject<IPointerUpHandler>(target) == null && HandlerObject<IPointerClickHandler>(target) == null)
			{
				return Error(path + " takes no taps");
			}
			PointerEventData data = Press(target);
			Frames(1);
			Release(data, target);
			Settle();
			return true;
		}

		private static bool Drag(string fromPath, string toPath)
		{
			GameObject from = FindTarget(fromPath);
			if (from == null)
			{
				return false;
			}
			// The target may only show once the drag has begun (a drop zone); it is looked up again after the first step.
			GameObject to = Find(toPath);
			PointerEventData data = Press(from);
			data.pointerDrag = HandlerObject<IDragHandler>(from);
			Frames(1);
			if (data.pointerDrag == null)
			{
				Release(data, from);
				Settle();
				return Error(fromPath + " has nothing to drag");
			}
			Vector2 start = data.pressPosition;
			for (int step = 1; step <= DragSteps; step++)
			{
				Vector2 position = to == null ? start : Vector2.Lerp(start, ScreenPosition(to), (float)step / DragSteps);
				data.delta = position - data.position;
				data.position = position;
				SetPointer(TouchPhase.Moved, position, data.delta);
				// The drag begins at the first step, with no initialize-potential-drag event on
				// the press and no drag threshold, unlike Unity's input module, which waits until
				// the pointer has moved pixelDragThreshold pixels.
				if (step == 1)
				{
					data.eligibleForClick = false;
					if (data.pointerPress != data.pointerDrag)
					{
						SendTo<IPointerUpHandler>(data.pointerPress, data, (h, d) => h.OnPointerUp(d));
						data.pointerPress = null;
					}
					data.dragging = true;
					SendTo<IBeginDragHandler>(data.pointerDrag, data, (h, d) => h.OnBeginDrag(d));
				}
				// The pointer enters and leaves the UI under it as it moves; at the end a UI target is under it.
				GameObject hovered = step == DragSteps && to != from && IsUI(to) ? to : PointerTargetAt(position);
				if (hovered != data.pointerEnter)
				{
					if (hovered != null || to != null)
					{
						data.pointerCurrentRaycast = Raycast(hovered ?? to, position);
					}
					MoveHover(data, hovered);
				}
				if (data.pointerDrag != null)
				{
					// OnDrag goes out on each step, even with a zero delta while the target is
					// still missing, where Unity's input module skips frames in which the pointer
					// has not moved.
					SendTo<IDragHandler>(data.pointerDrag, data, (h, d) => h.OnDrag(d));
				}
				Frames(1);
				if (to == null && (to = FindTarget(toPath)) == null)
				{
					Release(data, from);
					Settle();
					return false;
				}
			}
			data.delta = Vector2.zero;
			Release(data, data.pointerEnter != null ? data.pointerEnter : to);
			Settle();
			return true;
		}

		// The topmost UI object under the screen point that takes pointer enter, exit or drop (the engine's UI raycast, kept to those).
		private static GameObject PointerTargetAt(Vector2 position)
		{
			GameObject found = null;
			foreach (KeyValuePair<string, GameObject> entry in ActiveObjects())
			{
				GameObject g = entry.Value;
				if (!IsUI(g) || !BlocksRaycasts(g) || (Handlers<IPointerEnterHandler>(g).Length == 0 && Handlers<IPointerExitHandler>(g).Length == 0 && Handlers<IDropHandler>(g).Length == 0))
				{
					continue;
				}
				// The last match in hierarchy order wins and any RectTransform counts, whereas
				// Unity's GraphicRaycaster hits only Graphics with raycastTarget on and sorts the
				// hits by canvas order and depth.
				if (ScreenRect(g).Contains(position))
				{
					found = g;
				}
			}
			return found;
		}

		private static bool IsUI(GameObject target)
		{
			return target != null && target.transform is RectTransform && RootCanvas(target) != null;
		}

		private static Rect ScreenRect(GameObject target)
		{
			Vector3[] corners = new Vector3[4];
			((RectTransform)target.transform).GetWorldCorners(corners);
			Camera camera = EventCamera(target);
			Vector2 min = RectTransformUtility.WorldToScreenPoint(camera, corners[0]);
			Vector2 max = min;
			for (int i = 1; i < 4; i++)
			{
				Vector2 corner = RectTransformUtility.WorldToScreenPoint(camera, corners[i]);
				min = Vector2.Min(min, corner);
				max = Vector2.Max(max, corner);
			}
			return Rect.MinMaxRect(min.x, min.y, max.x, max.y);
		}

		private static void SetPointer(TouchPhase phase, Vector2 position, Vector2 delta)
		{
			Input.mousePosition = position;
			Touch touch = new Touch();
			touch.fingerId = 0;
			touch.position = position;
			touch.deltaPosition = delta;
			touch.deltaTime = FrameSeconds;
			touch.tapCount = 1;
			touch.phase = phase;
			Input.SetTouches(touch);
		}

		private static void Settle()
		{
			Frames(1);
			Input.SetTouches();
			Frames(FramesPerCommand - 1);
		}

		private static PointerEventData Press(GameObject target)
		{
			Vector2 position = ScreenPosition(target);
			Camera camera = EventCamera(target);
			PointerEventData data = new PointerEventData(EventSystem.current);
			data.pointerId = 0;
			data.button = PointerEventData.InputButton.Left;
			data.position = position;
			data.pressPosition = position;
			data.delta = Vector2.zero;
			data.enterEventCamera = camera;
			data.pressEventCamera = camera;
			data.pointerCurrentRaycast = Raycast(target, position);
			data.eligibleForClick = true;
			SetPointer(TouchPhase.Began, position, Vector2.zero);
			Input.SetMouseButtonDown(0);
			MoveHover(data, target);
			// The current selection is left alone here, while Unity's input module deselects the
			// selected object when a press lands on another one.
			GameObject pressed = SendUp<IPointerDownHandler>(target, data, (h, d) => h.OnPointerDown(d));
			data.pointerPress = pressed ?? HandlerObject<IPointerClickHandler>(target);
			return data;
		}

		private static void Release(PointerEventData data, GameObject target)
		{
			SetPointer(TouchPhase.Ended, data.position, Vector2.zero);
			Input.SetMouseButtonUp(0);
			if (data.pointerPress != null)
			{
				SendTo<IPointerUpHandler>(data.pointerPress, data, (h, d) => h.OnPointerUp(d));
			}
			GameObject clickHandler = HandlerObject<IPointerClickHandler>(target);
			if (data.pointerPress != null && data.pointerPress == clickHandler && data.eligibleForClick)
			{
				// Each click counts as a first one here; Unity raises clickCount for presses that
				// follow within a short time.
				data.clickCount = 1;
				SendTo<IPointerClickHandler>(data.pointerPress, data, (h, d) => h.OnPointerClick(d));
			}
			if (data.dragging)
			{
				SendUp<IDropHandler>(target, data, (h, d) => h.OnDrop(d));
			}
			data.eligibleForClick = false;
			data.pointerPress = null;
			if (data.pointerDrag != null && data.dragging)
			{
				SendTo<IEndDragHandler>(data.pointerDrag, data, (h, d) => h.OnEndDrag(d));
			}
			data.dragging = false;
			data.pointerDrag = null;
			MoveHover(data, null);
		}

		private static void MoveHover(PointerEventData data, GameObject target)
		{
			List<GameObject> left = data.pointerEnter != null ? Ancestors(data.pointerEnter).ToList() : new List<GameObject>();
			List<GameObject> entered = target != null ? Ancestors(target).ToList() : new List<GameObject>();
			foreach (GameObject g in left.Except(entered))
			{
				SendTo<IPointerExitHandler>(g, data, (h, d) => h.OnPointerExit(d));
			}
			data.pointerEnter = target;
			foreach (GameObject g in entered.Except(left))
			{
				SendTo<IPointerEnterHandler>(g, data, (h, d) => h.OnPointerEnter(d));
			}
		}

		private static RaycastResult Raycast(GameObject target, Vector2 position)
		{
			// Only the object and the two positions are filled; Unity's raycasters also set the
			// module, distance, depth and sorting fields.
			RaycastResult result = new RaycastResult();
			result.gameObject = target;
			result.screenPosition = position;
			result.worldPosition = target.transform.position;
			return result;
		}

		private static IEnumerable<GameObject> Ancestors(GameObject target)
		{
			for (Transform t = target.transform; t != null; t = t.parent)
			{
				yield return t.gameObject;
			}
		}

		private static T[] Handlers<T>(GameObject target)
		{
			if (target == null || !target.activeInHierarchy)
			{
				return new T[0];
			}
			return target.GetComponents<Component>()
				.Where(c => c is T && (!(c is Behaviour) || ((Behaviour)c).isActiveAndEnabled))
				.Cast<T>()
				.ToArray();
		}

		private static GameObject HandlerObject<T>(GameObject target)
		{
			return Ancestors(target).FirstOrDefault(g => Handlers<T>(g).Length > 0);
		}

		private static bool SendTo<T>(GameObject target, PointerEventData data, Action<T, PointerEventData> call)
		{
			T[] handlers = Handlers<T>(target);
			foreach (T handler in handlers)
			{
				try
				{
					call(handler, data);
				}
				catch (Exception e)
				{
					Debug.LogException(e);
				}
			}
			return handlers.Length > 0;
		}

		private static GameObject SendUp<T>(GameObject target, PointerEventData data, Action<T, PointerEventData> call)
		{
			GameObject handlerObject = HandlerObject<T>(target);
			if (handlerObject != null)
			{
				SendTo(handlerObject, data, call);
			}
			return handlerObject;
		}

		private static Canvas RootCanvas(GameObject target)
		{
			Canvas canvas = target.GetComponentInParent<Canvas>();
			return canvas != null ? canvas.rootCanvas : null;
		}

		private static Camera EventCamera(GameObject target)
		{
			Canvas canvas = RootCanvas(target);
			if (canvas == null)
			{
				return Camera.main;
			}
			if (canvas.renderMode == RenderMode.ScreenSpaceOverlay)
			{
				return null;
			}
			return canvas.worldCamera != null ? canvas.worldCamera : Camera.main;
		}

		private static Vector2 ScreenPosition(GameObject target)
		{
			RectTransform rect = target.transform as RectTransform;
			Vector3 world = rect != null ? rect.TransformPoint(rect.rect.center) : target.transform.position;
			Camera camera = EventCamera(target);
			if (camera == null)
			{
				return new Vector2(world.x, world.y);
			}
			Vector3 screen = camera.WorldToScreenPoint(world);
			return new Vector2(screen.x, screen.y);
		}

		private static bool BlocksRaycasts(GameObject target)
		{
			for (Transform t = target.transform; t != null; t = t.parent)
			{
				CanvasGroup group = t.GetComponent<CanvasGroup>();
				if (group != null && group.enabled)
				{
					if (!group.blocksRaycasts)
					{
						return false;
					}
					if (group.ignoreParentGroups)
					{
						break;
					}
				}
			}
			return true;
		}

		#endregion

		#region Keyboard

		// Taps the field, types the text into it a character a frame (replacing what it held) and ends the edit, as the on-screen keyboard does.
		private static bool Type(string argument)
		{
			string path = argument;
			string text = null;
			if (argument.StartsWith("\""))
			{
				int close = argument.IndexOf('"', 1);
				if (close > 0)
				{
					path = argument.Substring(1, close - 1);
					text = argument.Substring(close + 1).Trim();
				}
			}
			else
			{
				int space = argument.IndexOfAny(new[] { ' ', '\t' });
				if (space > 0)
				{
					path = argument.Substring(0, space);
					text = argument.Substring(space + 1).Trim();
				}
			}
			if (string.IsNullOrEmpty(text))
			{
				return Usage("type PATH TEXT (quote a path that holds spaces; \"\" types nothing)");
			}
			text = Unquote(text);
			GameObject target = FindTarget(path);
			if (target == null)
			{
				return false;
			}
			InputField inputField = Ancestors(target).Select(g => g.GetComponent<InputField>()).FirstOrDefault(f => f != null && f.enabled);
			TMP_InputField tmpInputField = Ancestors(target).Select(g => g.GetComponent<TMP_InputField>()).FirstOrDefault(f => f != null && f.enabled);
			Selectable field = (Selectable)inputField ?? tmpInputField;
			if (field == null)
			{
				return Error(path + " is no input field");
			}
			if (!field.IsInteractable())
			{
				return Error(path + " is not interactable");
			}
			PointerEventData data = Press(field.gameObject);
			Frames(1);
			Release(data, field.gameObject);
			for (int length = 0; length <= text.Length; length++)
			{
				if (inputField != null)
				{
					inputField.text = text.Substring(0, length);
				}
				else
				{
					tmpInputField.text = text.Substring(0, length);
				}
				Frames(1);
			}
			(inputField != null ? (Events.UnityEvent<string>)inputField.onEndEdit : tmpInputField.onEndEdit).Invoke(text);
			Settle();
			return true;
		}

		#endregion

		#region Paths

		private static List<KeyValuePair<string, GameObject>> ActiveObjects()
		{
			List<KeyValuePair<string, GameObject>> objects = new List<KeyValuePair<string, GameObject>>();
			AddActive(objects, null, Lifecycle.Roots().Where(g => g.activeInHierarchy));
			return objects;
		}

		private static void AddActive(List<KeyValuePair<string, GameObject>> objects, string parentPath, IEnumerable<GameObject> siblings)
		{
			Dictionary<string, int> seen = new Dictionary<string, int>();
			foreach (GameObject g in siblings)
			{
				int count;
				seen.TryGetValue(g.name, out count);
				seen[g.name] = ++count;
				string name = count > 1 ? g.name + "#" + count : g.name;
				string path = parentPath == null ? name : parentPath + "/" + name;
				objects.Add(new KeyValuePair<string, GameObject>(path, g));
				AddActive(objects, path, Children(g));
			}
		}

		private static IEnumerable<GameObject> Children(GameObject parent)
		{
			Transform transform = parent.transform;
			for (int i = 0; i < transform.childCount; i++)
			{
				GameObject child = transform.GetChild(i).gameObject;
				if (child.activeInHierarchy)
				{
					yield return child;
				}
			}
		}

		// Of several siblings of one name, the Nth is NAME#N (the first is NAME or NAME#1).
		public static GameObject Find(string path)
		{
			string trimmed = Regex.Replace(path.Trim('/'), "#1(?=/|$)", string.Empty);
			List<KeyValuePair<string, GameObject>> objects = ActiveObjects();
			foreach (KeyValuePair<string, GameObject> entry in objects)
			{
				if (entry.Key == trimmed)
				{
					return entry.Value;
				}
			}
			foreach (KeyValuePair<string, GameObject> entry in objects)
			{
				if (entry.Key.EndsWith("/" + trimmed, StringComparison.Ordinal))
				{
					return entry.Value;
				}
			}
			return null;
		}

		private static GameObject FindTarget(string path)
		{
			GameObject target = Find(path);
			if (target == null)
			{
				Error("no active object at " + path);
				return null;
			}
			if (!BlocksRaycasts(target))
			{
				Error(path + " takes no pointer input (a CanvasGroup above has blocksRaycasts off)");
				return null;
			}
			return target;
		}

		#endregion

		#region Screen

		public static void PrintScreen()
		{
			Output.WriteLine("--- screen at " + Time.time.ToString("0.00", CultureInfo.InvariantCulture) + " s ---");
			HashSet<Component> shown = new HashSet<Component>();
			string root = null;
			foreach (KeyValuePair<string, GameObject> entry in ActiveObjects())
			{
				string line = Describe(entry.Value, shown);
				if (line == null)
				{
					continue;
				}
				string rootName = entry.Key.Split('/')[0];
				if (rootName != root)
				{
					root = rootName;
					Output.WriteLine("== " + root);
				}
				Output.WriteLine(entry.Key + " " + line);
			}
			Output.WriteLine("--- end of screen ---");
		}

		private static string Describe(GameObject target, HashSet<Component> shown)
		{
			if (!IsVisible(target))
			{
				return null;
			}
			Selectable selectable = target.GetComponents<Selectable>().FirstOrDefault(s => s.enabled);
			if (selectable != null)
			{
				List<string> labels = new List<string>();
				CollectLabels(target, shown, labels);
				string label = labels.Count > 0 ? " " + string.Join(" ", labels.Select(Quote)) : string.Empty;
				string state = selectable.IsInteractable() ? string.Empty : ", not interactable";
				return "[" + Kind(selectable) + state + "]" + label;
			}
			string text = VisibleText(target, shown);
			return text != null ? Quote(text) : null;
		}

		private static string Kind(Selectable selectable)
		{
			if (selectable is Toggle)
			{
				return "toggle " + (((Toggle)selectable).isOn ? "on" : "off");
			}
			if (selectable is Slider)
			{
				Slider slider = (Slider)selectable;
				return "slider " + Number(slider.value) + " (" + Number(slider.minValue) + ".." + Number(slider.maxValue) + ")";
			}
			if (selectable is Dropdown)
			{
				Dropdown dropdown = (Dropdown)selectable;
				return DropdownKind(dropdown.value, dropdown.options.Select(o => o.text).ToList());
			}
			if (selectable is TMP_Dropdown)
			{
				TMP_Dropdown dropdown = (TMP_Dropdown)selectable;
				return DropdownKind(dropdown.value, dropdown.options.Select(o => o.text).ToList());
			}
			if (selectable is InputField)
			{
				return "input " + Quote(((InputField)selectable).text);
			}
			if (selectable is TMP_InputField)
			{
				return "input " + Quote(((TMP_InputField)selectable).text);
			}
			return selectable is Button ? "button" : "selectable";
		}

		private static string DropdownKind(int value, List<string> options)
		{
			if (value < 0 || value >= options.Count)
			{
				return "dropdown, " + options.Count + " options";
			}
			return "dropdown " + Quote(options[value]) + " " + (value + 1) + "/" + options.Count;
		}

		private static void CollectLabels(GameObject target, HashSet<Component> shown, List<string> labels)
		{
			string text = VisibleText(target, shown);
			if (text != null)
			{
				labels.Add(text);
			}
			foreach (GameObject child in Children(target))
			{
				if (child.GetComponents<Selectable>().Any(s => s.enabled) || !IsVisible(child))
				{
					continue;
				}
				CollectLabels(child, shown, labels);
			}
		}

		private static string VisibleText(GameObject target, HashSet<Component> shown)
		{
			foreach (Component component in target.GetComponents<Component>())
			{
				if (shown.Contains(component))
				{
					continue;
				}
				string text = null;
				if (component is Text && ((Text)component).enabled && ((Text)component).color.a > 0f)
				{
					text = ((Text)component).text;
				}
				else if (component is TMP_Text && ((TMP_Text)component).enabled && ((TMP_Text)component).color.a > 0f)
				{
					text = ((TMP_Text)component).text;
				}
				else if (component is TextMesh && ((TextMesh)component).color.a > 0f)
				{
					text = ((TextMesh)component).text;
				}
				if (!string.IsNullOrEmpty(text) && text.Trim().Length > 0)
				{
					shown.Add(component);
					return text;
				}
			}
			return null;
		}

		private static bool IsVisible(GameObject target)
		{
			if (!target.activeInHierarchy)
			{
				return false;
			}
			bool groupsDone = false;
			for (Transform t = target.transform; t != null; t = t.parent)
			{
				Canvas canvas = t.GetComponent<Canvas>();
				if (canvas != null && !canvas.enabled)
				{
					return false;
				}
				CanvasGroup group = t.GetComponent<CanvasGroup>();
				if (!groupsDone && group != null && group.enabled)
				{
					if (group.alpha <= 0f)
					{
						return false;
					}
					groupsDone = group.ignoreParentGroups;
				}
			}
			return true;
		}

		private static string Number(float value)
		{
			return value.ToString("0.##", CultureInfo.InvariantCulture);
		}

		private static string Quote(string text)
		{
			StringBuilder builder = new StringBuilder("\"");
			foreach (char c in text ?? string.Empty)
			{
				if (c == '\n')
				{
					builder.Append("\\n");
				}
				else if (c == '"')
				{
					builder.Append("\\\"");
				}
				else if (c != '\r')
				{
					builder.Append(c);
				}
			}
			return builder.Append('"').ToString();
		}

		#endregion
	}
}
