/*
 * Drives the game through a loaded scene one frame at a time and checks launch, flight, scoring,
 * the skin menu, popups and several helper components against fixed numbers. Each test starts from
 * the constructor's reset: cleared PlayerPrefs, zeroed player progress, an empty VoodooSauce
 * cohort with GDPR off, and a freshly loaded scene. Most gameplay tests fire through Shoot, which
 * aims, launches and waits for the ball, then read the result through the Ball and Body lookups.
 * Parallel runs are turned off at assembly level because every test writes shared static state
 * such as PlayerPrefs, singletons and the VoodooSauce fields.
 */
using System.Linq;
using Data;
using Gameplay;
using Gameplay.Player;
using Gameplay.World;
using UI;
using UI.Skins;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// One test a job of shared/JOBS.md, each on the example's scene, then the rules that the jobs rest on.
/// </summary>
public class GameTests {
    /// <summary>
    /// Handles into the loaded scene; tests that change progress before the scene is built reload
    /// it and overwrite this.
    /// </summary>
    private Scene _scene;

    /// <summary>
    /// xUnit creates a new instance for every test, so this reset runs before each one; Scene.Load
    /// comes last so the scene is loaded only after prefs and progress are cleared.
    /// </summary>
    public GameTests() {
        PlayerPrefs.DeleteAll();
        PlayerData data = PlayerProgress.Instance.GetPlayerData();
        // The chained assignment runs right to left, so all three fields end at zero.
        data.BestHeight = data.TotalPerfectsCount = data.CurrentWorld = 0;
        VoodooSauce.PlayerCohort = "";
        VoodooSauce.GdprApplies = false;
        _scene = Scene.Load();
    }

    /// <summary>
    /// Looked up again on every read, so it is null until a shot spawns a ball and then returns
    /// whichever ball exists at that moment.
    /// </summary>
    private static PlayerManager Ball => Object.FindObjectOfType<PlayerManager>();
    private static Rigidbody2D Body => Ball.GetComponent<Rigidbody2D>();
    /// <summary>
    /// Lists the names of the root and its active descendants (the default GetComponentsInChildren
    /// skips inactive objects), so a missing name means hidden or destroyed.
    /// </summary>
    private static string[] Shown(Component root) => root.GetComponentsInChildren<Transform>().Select(t => t.gameObject.name).ToArray();

    // Fires with the arrow at arrowAngle on a launcher tilted by launcherAngle; gives the launch speed.
    private float Shoot(float arrowAngle, float launcherAngle = 0) {
        // The parent carries the tilt while the arrow's world rotation is set directly, so
        // arrowAngle is absolute: arrow 50 on a launcher tilted 5 sits 45 degrees from the
        // launcher.
        _scene.Launcher.transform.parent.rotation = Quaternion.Euler(0, 0, launcherAngle);
        _scene.Launcher.transform.rotation = Quaternion.Euler(0, 0, arrowAngle);
        _scene.Launcher.LaunchBall();
        FramesUntil(() => Ball != null);
        return Body.velocity.magnitude;
    }

    // Fails, rather than hangs, when what a job should bring about never comes.
    private static void FramesUntil(System.Func<bool> condition) {
        // The condition is checked before each frame, so one that is already true costs no frame
        // at all.
        for (int frame = 0; !condition(); frame++) {
            // Stops at 3000 frames: the assertion fails on the first check that reaches that count
            // while the condition is still false.
            Assert.True(frame < 3000);
            Host.Frame();
        }
    }

    /// <summary>
    /// Reads as (reshooter != null) == shown, so it waits either for the reshooter to appear or for
    /// it to go away.
    /// </summary>
    private static void WaitForReshooter(bool shown) => FramesUntil(() => Ball.GetComponentInChildren<InGameReshooter>() != null == shown);

    [Fact]
    public void Aim_ArrowSwingsBetweenItsMinAndMaxAngles() {
        // Samples 150 frames of the arrow angle so that its full swing is captured between the
        // extremes.
        float[] angles = Enumerable.Range(0, 150).Select(frame => {
            Host.Frame();
            return Program.Angle(_scene);
        }).ToArray();
        Assert.InRange(angles.Max(), 80f, 81.5f);
        Assert.InRange(angles.Min(), -1.5f, 0f);
    }

