namespace Pelsara.Framework.TweakPanel
{
#if !NETFX_CORE

	using Pelsara.Framework.Core.ServiceLocator;
	using Pelsara.Framework.Routines;
	using Pelsara.Framework.Utilities;

	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Reflection;

	using UnityEngine;
	using UnityEngine.Events;
	using UnityEngine.UI;

	/// <summary>
	/// Reflection based settings panel
	/// </summary>
	public class ReflectiveTweakPanel : MonoBehaviour, ITweakPanelService
	{
		private const string SETTINGS_KEY = "TweakSettings";

		[SerializeField]
		private Transform contentTransform;

		[SerializeField]
		private GameObject classPrototype;

		[SerializeField]
		private GameObject floatValuePrototype;

		[SerializeField]
		private GameObject intValuePrototype;

		[SerializeField]
		private GameObject boolValuePrototype;

		[SerializeField]
		private GameObject enumValuePrototype;

		[SerializeField]
		private GameObject readonlyValuePrototype;

		[SerializeField]
		private GameObject actionButtonPrototype;

		[SerializeField]
		private GameObject categoriesGameObject;

		[SerializeField]
		private GameObject categoryPrototype;

		private List<object> explicitlyRegisteredTweakables = new List<object>();

		private List<GameObject> behaviourUIs = new List<GameObject>();

		/// <summary>
		/// All added action buttons
		/// </summary>
		private Dictionary<object, List<TweakAction>> addedTweakActionButtonsPerTarget = new Dictionary<object, List<TweakAction>>();

		/// <summary>
		/// Holds actions that need to be called before we destroy the panel
		/// </summary>
		private List<Action> saveActions = new List<Action>();

		private Dictionary<string, TweakCategory> categories = new Dictionary<string, TweakCategory>();

		private List<GameObject> categoryButtons = new List<GameObject>();

		/// <summary>
		/// Used to determine what's the original value of a property
		/// </summary>
		private Dictionary<string, object> originalValues = new Dictionary<string, object>();
		private static Dictionary<string, object> savedValues = new Dictionary<string, object>();

		/// <summary>
		/// Fields/properties that are already loaded from PlayerPrefs, so we don't load 3 times
		/// </summary>
		private HashSet<string> valuesLoaded = new HashSet<string>();

		private void OnEnable()
		{
			this.CreatePanelContent();
		}

		private void OnDisable()
		{
			this.SaveAndDestroy();
		}

		public void Initialize()
		{
			this.CreatePanelContent();
			this.SaveAndDestroy();

			ServiceLocator.Instance.RegisterInstance<ITweakPanelService>(this);
		}

		private void OnDestroy()
		{
			if (ServiceLocator.Instance.HasService<ITweakPanelService>() &&
				ServiceLocator.Instance.GetService<ITweakPanelService>(true) == this)
			{
				ServiceLocator.Instance.Remove<ITweakPanelService>();
			}
		}

		public void ResetValues()
		{
			this.DestroyPanel();

			ReflectiveTweakPanel.savedValues.Clear();
			this.valuesLoaded.Clear();

			foreach (string key in this.originalValues.Keys)
			{
				ReflectiveTweakPanel.savedValues[key] = this.originalValues[key];
			}

			this.CreatePanelContent();
		}

		public void LoadValues()
		{
			this.DestroyPanel();
			this.DeserializeSavedValues();
			this.CreatePanelContent();
		}

		public void SaveValues()
		{
			this.SaveAndDestroy();
			this.SerializeSavedValues();
			this.CreatePanelContent();
		}

		private void FindTweakableMonoBehavioursInScene(ref List<object> tweakables)
		{
			MonoBehaviour[] behaviours = UnityEngine.Object.FindObjectsOfType<MonoBehaviour>();
			for (int i = 0; i < behaviours.Length; ++i)
			{
				if (behaviours[i].hideFlags == HideFlags.None)
				{
					object[] attributes = behaviours[i].GetType().GetCustomAttributes(typeof(TweakableClassAttribute), true);
					if (attributes != null && attributes.Length > 0)
					{
						tweakables.Add(behaviours[i]);
					}
				}
			}
		}

