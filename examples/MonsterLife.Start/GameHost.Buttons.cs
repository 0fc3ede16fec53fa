// What the scenes' and prefabs' buttons (and sliders, toggles, dropdowns) call, as the onClick or onValueChanged that
// their scene or prefab file holds would: each control by the class and field that hold it, or, where the class names
// no field for it, a button of that name made on the class's object. Each area of the game lists its own controls in
// its GameHost.<Area>.cs; Wired gives them their calls under a scene's root, or in a prefab as it is made. A dialog that
// closes on a tap holds a Close button where none of its buttons calls its Close.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace MonsterLife.Start
{
	public static partial class GameHost
	{
		/// <summary>
		/// A control's call: the class holding it, the field holding it (or, made, the name of the buttons made for it and how
		/// many), and what it calls given the holder and the control's index in its field.
		/// </summary>
		private sealed class Control
		{
			public Type Holder;
			public string Field;
			public int Made;
			public Func<Component, int, Delegate> Call;
		}

		/// <summary>The button (or buttons; or the object of a GameObject, image or tween) in T's field calls what call gives.</summary>
		private static Control Tap<T>(string field, Func<T, UnityAction> call) where T : Component
		{
			return new Control { Holder = typeof(T), Field = field, Call = (c, i) => call((T)c) };
		}

		/// <summary>Each button in T's array or list calls what call gives for its index.</summary>
		private static Control Tap<T>(string field, Func<T, int, UnityAction> call) where T : Component
		{
			return new Control { Holder = typeof(T), Field = field, Call = (c, i) => call((T)c, i) };
		}

		/// <summary>A button named name (or count of them, name0, name1...) on T's object (a path, "buttons/Stage", puts it under that child), which the class names no field for.</summary>
		private static Control Made<T>(string name, Func<T, UnityAction> call) where T : Component
		{
			return new Control { Holder = typeof(T), Field = name, Made = -1, Call = (c, i) => call((T)c) };
		}

		private static Control Made<T>(string name, int count, Func<T, int, UnityAction> call) where T : Component
		{
			return new Control { Holder = typeof(T), Field = name, Made = count, Call = (c, i) => call((T)c, i) };
		}

		/// <summary>The slider, toggle or dropdown in T's field calls what call gives (a UnityAction of its value).</summary>
		private static Control Change<T>(string field, Func<T, int, Delegate> call) where T : Component
		{
			return new Control { Holder = typeof(T), Field = field, Call = (c, i) => call((T)c, i) };
		}

		/// <summary>The dialogs that leave only by their own buttons (a result's way back, the maintenance notice's YES, the tutorial's name OK): no Close button.</summary>
		private static readonly Type[] noClose = { typeof(MstFlagDialog), typeof(QuestResultDialog), typeof(ExtraResultDialog), typeof(PvpResultDialog), typeof(HorResultDialog), typeof(NameInputDialog) };

		private static IEnumerable<Control> Controls
		{
			get { return cityControls.Concat(homeControls).Concat(unitControls).Concat(questControls).Concat(horPvpControls); }
		}

		/// <summary>Gives every control under root that the areas list, and calls nothing yet, its call; and each dialog its Close button.</summary>
		private static void Wired(Transform root)
		{
			// A class's own call for a control comes before its base class's (PvpEnemyNode's get button before NodeBase's).
			Control[] controls = Controls.OrderByDescending(k => Depth(k.Holder)).ToArray();
			foreach (Component c in root.GetComponentsInChildren<Component>(true))
			{
				if (c == null || IsEngineType(c.GetType())) continue;
				foreach (Control control in controls.Where(k => k.Holder.IsInstanceOfType(c)))
				{
					if (control.Made != 0)
					{
						for (int i = 0; i < Math.Max(control.Made, 1); i++)
						{
							string name = control.Made < 0 ? control.Field : control.Field + i;
							int slash = name.LastIndexOf('/');
							if (c.transform.Find(name) == null) AddButton(slash < 0 ? c.gameObject : c.transform.Find(name.Substring(0, slash)).gameObject, name.Substring(slash + 1)).onClick.AddListener((UnityAction)control.Call(c, i));
						}
						continue;
					}
					object value = Get<object>(c, control.Field);
					IList list = value as IList ?? new[] { value };
					for (int i = 0; i < list.Count; i++) Listen(list[i], control.Call(c, i));
				}
				if ((c is DialogScale || c is DialogPosition || c is DialogAlpha || c is DialogSimple) && !noClose.Contains(c.GetType()) && !Closes(c))
				{
					AddButton(c.gameObject, "Close").onClick.AddListener((UnityAction)Delegate.CreateDelegate(typeof(UnityAction), c, "Close"));
				}
			}
		}

		/// <summary>Adds the call to the control (a button, or the button on a GameObject or on an image's or tween's object, or a slider, toggle or dropdown) unless it calls something already.</summary>
		private static void Listen(object control, Delegate call)
		{
			// A picture or tween the class holds for a button (a tab's image) stands for the button on its object.
			if (control is Component part && !(part is Selectable)) control = part.gameObject;
			if (control is GameObject go) control = go.GetComponent<Button>() ?? go.AddComponent<Button>();
			object e = control is Button b ? b.onClick
				: control is Slider s ? s.onValueChanged
				: control is Toggle t ? t.onValueChanged
				: control is Dropdown d ? (object)d.onValueChanged : null;
			if (e == null || Calls(e)) return;
			e.GetType().GetMethod("AddListener").Invoke(e, new object[] { call });
		}

		private static int Depth(Type t)
		{
			return t == null ? 0 : 1 + Depth(t.BaseType);
		}

		private static bool Calls(object unityEvent)
		{
			IList listeners = Get<IList>(unityEvent, "listeners");
			return listeners != null && listeners.Count > 0;
		}

		/// <summary>Whether one of the dialog's own buttons (on its object or in a part of it) calls its Close already.</summary>
		private static bool Closes(Component dialog)
		{
			return dialog.transform.Find("Close") != null || dialog.GetComponentsInChildren<Button>(true).Any(b => Calls(b.onClick)
				&& Get<IList>(b.onClick, "listeners").Cast<Delegate>().Any(l => l.Target == (object)dialog && l.Method.Name == "Close"));
		}
	}
}
