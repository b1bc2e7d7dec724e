// The scenario scene that a reset of the game loads: the level, the traffic, ScenarioController with its car, the
// camera that follows it and the driving controls (the nitro button stays hidden under GameStatus.SCENARIO).
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
	static partial void Scenario()
	{
		Add<LevelController>("Level", null, level =>
		{
			level.roadCurveX = new AnimationCurve();
			level.roadCurveY = new AnimationCurve();
			level.shakingCurve = new AnimationCurve();
			level.weatherDatas = Enum.GetValues(typeof(WeatherType)).Cast<WeatherType>()
				.Select(w => new WeatherData { name = w.ToString(), weatherType = w, skyLight = Object("sky" + w, level.transform).transform }).ToArray();
			Add<LevelTile>("road", level.transform, tile => { tile.size = 100; tile.repeat = 4; });
		});
		Add<TrafficController>("Traffic", null, traffic =>
		{
			traffic.trafficPrefabs = new[] { "Sedan", "Van", "Truck" }.Select(n => Resources.Load<GameObject>("Traffic/" + n)).ToArray();
			traffic.policePrefab = Resources.Load<GameObject>("Traffic/Police");
		});
		Add<CameraController>("Main Camera", null, camera =>
		{
			camera.tag = "MainCamera";
			camera.cam = camera.gameObject.AddComponent<Camera>();
			camera.gameObject.AddComponent<MobileColorGrading>();
			camera.gameObject.AddComponent<TiltShiftHdr>();
			camera.cameraSettings = new[] { CameraMode.TOP, CameraMode.BACK, CameraMode.HOOD, CameraMode.INTERIOR }.Select(m => new CameraSettings { name = m.ToString(), mode = m, fov = 60 }).ToArray();
			camera.skyboxGO = Object("Skybox");
			camera.waterDrops = Object("WaterDrops", camera.transform, false, false);
			camera.snowDrops = Object("SnowDrops", camera.transform, false, false);
			camera.lightning = Object("LightningFlash", camera.transform, false, false);
			camera.cameraShakeCurveX = new AnimationCurve();
		});
		Transform canvas = Object("Canvas", null, true).transform;
		canvas.gameObject.AddComponent<Canvas>();
		Add<InputController>("Controls", canvas, controls =>
		{
			controls.controlModeMappings = Enum.GetValues(typeof(ControlMode)).Cast<ControlMode>().Select(m =>
			{
				Transform root = Object(m.ToString(), controls.transform, true, false).transform;
				return new ControlModeMapping { id = m.ToString(), controlMode = m, rootGO = root.gameObject, gasSprite = UI<Image>("gas", root), brakeSprite = UI<Image>("brake", root) };
			}).ToArray();
			controls.nitroButtonGO = Button("Nitro", controls.transform, controls.nitroPointerDown).gameObject;
			Button("Camera", controls.transform, controls.toggleCamera);
		});
		Object("Scenario").AddComponent<ScenarioController>();
		Sound();
	}
}
