// Stand-in for Unity's engine: Input and Screen, both set by the host.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum KeyCode { Escape = 27, S = 115 }

	public static class Input
	{
		static bool held, down, up;
		static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();

		public static Vector3 mousePosition { get; private set; }

		public static bool GetMouseButton(int button) { return button == 0 && held; }
		public static bool GetMouseButtonDown(int button) { return button == 0 && down; }
		public static bool GetMouseButtonUp(int button) { return button == 0 && up; }
		public static bool GetKeyDown(KeyCode key) { return keysDown.Contains(key); }

		// Screen pixels, origin bottom-left; a press or release is seen during the next frame.
		public static void SetMouse(float x, float y, bool pressed)
		{
			mousePosition = new Vector3(x, y, 0);
			if (pressed && !held) down = true;
			if (!pressed && held) up = true;
			held = pressed;
		}

		public static void PressKey(KeyCode key) { keysDown.Add(key); }

		internal static void EndFrame()
		{
			down = up = false;
			keysDown.Clear();
		}
	}

	public static class Screen
	{
		public static int width { get; set; } = 768;
		public static int height { get; set; } = 1280;
	}
}
