/*
 * Lays out the game's scene in code. Load clears Host and hands it Build, which fills the public
 * fields that the runner drives and reads. Make creates objects, Add attaches a component and sets
 * its serialized fields from alternating name and value pairs through Host.Set, and Host.Prefab
 * builds prefabs from factory lambdas. The ball, skin, particle and list-item prefabs are built
 * this way. Values set here line up with checks elsewhere, such as the fast-forward scale of 3 and
 * the launcher's 1.5-degree step.
 */
using System;
using System.Collections.Generic;
using Gameplay.Player;
using Gameplay.World;
using UI;
using UI.Skins;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The host's part: the scene that Unity would load, laid out in code, each script on its object with
/// its serialized fields set as the editor would; sprites and clips are blank placeholders.
/// </summary>
public class Scene {
    /// <summary>
    /// These references are set by Build and stay null until Load has run it through Host.
    /// </summary>
    public LauncherDirectionManager Launcher;
    public AudioSource Sounds;
    public InGameUi InGameUi;
    public Text Score, Money;
    public GameObject NewSkinsBadge, PerfectText, GdprButton;
    public Button FastForward;
    public SkinMenuManager SkinMenu;
    public SkinsList BallsList, LaunchersList;
    public NewWorldLockedMessage LockedMessage;
    public PurchasePopupPreloader Preloader;

    public static Scene Load() {
        Scene scene = new Scene();
        Host.Clear();
        Host.Load(scene.Build);
        return scene;
    }

    /// <summary>
    /// A null parent leaves the object at the root. The component types are added when the object
    /// is created.
    /// </summary>
    private static GameObject Make(string name, GameObject parent = null, params Type[] components) {
        GameObject o = new GameObject(name, components);
        o.transform.parent = parent?.transform;
        return o;
    }

    /// <summary>
    /// Fields are passed as pairs, for example "_minAngle", 0f. Host.Set returns the component, so
    /// calls can be chained or stored.
    /// </summary>
    private static T Add<T>(GameObject o, params object[] fields) where T : Component {
        return Host.Set(o.AddComponent<T>(), fields);
    }

    /// <summary>
    /// Each sprite is a blank Sprite named after its object.
    /// </summary>
    private static GameObject Sprite(string name, GameObject parent = null) {
        GameObject o = Make(name, parent);
        o.AddComponent<SpriteRenderer>().sprite = new Sprite { name = name };
        return o;
    }

    /// <summary>
    /// The particle prefab is an empty object, and its name is what the runner reads to tell the
    /// shot's grade.
    /// </summary>
    private static GameObject Particles(string name) {
        return Host.Prefab(() => Make(name));
    }

    /// <summary>
    /// Skin prefabs start inactive. SkinsManager.ShowSkin activates launcher copies itself. The Id
    /// also names the object and its badge sprite.
    /// </summary>
    private static Skin SkinPrefab(string id, Skin.SkinType type) {
        return Host.Prefab(() => {
            GameObject skin = Sprite(id);
            Add<Skin>(skin, "Id", id, "Type", type, "SkinBadge", new Sprite { name = id });
            skin.SetActive(false);
            return skin;
        }).GetComponent<Skin>();
    }