		private void CreatePanelContent()
		{
			List<object> tweakables = new List<object>();
			this.FindTweakableMonoBehavioursInScene(ref tweakables);

			tweakables.AddRange(this.explicitlyRegisteredTweakables);

			tweakables.Sort(ReflectiveTweakPanel.TweakableCompare);
			for (int i = 0; i < tweakables.Count; ++i)
			{
				this.ProcessTweakableObject(tweakables[i]);
			}

			if (categories.Count > 1)
			{
				this.categoriesGameObject.SetActive(true);
				this.categoryPrototype.SetActive(false);

				this.AddCategoryButton("All", null);

				foreach (var cat in categories.Keys)
				{
					this.AddCategoryButton(cat.GetHumanReadableText(), this.categories[cat]);
				}
			}
			else
			{
				this.categoriesGameObject.SetActive(false);
			}
		}

		private void AddCategoryButton(string title, TweakCategory selectedCategory)
		{
			GameObject instance = Instantiate(this.categoryPrototype);
			this.categoryButtons.Add(instance);
			
			instance.transform.SetParent(this.categoryPrototype.transform.parent, false);
			instance.SetActive(true);
			Toggle toggle = instance.GetComponentInChildren<Toggle>();
			toggle.onValueChanged.AddListener(delegate (bool value) {
				foreach (var cat in categories.Values)
				{
					cat.SetActive(cat == selectedCategory || selectedCategory == null);
				}
			});

			Text text = instance.GetComponentInChildren<Text>();
			text.text = title.GetHumanReadableText();
		}

		// obviously slow but gets the job done
		private static int TweakableCompare(object left, object right)
		{
			string titleLeft = ReflectiveTweakPanel.GetTweakableTitle(left);
			string titleRight = ReflectiveTweakPanel.GetTweakableTitle(right);

			return titleLeft.CompareTo(titleRight);
		}

		private void SavePanelValues()
		{
			foreach (Action action in this.saveActions)
			{
				try
				{
					action();
				}
				catch (Exception e)
				{
					Debug.LogException(e, this);
				}
			}

			this.saveActions.Clear();
		}

		private void DestroyPanel()
		{
			foreach (GameObject behaviourUI in this.behaviourUIs)
			{
				Destroy(behaviourUI);
			}

			foreach (GameObject categoryButton in this.categoryButtons)
			{
				Destroy(categoryButton);
			}

			this.behaviourUIs.Clear();
			this.categories.Clear();
			this.categoryButtons.Clear();
		}

		private void SaveAndDestroy()
		{
			this.SavePanelValues();
			this.DestroyPanel();
		}

		private void SerializeSavedValues()
		{
			var stringsToSerialize = new List<string>();

			foreach (string key in ReflectiveTweakPanel.savedValues.Keys)
			{
				stringsToSerialize.Add(key + "=" + ReflectiveTweakPanel.savedValues[key]);
			}

			PlayerPrefsUtility.SetStringArray(ReflectiveTweakPanel.SETTINGS_KEY, stringsToSerialize.ToArray());
		}

		private void DeserializeSavedValues()
		{
			ReflectiveTweakPanel.savedValues.Clear();

			string[] serialized = PlayerPrefsUtility.GetStringArray(ReflectiveTweakPanel.SETTINGS_KEY);
			foreach (string ser in serialized)
			{
				int separator = ser.IndexOf('=');
				string key = ser.Substring(0, separator);
				string valueString = ser.Substring(separator + 1);

				int intValue;
				float floatValue;
				bool boolValue;

				if (Int32.TryParse(valueString, out intValue))
				{
					savedValues[key] = intValue;
				}
				else if (Single.TryParse(valueString, out floatValue))
				{
					savedValues[key] = floatValue;
				}
				else if (Boolean.TryParse(valueString, out boolValue))
				{
					savedValues[key] = boolValue;
				}
				else
				{
					savedValues[key] = valueString;
				}
			}

			valuesLoaded.Clear();
		}

		public void AddTweakAction(object target, Action action, string name)
		{
			var newAction = new TweakAction(target, action, name);

			if (!addedTweakActionButtonsPerTarget.ContainsKey(target))
			{
				addedTweakActionButtonsPerTarget.Add(target, new List<TweakAction> { newAction });
			}
			else
			{
				addedTweakActionButtonsPerTarget[target].Add(newAction);
			}
		}

