// The GameLevel scene: a level is played here. GameController builds the level (the pieces from the LevelPrefabs
// prefab) in its Awake; the truck, its cargo of immigrants, the HUD, the camera and the countdown are the scene's.
// Order is Awake order: the HUD sets the shared GUI controller and BoxColliderCreator its singleton before
// GameController wakes. The level editor loads this scene on top of its own (additively).
using UnityEngine;

namespace Player
{
	internal static class GameLevelScene
	{
		// the immigrants in the truck at the start (the most any level's medals ask for is 5)
		const int Immigrants = 6;

		public static void Build()
		{
			Scene.Root("FadePlane", typeof(FadePlane)).layer = Layers.fadePlaneLayer;
			Scene.Root("Achievement", typeof(Achievement));
			GameGUIController gui = Hud();

			GameObject controllerGO = Scene.Root("GameController", typeof(BoxColliderCreator), typeof(LevelThemeManager), typeof(LevelTimer),
				typeof(GameInput), typeof(DirtDecoSpawner), typeof(AudioSource), typeof(GameController));
			GameController controller = controllerGO.GetComponent<GameController>();
			gui.menu = controller;
			controller.guiCtrl = gui;
			controller.musicAudio = controllerGO.GetComponent<AudioSource>();
			controller.musicAudio.playOnAwake = false;
			controller.levelTimer = controllerGO.GetComponent<LevelTimer>();
			controller.levelThemeManager = controllerGO.GetComponent<LevelThemeManager>();
			controller.uDecoSpawner = controllerGO.GetComponent<DirtDecoSpawner>();
			controller.uDecoSpawner.dirtItem = Scene.Prefab("dirtItem", null, typeof(MeshRenderer));
			controller.bottomHUDAnimation = gui.bottomHUD.animation;
			controller.topHUDAnimation = gui.transform.Find("TopHUD").animation;
			controllerGO.GetComponent<GameInput>().doubleTapTime = 0.3f;

			Countdown(controller.levelTimer);

			GameObject camera = Scene.Root("Main Camera", typeof(Camera), typeof(TruckCamera));
			camera.tag = "MainCamera";
			// the level runs along z; the camera stands aside on x, looking back at it, in perspective (the level editor
			// zooms by moving it nearer)
			camera.transform.rotation = Quaternion.Euler(0f, -90f, 0f);
			camera.camera.orthographic = false;
			TruckCamera follow = camera.GetComponent<TruckCamera>();
			follow.smoothTime = 0.3f;
			follow.offset = new Vector3(30f, 2f, 8f);
			controller.gameCamScript = follow;

			GameObject car = Car();
			follow.target = car.transform;
			camera.transform.position = car.transform.position + follow.offset;
			controller.carRb = car.rigidbody;
			controller.carAudio = car.GetComponent<AudioSource>();

			Cargo(car);
		}

		// the HUD: its own camera, the cargo count, the pause button, the pause and car-flip menus, the progress bar.
		// The HUD camera looks along x at the pieces Depth ahead of it (the screen's right is -z, its top +y); the code
		// puts HUD pieces there (GameGUIController's offscreen positions, the level editor's tabs).
		const float Depth = 108f;

		static GameGUIController Hud()
		{
			GameObject hud = Scene.Root("HUD", typeof(GameGUIController));
			hud.transform.position = new Vector3(0f, 200f, 0f);
			GameGUIController gui = hud.GetComponent<GameGUIController>();
			gui.cam = HudChild(hud, "HUDCamera", typeof(Camera)).camera;
			gui.cam.transform.rotation = Quaternion.Euler(0f, 90f, 0f);
			gui.cam.orthographicSize = 8f;
			gui.cameraMoveAxes = new Int3(0, 0, 0);

			gui.bottomHUD = HudChild(hud, "BottomHUD", typeof(Animation));
			gui.bottomHUD.transform.localPosition = new Vector3(Depth, -7f, 0f);
			// the level editor hides and shows the bottom HUD and the pause button by these clips
			gui.bottomHUD.animation.clips.AddRange(new[] { Clip("gameHUDHide"), Clip("gameHUDShow") });
			gui.numCaughtImmigrantsText = HudChild(gui.bottomHUD, "cargoCount", typeof(TextMesh), typeof(Animation)).GetComponent<TextMesh>();
			gui.numCaughtImmigrantsText.text = "0";
			// a "+1" or "-1" that its animation shows by the count; hidden until used
			gui.immigrantCountFXPrefab = Scene.Prefab("immigrantCountFX", null, typeof(TextMesh), typeof(Animation));
			gui.immigrantCountFXPrefab.renderer.enabled = false;
			gui.initialFXCount = 2;
			// the pause button at the top left
			gui.pauseParentT = HudChild(hud, "Pause", typeof(Animation)).transform;
			gui.pauseParentT.localPosition = new Vector3(Depth, 7f, 9.5f);
			gui.pauseParentT.animation.clips.AddRange(new[] { Clip("gamePauseButtonAppear"), Clip("gamePauseButtonDisappear") });
			MenuButton(gui.pauseParentT.gameObject, "pause");
			HudChild(hud, "TopHUD", typeof(Animation)).transform.localPosition = new Vector3(Depth, 7f, 0f);
			HudChild(hud, "ProgressBar", typeof(LevelProgress)).transform.localPosition = new Vector3(Depth, 6f, 0f);

			// the menus slide down from above the HUD when shown
			gui.menuVisiblePosition = gui.menuVisiblePositioniPhone = hud.transform.position + new Vector3(Depth, 0f, 0f);
			gui.menuHiddenPosition = gui.menuHiddenPositioniPhone = hud.transform.position + new Vector3(Depth, 20f, 0f);
			gui.menuMoveTime = 0.5f;
			gui.pauseMenu = Menu(hud, "PauseMenu", gui.menuHiddenPosition, "resume", "restart", "backtomenu", "backtolevelselect");
			gui.carFlipMenu = Menu(hud, "CarFlipMenu", gui.menuHiddenPosition, "restart", "backtomenu", "backtolevelselect");
			return gui;
		}

