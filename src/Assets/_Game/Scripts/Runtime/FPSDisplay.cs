/*
 * Draws an on-screen overlay, toggled from the console, with the smoothed frame rate, the saved
 * FPS limit and the VSync setting. ShowFPS creates one GameObject that carries this component and
 * persists across scenes, tracks it in _instance, and destroys it when turned off.
 */
using ZenleVia.Util.DevCon;
using System;
using UnityEngine;

namespace ZenleVia.FiveNightsHosBengansMormor
{
	public class FPSDisplay : MonoBehaviour
	{
		private static FPSDisplay _instance;

		private float deltaTime;

		private void Update()
		{
			// This is a moving average with factor 0.1. Example: an average of 0.02 s and a 0.03 s
			// frame give 0.021 s, which shows as 48 FPS.
			deltaTime += (Time.unscaledDeltaTime - deltaTime) * 0.1f; // smoothed FPS calculation
		}

		private void OnGUI()
		{
			int fps = Mathf.CeilToInt(1.0f / deltaTime);
			int limit = PersistentSettings.FPSLimit;

			GUIStyle style = new GUIStyle();
			style.fontSize = 24;
			style.normal.textColor = Color.yellow;
			GUI.Label(new Rect(10, 10, 150, 50), $"FPS: {fps} | Target FPS: {limit} | VSync: {PersistentSettings.VSync}", style);
		}

		[ConsoleCommand("ShowFPS", "Shows a on-screen FPS counter when enabled")]
		public static void ShowFPSCommand(Action<string, bool> response, bool show)
		{
			if (show)
			{
				// Turning it on again while the overlay exists reuses the same instance.
				if (_instance == null)
				{
					GameObject go = new GameObject("FPSDisplay");
					_instance = go.AddComponent<FPSDisplay>();
					// The overlay survives scene loads until the command turns it off.
					DontDestroyOnLoad(go);
				}
				response("FPS display enabled.", true);
			}
			else
			{
				if (_instance != null)
				{
					Destroy(_instance.gameObject);
					_instance = null;
				}
				response("FPS display disabled.", true);
			}
		}
	}
}
