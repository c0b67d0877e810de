// A plain stand-in for the InControl input library, written from this game's calls: one device whose
// sticks and buttons the host sets.
using UnityEngine;

namespace InControl {
	public class TwoAxisInputControl {
		public Vector2 Vector;
	}

	// Reads as a bool: held or not.
	public class InputControl {
		public bool IsPressed;
		public static implicit operator bool (InputControl control) { return control.IsPressed; }
	}

	public class InputDevice {
		public TwoAxisInputControl LeftStick = new TwoAxisInputControl (), RightStick = new TwoAxisInputControl ();
		public InputControl Action2 = new InputControl (), Action4 = new InputControl ();
	}

	public static class InputManager {
		public static InputDevice ActiveDevice = new InputDevice ();
	}
}