		internal static AnimationClip Clip(string name)
		{
			return new AnimationClip(name, 0.5f);
		}

		static GameObject HudChild(GameObject parent, string name, params System.Type[] components)
		{
			GameObject go = Scene.Child(parent, name, components);
			go.transform.localPosition = Vector3.zero;
			go.layer = Layers.hudLayer;
			return go;
		}

		static GameObject Menu(GameObject hud, string name, Vector3 hidden, params string[] actions)
		{
			GameObject menu = HudChild(hud, name);
			menu.transform.position = hidden;
			foreach (string action in actions) MenuButton(menu, action);
			return menu;
		}

		static void MenuButton(GameObject parent, string action)
		{
			GameObject go = HudChild(parent, action + "Button", typeof(MeshRenderer), typeof(BoxCollider), typeof(Button));
			go.GetComponent<Button>().action = action;
		}

		// the numbers 3, 2, 1 and GO, each shown by its animation
		static void Countdown(LevelTimer timer)
		{
			GameObject root = Scene.Root("Countdown", typeof(global::Countdown));
			global::Countdown countdown = root.GetComponent<global::Countdown>();
			countdown.levelTimer = timer;
			countdown.countdownNumberPrefabs = new[] { Number(root, "3"), Number(root, "2"), Number(root, "1") };
			countdown.goPrefab = Number(root, "Go");
		}

		static GameObject Number(GameObject root, string name)
		{
			return Scene.Child(root, name, typeof(MeshRenderer), typeof(Animation));
		}