    private void Build() {
        GameObject cameraObject = Make("Camera");
        cameraObject.transform.position = new Vector3(0, 5, -10);
        cameraObject.AddComponent<Camera>();
        // The camera zooms to 0.7 of its start size for the reshoot, and moves 4 units to the side
        // for the skin menu, over 0.3 s.
        CameraManager cameraManager = Add<CameraManager>(cameraObject, "_focusSizeFactor", 0.7f, "_skinMenuOffset", new Vector3(4, 0), "_moveDuration", 0.3f);

        GameObject sounds = Make("Sounds", null, typeof(AudioSource));
        Sounds = sounds.GetComponent<AudioSource>();
        SoundsManager soundsManager = sounds.AddComponent<SoundsManager>();
        // Each clip name is also the SoundsManager field name that Host.Set fills.
        foreach (string clip in new[] { "CannonCharge", "PerfectShotSound", "CannonExplosionPerfect", "CannonExplosion", "BallBounce", "ButtonClick" }) {
            Host.Set(soundsManager, clip, new AudioClip { name = clip });
        }

        GameObject canvas = Make("InGameCanvas", null, typeof(RectTransform), typeof(Canvas), typeof(CanvasGroup), typeof(GraphicRaycaster));
        Score = Make("Score", canvas).AddComponent<Text>();
        Money = Make("Money", canvas).AddComponent<Text>();
        NewSkinsBadge = Make("NewSkinsBadge", canvas);
        // InGameUi's Start reads SkinsManager.Instance to decide whether NewSkinsBadge shows.
        InGameUi = Add<InGameUi>(canvas, "_scoreText", Score, "_moneyText", Money, "_divingBar", Make("DivingBar", canvas).AddComponent<Image>(), "_newSkinsBadge", NewSkinsBadge);
        PerfectText = Make("PerfectText", canvas);
        // PerfectText and the fast-forward button start hidden. GameManager's ShowPerfectText and
        // ShowFastForwardButton reveal them.
        PerfectText.SetActive(false);
        FastForward = Make("FastForwardButton", canvas).AddComponent<Button>();
        FastForward.gameObject.SetActive(false);
        GdprButton = Make("GDPRButton", canvas);
        GdprButton.AddComponent<GDPRButton>();
        // A fast-forward scale of 3 is the value Program.Fly checks against to press the button
        // only once.
        GameManager gameManager = Add<GameManager>(Make("GameManager"), "_perfectText", PerfectText, "_fastForwardButton", FastForward.gameObject, "_fastForwardTimeScale", 3f);
        FastForward.onClick.AddListener(gameManager.OnFastForwardButtonTriggered);

        GameObject themes = Make("Themes");
        // ThemeManager indexes both arrays by CurrentWorld and walks them with the same index.
        // They must therefore be the same length, and the saved world must be 0 or 1.
        Add<ThemeManager>(themes, "_backgrounds", new[] { Sprite("Bg0", themes), Sprite("Bg1", themes) },
            "_perfectBackgrounds", new[] { Sprite("PerfectBg0", themes), Sprite("PerfectBg1", themes) });
        // The clouds follow half of the camera's movement, easing to 0.9 in fever.
        Add<Parallax>(Sprite("Clouds"), "_factor", 0.5f, "_feverFactor", 0.9f);
        GameObject planets = Make("Planets");
        // Planets are placed at (-5, 15), (0, 30) and (5, 45). With a distance of 15,
        // PlanetManager moves any planet the ball has left 15 below to 15 above it.
        for (int i = 0; i < 3; i++) {
            Sprite("Planet" + i, planets).transform.position = new Vector3(i * 5 - 5, 15 + i * 15);
        }
        Add<PlanetManager>(planets, "_distance", 15f);
        // The marker stands at the best height saved before this run.
        Sprite("BestHeightMarker").AddComponent<BestScoreManager>();
        Add<WindSoundManager>(Make("Wind", null, typeof(AudioSource)), "_fullVolumeSpeed", 30f);

        GameObject launcher = Make("Launcher");
        launcher.transform.position = new Vector3(0, 1);
        GameObject cannon = Make("Cannon", launcher);
        GameObject perfectCannonParticles = Make("PerfectCannonParticles", cannon);
        perfectCannonParticles.SetActive(false);
        // The cannon swings between 0 and 80 degrees with a step of 1.5, the step that AimAt's
        // tolerance halves.
        Launcher = Add<LauncherDirectionManager>(cannon, "_minAngle", 0f, "_maxAngle", 80f, "_rotationSpeed", 1.5f, "_maxForce", 30f,
            "_shootParticles", Particles("ShootParticles"), "_ballPrefab", BallPrefab(), "_ballSkinContainer", Make("BallSkinContainer", cannon).transform,
            "_arrow", Sprite("Arrow", cannon), "_powerWheel", Sprite("PowerWheel", launcher), "_cannonAnimator", cannon.AddComponent<Animator>(),
            "_perfectCannonParticles", new List<GameObject> { perfectCannonParticles });
        // The first skin of each type is the default that GetCurrentSkin falls back to:
        // Ball.Classic and Launcher.Classic.
        Add<SkinsManager>(Make("Skins"), "_launcherSkinContainer", Make("LauncherSkinContainer", launcher).transform, "_skins", new[] {
            SkinPrefab("Ball.Classic", Skin.SkinType.Ball), SkinPrefab("Ball.Gold", Skin.SkinType.Ball), SkinPrefab("Ball.Planet", Skin.SkinType.Ball),
            SkinPrefab("Launcher.Classic", Skin.SkinType.Launcher), SkinPrefab("Launcher.Wood", Skin.SkinType.Launcher)
        });

        GameObject menuCanvas = Make("SkinMenuCanvas", null, typeof(RectTransform), typeof(Canvas));
        // The menu canvas is sized 1080 by 1920.
        menuCanvas.GetComponent<RectTransform>().sizeDelta = new Vector2(1080, 1920);
        GameObject menu = Make("SkinMenu", menuCanvas, typeof(RectTransform));
        GameObject content = Make("Content", menu, typeof(RectTransform));
        BallsList = List("BallsList", content, Skin.SkinType.Ball);
        LaunchersList = List("LaunchersList", content, Skin.SkinType.Launcher);
        // The skin menu dims the in-game canvas group and moves the camera through CameraManager.
        SkinMenu = Add<SkinMenuManager>(menu, "_content", content.transform, "_camera", cameraManager, "_ingameCanvasGroup", canvas.GetComponent<CanvasGroup>(),
            "_ballsList", BallsList, "_launchersList", LaunchersList, "_closeButtonCanvasGroup", Make("CloseButton", content, typeof(CanvasGroup)).GetComponent<CanvasGroup>(),
            "_crossPromotionManager", Make("CrossPromotion", canvas).AddComponent<CrossPromotionPlacer>());

        // Both popups live on the in-game canvas.
        GameObject locked = Make("NewWorldLockedMessage", canvas);
        LockedMessage = Add<NewWorldLockedMessage>(locked, "_newWorldText", Make("Text", locked).AddComponent<Text>());
        GameObject preloader = Make("PurchasePopupPreloader", canvas);
        Preloader = Add<PurchasePopupPreloader>(preloader, "_loadingIcon", Make("LoadingIcon", preloader).AddComponent<Image>());
    }