    [Fact]
    public void Shot_FiresOneBallOnceWithTheUpgradedForce() {
        PlayerPrefs.SetInt("UpgradeLevel", 1);
        // With UpgradeLevel 1 and a 30 degree arrow, the expected speed is (30 + 2) * 1.05 = 33.6.
        Assert.Equal((30 + 2) * 1.05f, Shoot(30), 3);
        Assert.Equal("CannonExplosion", _scene.Sounds.played.Last().clip.name);
        Assert.Contains("OkShootParticles", Shown(Ball));
        // Neither the arrow nor the power wheel may remain active under the launcher after the
        // shot.
        Assert.Empty(Shown(_scene.Launcher.transform.parent).Intersect(new[] { "Arrow", "PowerWheel" }));
        // A second launch while a ball is flying must not add another ball, which the
        // single-instance check 60 frames later confirms.
        _scene.Launcher.LaunchBall();
        Program.Frames(60);
        Assert.Single(Object.FindObjectsOfType<PlayerManager>());
    }

    /// <summary>
    /// The grade depends on arrow minus tilt: 39, 47 and 50 − 5 = 45 give 1.1, 38.5 gives 1.0, and
    /// 26.5 or 60.5 give 0.8, all on a base speed of 30.
    /// </summary>
    [Theory]
    [InlineData(39, 0, 1.1f)]
    [InlineData(47, 0, 1.1f)]
    [InlineData(50, 5, 1.1f)]
    [InlineData(38.5f, 0, 1f)]
    [InlineData(26.5f, 0, 0.8f)]
    [InlineData(60.5f, 0, 0.8f)]
    public void Shot_GradesTheAngleRelativeToTheLauncher(float arrowAngle, float launcherAngle, float forceFactor) {
        Assert.Equal(30 * forceFactor, Shoot(arrowAngle, launcherAngle), 3);
    }

    [Fact]
    public void PerfectShot_SlowsTimeShowsThePerfectWorldAndCountsIt() {
        int vibrations = Handheld.vibrations;
        Assert.False(ThemeManager.Instance.GetPerfectBg().activeSelf);
        _scene.Launcher.transform.rotation = Quaternion.Euler(0, 0, 43);
        // This first 43 degree launch is only used to check the slow motion 15 frames in; Shoot
        // then re-aims and launches again.
        _scene.Launcher.LaunchBall();
        Program.Frames(15);
        Assert.Equal(0.5f, Time.timeScale, 3);
        Shoot(43);
        Assert.Equal(1f, ThemeManager.Instance.GetPerfectBg().GetComponent<SpriteRenderer>().color.a);
        Assert.False(ThemeManager.Instance.GetBg().activeSelf);
        Assert.Equal(4f, Camera.main.orthographicSize, 3);
        Assert.Equal(vibrations + 1, Handheld.vibrations);
        Assert.Equal(1, PlayerPrefs.GetInt("TotalPerfectsCount"));
        Assert.Contains("PerfectSkin", Shown(Ball));
        Program.Frames(30);
        // The parallax layer trails the camera: its y is (camera y − 5) * 0.9.
        Assert.Equal((Camera.main.transform.position.y - 5) * 0.9f, Object.FindObjectOfType<Parallax>().transform.position.y, 3);
    }