		// the truck at the start of the level, its wheels on the ground (height 0)
		static GameObject Car()
		{
			GameObject car = Scene.Root("Car", typeof(Rigidbody), typeof(BoxCollider), typeof(AudioSource), typeof(JCar), typeof(JControlledCar),
				typeof(TruckWeightStabilizer), typeof(CarUtil), typeof(Powerup), typeof(RigidbodyNonKinematicInEditor), typeof(BabyLauncher), typeof(SlowAllAudio));
			car.layer = Layers.carLayer;
			car.transform.position = new Vector3(0f, 1f, 2f);
			car.GetComponent<BoxCollider>().size = new Vector3(2f, 1.5f, 4f);
			car.GetComponent<AudioSource>().loop = true;

			JControlledCar drive = car.GetComponent<JControlledCar>();
			drive.wheels = new[] { Part(car, "wheelFront", new Vector3(0f, -0.5f, 1.5f)).transform, Part(car, "wheelBack", new Vector3(0f, -0.5f, -1.5f)).transform };
			foreach (Transform wheel in drive.wheels) wheel.gameObject.layer = Layers.wheelLayer;
			Part(car, "carPlane", Vector3.zero, typeof(MeshRenderer));

			GameObject cargo = Part(car, "cargoTrigger", new Vector3(0f, 1f, -0.8f), typeof(BoxCollider), typeof(CargoTrigger));
			cargo.layer = Layers.cargoTriggerLayer;
			cargo.GetComponent<BoxCollider>().isTrigger = true;
			cargo.GetComponent<BoxCollider>().size = new Vector3(2f, 2f, 2.4f);
			GameObject flip = Part(car, "flipTrigger", new Vector3(0f, 1f, 0f), typeof(BoxCollider), typeof(CarFlip));
			flip.GetComponent<BoxCollider>().isTrigger = true;

			TruckWeightStabilizer stabilizer = car.GetComponent<TruckWeightStabilizer>();
			stabilizer.trig = cargo.GetComponent<CargoTrigger>();
			stabilizer.jcc = drive;
			stabilizer.forceMultiplier = 2f;
			stabilizer.pos = new Vector3(0f, 0f, -1f);

			Powerup powerup = car.GetComponent<Powerup>();
			powerup.cargoNet = Part(car, "cargoNet", new Vector3(0f, 1.5f, -0.8f), typeof(MeshRenderer));
			GameObject rocketGO = Part(car, "rocket", new Vector3(0f, 0f, -2f), typeof(Rocket));
			Rocket rocket = rocketGO.GetComponent<Rocket>();
			rocket.jcontrolledcar = drive;
			rocket.powerup = powerup;
			rocket.emitters = new[] { Part(rocketGO, "flame", Vector3.zero, typeof(ParticleEmitter)).GetComponent<ParticleEmitter>() };
			rocket.boostAmount = 2f;
			powerup.rocket = rocket;

			BabyLauncher launcher = car.GetComponent<BabyLauncher>();
			launcher.babyPrefab = BabyPrefab();
			launcher.cargoTrigger = stabilizer.trig;
			launcher.carRigidbody = car.rigidbody;
			launcher.babyLaunchPoint = Part(car, "babyLaunchPoint", new Vector3(0f, 3f, -3f)).transform;
			launcher.babyLaunchVelocityRangeY = new Vector2(4f, 6f);
			launcher.babyLaunchVelocityRangeZ = new Vector2(2f, 4f);
			launcher.babyLaunchRotationRangeX = new Vector2(-5f, 5f);
			car.GetComponent<SlowAllAudio>().jcar = car.GetComponent<JCar>();
			return car;
		}

		static GameObject Part(GameObject parent, string name, Vector3 localPosition, params System.Type[] components)
		{
			GameObject go = Scene.Child(parent, name, components);
			go.transform.localPosition = localPosition;
			return go;
		}

		// a baby: an immigrant thrown from behind the truck when it passes a baby marker
		static GameObject BabyPrefab()
		{
			GameObject baby = Scene.Prefab("baby", null, typeof(Rigidbody), typeof(BoxCollider), typeof(ConfigurableJoint), typeof(ConstantForce), typeof(Baby));
			baby.layer = Layers.immigrantLayer;
			GameObject body = Scene.Child(baby, "body", typeof(MeshRenderer), typeof(SnuggleChanges));
			body.GetComponent<SnuggleChanges>().snuggleMaterial = new[] { new SnuggleChanges.SnuggleMaterial() };
			return baby;
		}

		// the immigrants riding in the truck's cargo bed
		static void Cargo(GameObject car)
		{
			GameObject all = Scene.Root("allImmigrants", typeof(ImmigrantManager), typeof(AnimalSounds));
			all.GetComponent<ImmigrantManager>().animalSounds = all.GetComponent<AnimalSounds>();
			for (int i = 0; i < Immigrants; i++)
			{
				GameObject immigrant = Scene.Child(all, "Immigrant" + i, typeof(Rigidbody), typeof(BoxCollider), typeof(ConfigurableJoint),
					typeof(ConstantForce), typeof(MeshRenderer), typeof(Immigrant), typeof(Ride));
				immigrant.layer = Layers.immigrantLayer;
				immigrant.transform.position = car.transform.position + new Vector3(0f, 1f, -1.6f + 0.5f * (i % 3)) + new Vector3(0f, 0.6f * (i / 3), 0f);
				immigrant.GetComponent<Immigrant>().audioIdx = i;
			}
		}

		// No physics runs here, so a rigidbody's velocity stays what it is set to. In the game the immigrants ride a
		// bouncing truck and are never quite at rest while physics moves them; Immigrant's stuck check (a velocity of
		// exactly zero for 0.3 s) would otherwise kill them all at the start. This stands for that ride: the small motion
		// physics gives them when the level starts, and again each time the level editor's test play sets them moving
		// (its return to editing puts them back at rest).
		internal class Ride : MonoBehaviour
		{
			void Start()
			{
				Move();
				if (Utilities.IsLevelEditor) LevelEditor.singleton.LevelEditorModeChanged += Moved;
			}

			void Moved(bool editModeEntered)
			{
				if (!editModeEntered) Move();
			}

			void Move()
			{
				rigidbody.velocity = new Vector3(0f, 0.05f, 0f);
			}

			void OnDestroy()
			{
				if (LevelEditor.singleton != null) LevelEditor.singleton.LevelEditorModeChanged -= Moved;
			}
		}
	}
}
