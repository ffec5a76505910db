// The "LevelSelect" prefab (Resources.Load by LevelSelect.Singleton) with its whole tree: the level list and its item
// prefabs, the medal regions, the bucket progress bar, the tabs and buttons the code reaches, and the tutorial prefabs.
using UnityEngine;

namespace Player
{
	internal static class LevelSelectPrefab
	{
		public static void Build()
		{
			// Registered under the path "LevelSelect", so a Resources.Load of that name finds this
			// object; the fields this method leaves unset get blanks when Prefabs.Register ends
			// with Scene.Finish.
			GameObject root = Scene.Prefab("LevelSelect", "LevelSelect", typeof(LevelSelect));
			LevelSelect select = root.GetComponent<LevelSelect>();
			// Children with no components, made only so that objects of these names sit under the
			// root.
			Scene.Child(root, "LevelListBackground");
			// the parts that slide in at the end of a run
			Scene.Child(root, "TopBanner");
			Scene.Child(root, "CenterArea");
			Scene.Child(root, "BottomBanner");

			// The trophy case is built first because NextMedalRegion stores a reference to it.
			select.trophyCase = TrophyCase(root);
			select.nextMedalRegion = NextMedalRegion(root, select.trophyCase);
			// Reads the renderer that NextMedalRegion just made, so it must come after the
			// previous line.
			select.nextMedalT = select.nextMedalRegion.nextMedalRenderer.transform;
			select.bestRunRegion = BestRunRegion(root);
			select.bucketProgressBar = ProgressBar(root);
			LevelList(root);

			// the designer's texts switch with their parent; the empty lists' texts
			select.designerParent = Scene.Child(root, "designerParent");
			select.designerHeaderText = Text(select.designerParent, "designerHeaderText", "");
			select.designerText = Text(select.designerParent, "designerText", "");
			select.emptySavedLevelsParent = Scene.Child(root, "emptySavedLevelsParent");
			Text(select.emptySavedLevelsParent, "emptySavedLevelsText", "No saved levels yet: play a portal level to keep it here.");
			// Scene.Add gives a TextMesh a MeshRenderer, so renderer here is not null; the message
			// starts hidden.
			select.noResultsFoundTextRenderer = Text(root, "noResultsFoundText", "No levels found.").renderer;
			select.noResultsFoundTextRenderer.enabled = false;

			// Each tab is only a LevelsTab component; any of its Inspector fields left null are
			// filled by Blanks.Wire at Scene.Finish.
			select.gameLevelsTab = Scene.Child(root, "GameLevelsTab", typeof(LevelsTab)).GetComponent<LevelsTab>();
			select.myLevelsTab = Scene.Child(root, "MyLevelsTab", typeof(LevelsTab)).GetComponent<LevelsTab>();
			select.communityLevelsTab = Scene.Child(root, "CommunityLevelsTab", typeof(LevelsTab)).GetComponent<LevelsTab>();
			// The button's picture and its clickable collider are separate objects; only the
			// collider object carries the Button.
			select.playLevelButton = Scene.Child(root, "playLevelButton", typeof(MeshRenderer));
			select.playlevelButtonColliderGO = Scene.Child(root, "playLevelButtonCollider", typeof(BoxCollider), typeof(Button));

			select.portalButtonsParent = Scene.Child(root, "PortalButtons");
			select.portalTabSelectionIndicator = Scene.Child(select.portalButtonsParent, "TabSelectionIndicator",
				typeof(PortalTabSelectionIndicator)).GetComponent<PortalTabSelectionIndicator>();
			// Two texts make two tutorial steps; the second, as the last, gets the arrow and the
			// highlight box.
			select.levelPortalTutorialPrefab = TutorialPrefab("LevelPortal_Tutorial", typeof(LevelPortal_Tutorial),
				"Welcome to the Level Portal: levels made by players.", "Newest, top rated, saved and searched levels are here.");
			select.levelSelectTutorialPrefab = TutorialPrefab("LevelSelect_Tutorial", typeof(LevelSelect_Tutorial),
				"Pick a level from the list.", "Play it to earn medals: they unlock more levels.");

			// A curve rising from 0 at time 0 to 1 at time 1.
			select.scrollerMoveCurve = new AnimationCurve();
			select.scrollerMoveCurve.AddKey(0f, 0f);
			select.scrollerMoveCurve.AddKey(1f, 1f);
		}

		// bronze, silver, gold, visa, smuggler's run, as the medal animation names them
		static LevelSelect_TrophyCase TrophyCase(GameObject root)
		{
			GameObject go = Scene.Child(root, "TrophyCase", typeof(LevelSelect_TrophyCase));
			LevelSelect_TrophyCase trophyCase = go.GetComponent<LevelSelect_TrophyCase>();
			// The order of these names sets the index of each renderer in earnedMedalRenderers,
			// for example index 3 for visaCard.
			string[] medals = { "bronzeMedal", "silverMedal", "goldMedal", "visaCard", "smugglersRun" };
			trophyCase.earnedMedalRenderers = new Renderer[medals.Length];
			for (int i = 0; i < medals.Length; i++)
				trophyCase.earnedMedalRenderers[i] = Scene.Child(go, medals[i], typeof(MeshRenderer)).renderer;
			// Made for its name only; no field keeps it.
			Scene.Child(go, "medalSelector", typeof(MeshRenderer));
			return trophyCase;
		}

