/*
 * Drives the launched ball: Awake wires it into the camera, planet, UI and best-score components,
 * attaches the current skin and applies upgrade drag, bounciness and gravity. FixedUpdate tracks
 * height and records new best heights every half second. Once a Perfect launch or reshot arms it,
 * FixedUpdate also opens the reshooter the first time the ball starts falling. Update adjusts
 * angular drag near the ground and ends the run after the ball stays slow for 0.4 seconds. Both
 * loops stop once _isAsleep is set, either by that timeout or by FallIntoWater.
 */
using System.Collections;
using DG.Tweening;
using Gameplay.World;
using UI;
using UnityEngine;

public class PlayerManager : MonoBehaviour {
    [SerializeField] private GameObject _perfectShootParticles;
    [SerializeField] private GameObject _okShootParticles;
    [SerializeField] private GameObject _shittyShootParticles;
    [SerializeField] private GameObject _diveTrail;
    [SerializeField] private GameObject _baseSkin;
    [SerializeField] private GameObject _perfectSkin;
    [SerializeField] private Transform _skinContainer;
    [SerializeField] private GameObject _splashParticles;
    [SerializeField] private GameObject _reshootWheel;
    [SerializeField] private GameObject _shootParticles;

    private Rigidbody2D _body;
    private Coroutine _stopMovingCoroutine;
    private Vector2 _playerSize;
    private bool _isAsleep;
    private int _raycastCoolDown; // Do the raycast every n frame, for optimisation purposes
    private bool _isPerfect;
    private InGameUi _inGameUi;
    
    private float _updateCooldown;
    private const float MinVelocityForBeingAsleep = 1.75f;

    private float _lastFrameY;
    private bool _checkForRelaunch;
    private bool _reshooterDisplayed;
    private const float MaxDiveTimeSeconds = 2.5f;
    private Tween _reshootTimeScaleTween;


    private void Awake() {
        _body = GetComponent<Rigidbody2D>();
        FindObjectOfType<CameraManager>().SetTarget(_body);
        FindObjectOfType<PlanetManager>().SetPlayer(transform);
        _inGameUi = FindObjectOfType<InGameUi>();

        SpriteRenderer playerSprite = GetComponentInChildren<SpriteRenderer>();
        _playerSize = playerSprite.bounds.size;

        GameObject skin = Instantiate(SkinsManager.Instance.GetCurrentBallSkin().gameObject);
        skin.transform.parent = _skinContainer;
        skin.transform.localPosition = Vector3.zero;
        skin.SetActive(true);

        _body.AddTorque(-5.0f, ForceMode2D.Impulse);
        _diveTrail.SetActive(false);
        _body.drag *= Gameplay.Upgrades.Instance.GetLinearDragForCurrentLevel();

        // A new material is built so the upgrade bonus changes only this ball, not the shared
        // asset, and the friction is copied across.
        PhysicsMaterial2D material = new PhysicsMaterial2D();
        material.bounciness = _body.sharedMaterial.bounciness + Gameplay.Upgrades.Instance.GetBouncinessIncrementForCurrentLevel();
        material.friction = _body.sharedMaterial.friction;
        _body.sharedMaterial = material;

        if (Data.PlayerProgress.Instance.GetPlayerData().CurrentWorld > 0) {
            _body.gravityScale *= 1.2f;
        }
        FindObjectOfType<BestScoreManager>().SetPlayer(this);
        _inGameUi.UpdateDivingBarFill(1.0f);
        // Negative infinity keeps the first FixedUpdate from counting as a descent.
        _lastFrameY = float.NegativeInfinity;
    }

    private void Start() {
        _reshootWheel.SetActive(false);
        WindSoundManager windSoundManager = FindObjectOfType<WindSoundManager>();
        if (windSoundManager != null) {
            windSoundManager.SetPlayer(this);
        }
    }

