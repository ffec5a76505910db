// The "LevelPrefabs" prefab (Resources.Load by LevelPrefabs.Prefabs): one blank-art prefab per `type` name the level
// XMLs use, each holding what its scripts reach: ground and ceiling tiles (GroundTile, a front mesh, a collision mesh
// on layer Ground that BoxColliderCreator turns into boxes), the end flag, decorations, obstacles, the specials and
// the Tutorial's signs. A tile is 40 long along z from its position; its surface starts and ends at height 0.
using System;
using UnityEngine;

namespace Player
{
	internal static class LevelPrefabs
	{
		const float TileLength = 40f;

		public static void Build()
		{
			global::LevelPrefabs set = Scene.Prefab("LevelPrefabs", "LevelPrefabs", typeof(global::LevelPrefabs)).GetComponent<global::LevelPrefabs>();
			set.prefabs = new[] {
				Tile("startWithCollider", 0f), Tile("ground", 0f), Tile("groundUp", 4f), Tile("groundDown", -3f), EndFlag(),
				Ceiling("cave_ceiling_start"), Ceiling("cave_ceiling"),
				Piece("cactus", "decoration"), Piece("rock", "decoration"), Piece("tree", "decoration"),
				Crate(), Tnt(), TeeterTotter(),
				Rocket(), Elevator(), Piston(), Birds(), Squirrel(), DropShip(), JumpPlatform(),
				Sign("tutorialSign1", "Hold the Right Arrow to drive.\nThe Left Arrow brakes and backs up."),
				Sign("tutorialSign2", "Drive gently, or your\npassengers fall out!"),
				TutorialImmigrants(), Piece("tutorialEnd", "special", typeof(TutorialEndGameHandler)),
				Piece("babyMarker", "babyMarker"),
			};
		}

		// a blank piece: the root tagged as the level editor sorts it, with a renderer to select it by
		static GameObject Piece(string name, string tag, params Type[] components)
		{
			GameObject go = Scene.Prefab(name, null, components);
			go.tag = tag;
			// A renderer is added only when the given components brought none.
			if (go.GetComponent<Renderer>() == null) go.AddComponent(typeof(MeshRenderer));
			return go;
		}

		// a ground tile whose surface rises (or dips) by middle at its centre
		static GameObject Tile(string name, float middle)
		{
			// no renderer on the root: the level's length is measured on the first renderer found in a tile (its front)
			GameObject tile = Scene.Prefab(name, null, typeof(GroundTile));
			tile.tag = "ground";
			tile.GetComponent<GroundTile>().tileLength = TileLength;
			// Three points along the tile: start, centre, end. groundUp gives (z 0, y 0), (20, 4),
			// (40, 0).
			float[] zs = { 0f, TileLength / 2, TileLength };
			float[] ys = { 0f, middle, 0f };

			GameObject front = Scene.Child(tile, "front", typeof(MeshFilter), typeof(MeshRenderer));
			front.tag = "front";
			// The front is a band 10 deep hanging below the surface, in the plane x = 0.
			front.GetComponent<MeshFilter>().mesh = Strip(zs, ys, (z, y) => new[] { new Vector3(0f, y, z), new Vector3(0f, y - 10f, z) });

			CollisionMesh(tile, "ground_colMesh", zs, ys);
			return tile;
		}

		// the tile's surface as a band across the level, on layer Ground
		static void CollisionMesh(GameObject tile, string name, float[] zs, float[] ys)
		{
			GameObject collision = Scene.Child(tile, name, typeof(MeshCollider));
			collision.layer = Layers.groundLayer;
			// The collision band is 8 wide across the level (x -4..4) at the surface's height.
			collision.GetComponent<MeshCollider>().sharedMesh = Strip(zs, ys, (z, y) => new[] { new Vector3(-4f, y, z), new Vector3(4f, y, z) });
		}

		// pairs of vertices along z, joined into a band of triangles
		static Mesh Strip(float[] zs, float[] ys, Func<float, float, Vector3[]> pair)
		{
			Vector3[] vertices = new Vector3[zs.Length * 2];
			// n points make 2n vertices and n-1 quads of 6 indices each; three points give 6
			// vertices and 12 indices.
			int[] triangles = new int[(zs.Length - 1) * 6];
			for (int i = 0; i < zs.Length; i++)
			{
				pair(zs[i], ys[i]).CopyTo(vertices, i * 2);
				if (i == 0) continue;
				int a = (i - 1) * 2;
				// Each quad is two triangles sharing the a+1, a+2 edge.
				new[] { a, a + 1, a + 2, a + 2, a + 1, a + 3 }.CopyTo(triangles, (i - 1) * 6);
			}
			Mesh mesh = new Mesh();
			// Vertices go in before triangles: Unity rejects triangle indices beyond the current
			// vertex count.
			mesh.vertices = vertices;
			mesh.triangles = triangles;
			return mesh;
		}

