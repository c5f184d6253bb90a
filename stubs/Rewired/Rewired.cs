// Stand-in for the Rewired input library (ReInput, Player, controllers and maps); the library is not available here.
// Action states come from the host (Player.SetButton/SetAxis); keys held (UnityEngine.Input) add to actions bound in enabled keyboard maps.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Rewired
{
	public enum ControllerType { Keyboard, Mouse, Joystick }
	public enum Pole { Positive, Negative }

	public class ControllerStatusChangedEventArgs : EventArgs
	{
	}

	public class InputAction
	{
		public int id;
		public string name;
	}

	public class ActionElementMap
	{
		public int actionId;
		public Pole axisContribution;
		public KeyCode keyboardKeyCode;
	}

	public class ControllerMap
	{
		public ControllerType controllerType;
		public string categoryName;
		public bool enabled = true;
		internal List<ActionElementMap> m_axElements = new List<ActionElementMap>();
		public IList<ActionElementMap> AllMaps => m_axElements;
	}

	// "Down" and "up" are the changes seen between the frames in which a state is read.
	class Edge
	{
		bool m_bPrev, m_bCur;
		int m_iFrame = -1;

		public void Sample(bool bNow)
		{
			if (m_iFrame == Time.frameCount) return;
			m_iFrame = Time.frameCount;
			m_bPrev = m_bCur;
			m_bCur = bNow;
		}

		public bool Down => m_bCur && !m_bPrev;
		public bool Up => !m_bCur && m_bPrev;
	}

	public class Controller
	{
		ControllerType m_eType;
		Dictionary<int, bool> m_dButtons = new Dictionary<int, bool>();
		Dictionary<int, Edge> m_dEdges = new Dictionary<int, Edge>();

		internal Controller(ControllerType eType) { m_eType = eType; }

		public bool GetButton(int i) => m_dButtons.TryGetValue(i, out bool b) && b;

		public bool GetButtonUp(int i)
		{
			if (!m_dEdges.TryGetValue(i, out Edge xEdge)) m_dEdges[i] = xEdge = new Edge();
			xEdge.Sample(GetButton(i));
			return xEdge.Up;
		}

		// Host-facing: presses or releases button i of this controller.
		public void SetButton(int i, bool down)
		{
			m_dButtons[i] = down;
			if (down) ReInput.controllers.m_eLastActive = m_eType;
		}
	}

	public class Joystick : Controller
	{
		public long? systemId { get; internal set; }
		internal Joystick() : base(ControllerType.Joystick) { }
	}

	public class Mouse : Controller
	{
		internal Mouse() : base(ControllerType.Mouse) { }
	}

	public class Player
	{
		public class ControllerHelper
		{
			public class MapHelper
			{
				internal List<ControllerMap> m_axMaps = new List<ControllerMap>();

				/// <summary>
				/// controllerId is ignored here, so the maps of every controller of this type come
				/// back, while Rewired returns only the maps of the given controller.
				/// </summary>
				public IList<ControllerMap> GetMaps(ControllerType t, int controllerId) => m_axMaps.FindAll(x => x.controllerType == t);

				public void SetMapsEnabled(bool enabled, string categoryName)
				{
					foreach (ControllerMap xMap in m_axMaps) if (xMap.categoryName == categoryName) xMap.enabled = enabled;
				}
			}

			public MapHelper maps { get; } = new MapHelper();
		}

		public ControllerHelper controllers { get; } = new ControllerHelper();

		Dictionary<string, float> m_dValues = new Dictionary<string, float>();
		Dictionary<string, Edge> m_dEdges = new Dictionary<string, Edge>();

		internal Player() { }

		// An action bound only in disabled maps reads 0; bound keys held add their pole's direction.
		float Value(string a)
		{
			int iAction = ReInput.mapping.Find(a).id;
			m_dValues.TryGetValue(a, out float fValue);
			bool bBound = false, bEnabled = false;
			foreach (ControllerMap xMap in controllers.maps.m_axMaps)
			{
				foreach (ActionElementMap xElement in xMap.m_axElements)
				{
					if (xElement.actionId != iAction) continue;
					bBound = true;
					if (!xMap.enabled) continue;
					bEnabled = true;
					if (Input.GetKey(xElement.keyboardKeyCode)) fValue += xElement.axisContribution == Pole.Positive ? 1f : -1f;
				}
			}
			return bBound && !bEnabled ? 0f : Math.Clamp(fValue, -1f, 1f);
		}

		public float GetAxis(string a) => Value(a);
		public bool GetButton(string a) => Value(a) != 0f;

		public bool GetButtonDown(string a)
		{
			if (!m_dEdges.TryGetValue(a, out Edge xEdge)) m_dEdges[a] = xEdge = new Edge();
			xEdge.Sample(GetButton(a));
			return xEdge.Down;
		}

		// Host-facing: sets an action's state as the given controller would.
		public void SetButton(string action, bool down, ControllerType source = ControllerType.Keyboard) => SetAxis(action, down ? 1f : 0f, source);

		public void SetAxis(string action, float value, ControllerType source = ControllerType.Keyboard)
		{
			ReInput.mapping.Find(action);
			m_dValues[action] = value;
			if (value != 0f) ReInput.controllers.m_eLastActive = source;
		}
	}

	public static class ReInput
	{
		public class PlayerHelper
		{
			List<Player> m_axPlayers = new List<Player>();

			public Player GetPlayer(int id)
			{
				while (m_axPlayers.Count <= id) m_axPlayers.Add(new Player());
				return m_axPlayers[id];
			}
		}

		public class ControllerHelper
		{
			internal ControllerType m_eLastActive = ControllerType.Keyboard;
			List<Joystick> m_axJoysticks = new List<Joystick>();
			long m_lNextSystemId = 1;

			public IList<Joystick> Joysticks => m_axJoysticks;
			public Mouse Mouse { get; } = new Mouse();
			public ControllerType GetLastActiveControllerType() => m_eLastActive;

			// Host-facing: plugs in a joystick.
			public Joystick ConnectJoystick()
			{
				Joystick xJoystick = new Joystick { systemId = m_lNextSystemId++ };
				m_axJoysticks.Add(xJoystick);
				ControllerConnectedEvent?.Invoke(new ControllerStatusChangedEventArgs());
				return xJoystick;
			}

			// Host-facing: unplugs a joystick.
			public void DisconnectJoystick(Joystick joystick)
			{
				m_axJoysticks.Remove(joystick);
			}
		}

		public class MappingHelper
		{
			List<InputAction> m_axActions = new List<InputAction>();

			public InputAction GetAction(int id) => id >= 0 && id < m_axActions.Count ? m_axActions[id] : null;

			// Actions are named by the game; each name gets an id when first used.
			internal InputAction Find(string sName)
			{
				InputAction xAction = m_axActions.Find(x => x.name == sName);
				if (xAction == null) m_axActions.Add(xAction = new InputAction { id = m_axActions.Count, name = sName });
				return xAction;
			}
		}

		/// <summary>
		/// Always true in this stub; in Rewired it stays false until the input manager has
		/// initialized.
		/// </summary>
		public static bool isReady => true;
		public static PlayerHelper players { get; } = new PlayerHelper();
		public static ControllerHelper controllers { get; } = new ControllerHelper();
		public static MappingHelper mapping { get; } = new MappingHelper();

		public static event Action<ControllerStatusChangedEventArgs> ControllerConnectedEvent;
	}
}
