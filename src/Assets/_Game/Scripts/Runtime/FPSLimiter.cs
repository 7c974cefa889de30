/*
 * Applies the saved VSync count and frame-rate limit to Unity before the first scene loads, and
 * again when either setting's change event fires. The console commands write the settings and save
 * PlayerPrefs. Reapplying is left to the subscribed handler.
 */
using ZenleVia.Util.DevCon;
using System;
using UnityEngine;

namespace ZenleVia.FiveNightsHosBengansMormor
{
	public static class FPSLimiter
	{
		[RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSceneLoad)]
		static void Initialize()
		{
			ApplyFPSSettings();

			PersistentSettings.OnFPSLimitChanged += HandleSettingChanged;
			PersistentSettings.OnVSyncChanged += HandleSettingChanged;
		}

		/// <summary>
		/// Both events share this handler; the argument is ignored and both settings are read
		/// again.
		/// </summary>
		private static void HandleSettingChanged(int obj)
		{
			ApplyFPSSettings();
		}

		private static void ApplyFPSSettings()
		{
			int vsync = PersistentSettings.VSync;
			int fps = PersistentSettings.FPSLimit;

			QualitySettings.vSyncCount = vsync;
			// While VSync is on, the frame rate is left to the platform default (-1) and the limit
			// is ignored. Example: vsync 0 with a limit of 60 gives a target of 60.
			Application.targetFrameRate = vsync > 0 ? -1 : fps;
		}

		/// <summary>
		/// Command version to set the FPS limit.
		/// </summary>
		[ConsoleCommand("SetFPSLimit", "Sets the FPS limit. Use 0 for unlimited.")]
		private static void SetFPSLimitCommand(Action<string, bool> response, int limit)
		{
			PersistentSettings.FPSLimit = limit;
			PlayerPrefs.Save();
			response($"FPS limit set to: {limit}", true);
		}

		/// <summary>
		/// Command version to set the VSync level.
		/// </summary>
		[ConsoleCommand("SetVSync", "Sets the VSync level.")]
		private static void SetVSyncCommand(Action<string, bool> response, int vsync)
		{
			PersistentSettings.VSync = vsync;
			PlayerPrefs.Save();
			response($"VSync set to: {vsync}", true);
		}
	}
}
