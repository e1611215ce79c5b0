/*
 * Swings the launcher's aim back and forth each frame until LaunchBall is called, then grades the
 * aim relative to the parent as Perfect, Ok or Bad and fires a ball. LaunchBall sets
 * _stopRotation, which freezes the swing and blocks further shots, and starts ShootCoroutine. A
 * Perfect shot first plays a slowed, zoomed presentation; every grade then goes through Shoot,
 * which spawns the ball prefab, pushes it and passes its PlayerManager the grade. UpdateBallSkin
 * places the skin shown in the launcher before the shot.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using Gameplay;
using Gameplay.World;
using UnityEngine;
using Misc;

public class LauncherDirectionManager : MonoBehaviour {
    [SerializeField] private float _minAngle;
    [SerializeField] private float _maxAngle;
    [SerializeField] private float _rotationSpeed;
    [SerializeField] private float _maxForce;
    [SerializeField] private GameObject _shootParticles;
    [SerializeField] private GameObject _ballPrefab;
    [SerializeField] private Transform _ballSkinContainer;
    [SerializeField] private GameObject _arrow;
    [SerializeField] private GameObject _powerWheel;
    [SerializeField] private Animator _cannonAnimator;
    [SerializeField] private List<GameObject> _perfectCannonParticles;
    [SerializeField] private bool _showBallOnlyForPreview;

    private bool _rotatingClockwise;
    private bool _stopRotation;

    private const float minOkAngle = 27;
    private const float maxOkAngle = 60;
    private const float minPerfectAngle = 39;
    private const float maxPerfectAngle = 47;

    public enum ShootType {
        Perfect,
        Ok,
        Bad
    }

    private void Awake() {
        _rotatingClockwise = false;
        _stopRotation = false;
    }

    public float GetMaxForce() {
        return _maxForce;
    }

    private void Update() {
        if (_stopRotation) {
            return;
        }
        // Turns by _rotationSpeed degrees per frame, with the sign picking the direction.
        transform.Rotate(Vector3.forward * _rotationSpeed * (_rotatingClockwise ? -1.0f : 1.0f));
        
        // Remap to go from -180 to 180 instead of 0 to 360
        float angle = transform.rotation.eulerAngles.z;
        if (angle > 180f) {
            angle -= 360f;
        }
        
        // Reversing once past either limit makes the aim oscillate between _minAngle and
        // _maxAngle; it can overshoot by up to one frame's step before turning back.
        if (angle > _maxAngle || angle < _minAngle) {
            _rotatingClockwise = !_rotatingClockwise;
        }
    }

    public void UpdateBallSkin(GameObject ballSkin, bool isPreview) {
        // Old skins are destroyed first, even when the early return below leaves the container
        // empty.
        foreach (Transform child in _ballSkinContainer.transform) {
            Destroy(child.gameObject);
        }

        if (!isPreview && _showBallOnlyForPreview) {
            return;
        }

        // Assigning parent keeps the world transform, which changes localScale under a scaled
        // container, so the original local scale is saved and restored.
        Vector3 currentScale = ballSkin.transform.localScale;
        ballSkin.transform.parent = _ballSkinContainer;
        ballSkin.transform.localPosition = Vector3.zero;
        ballSkin.transform.localScale = currentScale;
        ballSkin.SetActive(true);
    }

    public void LaunchBall() {
        if (_stopRotation) { // To ensure the player can't shoot twice
            return;
        }
        _stopRotation = true;
        // Remap to go from -180 to 180 instead of 0 to 360
        float arrowZAngle = transform.rotation.eulerAngles.z;
        arrowZAngle = arrowZAngle > 180 ? arrowZAngle - 360 : arrowZAngle;
        float launcherRotation = transform.parent.rotation.eulerAngles.z;
        launcherRotation = launcherRotation > 180 ? launcherRotation - 360 : launcherRotation;
        // The grade depends on the aim relative to the parent's tilt, both remapped to -180..180.
        // For example, aim 50 with parent 5 gives 45, which is inside 39-47, so the shot is
        // Perfect with factor 1.1. A relative 30 gives Ok with 1.0, and 20 or 70 stays Bad with
        // 0.8.
        float relativeAngle = arrowZAngle - launcherRotation;
        float forceFactor = 0.8f;
        ShootType shootType = ShootType.Bad;

        if (relativeAngle >= minPerfectAngle && relativeAngle <= maxPerfectAngle) {
            forceFactor = 1.1f;
            Debug.Log("Perfect!");
            shootType = ShootType.Perfect;
        }
        else if (relativeAngle >= minOkAngle && relativeAngle <= maxOkAngle) {
            forceFactor = 1f;
            shootType = ShootType.Ok;
        }

        StartCoroutine(ShootCoroutine(forceFactor, shootType));
    }

    private IEnumerator ShootCoroutine(float forceFactor, ShootType shootType) {
        if (shootType == ShootType.Perfect) {
            _cannonAnimator.SetTrigger("PlayPerfectAnimation");
            foreach (GameObject cannonPerfectParticles in _perfectCannonParticles) {
                cannonPerfectParticles.SetActive(true);
            }
            SoundsManager.Instance.Play(SoundsManager.Instance.CannonCharge);

            ThemeManager.Instance.GetPerfectBg().SetActive(true);
            SpriteRenderer[] spriteRenderers = ThemeManager.Instance.GetPerfectBg().GetComponentsInChildren<SpriteRenderer>();
            foreach (SpriteRenderer spriteRenderer in spriteRenderers) {
                spriteRenderer.DOFade(0.0f, 0.0f);
                spriteRenderer.DOFade(1.0f, 0.5f);
            }

            Parallax[] parallaxes = FindObjectsOfType<Parallax>();
            foreach (Parallax parallax in parallaxes) {
                parallax.EnterFever(0.5f);
            }

            // Time scale eases to 0.5 over 0.2 real seconds because SetUpdate(true) runs the tween
            // on unscaled time; the WaitForSeconds below counts scaled time, so the pause lasts
            // longer than 0.5 real seconds.
            DOTween.To(() => Time.timeScale, x => Time.timeScale = x, 0.5f, 0.2f).SetEase(Ease.InQuad).SetUpdate(true);
            Camera cam = Camera.main;
            cam.DOShakePosition(0.3f, 0.15f, 40, 90, false).SetEase(Ease.InCubic).SetDelay(0.2f);
            cam.DOOrthoSize(cam.orthographicSize * 0.8f, 0.5f).SetEase(Ease.InQuad);
            yield return new WaitForSeconds(0.5f);  
            ThemeManager.Instance.GetBg().SetActive(false);
            VibrationUtils.Vibrate();
            foreach (GameObject cannonPerfectParticles in _perfectCannonParticles) {
                cannonPerfectParticles.SetActive(false);
            }
            Data.PlayerProgress.Instance.GetPlayerData().TotalPerfectsCount++;
            GameManager.Instance.SaveProgress();
            SoundsManager.Instance.Play(SoundsManager.Instance.PerfectShotSound);
        }
        // Every grade reaches here; afterwards the preview skin is removed and the time scale is
        // set to 1.6, replacing the Perfect slowdown.
        Shoot(forceFactor, shootType);
        foreach (Transform child in _ballSkinContainer.transform) {
            Destroy(child.gameObject);
        }

        Time.timeScale = 1.6f;
    }

    public void PlayPerfectAnimation() {
        _cannonAnimator.SetTrigger("PlayPerfectAnimation");
    }

    private void OnDisable() {
        // Rebind resets the cannon animator's bindings and state whenever this object is disabled.
        _cannonAnimator.Rebind();
    }

    private void Shoot(float forceFactor, ShootType shootType) {
        GameObject ball = Instantiate(_ballPrefab, transform.position, Quaternion.identity);
        // The impulse along the aim is (_maxForce + upgrade increment) * forceFactor * upgrade
        // force factor; for example, 10 + 2 with a Perfect 1.1 and an upgrade factor of 1 gives
        // 13.2.
        ball.GetComponent<Rigidbody2D>().AddForce(transform.right * (_maxForce + Upgrades.Instance.GetThrowForceIncrementForCurrentLevel()) * forceFactor * Upgrades.Instance.GetForceFactorForCurrentLevel(), ForceMode2D.Impulse);
        // The ball's PlayerManager Awake has already run inside Instantiate, so the grade arrives
        // after its setup.
        ball.GetComponent<PlayerManager>().SetShootQuality(shootType);
        Debug.Log("Force : " + (_maxForce + Upgrades.Instance.GetThrowForceIncrementForCurrentLevel()));
        SoundsManager.Instance.Play(shootType == ShootType.Perfect ? SoundsManager.Instance.CannonExplosionPerfect : SoundsManager.Instance.CannonExplosion);
        Instantiate(_shootParticles, transform.position, Quaternion.identity);
        _arrow.SetActive(false);
        _powerWheel.SetActive(false);
    }
}