		// the last tile: a pole near its end with the flag that rises when the truck drives through its trigger
		static GameObject EndFlag()
		{
			GameObject tile = Tile("EndFlag", 0f);
			// An 8 wide, 20 high trigger, only 2 deep along z, around the tile's origin.
			tile.AddComponent(typeof(BoxCollider));
			tile.GetComponent<BoxCollider>().isTrigger = true;
			tile.GetComponent<BoxCollider>().size = new Vector3(8f, 20f, 2f);
			Flag flag = (Flag)tile.AddComponent(typeof(Flag));
			GameObject pole = Scene.Child(tile, "pole", typeof(MeshRenderer));
			// Scaled to 10 high and centred at 5, the pole spans 0..10. The flag starts at 1 and
			// rises to flagTop at 9.
			pole.transform.localPosition = new Vector3(0f, 5f, 0f);
			pole.transform.localScale = new Vector3(0.2f, 10f, 0.2f);
			flag.flagPoleRenderer = pole.renderer;
			flag.flagT = Scene.Child(tile, "flag", typeof(MeshRenderer)).transform;
			flag.flagT.localPosition = new Vector3(0f, 1f, 0f);
			flag.maxFlagHeightTransform = Scene.Child(tile, "flagTop").transform;
			flag.maxFlagHeightTransform.localPosition = new Vector3(0f, 9f, 0f);
			flag.fireworkSpawner = Scene.Child(tile, "fireworks", typeof(FireworkSpawner)).GetComponent<FireworkSpawner>();
			flag.fireworkSpawner.explosions = new[] { Scene.Prefab("firework", null, typeof(ParticleEmitter)) };
			flag.fireworkSpawner.range = 5f;
			return tile;
		}

		// a ground piece turned upside down about the level's axis: the level editor pushes its (local) bottom up into the rock
		static GameObject Ceiling(string name)
		{
			GameObject tile = Scene.Prefab(name, null, typeof(GroundTile));
			tile.tag = "ceiling";
			tile.GetComponent<GroundTile>().tileLength = TileLength;
			GameObject front = Scene.Child(tile, "front", typeof(MeshFilter), typeof(MeshRenderer));
			front.tag = "front";
			// Only two points: a ceiling piece is flat.
			front.GetComponent<MeshFilter>().mesh = Strip(new[] { 0f, TileLength }, new[] { 0f, 0f },
				(z, y) => new[] { new Vector3(0f, y, z), new Vector3(0f, y - 10f, z) });
			CollisionMesh(tile, "ceiling_colMesh", new[] { 0f, TileLength }, new[] { 0f, 0f });
			// Turned 180° about z, so y flips and the front band, 10 deep below the surface, ends
			// up above it.
			tile.transform.rotation = Quaternion.Euler(0f, 0f, 180f);
			return tile;
		}

		// a body of the obstacle layer on a child, so the level editor can put it back at its root
		static GameObject Body(GameObject root, string name, int layer, params Type[] components)
		{
			GameObject body = Scene.Child(root, name, components);
			body.layer = layer;
			body.AddComponent(typeof(MeshRenderer));
			return body;
		}

		static GameObject Crate()
		{
			GameObject crate = Piece("crate", "obstacle");
			Body(crate, "box", Layers.obstacleLayer, typeof(Rigidbody), typeof(BoxCollider), typeof(RigidbodyNonKinematicInEditor));
			return crate;
		}

		static GameObject Tnt()
		{
			GameObject root = Piece("TNT", "obstacle");
			TNT tnt = Body(root, "tnt", Layers.TNTLayer, typeof(Rigidbody), typeof(BoxCollider), typeof(TNT)).GetComponent<TNT>();
			tnt.explosionPrefab = Scene.Prefab("explosion", null, typeof(ParticleEmitter));
			tnt.impactForExplosion = 5f;
			tnt.explosionForce = 300f;
			tnt.explosionRadius = 5f;
			return root;
		}