    private void FixedUpdate() {
        if (_isAsleep) {
            return;
        }

        float yPos = transform.position.y;
        // _checkForRelaunch is cleared on the first descent whether or not the reshooter opens, so
        // each arming gives at most one chance, and only for the cohort named here.
        if (yPos < _lastFrameY ) { // Height decreases
            if (_checkForRelaunch && VoodooSauce.GetPlayerCohort() == "Multiple shots") {
                ReshootBall();
            }
            _checkForRelaunch = false;
        }
        _lastFrameY = yPos;
        
        // Saving and stats updates are throttled to once every 0.5 seconds of game time.
        if (Time.time > _updateCooldown) {
            _updateCooldown = Time.time + 0.5f;
            if (Data.PlayerProgress.Instance.GetPlayerData().BestHeight < yPos) {
                Debug.Log("New best height : " + yPos);
                Data.PlayerProgress.Instance.GetPlayerData().BestHeight = yPos;
                GameManager.Instance.SaveProgress();
            }

            GameManager.Instance.UpdateDistancePlayerStats();
        }
    }

    private void ReshootBall() {
        Debug.Log("Displaying the relauncher");
        _reshootWheel.SetActive(true);
        _reshooterDisplayed = true;
        FindObjectOfType<CameraManager>().FocusOnTarget();
        // The sequence eases the time scale to 0.1 over 0.2 seconds, waits 0.2 seconds more and
        // then dismisses the reshooter unless OnReshooterTriggered kills it first.
        _reshootTimeScaleTween = DOTween.Sequence().Append(DOTween.To(() => Time.timeScale, x => Time.timeScale = x, 0.1f, 0.2f).SetEase(Ease.InQuad).SetUpdate(true))
            .AppendInterval(0.2f).AppendCallback(DismissReshooter);
    }

    public void OnReshooterTriggered() {
        if (_reshooterDisplayed) {
            // Killing the sequence stops its pending dismissal callback, because DismissReshooter
            // is called directly below.
            _reshootTimeScaleTween.Kill();
            InGameReshooter reshooter = GetComponentInChildren<InGameReshooter>();
            float rotation = reshooter.GetCurrentRotation().eulerAngles.z;
            float forceFactor = 1f;
            Debug.Log("Angle = " + rotation);
            // Grades the reshooter's z angle: 37-47 gives 1.2 and re-arms the reshooter, 27-60
            // gives 0.9, and anything else gives 0.5. For example, 50 degrees is Ok, so the push
            // is 0.9 times the launcher's base force, without upgrade bonuses.
            if (rotation >= 37f && rotation <= 47f) {
                forceFactor = 1.2f;
                SoundsManager.Instance.Play(SoundsManager.Instance.PerfectShotSound);
                // With the height reference reset, the next step cannot count as a descent, so the
                // reshooter reopens only after the ball starts falling again.
                _lastFrameY = float.NegativeInfinity; // To force us to relaunch at the next iteration
                _checkForRelaunch = true;
            } else if (rotation >= 27f && rotation <= 60f) { // if ok
                forceFactor = 0.9f;
            }
            else {
                forceFactor = 0.5f;   
            }
            _body.AddForce(reshooter.transform.right * forceFactor * FindObjectOfType<LauncherDirectionManager>().GetMaxForce(), ForceMode2D.Impulse);
            // Only a Perfect reshot has forceFactor above 1, so only it gets the perfect explosion
            // sound.
            SoundsManager.Instance.Play(forceFactor > 1f ? SoundsManager.Instance.CannonExplosionPerfect : SoundsManager.Instance.CannonExplosion);
            Instantiate(_shootParticles, transform.position, Quaternion.identity);

            DismissReshooter();
        }
    }

    private void DismissReshooter() {
        _reshooterDisplayed = false;
        _reshootWheel.SetActive(false);
        // Eases the time scale back toward 1.6 on unscaled time and stores that tween in the same
        // field.
        _reshootTimeScaleTween = DOTween.To(() => Time.timeScale, x => Time.timeScale = x, 1.6f, 0.2f).SetEase(Ease.InQuad).SetUpdate(true);
        FindObjectOfType<CameraManager>().DefocusOnTarget();
    }

