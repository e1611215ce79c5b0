/*
 * Drives the scene frame by frame as a player would, and prints what each step leaves behind. Main
 * aims and fires, flies the ball until it stops, then works the skin menu, the locked-world
 * message and the purchase preloader. Each step is run through Host.Frame, which advances the
 * scene by one frame. Main reads state only after the frames that produce it have run, so the
 * order of the steps matters.
 */
using System;
using System.Globalization;
using System.Linq;
using UI;
using UI.Skins;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Plays the scene as a player would and prints what happens. Arguments: the angle at which the player
/// taps (43 by default), and --multiple-shots for the "Multiple shots" cohort.
/// </summary>
public static class Program {
    public static void Main(string[] args) {
        // The angle is parsed with the invariant culture, so "43.5" reads the same under any
        // locale. A missing or unparsable argument gives 43.
        float tapAngle = args.Length > 0 && float.TryParse(args[0], CultureInfo.InvariantCulture, out float angle) ? angle : 43;
        // The cohort is set before Scene.Load, so anything that reads it while the scene loads
        // sees the chosen value.
        VoodooSauce.PlayerCohort = args.Contains("--multiple-shots") ? "Multiple shots" : "";
        Scene scene = Scene.Load();
        // AimAt runs the frames before the tap, so the GDPR button's state is read after those
        // frames.
        Console.WriteLine($"Tap at {AimAt(scene, tapAngle):0.0} degrees; GDPR button shown: {scene.GdprButton.activeSelf}");
        scene.Launcher.LaunchBall();
        // Passing 1 lets Fly take at most one reshoot.
        PlayerManager ball = Fly(scene, 1);
        // The grade comes from the name of the ball's child that ends in "ShootParticles"; for
        // example, "PerfectShootParticles" becomes "Perfect" below. First throws
        // InvalidOperationException if no child name ends that way.
        string grade = ball.GetComponentsInChildren<Transform>().Select(child => child.gameObject.name).First(name => name.EndsWith("ShootParticles"));
        // This is the same PlayerData object that PlayerProgress keeps, so it shows what the run
        // wrote.
        Data.PlayerData data = Data.PlayerProgress.Instance.GetPlayerData();
        Console.WriteLine($"{grade.Replace("ShootParticles", "")} shot; run over: score {scene.Score.text}, money {scene.Money.text}, best height {data.BestHeight:0.0} ft, Perfect shots {data.TotalPerfectsCount}");

        scene.SkinMenu.Show();
        // Frames are given to the menu before the drag so that it has opened.
        Frames(60);
        // The balls list is dragged 340 to the left with a release speed of 600. The 120 frames
        // after it let the list settle on an item.
        Drag(scene.BallsList, -340, -600);
        Frames(120);
        // Index 1 is the second Button under the launchers list.
        scene.LaunchersList.GetComponentsInChildren<Button>()[1].onClick.Invoke();
        Frames(60);
        Console.WriteLine($"Skin menu: dragged to ball {SkinsManager.Instance.GetCurrentBallSkin().Id}, clicked launcher {SkinsManager.Instance.GetCurrentSkin(Skin.SkinType.Launcher).Id}");
        scene.SkinMenu.OnBackButtonTriggered();
        Frames(60);
        Console.WriteLine($"Back: menu shown {scene.SkinMenu.gameObject.activeSelf}, new skins badge {scene.NewSkinsBadge.activeSelf}");

        scene.LockedMessage.Show();
        Console.WriteLine($"\"{scene.LockedMessage.GetComponentInChildren<Text>().text}\" shown, popup flag {PopupManager.Instance.GetHasPopupDisplayed()}");
        // The message is closed with Ok before the preloader opens, so the popup flag printed last
        // reflects only the preloader.
        scene.LockedMessage.OnOkButtonTriggered();
        scene.Preloader.Show();
        // The 30 frames give the loading icon time to turn before its angle is read.
        Frames(30);
        Console.WriteLine($"Preloader shown, icon at {scene.Preloader.GetComponentInChildren<Image>().transform.rotation.eulerAngles.z:0} degrees");
        scene.Preloader.Hide();
        Console.WriteLine($"Preloader hidden {!scene.Preloader.gameObject.activeSelf}, popup flag {PopupManager.Instance.GetHasPopupDisplayed()}");
    }