    private static GameObject BallPrefab() {
        // The grade and splash particle prefabs are built once, outside the lambda, and every ball
        // instance references them.
        GameObject perfect = Particles("PerfectShootParticles"), ok = Particles("OkShootParticles"), bad = Particles("BadShootParticles");
        GameObject splash = Particles("SplashParticles"), shoot = Particles("ReshootParticles");
        return Host.Prefab(() => {
            GameObject ball = Make("Ball", null, typeof(Rigidbody2D));
            Rigidbody2D body = ball.GetComponent<Rigidbody2D>();
            body.sharedMaterial = new PhysicsMaterial2D { bounciness = 0.5f, friction = 0.4f };
            body.drag = 0.05f;
            GameObject baseSkin = Sprite("BaseSkin", ball), perfectSkin = Sprite("PerfectSkin", ball);
            perfectSkin.SetActive(false);
            GameObject wheel = Sprite("ReshootWheel", ball);
            wheel.AddComponent<NonRotatingBehaviour>();
            // The reshoot arrow swings from 10 to 80 degrees at 60 degrees per real second. The
            // runner's 40 to 44 Perfect window lies inside that range.
            Add<InGameReshooter>(Sprite("ReshootArrow", wheel), "_minAngle", 10f, "_maxAngle", 80f, "_rotationSpeed", 60f);
            Add<PlayerManager>(ball, "_perfectShootParticles", perfect, "_okShootParticles", ok, "_shittyShootParticles", bad,
                "_diveTrail", Make("DiveTrail", ball), "_baseSkin", baseSkin, "_perfectSkin", perfectSkin,
                "_skinContainer", Make("SkinContainer", ball).transform, "_splashParticles", splash, "_reshootWheel", wheel, "_shootParticles", shoot);
            GameObject trail = Make("SpeedTrail", ball);
            trail.AddComponent<FollowPlayerObject>();
            Add<RotationController>(trail, "_type", RotationController.Type.WithVelocity, "_playerBody", body);
            Add<RotationController>(Make("Shine", ball), "_type", RotationController.Type.WithPhysics, "_playerTransform", ball.transform);
            Add<ScaleWithY>(Make("Glow", ball), "_minSize", 1f, "_maxSize", 3f, "_minSizeY", 0f, "_maxSizeY", 50f);
            return ball;
        });
    }

    private static SkinsList List(string name, GameObject parent, Skin.SkinType type) {
        GameObject list = Make(name, parent, typeof(RectTransform));
        // Each list is a ScrollRect whose content lays out items in a row, 40 apart.
        list.AddComponent<ScrollRect>().content = (RectTransform)Make("Content", list, typeof(RectTransform), typeof(HorizontalLayoutGroup)).transform;
        list.GetComponent<ScrollRect>().content.GetComponent<HorizontalLayoutGroup>().spacing = 40;
        GameObject item = Host.Prefab(() => {
            GameObject o = Make("Item", null, typeof(RectTransform), typeof(Button));
            ((RectTransform)o.transform).sizeDelta = new Vector2(300, 300);
            Add<SkinsListItemRenderer>(o, "MainContent", Make("MainContent", o, typeof(RectTransform)).transform,
                "_badge", Make("Badge", o).AddComponent<Image>(), "_newMarker", Make("New", o));
            return o;
        });
        // Snapping uses a velocity threshold of 50 and lasts 0.25 s. The runner's drag releases at
        // 600, above that threshold.
        return Add<SkinsList>(list, "_skinType", type, "_itemRendererPrefab", item.GetComponent<SkinsListItemRenderer>(), "_maxVelocityForSnapping", 50f, "_snapDuration", 0.25f);
    }
}