    private void Update() {
        if (_isAsleep) {
            return;
        }
        // The counter cycles 1, 2, 3, 0, so the raycast runs every fourth frame.
        _raycastCoolDown = ++_raycastCoolDown % 4;
        if (_raycastCoolDown != 0) {
            return;
        }
        RaycastHit2D hit = Physics2D.Raycast(transform.position, Vector3.down, 1000000, LayerMask.GetMask("Ground"));
        // Distance is measured from the bottom of the sprite, half its Awake-measured height below
        // the centre; within 1 unit of the ground, angular drag jumps to 5 to damp spinning.
        float distance = Vector3.Distance(transform.position + Vector3.down * _playerSize.y / 2, hit.point);

        _body.angularDrag = distance < 1.0f ? 5.0f : 0.05f;

        if (_body.isKinematic) {
            return;
        }

        float velocityMagnitude = _body.velocity.magnitude;
        
        // Dropping below 1.75 starts a 0.4-second timer and rising above cancels it; a speed of
        // exactly 1.75 changes neither.
        if (velocityMagnitude < MinVelocityForBeingAsleep && _stopMovingCoroutine == null) {
            _stopMovingCoroutine = StartCoroutine(CheckStopMovingCoroutine());
        }
        else if (velocityMagnitude > MinVelocityForBeingAsleep && _stopMovingCoroutine != null) {
            StopCoroutine(_stopMovingCoroutine);
            _stopMovingCoroutine = null;
        }
    }

    /// <summary>
    /// Only a Perfect grade swaps in the perfect skin, darkens the camera background, marks
    /// IsPerfect and arms the first reshooter.
    /// </summary>
    public void SetShootQuality(LauncherDirectionManager.ShootType shootType) {
        if (shootType == LauncherDirectionManager.ShootType.Perfect) {
            Instantiate(_perfectShootParticles, transform.position, Quaternion.identity, transform);
            GameManager.Instance.ShowPerfectText();
            _perfectSkin.SetActive(true);
            _baseSkin.SetActive(false);
            Camera.main.backgroundColor = new Color(0.05490196f, 0.0f, 0.2f, 1.0f);
            _isPerfect = true;
            _checkForRelaunch = true;
        }

        if (shootType == LauncherDirectionManager.ShootType.Ok) {
            Instantiate(_okShootParticles, transform.position, Quaternion.identity, transform);
        }

        if (shootType == LauncherDirectionManager.ShootType.Bad) {
            Instantiate(_shittyShootParticles, transform.position, Quaternion.identity, transform);
        }
    }

    public bool IsPerfect() {
        return _isPerfect;   
    }

    private void OnCollisionEnter2D(Collision2D collision2D) {
        GameManager.Instance.ShowFastForwardButton();
        // Bounce volume is relative speed over 30, capped at 1, so a speed of 15 gives 0.5.
        SoundsManager.Instance.Play(SoundsManager.Instance.BallBounce, Mathf.Min(collision2D.relativeVelocity.magnitude / 30f, 1.0f));
    }

    private IEnumerator CheckStopMovingCoroutine() {
        yield return new WaitForSeconds(0.4f);
        
        // This is reached only if the speed stayed low for the whole 0.4 seconds; simulation then
        // stops and the game is told the run ended.
        _isAsleep = true;
        _body.simulated = false;
        FindObjectOfType<GameManager>().GameFinished();
    }

    /// <summary>
    /// Sets _isAsleep so both update loops stop, freezes the body as kinematic, sinks it 2 units
    /// over 4 seconds with a tween and ends the run at once.
    /// </summary>
    public void FallIntoWater() {
        _isAsleep = true;
        Instantiate(_splashParticles, transform.position, _splashParticles.transform.rotation);
        _body.velocity = Vector2.zero;
        _body.angularVelocity = 0.0f;
        _body.isKinematic = true;
        GetComponentInChildren<SpriteRenderer>().sortingOrder = 29;
        transform.DOMove(transform.position + Vector3.down * 2, 4.0f);
        FindObjectOfType<GameManager>().GameFinished();
    }
}
