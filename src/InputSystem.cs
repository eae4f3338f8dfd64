/*
 * InputSystem answers device queries through an input system made by FPLFactory on first use.
 * Before each read, the system re-polls the connected joystick names, dropping devices whose name
 * is gone and adding one for each new name. It also holds a flag for ignoring player input and the
 * idle deadzone.
 */
using System.Collections.Generic;
using UnityEngine;

public abstract class InputSystemBase
{
	protected List<InputDevice> m_devices = new List<InputDevice>();

	public abstract string GetName();

	/// <summary>
	/// Keeps one device for each connected joystick.
	/// </summary>
	protected virtual void PollForJoystickEvents()
	{
		string[] names = Input.GetJoystickNames();
		// Removal comes first, then additions, so a device stays the same object while its
		// joystick stays connected; two joysticks with the same name share one device.
		m_devices.RemoveAll(device => System.Array.IndexOf(names, device.Name) < 0);
		foreach (string name in names)
		{
			if (!m_devices.Exists(device => device.Name == name))
			{
				m_devices.Add(new InputDevice(name));
			}
		}
	}

	public List<InputDevice> GetDevices()
	{
		PollForJoystickEvents();
		return m_devices;
	}
}

public class InputDevice
{
	private static readonly string[] AXES = { "Horizontal", "Vertical" };

	public string Name { get; private set; }

	public InputDevice(string name)
	{
		Name = name;
	}

	/// <summary>
	/// Idle while every axis is within the deadzone and nothing is held.
	/// </summary>
	public bool IsIdle(float deadzone)
	{
		foreach (string axis in AXES)
		{
			// Axes are read from the shared Input axes rather than per device, so every device
			// reports the same idleness.
			if (Mathf.Abs(Input.GetAxis(axis)) > deadzone)
			{
				return false;
			}
		}
		return !Input.anyKey;
	}
}

public class InputSystem
{
	public static float IdleDeadzoneThreshold = 0.2f;

	private static InputSystemBase s_system;
	private static bool s_playerInputIgnored = false;

	private static InputSystemBase System
	{
		get
		{
			if (s_system == null)
			{
				s_system = FPLFactory.GetInputSystem();
			}
			return s_system;
		}
	}

	public static bool IsPlayerInputIgnored()
	{
		return s_playerInputIgnored;
	}

	public static void SetPlayerInputIgnored(bool ignored)
	{
		s_playerInputIgnored = ignored;
	}

	public static int GetDeviceCount()
	{
		return System.GetDevices().Count;
	}

	public static InputDevice GetDeviceByIndex(int index)
	{
		List<InputDevice> devices = System.GetDevices();
		// An index past the end gives null; a negative index throws.
		return index < devices.Count ? devices[index] : null;
	}
}