    public static void Frames(int count) {
        for (int i = 0; i < count; i++) {
            Host.Frame();
        }
    }

    /// <summary>
    /// eulerAngles.z runs from 0 to 360, so angles above 180 are mapped to negatives: 350 becomes
    /// -10.
    /// </summary>
    public static float Angle(Scene scene) {
        float angle = scene.Launcher.transform.rotation.eulerAngles.z;
        return angle > 180 ? angle - 360 : angle;
    }

    /// <summary>Runs frames until the arrow, which turns 1.5 degrees a frame, is within a step of the angle.</summary>
    public static float AimAt(Scene scene, float angle) {
        // A tolerance of 0.75 is half of the 1.5-degree step, so the loop stops on the nearest
        // frame. With a target of 43 it stops once the angle is between 42.25 and 43.75. The
        // 1000-frame cap ends the loop for a target the arrow never reaches.
        for (int frame = 0; frame < 1000 && Math.Abs(Angle(scene) - angle) > 0.75f; frame++) {
            Host.Frame();
        }
        return Angle(scene);
    }

    /// <summary>
    /// Runs frames until the run ends: taps the first reshoot wheels that show at a Perfect angle,
    /// and the fast-forward button once it shows.
    /// </summary>
    public static PlayerManager Fly(Scene scene, int perfectReshoots) {
        // The ball is null until the launcher creates one, so it is looked up each frame until
        // found. The launch speed is printed on the first frame it exists.
        PlayerManager ball = null;
        for (int frame = 0; frame < 20000; frame++) {
            if (ball == null && (ball = UnityEngine.Object.FindObjectOfType<PlayerManager>()) != null) {
                Console.WriteLine($"Launch force {ball.GetComponent<Rigidbody2D>().velocity.magnitude:0.00}");
            }
            Rigidbody2D body = ball?.GetComponent<Rigidbody2D>();
            // The run counts as over once the ball's body stops simulating or turns kinematic.
            if (body != null && (!body.simulated || body.isKinematic)) {
                break;
            }
            InGameReshooter wheel = ball?.GetComponentInChildren<InGameReshooter>();
            // Without a wheel the angle is 0, which falls outside the reshoot window.
            float wheelAngle = wheel?.GetCurrentRotation().eulerAngles.z ?? 0;
            // perfectReshoots is only decremented when the angle is inside the 40 to 44 window,
            // because && short-circuits. A count of 1 therefore takes only the first Perfect
            // wheel.
            if (wheelAngle > 40 && wheelAngle < 44 && perfectReshoots-- > 0) {
                Console.WriteLine($"Reshoot at {wheelAngle:0.0} degrees, {ball.transform.position.y:0.0} ft up");
                ball.OnReshooterTriggered();
            }
            // The timeScale < 3 check matches the fast-forward scale of 3 set in Scene, so the
            // button is pressed only once.
            if (scene.FastForward.gameObject.activeSelf && Time.timeScale < 3) {
                Console.WriteLine($"Bounce: fast forward at {ball.transform.position.x:0.0}");
                scene.FastForward.onClick.Invoke();
            }
            Host.Frame();
        }
        // Returns null if no ball appeared within the 20000 frames.
        return ball;
    }

    /// <summary>
    /// Mimics a swipe: begin drag, move the content, set the release speed, then end drag. The
    /// list's end-drag handling therefore sees both the offset and the velocity.
    /// </summary>
    public static void Drag(SkinsList list, float distance, float velocity) {
        ScrollRect scrollRect = list.GetComponent<ScrollRect>();
        list.OnBeginDrag(new PointerEventData());
        scrollRect.content.localPosition.x += distance;
        scrollRect.velocity = new Vector2(velocity, 0);
        list.OnEndDrag(new PointerEventData());
    }
}