		public bool IsOpen()
		{
			return this.gameObject.activeInHierarchy;
		}

		private void ProcessTweakableObject(object target)
		{
			var behaviourUI = this.CreateBehaviourUI(target);
			this.ProcessTweakableFields(target, behaviourUI);
			this.ProcessTweakActions(target, behaviourUI);

			behaviourUI.transform.SetParent(this.contentTransform, false);
			behaviourUI.SetActive(true);
		}

		private static string GetTweakableTitle(object target)
		{
			TweakableClassAttribute[] targetAttributes = null;
			Type targetType = target.GetType();
			string titleProperty = null;
			do
			{
				targetAttributes = (TweakableClassAttribute[])(targetType.GetCustomAttributes(typeof(TweakableClassAttribute), false));
				targetType = targetType.BaseType;
				if (targetAttributes.Length > 0)
				{
					titleProperty = targetAttributes[0].TitleProperty;
				}
			}
			while (targetType != null && titleProperty == null);

			string title = null;
			if (titleProperty != null)
			{
				title = GetProperty(target, titleProperty) as string;
			}

			if (title == null)
			{
				title = target.GetType().Name;
			}

			return title.GetHumanReadableText();
		}

		private static string GetCategoryName(object target)
		{
			TweakableClassAttribute[] targetAttributes = null;
			Type targetType = target.GetType();
			string categoryName = null;
			do
			{
				targetAttributes = (TweakableClassAttribute[])(targetType.GetCustomAttributes(typeof(TweakableClassAttribute), false));
				targetType = targetType.BaseType;
				if (targetAttributes.Length > 0)
				{
					categoryName = targetAttributes[0].CategoryName;
				}
			}
			while (targetType != null && categoryName == null);

			if (categoryName == null)
			{
				return "General";
			}

			return categoryName;
		}

		private GameObject CreateBehaviourUI(object target)
		{
			GameObject container = Instantiate(classPrototype);

			Text text = container.GetComponentInChildren<Text>();
			text.text = GetTweakableTitle(target);
			behaviourUIs.Add(container);

			string categoryName = GetCategoryName(target);

			if (!categories.ContainsKey(categoryName))
			{
				categories[categoryName] = new TweakCategory();
			}

			categories[categoryName].Add(container);

			return container;
		}