		static GameObject TeeterTotter()
		{
			GameObject root = Piece("teeterTotter", "obstacle", typeof(global::TeeterTotter));
			// cubeTOP sits 0.5 above cubeBOT.
			Body(root, "cubeTOP", Layers.obstacleLayer, typeof(Rigidbody), typeof(BoxCollider)).transform.localPosition = new Vector3(0f, 0.5f, 0f);
			Body(root, "cubeBOT", Layers.obstacleLayer, typeof(Rigidbody), typeof(BoxCollider));
			return root;
		}

		// the rocket sign: it spins until the truck drives through it and takes the sign, the piece staying in the level
		static GameObject Rocket()
		{
			GameObject rocket = Piece("rocket", "special", typeof(BoxCollider), typeof(RotateMe), typeof(DeleteItemOnTriggerEnter));
			rocket.GetComponent<BoxCollider>().isTrigger = true;
			RotateMe spin = rocket.GetComponent<RotateMe>();
			spin.y = true;
			spin.speed = 90f;
			rocket.GetComponent<DeleteItemOnTriggerEnter>().itemToDelete = Scene.Child(rocket, "sign", typeof(MeshRenderer));
			return rocket;
		}

		// a trigger that raises its platform: Elevator or JumpPlatform
		static GameObject Raiser(string name, Type type, float speed, float height)
		{
			GameObject root = Piece(name, "special", typeof(BoxCollider), type);
			root.GetComponent<BoxCollider>().isTrigger = true;
			Transform platform = Body(root, "platform", Layers.groundLayer, typeof(Rigidbody), typeof(BoxCollider), typeof(RigidbodyNonKinematicInEditor)).transform;
			// The two scripts have their own fields, so each is set through its own type; any type
			// other than Elevator is treated as JumpPlatform.
			if (type == typeof(global::Elevator))
			{
				global::Elevator elevator = root.GetComponent<global::Elevator>();
				elevator.elevator = platform;
				elevator.speed = speed;
				elevator.heightDelta = height;
			}
			else
			{
				global::JumpPlatform jump = root.GetComponent<global::JumpPlatform>();
				jump.platform = platform;
				jump.speed = speed;
				jump.heightDelta = height;
			}
			return root;
		}

		/// <summary>
		/// The elevator rises slowly and high (speed 5, 6 up); the jump platform rises fast and low
		/// (20, 3 up).
		/// </summary>
		static GameObject Elevator() { return Raiser("elevator", typeof(global::Elevator), 5f, 6f); }

		static GameObject JumpPlatform() { return Raiser("jumpPlatform", typeof(global::JumpPlatform), 20f, 3f); }

		// a row of pistons, spawned one by one from the special's position
		static GameObject Piston()
		{
			GameObject root = Piece("piston", "special", typeof(PistonBuilder));
			// A prefab of its own rather than a child, since PistonBuilder spawns copies of it.
			GameObject piston = Scene.Prefab("pistonHead", null, typeof(Rigidbody), typeof(BoxCollider), typeof(MeshRenderer), typeof(global::Piston));
			piston.layer = Layers.obstacleLayer;
			root.GetComponent<PistonBuilder>().pistonToSpawn = piston;
			return root;
		}

		// a sprite sheet of 4 x 2 frames
		static SheetSingleAnimation Sheet(GameObject parent, string name, Vector3 position)
		{
			GameObject go = Scene.Child(parent, name, typeof(MeshRenderer), typeof(SheetSingleAnimation));
			go.transform.localPosition = position;
			SheetSingleAnimation sheet = go.GetComponent<SheetSingleAnimation>();
			// 4 columns by 2 rows make 8 frames.
			sheet.columns = 4;
			sheet.rows = 2;
			return sheet;
		}

		static GameObject Birds()
		{
			GameObject root = Piece("birds", "special", typeof(BoxCollider), typeof(TriggerBirds));
			root.GetComponent<BoxCollider>().isTrigger = true;
			root.GetComponent<TriggerBirds>().birdSpeed = 10f;
			root.GetComponent<TriggerBirds>().birds = new[] {
				Sheet(root, "bird0", new Vector3(0f, 1f, 3f)), Sheet(root, "bird1", new Vector3(0f, 2f, 5f)), Sheet(root, "bird2", new Vector3(0f, 1.5f, 7f)) };
			return root;
		}