    [Fact]
    public void Flight_BallWearsItsSkinTakesTheUpgradesAndIsFollowed() {
        // The world is set before reloading so the new scene is built for world 1, which the Bg1
        // check confirms.
        PlayerProgress.Instance.GetPlayerData().CurrentWorld = 1;
        _scene = Scene.Load();
        PlayerPrefs.SetInt("UpgradeLevel", 2);
        Shoot(60);
        Assert.Equal("Ball.Classic", Ball.GetComponentInChildren<Skin>().Id);
        Assert.True(Body.angularVelocity < 0 && Body.gravityScale == 1.2f);
        // With UpgradeLevel 2 the expected drag is 0.05 * 0.8 = 0.04 and the bounciness 0.5 + 0.1
        // = 0.6.
        Assert.Equal(0.05f * 0.8f, Body.drag, 5);
        Assert.Equal(0.5f + 0.1f, Body.sharedMaterial.bounciness, 5);
        Assert.Equal("Bg1", Object.FindObjectsOfType<SpriteRenderer>().Select(bg => bg.gameObject.name).First(name => name.StartsWith("Bg")));
        Program.Frames(60);
        float best = PlayerPrefs.GetFloat("BestHeight");
        // The saved best height must be at least 30 and no more than one unit above the ball.
        Assert.InRange(best, 30, Ball.transform.position.y + 1);
        Assert.Equal(Mathf.RoundToInt(best) + "ft", _scene.Score.text);
        Assert.Equal(Ball.transform.position.y, Camera.main.transform.position.y);
        // Wind volume follows speed: a ball moving at 15 should give a volume of 0.5.
        Assert.Equal(Body.velocity.magnitude / 30, Object.FindObjectOfType<WindSoundManager>().GetComponent<AudioSource>().volume, 3);
        Assert.Equal(Ball.transform.position.y, Object.FindObjectOfType<BestScoreManager>().transform.position.y);
        Assert.All(Object.FindObjectOfType<PlanetManager>().GetComponentsInChildren<SpriteRenderer>(),
            planet => Assert.True(planet.transform.position.y >= Ball.transform.position.y - 15));
    }

    [Fact]
    public void Reshoot_PerfectWheelPushesTheBallAndReArms() {
        // This cohort value switches on the in-flight reshooter for this test.
        VoodooSauce.PlayerCohort = "Multiple shots";
        Shoot(43);
        WaitForReshooter(true);
        Program.Frames(30);
        Assert.Equal(0.1f, Time.timeScale, 3);
        InGameReshooter arrow = Ball.GetComponentInChildren<InGameReshooter>();
        float angle = arrow.GetCurrentRotation().eulerAngles.z;
        Assert.InRange(angle, 38, 42); // 30 degrees in half a real second, whatever the slow motion
        Assert.Equal(0, arrow.transform.parent.rotation.eulerAngles.z);
        float speed = Body.velocity.y;
        Ball.OnReshooterTriggered();
        // The push adds 36 * sin(angle) to vertical speed; at 40 degrees that is about 23.1.
        Assert.Equal(speed + 36 * (float)System.Math.Sin(angle * System.Math.PI / 180), Body.velocity.y, 2);
        // The reshooter has to come back after the push and then leave again before the time scale
        // is checked.
        WaitForReshooter(true);
        WaitForReshooter(false);
        Program.Frames(30);
        Assert.Equal(1.6f, Time.timeScale, 3);
    }