		private bool ProcessTweakableFields(object target, GameObject behaviourUI)
		{
			bool isTweakable = false;

			// handle inheritance
			Type targetType = target.GetType();
			while (targetType != null)
			{
				FieldInfo[] fieldInfos = targetType.GetFields(BindingFlags.Public | BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
				foreach (FieldInfo fieldInfo in fieldInfos)
				{
					TweakableFieldAttribute[] attributes = (TweakableFieldAttribute[])(fieldInfo.GetCustomAttributes(typeof(TweakableFieldAttribute), false));
					if (attributes != null && attributes.Length > 0)
					{
						isTweakable = true;
						if (attributes[0].IsReadOnly)
						{
							if (fieldInfo.FieldType.GetArrayOrListType() != null)
							{
								this.ProcessTweakableFieldReadOnlyList(target, fieldInfo, behaviourUI);
							}
							else
							{
								this.ProcessTweakableFieldReadOnly(target, fieldInfo, behaviourUI);
							}
						}
						else
						{
							this.ProcessTweakableField(target, fieldInfo, behaviourUI);
						}
					}
				}

				targetType = targetType.BaseType;
			}

			return isTweakable;
		}

		private bool ProcessTweakActions(object target, GameObject behaviourUI)
		{
			bool isTweakable = false;

			if (addedTweakActionButtonsPerTarget.ContainsKey(target))
			{
				var tweakActions = addedTweakActionButtonsPerTarget[target];
				foreach (var tweakAction in tweakActions)
				{
					this.CreateButtonForAction(tweakAction.Target, behaviourUI, tweakAction.Action, tweakAction.Name);
				}
			}

			// handle inheritance
			Type targetType = target.GetType();
			while (targetType != null)
			{
				MethodInfo[] methodInfos = targetType.GetMethods(BindingFlags.Public | BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
				foreach (MethodInfo methodInfo in methodInfos)
				{
					object[] attributes = methodInfo.GetCustomAttributes(typeof(TweakActionAttribute), false);
					if (attributes != null && attributes.Length > 0)
					{
						isTweakable = true;

						this.CreateButtonForMethod(target, behaviourUI, methodInfo);
					}
				}

				targetType = targetType.BaseType;
			}

			return isTweakable;
		}

		private void CreateButtonForCallback(object target, GameObject behaviourUI, UnityAction callback, string name)
		{
			GameObject uiElement = Instantiate(actionButtonPrototype);
			uiElement.GetComponentInChildren<Text>().text = name.GetHumanReadableText();
			uiElement.GetComponentInChildren<Button>().onClick.AddListener(this.SavePanelValues);
			uiElement.GetComponentInChildren<Button>().onClick.AddListener(callback);

			// destroy panel in case the action changes values in the panel
			uiElement.GetComponentInChildren<Button>().onClick.AddListener(delegate ()
			{
				this.DestroyPanel();
				this.CreatePanelContent();
			});

			uiElement.transform.SetParent(behaviourUI.transform, false);

			uiElement.SetActive(true);
		}

		private void CreateButtonForMethod(object target, GameObject behaviourUI, MethodInfo method)
		{
			UnityAction call = delegate ()
			{
				method.Invoke(target, new object[] { });
			};

			this.CreateButtonForCallback(target, behaviourUI, call, method.Name);
		}

		private void CreateButtonForAction(object target, GameObject behaviourUI, Action action, string name)
		{
			UnityAction call = delegate ()
			{
				action();
			};

			this.CreateButtonForCallback(target, behaviourUI, call, name);
		}

		private static void SetField(object target, FieldInfo field, object value)
		{
			PropertyInfo propertyInfo = target.GetType().GetProperty(field.Name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.IgnoreCase);
			if (propertyInfo != null && propertyInfo.CanWrite)
			{
				propertyInfo.SetValue(target, value, null);
			}
			else
			{
				field.SetValue(target, value);
			}
		}

		private static object GetField(object target, FieldInfo field)
		{
			PropertyInfo propertyInfo = target.GetType().GetProperty(field.Name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.IgnoreCase);
			if (propertyInfo != null && propertyInfo.CanRead)
			{
				return propertyInfo.GetValue(target, null);
			}
			else
			{
				return field.GetValue(target);
			}
		}

		private static object GetProperty(object target, string propertyName)
		{
			PropertyInfo propertyInfo = target.GetType().GetProperty(propertyName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.IgnoreCase);
			if (propertyInfo != null && propertyInfo.CanRead)
			{
				return propertyInfo.GetValue(target, null);
			}

			FieldInfo fieldInfo = target.GetType().GetField(propertyName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.IgnoreCase);
			if (fieldInfo != null)
			{
				return fieldInfo.GetValue(target);
			}

			return null;
		}

		private string GetFieldSaveKey(object target, FieldInfo field)
		{
			var baseKey = target.GetType().Name + "." + field.Name;

			if (target is MonoBehaviour)
			{
				GetMonoBehaviourSaveKey(ref baseKey, target as MonoBehaviour);
			}

			return baseKey;
		}

		private void GetMonoBehaviourSaveKey(ref string baseKey, MonoBehaviour target)
		{
			Transform current = target.transform;
			while (current != null)
			{
				baseKey = current.gameObject.name + "/" + baseKey;
				current = current.parent;
			}
		}

		private void AddReadOnlyElement(GameObject behaviourUI, string label, object value)
		{
			GameObject element = Instantiate(readonlyValuePrototype);
			element.transform.SetParent(behaviourUI.transform, false);
			Text[] texts = element.GetComponentsInChildren<Text>();
			if (texts == null || texts.Length < 2)
			{
				Debug.LogError("Tweakable readonly ui requires 2 text labels!");
				return;
			}

			texts[0].text = label.GetHumanReadableText();
			texts[1].text = value != null ? value.ToString() : "null";
			element.SetActive(true);
		}

		private void ProcessTweakableFieldReadOnly(object target, FieldInfo field, GameObject behaviourUI)
		{
			object value = GetField(target, field);
			this.AddReadOnlyElement(behaviourUI, field.Name, value);
		}

		private void ProcessTweakableFieldReadOnlyList(object target, FieldInfo field, GameObject behaviourUI)
		{
			System.Collections.IList list = GetField(target, field) as System.Collections.IList;
			if (list == null)
			{
				this.AddReadOnlyElement(behaviourUI, field.Name, null);
				return;
			}

			this.AddReadOnlyElement(behaviourUI, field.Name + " Count", list.Count);
			for (int i = 0; i < list.Count; ++i)
			{
				this.AddReadOnlyElement(behaviourUI, field.Name + " " + i, list[i]);
			}
		}

		private void ProcessTweakableField(object target, FieldInfo field, GameObject behaviourUI)
		{
			string key = GetFieldSaveKey(target, field);

			GameObject uiElement;
			Action saveAction;

			if (!this.originalValues.ContainsKey(key))
			{
				this.originalValues[key] = GetField(target, field);
			}

			object valueToInit = null;
			if (!this.valuesLoaded.Contains(key) && ReflectiveTweakPanel.savedValues.ContainsKey(key))
			{
				valueToInit = ReflectiveTweakPanel.savedValues[key];
				this.valuesLoaded.Add(key);
			}
			else
			{
				valueToInit = GetField(target, field);
			}

			if (field.FieldType == typeof(Single))
			{
				uiElement = Instantiate(floatValuePrototype);
				InputField element = uiElement.GetComponentInChildren<InputField>();

				element.text = valueToInit.ToString();

				saveAction = delegate ()
				{
					float value = Single.Parse(element.text);
					ReflectiveTweakPanel.savedValues[key] = value;
					SetField(target, field, value);
				};
			}
			else if (field.FieldType == typeof(Boolean))
			{
				uiElement = Instantiate(boolValuePrototype);
				Toggle element = uiElement.GetComponentInChildren<Toggle>();

				element.isOn = (bool)valueToInit;

				saveAction = delegate ()
				{
					ReflectiveTweakPanel.savedValues[key] = element.isOn;
					SetField(target, field, element.isOn);
				};

				element.onValueChanged.AddListener(delegate (bool x) {
					SetField(target, field, x);
				});
			}
			else if (field.FieldType.IsEnum)
			{
				uiElement = Instantiate(enumValuePrototype);
				Dropdown element = uiElement.GetComponentInChildren<Dropdown>();

				element.ClearOptions();

				string[] names = Enum.GetNames(field.FieldType);
				element.AddOptions(names.Select(n => n.GetHumanReadableText()).ToList());
				element.RefreshShownValue();

				Array values = Enum.GetValues(field.FieldType);

				element.value = Array.IndexOf(values, valueToInit is string ? Enum.Parse(field.FieldType, (string)valueToInit) : valueToInit);

				saveAction = delegate ()
				{
					ReflectiveTweakPanel.savedValues[key] = values.GetValue(element.value);
					SetField(target, field, values.GetValue(element.value));
				};


				element.onValueChanged.AddListener(delegate (int x) {
					SetField(target, field, values.GetValue(x));
				});
			}
			else if (field.FieldType == typeof(Int32) || field.FieldType.IsEnum)
			{
				uiElement = Instantiate(intValuePrototype);
				InputField element = uiElement.GetComponentInChildren<InputField>();

				element.text = ((int)valueToInit).ToString();

				saveAction = delegate ()
				{
					int value = Int32.Parse(element.text);
					ReflectiveTweakPanel.savedValues[key] = value;
					SetField(target, field, value);
				};
			}
			else
			{
				Debug.LogError("Field " + field.Name + " has untweakable type " + field.FieldType.Name);
				return;
			}

			uiElement.transform.SetParent(behaviourUI.transform, false);
			this.saveActions.Add(saveAction);

			Text text = uiElement.GetComponentInChildren<Text>();
			text.text = field.Name.GetHumanReadableText();

			uiElement.SetActive(true);
		}

		public void RegisterTweakableObject(object instance)
		{
			this.explicitlyRegisteredTweakables.Add(instance);
		}

		public void UnregisterTweakableObject(object instance)
		{
			this.explicitlyRegisteredTweakables.Remove(instance);
		}
	}
#endif
}
