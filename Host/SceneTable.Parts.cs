// The Host's table, the parts that no code adds (issue 12): each goes on the object of a scene where its names and
// fields say it belongs. The scene builders call these: Settings calls SettingsSwitches, LevelSelection calls
// LevelDebugMenu, the Chase Archie scene calls TouchMarkers on its camera.
using UnityEngine;

public static partial class SceneTable
{
	/// <summary>
	/// The settings' two on/off switches (subtitles, tilt) show "On" or "Off" on the side their knob leaves free,
	/// with the matching sprite (SliderOnOff).
	/// </summary>
	public static void SettingsSwitches(SettingsMenu menu)
	{
		foreach (UISlider slider in new[] { menu.SliderSubtitles, menu.SliderAccelerometerEnable })
		{
			SliderOnOff onOff = slider.gameObject.AddComponent<SliderOnOff>();
			SetField(onOff, "_slider", slider);
			SetField(onOff, "_locOnOff", Label("OnOffLabel", slider.gameObject).gameObject.AddComponent<SellariaLocalize>());
			SetField(onOff, "_keyOn", "Settings_On");
			SetField(onOff, "_keyOff", "Settings_Off");
			SetField(onOff, "_offsetText", 20f);
			SetField(onOff, "_spriteOn", Add<UISprite>("SpriteOn", slider.gameObject));
			SetField(onOff, "_spriteOff", Add<UISprite>("SpriteOff", slider.gameObject));
		}
	}

	/// <summary>
	/// Level select's debug panel (shown when BuildConfig_Data.LevelSelectDebugMenu is set and its button is
	/// pressed): the player's level, one up or down through the save (DebugMenu).
	/// </summary>
	public static void LevelDebugMenu(LevelSelect menu)
	{
		DebugMenu debug = Add<DebugMenu>("DebugMenu", menu.gameObject);
		SetField(debug, "_labelLevel", Label("DebugLevel", debug.gameObject));
		menu.DebugMenuObject = debug.gameObject;
	}

	/// <summary>
	/// A marker under each finger on the screen (TouchIndicator on the camera, two emitters).
	/// </summary>
	public static void TouchMarkers(Camera camera)
	{
		TouchIndicator indicator = camera.gameObject.AddComponent<TouchIndicator>();
		indicator.mto_touchIndicatorEffects = new[] { Add<ParticleEmitter>("TouchMarker0"), Add<ParticleEmitter>("TouchMarker1") };
	}
}