		static LevelSelect_NextMedalRegion NextMedalRegion(GameObject root, LevelSelect_TrophyCase trophyCase)
		{
			GameObject go = Scene.Child(root, "NextMedalRegion", typeof(LevelSelect_NextMedalRegion));
			LevelSelect_NextMedalRegion region = go.GetComponent<LevelSelect_NextMedalRegion>();
			region.trophyCase = trophyCase;
			region.nextMedalRenderer = Scene.Child(go, "nextMedal", typeof(MeshRenderer)).renderer;
			// The TextMesh gets its MeshRenderer from Scene.Add, which is what renderer returns
			// here.
			region.tutorialNextMedalDescriptionRenderer = Scene.Child(go, "tutorialNextMedalDescription", typeof(TextMesh)).renderer;
			region.nextMedalRegionWords = Scene.Child(go, "nextMedalRegionWords");
			region.cargoRequirementText = Text(region.nextMedalRegionWords, "cargoRequirementText", "");
			region.timeRequirementText = Text(region.nextMedalRegionWords, "timeRequirementText", "");
			return region;
		}

		static LevelSelect_BestRunRegion BestRunRegion(GameObject root)
		{
			GameObject go = Scene.Child(root, "BestRunRegion", typeof(LevelSelect_BestRunRegion));
			LevelSelect_BestRunRegion region = go.GetComponent<LevelSelect_BestRunRegion>();
			region.cargoWordT = Scene.Child(go, "cargoWord", typeof(MeshRenderer)).transform;
			region.secondsWordT = Scene.Child(go, "secondsWord", typeof(MeshRenderer)).transform;
			// Five stars, named from 1: at i = 0 the star is "ratingStar1" and its action "rate1",
			// up to "ratingStar5" and "rate5".
			region.ratingStarTransforms = new Transform[5];
			for (int i = 0; i < 5; i++)
			{
				GameObject star = Scene.Child(go, "ratingStar" + (i + 1), typeof(MeshRenderer), typeof(BoxCollider), typeof(Button));
				star.GetComponent<Button>().action = "rate" + (i + 1);
				region.ratingStarTransforms[i] = star.transform;
			}
			return region;
		}

		// the bar is a quad stretched along x
		static BucketProgressBar ProgressBar(GameObject root)
		{
			GameObject go = Scene.Child(root, "BucketProgressBar", typeof(MeshFilter), typeof(MeshRenderer), typeof(BucketProgressBar));
			// A 4 by 1 rectangle in the x-y plane; the triangles 0,1,2 and 2,1,3 cover it, and the
			// uv coordinates map its corners to 0 and 1, so vertex 2 at (4, 0, 0) takes uv (1, 0).
			Mesh quad = new Mesh();
			quad.vertices = new[] { new Vector3(0f, 0f, 0f), new Vector3(0f, 1f, 0f), new Vector3(4f, 0f, 0f), new Vector3(4f, 1f, 0f) };
			quad.uv = new[] { new Vector2(0f, 0f), new Vector2(0f, 1f), new Vector2(1f, 0f), new Vector2(1f, 1f) };
			quad.triangles = new[] { 0, 1, 2, 2, 1, 3 };
			go.GetComponent<MeshFilter>().mesh = quad;
			BucketProgressBar bar = go.GetComponent<BucketProgressBar>();
			bar.ratioText = Scene.Child(go, "ratioText", typeof(TextMesh), typeof(Animation)).GetComponent<TextMesh>();
			return bar;
		}