    [Fact]
    public void Bounce_ShowsFastForwardAndPlaysTheBounceByTheImpact() {
        Shoot(30);
        FramesUntil(() => _scene.FastForward.gameObject.activeSelf);
        Assert.Equal("BallBounce", _scene.Sounds.played.Last().clip.name);
        // SendMessage calls the ball's collision handler by name; an impact of 15 is expected to
        // play the bounce at volume 0.5.
        Ball.gameObject.SendMessage("OnCollisionEnter2D", new Collision2D { relativeVelocity = new Vector2(0, 15) });
        Assert.Equal(0.5f, _scene.Sounds.played.Last().volume);
        _scene.FastForward.onClick.Invoke();
        Assert.Equal(3f, Time.timeScale);
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void RunEnd_RestOrWaterPaysTheScoreOnce(bool water) {
        Shoot(60);
        if (water) {
            Program.Frames(60);
            Ball.FallIntoWater();
        } else {
            // The other case lets the ball fly through Program.Fly with 0 instead of dropping it
            // into water.
            Program.Fly(_scene, 0);
        }
        // The score is read back from its display by stripping the "ft" suffix.
        int score = int.Parse(_scene.Score.text.Replace("ft", ""));
        Assert.True(score > 10);
        Assert.Equal(score.ToString(), _scene.Money.text);
        Program.Frames(60);
        // Finishing the game 60 frames after the run ended must leave money equal to the score,
        // not double it.
        GameManager.Instance.GameFinished();
        Assert.Equal(score, Upgrades.Instance.GetMoney());
    }

    [Fact]
    public void SkinMenu_ShowsOverTheGameAndBackRestoresIt() {
        CanvasGroup inGame = _scene.InGameUi.GetComponent<CanvasGroup>();
        _scene.SkinMenu.Show();
        Program.Frames(30);
        Assert.True(inGame.alpha == 0 && !inGame.GetComponent<GraphicRaycaster>().enabled);
        Assert.Equal(0, ((RectTransform)_scene.BallsList.transform.parent).anchoredPosition.x);
        Assert.Equal(4, Camera.main.transform.position.x, 3);
        // A skin marked new while the menu is open must still light the badge once the menu is
        // closed.
        SkinsManager.Instance.GetSkins()[4].MarkAsNew();
        _scene.SkinMenu.OnBackButtonTriggered();
        Program.Frames(30);
        Assert.True(inGame.alpha == 1 && inGame.GetComponent<GraphicRaycaster>().enabled);
        Assert.False(_scene.SkinMenu.gameObject.activeSelf);
        Assert.Equal(0, Camera.main.transform.position.x, 3);
        Assert.True(_scene.NewSkinsBadge.activeSelf);
        // Show, back, show in quick succession has to end with the menu shown and the in-game UI
        // hidden, so the last call wins.
        _scene.SkinMenu.Show();
        _scene.SkinMenu.OnBackButtonTriggered();
        _scene.SkinMenu.Show();
        Program.Frames(30);
        Assert.True(_scene.SkinMenu.gameObject.activeSelf && inGame.alpha == 0 && !inGame.GetComponent<GraphicRaycaster>().enabled);
    }

    [Fact]
    public void Carousel_ClickSelectsCentresAndPreviewsTheSkin() {
        SkinsManager.Instance.GetSkins()[2].MarkAsNew();
        _scene.SkinMenu.Show();
        Program.Frames(10);
        SkinsListItemRenderer[] items = _scene.BallsList.GetComponentsInChildren<SkinsListItemRenderer>();
        items[2].GetComponent<Button>().onClick.Invoke();
        Program.Frames(30);
        // Content x after centring item 2. With the balls list starting at 340 on the first item,
        // items sit 340 apart.
        Assert.Equal(-340, _scene.BallsList.GetComponent<ScrollRect>().content.localPosition.x, 3);
        // An item that is not centred is expected at 0.75 scale.
        Assert.Equal(0.75f, items[0].GetComponentsInChildren<RectTransform>()[1].localScale.x, 3);
        Assert.Equal("Ball.Planet", _scene.Launcher.GetComponentInChildren<Skin>().Id);
        // Selecting a skin clears its new flag.
        Assert.False(SkinsManager.Instance.GetSkins()[2].IsNew());
    }

    [Theory]
    [InlineData(true, 340, -300, 0)]
    [InlineData(true, 340, -540, -340)]
    [InlineData(false, 170, -270, -170)]
    public void Carousel_DragSnapsToTheClosestItem(bool balls, float start, float drag, float snapped) {
        // If a drag moves the content by its amount, 340 − 300 = 40 is nearest 0, 340 − 540 = −200
        // is nearest −340, and 170 − 270 = −100 is nearest −170 on the 170 spaced launchers list.
        SkinsList list = balls ? _scene.BallsList : _scene.LaunchersList;
        Transform content = list.GetComponent<ScrollRect>().content;
        _scene.SkinMenu.Show();
        Program.Frames(10);
        Assert.Equal(start, content.localPosition.x, 3);
        Program.Drag(list, drag, 0);
        Program.Frames(30);
        Assert.Equal(snapped, content.localPosition.x, 3);
    }

    [Fact]
    public void NewSkins_BadgeStateIsKeptAndShownWhileAnySkinIsNew() {
        // The flag is set before reloading, so the reloaded scene must show the badge after one
        // frame.
        SkinsManager.Instance.GetSkins()[1].MarkAsNew();
        _scene = Scene.Load();
        Host.Frame();
        Assert.True(_scene.NewSkinsBadge.activeSelf);
        SkinsManager.Instance.GetSkins()[1].MarkAsSeen();
        // Marking a skin as seen does not hide the badge by itself; the explicit check refreshes
        // it.
        _scene.InGameUi.CheckIfNewSkinsAreAvailable();
        Assert.False(_scene.NewSkinsBadge.activeSelf);
    }

    [Fact]
    public void Popups_LockedMessageAndPreloaderKeepThePopupFlag() {
        _scene.LockedMessage.Show();
        Assert.Equal("REACH 1000ft TO UNLOCK", _scene.LockedMessage.GetComponentInChildren<Text>().text);
        Assert.True(PopupManager.Instance.GetHasPopupDisplayed());
        _scene.LockedMessage.OnOkButtonTriggered();
        Assert.False(PopupManager.Instance.GetHasPopupDisplayed() || _scene.LockedMessage.gameObject.activeSelf);
        _scene.Preloader.Show();
        Program.Frames(60);
        // After 60 frames the preloader image is expected at 220 degrees.
        Assert.Equal(220, _scene.Preloader.GetComponentInChildren<Image>().transform.rotation.eulerAngles.z, 2);
        _scene.Preloader.Hide();
        Assert.False(PopupManager.Instance.GetHasPopupDisplayed() || _scene.Preloader.gameObject.activeSelf);
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void Gdpr_ButtonShowsOnlyWhereGdprApplies(bool applies) {
        VoodooSauce.GdprApplies = applies;
        // One frame gives the scene time to ask; the VoodooSauce class answers through its
        // callback at once.
        Host.Frame();
        Assert.Equal(applies, _scene.GdprButton.activeSelf);
    }

    [Fact]
    public void Followers_TrackTheFlyingBall() {
        Shoot(30);
        Program.Frames(20);
        RotationController[] followers = Ball.GetComponentsInChildren<RotationController>();
        // The first follower tracks the ball's height and points along its velocity, while the
        // second copies the ball's own rotation.
        Assert.Equal(Ball.transform.position.y, followers[0].transform.position.y, 3);
        Assert.Equal(Mathf.Atan2(Body.velocity.y, Body.velocity.x) * Mathf.Rad2Deg, followers[0].transform.rotation.eulerAngles.z, 2);
        Assert.Equal(Ball.transform.rotation.eulerAngles.z, followers[1].transform.rotation.eulerAngles.z, 2);
    }

    [Theory]
    [InlineData(350, 5, 7.5f)]
    [InlineData(10, 355, 352.5f)]
    public void RotationController_WithFactorTurnsTheShortWayAcrossZero(float from, float to, float expected) {
        Transform target = null;
        RotationController follower = null;
        // Host.Load builds the objects inside its callback; Host.Set assigns the named fields,
        // including a factor of 0.5.
        Host.Load(() => {
            target = new GameObject().transform;
            target.rotation = Quaternion.Euler(0, 0, from);
            follower = Host.Set(new GameObject().AddComponent<RotationController>(),
                "_type", RotationController.Type.WithFactor, "_playerTransform", target, "_factor", 0.5f);
        });
        target.rotation = Quaternion.Euler(0, 0, to);
        Host.Frame();
        // Both rows cross zero, and each expected value stays within a few degrees of the target
        // rather than swinging the long way round.
        Assert.Equal(expected, follower.transform.rotation.eulerAngles.z, 3);
    }

    [Theory]
    [InlineData(-10, 1)]
    [InlineData(25, 2)]
    [InlineData(100, 3)]
    public void ScaleWithY_ClampsOutsideItsHeights(float y, float size) {
        // Size runs from 1 at y 0 to 3 at y 50: y 25 gives 1 + 2 * 25 / 50 = 2, and −10 and 100
        // clamp to 1 and 3.
        ScaleWithY scaler = Host.Set(new GameObject().AddComponent<ScaleWithY>(), "_minSize", 1f, "_maxSize", 3f, "_minSizeY", 0f, "_maxSizeY", 50f);
        scaler.transform.position = new Vector3(0, y);
        Host.Frame();
        Assert.Equal(size, scaler.transform.localScale.x, 3);
    }

    [Fact]
    public void Score_IncrementsAndSetScoreRefreshTheDisplay() {
        ScoreManager score = new ScoreManager(_scene.InGameUi);
        // The plain call adds one and the next adds four, giving 5ft.
        score.IncrementScore();
        score.IncrementScore(4);
        Assert.Equal("5ft", _scene.Score.text);
        Upgrades.Instance.AddMoney(7);
        // SetScore replaces the score rather than adding to it, and the money text shows the 7
        // added just before.
        score.SetScore(9);
        Assert.True(_scene.Score.text == "9ft" && _scene.Money.text == "7");
    }
}
