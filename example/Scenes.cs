/*
 * Builds each scene's objects in code. Register maps every scene name to a builder, and each
 * builder creates GameObjects through Obj, adds the game's components and fills their fields. All
 * layout derives from Width and Height, and View turns a viewport spot into an offset from a
 * camera, so buttons, texts and slots line up with each camera's view. Every view has its own
 * camera at its own x, so the views never overlap: gameplay at 0, background at 100, pop-ups from
 * 200 to 700. Tile and marker templates go under an inactive Prefabs holder, and fields the
 * builders cannot assign directly are filled by reflection through Set.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using SelbeDor.MicroAnalytics;
using SoldaRio;
using UnityEngine;

/// <summary>
/// Builds each scene that the game loads from the project's own components, with the inspector
/// values they need. Buttons sit at fixed viewport spots of their scene's camera (see README).
/// </summary>
public static class Scenes
{
	/// <summary>
	/// Every layout number below scales from this value: View multiplies viewport offsets by it,
	/// and Segment uses half of it, 3.72, as the outer edge of each tile.
	/// </summary>
	const float Width = 7.44f;                      // world width of every camera (744 px at 100 px a unit)
	/// <summary>
	/// Keeps a 1080 by 1920 portrait ratio: 7.44 * 1920 / 1080 is about 13.227, so half of it,
	/// about 6.613, is the orthographic size the pop-up cameras get.
	/// </summary>
	static readonly float Height = Width * 1920f / 1080f;
	/// <summary>
	/// Edge puts every edge collider on this layer and CharacterDot is given the same constant, so
	/// the two always agree.
	/// </summary>
	const int SegmentsLayer = 8;                    // the layer CharacterDot asks for

	/// <summary>Settings that point the game's requests at this machine (the tests use their own servers).</summary>
	public static string CountryUrl = "http://localhost:18081/country";
	/// <summary>
	/// CountryUrl and ContainerPath are read only when Loading and GameScene build, so a change
	/// takes effect the next time that scene is built.
	/// </summary>
	public static string ContainerPath = "GTM/DefaultContainer";

	/// <summary>
	/// Only hands the builders to Host.RegisterScene; no object is created until a builder is
	/// invoked.
	/// </summary>
	public static void Register()
	{
		Host.RegisterScene("Loading", Loading);
		// The ad's back scene is Loading, so Loading can be built a second time; the
		// ProductManager check there covers that case.
		Host.RegisterScene("InteractiveAd", () => Obj("InteractiveAd").AddComponent<InteractiveAd>().m_backScene = "Loading");
		Host.RegisterScene("GameScene", GameScene);
		// Each pop-up passes its camera x, an optional title text id, and its buttons as (method,
		// viewport x, viewport y); Eula has no title text.
		Host.RegisterScene("Eula", () => Popup<EulaScreenManager>("Eula", 200f, null, ("EulaClosed", 0.5f, 0.3f)));
		Host.RegisterScene("About", () => Popup<AboutScreenManager>("About", 300f, "about_about", ("AboutClosed", 0.5f, 0.2f)));
		Host.RegisterScene("RateMe", RateMe);
		// The tag is set after Popup returns, so it is not yet on the GameObject while the
		// manager's Awake and OnEnable run inside AddComponent.
		Host.RegisterScene("LikeMe", () => Popup<LikeMeManager>("LikeMe", 500f, "like_likeme", ("LikeMeClosed", 0.5f, 0.2f)).gameObject.tag = "LikeMeManager");
		Host.RegisterScene("Continue", () => Popup<ContinueScreenManager>("Continue", 600f, "continue_keep_running",
			("ResurrectClicked", 0.5f, 0.4f), ("ContinueClosed", 0.5f, 0.2f)).gameObject.tag = "ContinueScreenManager");
		Host.RegisterScene("GameOverRank", GameOverRank);
	}

	/// <summary>
	/// Builds the first scene: the store objects once, analytics, then a country checker handed to
	/// LoadingSceneManager together with the names of the ad scene and the game scene.
	/// </summary>
	static void Loading()
	{
		// The store lives across scenes: Loading again after the promoted ad keeps the first one.
		if (ProductManager.instance == null)
		{
			// ProductStoreManager.Start looks up an IStoresMethod on this same GameObject, so
			// whatever implements it must stay on Store.
			GameObject store = Obj("Store");
			store.AddComponent<IAPAndroidPluginAdapter>();
			ProductStoreManager storeManager = store.AddComponent<ProductStoreManager>();
			storeManager.m_storeItems = new[] { new StoreItem { storeId = "remove_ads", name = "Remove Ads" } };
			// Wires ProductManager to the store manager; ProductStoreManager in turn reports
			// purchases to ProductManager.instance.
			store.AddComponent<ProductManager>().m_productStoreManager = storeManager;
			store.AddComponent<IAPManager>();
		}

		// Both scene builders call this, so each built scene gets its own analytics holder and
		// SingletonInitializer.
		Analytics();
		GameObject loading = Obj("Loading");
		UrlCountryChecker country = loading.AddComponent<UrlCountryChecker>();
		country.m_url = CountryUrl;
		country.m_allowedCountries = new[] { "US" };
		LoadingSceneManager manager = loading.AddComponent<LoadingSceneManager>();
		manager.interactiveAdSceneName = "InteractiveAd";
		manager.FTLSceneName = "GameScene";
		// The manager reads the country result from this same checker, which only allows US.
		manager.countryChecker = country;
	}

	/// <summary>
	/// Builds the gameplay scene. Order matters: the Prefabs holder must exist before the tiles and
	/// markers placed under it, the camera before InputManager, TilesManager and CharacterDot
	/// receive it, and the Background before PowerUpsUI hands it to PowerUpEffect.
	/// </summary>
	static void GameScene()
	{
		Analytics();
		// Tile and marker templates parented here are inactive in the hierarchy, so their
		// components run no Awake or Start while they stay under it.
		Transform prefabs = Obj("Prefabs", active: false).transform;

		GameObject services = Obj("Services");
		services.AddComponent<RankingCloudAdapter>();
		services.AddComponent<GoogleTagManagerPlugin>().m_containerPath = ContainerPath;
		services.AddComponent<NetworkChecker>();
		GameObject micro = Obj("MicroAnalytics");
		micro.AddComponent<MicroAnalytics>();
		micro.AddComponent<EventUploader>();

		SoundManager sound = Obj("Sound").AddComponent<SoundManager>();
		sound.m_mainSource = sound.gameObject.AddComponent<AudioSource>();
		sound.m_mainSource.clip = Clip("music");
		sound.m_mainSource.loop = true;
		sound.m_touch = Clip("touch");
		sound.m_levelUnlocked = Clip("level_unlocked");
		sound.m_scoreCount = Clip("score_count");
		sound.m_gameOver = Clip("game_over");
		sound.m_personalBest = Clip("personal_best");

		PowerUpManager powerUps = Obj("PowerUps").AddComponent<PowerUpManager>();
		// Fly gets 5 and the other two 6, in whatever unit PowerUpManager reads; powerUpsConfig is
		// filled through Set, which also reaches non-public fields.
		Set(powerUps, "powerUpsConfig", new[] { PowerConfig(PowerUpManager.PowerUp.Fly, 5f), PowerConfig(PowerUpManager.PowerUp.ObstacleDestroy, 6f), PowerConfig(PowerUpManager.PowerUp.SlowMotion, 6f) });

		// The camera rig scrolls; the gameplay camera sits at its origin.
		Transform rig = Obj("CameraRig", pos: new Vector3(0f, 0f, -10f)).transform;
		// Tagged MainCamera, so Camera.main finds this one; it sits at the rig's origin, world (0,
		// 0, -10).
		Camera cam = Obj("Main Camera", rig, tag: "MainCamera").AddComponent<Camera>();
		cam.gameObject.AddComponent<Animation>();

		GameObject dotObj = Obj("Dot", pos: Vector3.zero);
		Renderer dotRenderer = Quad(dotObj, "Custom/Solid Color", Color.white);
		StatsManager stats = Obj("Stats").AddComponent<StatsManager>();
		stats.m_scoreReferenceTarget = dotObj.transform;
		stats.m_markersPlaceholder = Obj("Markers").transform;
		// Two templates from Marker, plain and high score, both under the inactive Prefabs holder.
		stats.m_markerPrefab = Marker(prefabs, false);
		stats.m_markerHighscorePrefab = Marker(prefabs, true);

		GameObject managers = Obj("Managers", tag: "Managers");
		GameManager game = managers.AddComponent<GameManager>();
		InputManager input = managers.AddComponent<InputManager>();
		input.m_controllerCamera = cam;
		// Movement borders are given as viewport points (0, 0.1) and (1, 0.9) of the gameplay
		// camera.
		input.m_lowerMoveVPBorder = new Vector2(0f, 0.1f);
		input.m_upperMoveVPBorder = new Vector2(1f, 0.9f);
		managers.AddComponent<RateMeLikeMe>().m_minimumScores = 30;
		managers.AddComponent<SaveLoadManager>();
		// GameManager's playFabManager field is filled through Set with the component just added
		// on the same object.
		Set(game, "playFabManager", managers.AddComponent<PlayFabManager>());
		managers.AddComponent<LocalNotificationFTL2>();
		managers.AddComponent<LocalNotificationAdapter>();

		GameObject ads = Obj("Ads");
		ads.AddComponent<IronSourceObject>();
		ads.AddComponent<IronSourceRewardAd>();
		ads.AddComponent<AdAdapter>().m_appKey = "stand-in-app-key";

		// Must be built before PowerUpsUI, which passes this Background to PowerUpEffect.
		Background background = BackgroundAndCamera();

		GameObject tilesObj = Obj("Tiles", tag: "Tiles");
		TilesManager tiles = tilesObj.AddComponent<TilesManager>();
		game.m_tilesManager = tiles;
		tiles.m_speed = 3f;
		tiles.m_cameraGameplay = cam;
		tiles.m_activeTileHolder = Obj("Active", tilesObj.transform).transform;
		tiles.m_nonActiveTileHolder = Obj("Pool", tilesObj.transform).transform;
		// Segment0 is the only opening tile, and Segment builds the start prompt only for that id.
		tiles.m_openingTilesId = new[] { E_TileId.Segment0 };
		tiles.m_lastestTilesProb = new[] { 0.5f };
		tiles.m_gameplayTilesId = new List<E_TileId>();
		// Each entry pairs a template with the score it unlocks at: four tiles at 0 and Segment15
		// at 150. Segment takes height, half width of the safe line and its x offset; for
		// Segment2, offset 0.6 and half width 1 leave safe x from -0.4 to 1.6.
		tiles.m_allTiles = new[]
		{
			Map(Segment(prefabs, E_TileId.Segment0, 10f, 1.6f, 0f), 0),
			Map(Segment(prefabs, E_TileId.Segment1, 8f, 1.2f, 0f), 0),
			Map(Segment(prefabs, E_TileId.Segment2, 8f, 1f, 0.6f), 0),
			Map(Segment(prefabs, E_TileId.Segment3, 8f, 0.9f, -0.4f), 0),
			Map(Segment(prefabs, E_TileId.Segment15, 9f, 1.1f, 0f), 150),
		};
		// The mirrored tiles repeat Segment2 and Segment3 with the offset negated (0.6 becomes
		// -0.6, -0.4 becomes 0.4), so their safe lines sit on the other side.
		tiles.m_customMirroredTiles = new[] { Segment(prefabs, E_TileId.Segment2_mirror, 8f, 1f, -0.6f), Segment(prefabs, E_TileId.Segment3_mirror, 8f, 0.9f, 0.4f) };
		tiles.m_sceneFader = tilesObj.AddComponent<SceneFader>();
		// The fader also covers the dot's renderer, which is not under the Tiles object.
		tiles.m_sceneFader.m_otherObjectsToFade = new List<Transform> { dotRenderer.transform };

		CharacterDot dot = dotObj.AddComponent<CharacterDot>();
		dot.m_camera = cam;
		// Must match the layer Edge gives the colliders; both come from SegmentsLayer.
		dot.m_segmentsLayer = SegmentsLayer;

		PauseScreen(rig);
		PowerUpsUI(rig, background);
		Texts(rig);
		Obj("DEBUG").AddComponent<DebugMode>();
		// This InteractiveAd keeps its default back scene, unlike the one registered as its own
		// scene.
		Obj("InteractiveAd").AddComponent<InteractiveAd>();
	}

	/// <summary>
	/// The GoogleAnalyticsV4 template sits under an inactive holder, so it does not run on its own;
	/// SingletonInitializer receives it as gaPrefab.
	/// </summary>
	static void Analytics()
	{
		GameObject holder = Obj("AnalyticsPrefab", active: false);
		GameObject prefab = Obj("GoogleAnalytics", holder.transform);
		prefab.AddComponent<GoogleAnalyticsV4>();
		Obj("SingletonInitializer").AddComponent<SingletonInitializer>().gaPrefab = prefab;
	}

	/// <summary>
	/// Sets up a second camera at x 100 with a background quad scaled to exactly Width by Height in
	/// front of it, then the other materials and color sets that Background is given.
	/// </summary>
	static Background BackgroundAndCamera()
	{
		Camera bgCam = Obj("BG Camera", pos: new Vector3(100f, 0f, -10f), tag: "BGCamera").AddComponent<Camera>();
		GameObject bg = Obj("Background", pos: new Vector3(100f, 0f, 0f), scale: new Vector3(Width, Height, 1f));
		Material play = BackgroundMaterial(new Color(0.24f, 0.59f, 0.83f), new Color(0.67f, 0.81f, 0.95f));
		bg.AddComponent<MeshRenderer>().sharedMaterial = play;
		Background background = bg.AddComponent<Background>();
		background.m_bgCamera = bgCam;
		background.m_gameOverMaterial = BackgroundMaterial(new Color(0.2f, 0.2f, 0.2f), new Color(0.1f, 0.1f, 0.1f));
		background.m_whiteBgMaterial = BackgroundMaterial(Color.white, Color.white);
		// Stroke positions are local to the scaled background, so x of ±0.48 lands at ±0.48 *
		// 7.44, about ±3.57 units from its center, just inside the 3.72 half width.
		background.m_strokeEdgeLeft = Quad(Obj("StrokeLeft", bg.transform, new Vector3(-0.48f, 0f, -0.1f)), "Custom/Texture", Color.white) as MeshRenderer;
		background.m_strokeEdgeRight = Quad(Obj("StrokeRight", bg.transform, new Vector3(0.48f, 0f, -0.1f)), "Custom/Texture", Color.white) as MeshRenderer;
		// The first color of each set equals the play material's up and down color.
		background.m_setOne = new[] { new Color(0.24f, 0.59f, 0.83f), new Color(0.47f, 0.25f, 0.42f), new Color(0.9f, 0.25f, 0.45f) };
		background.m_setTwo = new[] { new Color(0.67f, 0.81f, 0.95f), new Color(0.64f, 0.33f, 0.56f), new Color(0.96f, 0.47f, 0.65f) };
		return background;
	}

	/// <summary>
	/// Each call makes a new Material, so the three background materials never share settings; a 1
	/// by 1 texture is set so mainTexture is not left empty.
	/// </summary>
	static Material BackgroundMaterial(Color up, Color down)
	{
		Material m = new Material(Shader.Find("Custom/Background"));
		m.SetColor("_ColorUp", up);
		m.SetColor("_ColorDown", down);
		m.SetColor("_VignetteColor", Color.black);
		m.SetFloat("_Glow", 1f);
		m.SetInt("_BlurPattern", 0);
		m.mainTexture = new Texture2D(1, 1);
		m.mainTextureScale = Vector2.one;
		return m;
	}

	/// <summary>
	/// A segment: the line (safe corridor) between two edge colliders; the dot loses on an edge.
	/// </summary>
	static Tile Segment(Transform prefabs, E_TileId id, float height, float halfWidth, float offset)
	{
		// Templates are created inactive under the Prefabs holder and named after the id text,
		// such as Segment2_mirror.
		GameObject root = Obj(id.ToString(), prefabs, active: false);
		root.AddComponent<Rigidbody2D>();
		Tile tile = root.AddComponent<Tile>();
		tile.m_id = id;
		// Every tile's bounds span the full world width by its height, centered on the root.
		tile.m_bounds = new Bounds(Vector3.zero, new Vector3(Width, height, 0f));
		// The line is the safe corridor, 2 * halfWidth wide and shifted by offset; for Segment0
		// (half width 1.6, offset 0) it spans -1.6 to 1.6.
		Quad(Obj("Line", root.transform, new Vector3(offset, 0f, 0.5f), scale: new Vector3(halfWidth * 2f, height, 1f)), "Custom/Solid Color", new Color(1f, 0.4f, 0.7f));
		// The two edges fill the rest of the width on each side. For Segment0 (left -1.6, right
		// 1.6, edge 3.72), EdgeLeft is centered at -2.66 and EdgeRight at 2.66, each 2.12 wide,
		// meeting the line exactly. The sizes stay positive only while offset ± halfWidth stays
		// within -3.72 to 3.72.
		float left = offset - halfWidth, right = offset + halfWidth, edge = Width / 2f;
		Edge(root.transform, "EdgeLeft", (left - edge) / 2f, left + edge, height);
		Edge(root.transform, "EdgeRight", (right + edge) / 2f, edge - right, height);
		// Only Segment0 gets the animated shelter and the press-me prompt with its two texts.
		if (id == E_TileId.Segment0)
		{
			root.AddComponent<Animation>();
			GameObject shelter = Obj("Shelter", root.transform, new Vector3(0f, 0f, 0.4f));
			Renderer r = Quad(shelter, "Custom/Solid Color", new Color(1f, 0.6f, 0.8f));
			// The shelter material receives the tile's vertical span as _MinY and _MaxY, ±5 for
			// Segment0's height of 10.
			r.sharedMaterial.SetFloat("_MinY", -height / 2f);
			r.sharedMaterial.SetFloat("_MaxY", height / 2f);
			shelter.AddComponent<InitialPinkShelterAnim>();
			GameObject pressMe = Obj("PressMe", root.transform, new Vector3(0f, 1.613f, 0f));
			Quad(pressMe, "Custom/Solid Color", new Color(0.57f, 0.16f, 0.95f));
			TweenShowDot dotTween = pressMe.AddComponent<TweenShowDot>();
			dotTween.deactivate = false;
			dotTween.targetOverScale = 0f;
			TweenShowCircle circle = Obj("PressMeCircle", root.transform, new Vector3(0f, 1.613f, 0.1f)).AddComponent<TweenShowCircle>();
			Quad(circle.gameObject, "Custom/Solid Color", Color.white);
			circle.deactivate = false;
			circle.targetOverScale = 0f;
			Text(root.transform, "game_press_me", new Vector3(0f, 2.8f, 0f)).gameObject.AddComponent<TweenShowTxt>().m_parentLocalSpace = true;
			Text(root.transform, "game_hold_to_move", new Vector3(0f, 2.3f, 0f));
		}
		// Only Segment15 gets a rotator, at x 2.8, and hands the Random direction to
		// Segment15TileRotator.
		if (id == E_TileId.Segment15)
		{
			GameObject rotator = Obj("Rotator", root.transform, new Vector3(2.8f, 0f, 0.3f));
			Quad(rotator, "Custom/Texture", Color.gray);
			rotator.AddComponent<Segment15TileRotator>().m_direction = E_Direction.Random;
		}
		return tile;
	}

	/// <summary>
	/// Places a collider on SegmentsLayer, sized width by the tile height, at the same 0.5 depth as
	/// the line.
	/// </summary>
	static void Edge(Transform parent, string name, float x, float width, float height)
	{
		GameObject edge = Obj(name, parent, new Vector3(x, 0f, 0.5f));
		edge.layer = SegmentsLayer;
		edge.AddComponent<BoxCollider2D>().size = new Vector2(width, height);
		Quad(edge, "Custom/Texture", new Color(0.2f, 0.1f, 0.3f));
	}

	static TileMap Map(Tile tile, int scoreToUnlock)
	{
		return new TileMap { m_tile = tile, m_scoreToUnlock = scoreToUnlock };
	}

	/// <summary>
	/// Builds a marker template whose tag is set only for the high score variant; the high score
	/// variant also gets a label on the left side.
	/// </summary>
	static Transform Marker(Transform prefabs, bool highscore)
	{
		GameObject marker = Obj(highscore ? "HighScoreMarker" : "Marker", prefabs, active: false, tag: highscore ? "HighScoreMarker" : null);
		// The DistanceText and TimeText children sit at x 2.6, one at y 0.3 and one at y -0.3,
		// above and below the line's center.
		Obj("Distance", marker.transform, new Vector3(2.6f, 0.3f, 0f), tag: "DistanceText").AddComponent<TextMesh>();
		GameObject time = Obj("Time", marker.transform, new Vector3(2.6f, -0.3f, 0f), tag: "TimeText");
		time.AddComponent<TextMesh>();
		time.AddComponent<LanguageDistanceMarker>();
		time.AddComponent<LocalizedDistanceMarker>();
		Quad(Obj("Line", marker.transform), "Custom/Solid Color", Color.white).gameObject.AddComponent<GUIMeshAdjuster>().m_Xviewport = 0.9f;
		if (highscore)
			Text(marker.transform, "marker_highscore", new Vector3(-2.6f, 0f, 0f));
		return marker.transform;
	}

	/// <summary>
	/// Places the pause and bar buttons under the rig so that they move with it. Sound sits at
	/// View(0.85, 0.92), about (2.604, 5.555); language sits at the mirrored x, about -2.604.
	/// </summary>
	static void PauseScreen(Transform rig)
	{
		Transform pause = Obj("PauseScreen", rig, tag: "PauseScreen").transform;
		AdjustedButton(pause, "RemoveAdsButton", 0.8f, "RemoveAdsPressed");
		AdjustedButton(pause, "RacerAdButton", 0.7f, "OpenCustomAds");

		// A null method means this button gets no GameButton; SoundButton is given four state
		// children instead.
		GameObject soundObj = Button(rig, "SoundButton", 0.85f, 0.92f, null);
		SoundButton soundButton = soundObj.AddComponent<SoundButton>();
		soundButton.m_soundOn = Obj("On", soundObj.transform);
		soundButton.m_soundOnClicked = Obj("OnClicked", soundObj.transform);
		soundButton.m_soundOff = Obj("Off", soundObj.transform);
		soundButton.m_soundOffClicked = Obj("OffClicked", soundObj.transform);

		GameObject language = Button(rig, "LanguageButton", 0.15f, 0.92f, "LanguageClicked");
		// LanguageManager shows its language through a TextMesh on the same button.
		language.AddComponent<LanguageManager>().language = language.AddComponent<TextMesh>();
		Button(rig, "AboutButton", 0.5f, 0.92f, "AboutPressed");
		TweenSocialButtonShake shake = Social(rig, "SignInButton", 0.15f, 0.08f, SocialButtons.ButtonType.GameCenter).AddComponent<TweenSocialButtonShake>();
		shake.m_angle = 10f;
		shake.motion_speed = 0.2f;
		Social(rig, "LeaderboardsButton", 0.85f, 0.08f, SocialButtons.ButtonType.Leaderboards);
	}

	/// <summary>
	/// Unlike Button, this takes x from View(0.85, 0).x, about 2.604, and leaves y to GUIAdjuster's
	/// viewport value. The slot carries the given tag, while the clickable is a child tagged
	/// Clickable.
	/// </summary>
	static void AdjustedButton(Transform pause, string tag, float y, string method)
	{
		GameObject slot = Obj(tag, pause, new Vector3(View(0.85f, 0f).x, 0f, 0f), tag: tag);
		slot.AddComponent<GUIAdjuster>().m_Yviewport = y;
		GameObject button = Obj("Button", slot.transform, tag: "Clickable");
		button.AddComponent<BoxCollider2D>().size = new Vector2(1.6f, 0.9f);
		button.AddComponent<GameButton>().m_method = method;
	}

	static GameObject Social(Transform parent, string name, float vx, float vy, SocialButtons.ButtonType type)
	{
		GameObject button = Button(parent, name, vx, vy, null);
		button.AddComponent<SocialButtons>().m_buttonType = type;
		return button;
	}

	static void PowerUpsUI(Transform rig, Background background)
	{
		PowerUpManager.PowerUp[] kinds = { PowerUpManager.PowerUp.Fly, PowerUpManager.PowerUp.ObstacleDestroy, PowerUpManager.PowerUp.SlowMotion };
		for (int i = 0; i < kinds.Length; i++)
		{
			// Slots step down by 0.1 in viewport y: Fly at 0.6, ObstacleDestroy at 0.5, SlowMotion
			// at 0.4, all at x 0.15 (local x about -2.604).
			Transform slot = Obj("PowerSlot" + i, rig, View(0.15f, 0.6f - 0.1f * i)).transform;
			GameObject animator = Obj("PowerButton" + kinds[i], slot);
			animator.AddComponent<PowerButtonAnimator>();
			GameObject button = Obj("Button", animator.transform, tag: "Clickable");
			button.AddComponent<BoxCollider2D>().size = new Vector2(1f, 1f);
			button.AddComponent<SpriteRenderer>();
			PowerUpButtons powerButton = button.AddComponent<PowerUpButtons>();
			// Sprites are created here and named after the kind and state, such as Fly_released
			// and Fly_clicked.
			powerButton.SetButtonTypeAndSprite(kinds[i], new Sprite { name = kinds[i] + "_released" }, new Sprite { name = kinds[i] + "_clicked" });

			// Used indicators step by 0.05 at viewport x 0.1: y 0.8, 0.75 and 0.7. Their icon and
			// progressBar fields are filled through Set.
			Transform usedSlot = Obj("UsedSlot" + i, rig, View(0.1f, 0.8f - 0.05f * i)).transform;
			GameObject used = Obj("PowerUsed" + i, usedSlot);
			PowerUsedAnimator usedAnimator = used.AddComponent<PowerUsedAnimator>();
			Set(usedAnimator, "icon", Obj("Icon", used.transform).AddComponent<SpriteRenderer>());
			SpriteRenderer bar = Obj("Progress", used.transform).AddComponent<SpriteRenderer>();
			bar.sharedMaterial = new Material(Shader.Find("Custom/Cutoff"));
			Set(usedAnimator, "progressBar", bar);
		}

		// The teeth start inactive at the bottom edge of the view, y = -Height / 2, about -6.613,
		// at z 10.
		GameObject teethObj = Obj("Teeth", rig, new Vector3(0f, -Height / 2f, 10f), active: false);
		TeethLogic teeth = teethObj.AddComponent<TeethLogic>();
		teeth.teeths = new Transform[4];
		// Four teeth at 90 degree steps on a 0.8 radius: (0, 0.8), (-0.8, 0), (0, -0.8) and (0.8,
		// 0).
		for (int i = 0; i < 4; i++)
			teeth.teeths[i] = Obj("Tooth" + i, teethObj.transform, Quaternion.Euler(0f, 0f, 90f * i) * Vector3.up * 0.8f).transform;

		PowerUpEffect effect = Obj("PowerUpEffect").AddComponent<PowerUpEffect>();
		effect.backgroundScript = background;
		// The obstacle and mask sprites sit at x 100, z -1, in front of the background at z 0 and
		// so in the BG camera's view; the fly sprite stays at the origin.
		effect.obstacleSpr = Obj("ObstacleSprite", pos: new Vector3(100f, 0f, -1f)).AddComponent<SpriteRenderer>();
		effect.flySpr = Obj("FlySprite").AddComponent<SpriteRenderer>();
		effect.maskBgSpr = Obj("MaskSprite", pos: new Vector3(100f, 0f, -1f)).AddComponent<SpriteRenderer>();
		effect.teethLogic = teeth;
		// Pitch 0.7 -> 0.3 -> 0.6 while slowing (held at 0.6 like the time), 0.6 -> 1 at the end.
		effect.slowMoPitchCurve = new AnimationCurve(new Keyframe(0f, 0.7f), new Keyframe(0.6f, 0.3f), new Keyframe(1f, 0.6f));
	}

	/// <summary>
	/// The title gets a 1 by 1 texture named title, and LocalizedTexture is told to handle it as a
	/// Texture under the same name.
	/// </summary>
	static void Texts(Transform rig)
	{
		GameObject title = Obj("Title", rig, View(0.5f, 0.8f));
		Renderer titleRenderer = Quad(title, "Custom/Texture", Color.white);
		titleRenderer.sharedMaterial.mainTexture = new Texture2D(1, 1) { name = "title" };
		LocalizedTexture localized = title.AddComponent<LocalizedTexture>();
		localized.m_name = "title";
		localized.m_type = E_LocalizedContentType.Texture;

		GameObject hints = Obj("Hints", rig, View(0.5f, 0.2f));
		hints.AddComponent<LanguageParentManager>();
		// One child per language, each with a Language component whose language field is filled
		// through Set; LanguageParentManager sits on the parent.
		foreach (LanguageManager.Language lang in new[] { LanguageManager.Language.EN, LanguageManager.Language.FR, LanguageManager.Language.ES })
		{
			GameObject child = Obj("Hint" + lang, hints.transform);
			Set(child.AddComponent<Language>(), "language", lang);
			child.AddComponent<TextMesh>().text = lang + " hint";
		}
		Text(rig, "game_stay_on", View(0.5f, 0.15f));
		// game_touch uses the OnEnable update mode; the other mode is Awake.
		Text(rig, "game_touch", View(0.5f, 0.12f)).m_updateMode = E_UpdateMode.OnEnable;
	}

	/// <summary>
	/// Like the other pop-ups, but the manager also gets a description text to reposition, placed
	/// at x 400 to match its camera.
	/// </summary>
	static void RateMe()
	{
		RateMeScreenManager manager = Popup<RateMeScreenManager>("RateMe", 400f, "rate_rateme", ("RateMeClosed", 0.5f, 0.2f));
		manager.gameObject.tag = "RateMeScreenManager";
		manager.m_descToRepos = new List<Transform> { Text(manager.transform, "rate_would_you", new Vector3(400f, 1f, 0f)).transform };
	}

	/// <summary>A pop-up scene: its own camera at x, its manager and its buttons.</summary>
	static T Popup<T>(string name, float x, string textId, params (string method, float vx, float vy)[] buttons) where T : MonoBehaviour
	{
		// The camera sits at (x, 0, -10); buttons under it get z 10, so they land at world z 0.
		Camera cam = Obj(name + " Camera", pos: new Vector3(x, 0f, -10f)).AddComponent<Camera>();
		cam.orthographicSize = Height / 2f;
		GameObject managerObj = Obj(name + "Manager");
		// Buttons and text are created before the manager component, so they already exist when it
		// is added.
		foreach (var b in buttons)
			Button(cam.transform, b.method + "Button", b.vx, b.vy, b.method);
		// Texts go under the manager object at the origin, so the x in their position puts them in
		// front of this camera.
		if (textId != null)
			Text(managerObj.transform, textId, new Vector3(x, 2f, 0f));
		T manager = managerObj.AddComponent<T>();
		// T must declare a public instance field named m_cam; otherwise GetField returns null and
		// SetValue throws a NullReferenceException.
		typeof(T).GetField("m_cam").SetValue(manager, cam);
		return manager;
	}

	/// <summary>
	/// Built directly instead of through Popup because it needs a camera tag and more parts;
	/// everything sits at x 700 in front of its own camera.
	/// </summary>
	static void GameOverRank()
	{
		Camera cam = Obj("GameOver Camera", pos: new Vector3(700f, 0f, -10f), tag: "GameOverCamera").AddComponent<Camera>();
		cam.orthographicSize = Height / 2f;
		GameOverRankManager manager = Obj("GameOverRankManager").AddComponent<GameOverRankManager>();
		GameObject score = Obj("Score", pos: new Vector3(700f, 0f, 0f));
		manager.m_scoreText = score.AddComponent<TextMesh>();
		score.AddComponent<ScorePositioner>();
		manager.m_bestText = Obj("Best", pos: new Vector3(700f, -1f, 0f)).AddComponent<TextMesh>();
		Text(manager.transform, "over_personal", new Vector3(700f, 1f, 0f));

		// Viewport spots: play at (0.5, 0.3), the two leaderboard buttons at y 0.15 on x 0.25 and
		// 0.75, and the reward button at (0.5, 0.5).
		Button(cam.transform, "PlayButton", 0.5f, 0.3f, "ShowAdBeforeRestart").AddComponent<TweenShowCircleGameOver>();
		Social(cam.transform, "BestButton", 0.25f, 0.15f, SocialButtons.ButtonType.Leaderboards_best);
		Social(cam.transform, "TotalButton", 0.75f, 0.15f, SocialButtons.ButtonType.Leaderboards_total);

		RewardButtonsCtrl reward = Obj("RewardButtons").AddComponent<RewardButtonsCtrl>();
		// The reward button has no GameButton; TouchPropagator is linked to the RewardButtonsCtrl,
		// and the ctrl is linked back to the button and its text.
		GameObject rewardButton = Button(cam.transform, "RewardButton", 0.5f, 0.5f, null);
		rewardButton.AddComponent<SpriteRenderer>();
		rewardButton.AddComponent<TouchPropagator>().m_rewardButtonsCtrl = reward;
		reward.m_rewardButton = rewardButton;
		reward.m_rewardText = Obj("RewardText", rewardButton.transform).AddComponent<TextMesh>();
	}

	// ---- small builders ----

	static GameObject Obj(string name, Transform parent = null, Vector3 pos = default(Vector3), bool active = true, string tag = null, Vector3? scale = null)
	{
		// Order: tag, then parent (local values kept, not world ones), then local position and
		// scale, and SetActive last, so an inactive object is already inactive before callers add
		// components. A tag the project does not define makes Unity throw.
		GameObject go = new GameObject(name);
		if (tag != null)
			go.tag = tag;
		if (parent != null)
			go.transform.SetParent(parent, false);
		go.transform.localPosition = pos;
		go.transform.localScale = scale ?? Vector3.one;
		go.SetActive(active);
		return go;
	}

	/// <summary>A clickable at a viewport spot of the camera (or rig) it is parented to.</summary>
	static GameObject Button(Transform cameraParent, string name, float vx, float vy, string method)
	{
		// Example: View(0.5, 0.3) is (0, -2.645, 0). Under a camera z becomes 10, 10 units in
		// front of it; under the rig, which has no Camera of its own, z stays 0.
		Vector3 local = View(vx, vy);
		local.z = cameraParent.GetComponent<Camera>() != null ? 10f : 0f;
		GameObject go = Obj(name, cameraParent, local, tag: "Clickable");
		// Every button gets the same 1.6 by 0.9 collider; with a null method no GameButton is
		// added, and the caller adds its own handler.
		go.AddComponent<BoxCollider2D>().size = new Vector2(1.6f, 0.9f);
		if (method != null)
			go.AddComponent<GameButton>().m_method = method;
		return go;
	}

	/// <summary>The offset from a camera's position of a viewport spot.</summary>
	static Vector3 View(float vx, float vy)
	{
		// Viewport (0.5, 0.5) maps to the camera's position, (0, 0) to (-3.72, -6.613) and (1, 1)
		// to (3.72, 6.613).
		return new Vector3((vx - 0.5f) * Width, (vy - 0.5f) * Height, 0f);
	}

	static Renderer Quad(GameObject go, string shader, Color color)
	{
		// Each call makes its own material, so later changes through one renderer's sharedMaterial
		// do not reach another renderer.
		MeshRenderer r = go.AddComponent<MeshRenderer>();
		r.sharedMaterial = new Material(Shader.Find(shader));
		r.sharedMaterial.color = color;
		return r;
	}

	static LocalizedText Text(Transform parent, string id, Vector3 pos)
	{
		// The object is named after the text id, and LocalizedText gets the same id.
		GameObject go = Obj(id, parent, pos);
		go.AddComponent<TextMesh>();
		LocalizedText text = go.AddComponent<LocalizedText>();
		text.m_id = id;
		return text;
	}

	static AudioClip Clip(string name)
	{
		// Only the clip's name is set.
		return new AudioClip { name = name };
	}

	static PowerUpManager.PowerUpConfig PowerConfig(PowerUpManager.PowerUp powerUp, float duration)
	{
		return new PowerUpManager.PowerUpConfig { powerUp = powerUp, duration = duration };
	}

	/// <summary>Sets a private serialized field, as the inspector does.</summary>
	static void Set(object target, string field, object value)
	{
		// Finds public or non-public instance fields declared on the target's runtime type. A
		// misspelled name makes GetField return null, and SetValue then throws.
		target.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance).SetValue(target, value);
	}
}
