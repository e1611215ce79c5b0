using DG.Tweening;
using UnityEngine;

/// <summary>
/// Follows the fired ball up, zooms on it for the reshoot, and moves aside for the skin menu.
/// </summary>
public class CameraManager : MonoBehaviour {
    [SerializeField] private float _focusSizeFactor;
    [SerializeField] private Vector3 _skinMenuOffset;
    [SerializeField] private float _moveDuration;

    private Camera _camera;
    private Rigidbody2D _target;
    private Vector3 _startPosition;
    private float _startSize;

    private void Awake() {
        _camera = GetComponent<Camera>();
        _startPosition = transform.position;
        _startSize = _camera.orthographicSize;
    }

    public void SetTarget(Rigidbody2D target) {
        _target = target;
    }

    private void LateUpdate() {
        if (_target == null) {
            return;
        }
        // Never lower than at the start, so the ground stays at the bottom of the view.
        Vector3 targetPosition = _target.transform.position;
        transform.position = new Vector3(targetPosition.x, Mathf.Max(targetPosition.y, _startPosition.y), _startPosition.z);
    }

    // The zoom runs on unscaled time: the game is in slow motion while the reshoot wheel shows.
    public void FocusOnTarget() {
        _camera.DOOrthoSize(_startSize * _focusSizeFactor, _moveDuration).SetUpdate(true);
    }

    public void DefocusOnTarget() {
        _camera.DOOrthoSize(_startSize, _moveDuration).SetUpdate(true);
    }

    public void MoveForSkinMenuDisplay() {
        // The menu stands between runs: the camera stops following the ball.
        _target = null;
        transform.DOMove(_startPosition + _skinMenuOffset, _moveDuration);
    }

    public void ResetCameraPosition() {
        transform.DOMove(_startPosition, _moveDuration);
    }
}