		static GameObject Squirrel()
		{
			GameObject root = Piece("squirrel", "special", typeof(BoxCollider), typeof(TriggerSquirrel));
			root.GetComponent<BoxCollider>().isTrigger = true;
			TriggerSquirrel trigger = root.GetComponent<TriggerSquirrel>();
			trigger.squirrel = Sheet(root, "squirrel", new Vector3(0f, -1f, 8f));
			trigger.squirrelEndPosition = Scene.Child(root, "squirrelEnd").transform;
			// The squirrel runs along z from 8 to -4, 1 below the special.
			trigger.squirrelEndPosition.localPosition = new Vector3(0f, -1f, -4f);
			trigger.speed = 0.5f;
			return root;
		}

		// it flies back along the level and drops one of its cargos (an immigrant or a TNT crate) by parachute
		static GameObject DropShip()
		{
			GameObject root = Piece("dropShip", "special", typeof(BoxCollider), typeof(global::DropShip));
			root.GetComponent<BoxCollider>().isTrigger = true;
			global::DropShip ship = root.GetComponent<global::DropShip>();
			GameObject immigrant = Scene.Prefab("droppedImmigrant", null, typeof(Rigidbody), typeof(BoxCollider), typeof(ConfigurableJoint),
				typeof(ConstantForce), typeof(MeshRenderer), typeof(Immigrant));
			immigrant.layer = Layers.immigrantLayer;
			GameObject tnt = Scene.Prefab("droppedTNT", null, typeof(Rigidbody), typeof(BoxCollider), typeof(MeshRenderer), typeof(TNT));
			tnt.layer = Layers.TNTLayer;
			// The same explosion settings as the TNT piece; keep the two alike.
			tnt.GetComponent<TNT>().explosionPrefab = Scene.Prefab("explosion", null, typeof(ParticleEmitter));
			tnt.GetComponent<TNT>().impactForExplosion = 5f;
			tnt.GetComponent<TNT>().explosionForce = 300f;
			tnt.GetComponent<TNT>().explosionRadius = 5f;
			ship.cargos = new[] { immigrant, tnt };
			ship.velocityZRandomness = new Vector2(-2f, 2f);
			ship.parachutePrefab = Scene.Prefab("parachute", null, typeof(MeshRenderer));
			return root;
		}

		// a bubble that pops up (TutorialBubble) with its text
		static TutorialBubble Bubble(GameObject parent, string text)
		{
			GameObject go = Scene.Child(parent, "bubble", typeof(MeshRenderer), typeof(TutorialBubble));
			TutorialBubble bubble = go.GetComponent<TutorialBubble>();
			bubble.bubbleText = Scene.Child(go, "text", typeof(TextMesh)).GetComponent<TextMesh>();
			// One text for all three platform strings, so the bubble shows it whichever one it
			// picks.
			bubble.tutString = bubble.tutStringiOS = bubble.tutStringBM = text;
			return bubble;
		}

		static GameObject PressSpace(GameObject parent)
		{
			GameObject go = Scene.Child(parent, "pressSpace", typeof(TextMesh), typeof(global::PressSpace));
			go.GetComponent<global::PressSpace>().tm = go.GetComponent<TextMesh>();
			return go;
		}

		// a sign: the truck passing it pauses the game and pops up its bubble (and, on the first, a picture of the keys)
		static GameObject Sign(string name, string text)
		{
			GameObject sign = Piece(name, "special", typeof(BoxCollider), typeof(TutorialTrigger));
			sign.GetComponent<BoxCollider>().isTrigger = true;
			TutorialTrigger trigger = sign.GetComponent<TutorialTrigger>();
			trigger.tutBubble = Bubble(sign, text);
			trigger.pressSpace = PressSpace(sign);
			// Only the first sign has the keys picture, tied to its own bubble.
			if (name == "tutorialSign1")
			{
				TutorialSingleBubble keys = (TutorialSingleBubble)sign.AddComponent(typeof(TutorialSingleBubble));
				keys.myBubble = Scene.Child(sign, "keysBubble", typeof(MeshRenderer));
				keys.parentBubble = trigger.tutBubble;
			}
			return sign;
		}

		// the bubble shown when the first caught immigrant dies
		static GameObject TutorialImmigrants()
		{
			GameObject root = Piece("tutorialImmigrants", "special", typeof(global::TutorialImmigrants));
			global::TutorialImmigrants tutorial = root.GetComponent<global::TutorialImmigrants>();
			// The bubble is a separate prefab, not a child of the special.
			tutorial.bubble = Scene.Prefab("immigrantBubble", null);
			Bubble(tutorial.bubble, "Oops! Keep your passengers\nin the truck to score.");
			tutorial.pressSpace = PressSpace(root);
			return root;
		}
	}
}