		// a direct child of the LevelSelect root, so the items it makes travel with it; it is its own camera
		static void LevelList(GameObject root)
		{
			// The list's camera is on this same object, so cam and camT both point at it.
			GameObject go = Scene.Child(root, "LevelList", typeof(Camera), typeof(LevelListNew));
			LevelListNew list = go.GetComponent<LevelListNew>();
			list.cam = go.GetComponent<Camera>();
			list.camT = go.transform;
			list.boundsRenderer = Scene.Child(go, "bounds", typeof(MeshRenderer)).renderer;
			list.boundsResizer = Scene.Child(go, "boundsResizer", typeof(BoundsResizer)).GetComponent<BoundsResizer>();
			// Being set here and not null, Blanks.Wire keeps this object and only fills its unset
			// fields, and only when its type is one that Kept accepts.
			list.mySettings = new LevelListNew.LevelListNewSettings();
			list.mySettings.orthographicSize = 5f;
			list.mySettings.selectedTextPos = 0.2f;
			list.mySettings.levelItemGap = 1f;
			list.mySettings.bucketItemGap = 1.5f;
			// The chained assignment sets all three speed modifiers to 1.
			list.scrollSpeedModifier = list.dragScrollSpeedModifier = list.scrollWheelSpeedModifier = 1f;

			// A null path leaves the item prefab out of Host.Prefabs; it is reached only through
			// levelItemPrefab, though Scene.Finish still wires it.
			GameObject level = Scene.Prefab("LevelItem", null, typeof(BoxCollider), typeof(LevelItem));
			LevelItem item = level.GetComponent<LevelItem>();
			item.levelText = Scene.Child(level, "levelText", typeof(TextMesh)).GetComponent<TextMesh>();
			item.levelTextRenderer = item.levelText.renderer;
			// GetComponent<Collider> returns the BoxCollider added above.
			item.itemCollider = level.GetComponent<Collider>();
			item.medalRenderer = Scene.Child(level, "medal", typeof(MeshRenderer)).renderer;
			item.lockRenderer = Scene.Child(level, "lock", typeof(MeshRenderer)).renderer;
			list.levelItemPrefab = level;

			GameObject bucket = Scene.Prefab("BucketItem", null, typeof(BucketItem));
			BucketItem bucketItem = bucket.GetComponent<BucketItem>();
			bucketItem.bucketText = Scene.Child(bucket, "bucketText", typeof(TextMesh)).GetComponent<TextMesh>();
			bucketItem.bucketTextRenderer = bucketItem.bucketText.renderer;
			bucketItem.bucketBgRenderer = Scene.Child(bucket, "background", typeof(MeshRenderer)).renderer;
			list.bucketItemPrefab = bucket;

			list.levelSeparatorPrefab = Scene.Prefab("LevelSeparator", null, typeof(MeshRenderer));
		}

		/// <summary>
		/// Makes a TextMesh child with the given text; Scene.Add also gives it the MeshRenderer
		/// that callers reach through renderer.
		/// </summary>
		static TextMesh Text(GameObject parent, string name, string text)
		{
			TextMesh mesh = Scene.Child(parent, name, typeof(TextMesh)).GetComponent<TextMesh>();
			mesh.text = text;
			return mesh;
		}

		// the tutorial's overlay, Owlbert and the arrow; a step a text, Owlbert popping in for the first; the last step's
		// arrow points at a highlighted box
		static GameObject TutorialPrefab(string name, System.Type type, params string[] texts)
		{
			GameObject root = Scene.Prefab(name, null, type);
			LevelSelect_Tutorial tutorial = root.GetComponent<LevelSelect_Tutorial>();
			GameObject overlay = Scene.Child(root, "overlay", typeof(MeshFilter), typeof(MeshRenderer), typeof(LevelSelect_Overlay));
			// The overlay starts with an empty mesh.
			overlay.GetComponent<MeshFilter>().mesh = new Mesh();
			tutorial.overlay = overlay.GetComponent<LevelSelect_Overlay>();
			GameObject owlbert = Scene.Child(root, "owlbert", typeof(MeshRenderer), typeof(Animation));
			// One clip is added to Owlbert's Animation and shared by every step as its pop-in.
			AnimationClip popIn = new AnimationClip("owlbertPopIn", 0.5f);
			owlbert.animation.clips.Add(popIn);
			// Owlbert, the arrow and each step's text all start hidden.
			owlbert.renderer.enabled = false;
			tutorial.owlbertRenderer = owlbert.renderer;
			tutorial.owlbertAnimation = owlbert.animation;
			tutorial.arrowRenderer = Scene.Child(root, "arrow", typeof(MeshRenderer)).renderer;
			tutorial.arrowRenderer.enabled = false;

			// One step for each text, in the order given.
			tutorial.tutorialSteps = new LevelSelect_TutorialStep[texts.Length];
			for (int i = 0; i < texts.Length; i++)
			{
				LevelSelect_TutorialStepSection section = new LevelSelect_TutorialStepSection();
				section.textMesh = Text(root, "tutorialText" + (i + 1), texts[i]);
				section.textMesh.renderer.enabled = false;
				section.textDelay = 1f;
				// Only the last step shows the arrow; with a single text, that is the first step.
				if (i == texts.Length - 1)
				{
					section.showArrow = true;
					// The arrow's target stands at local (2, -1, 0) under the tutorial's root, and
					// the highlight is a BoxCollider of default size.
					section.arrowT = Scene.Child(root, "arrowTarget").transform;
					section.arrowT.localPosition = new Vector3(2f, -1f, 0f);
					section.colliderForBounds = Scene.Child(root, "highlight", typeof(BoxCollider)).GetComponent<BoxCollider>();
				}
				tutorial.tutorialSteps[i] = new LevelSelect_TutorialStep();
				tutorial.tutorialSteps[i].owlbertPopIn = popIn;
				// Each step holds exactly one section.
				tutorial.tutorialSteps[i].sections = new[] { section };
			}
			return root;
		}
	}
}
