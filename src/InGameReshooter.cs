using UnityEngine;

/// <summary>
/// The reshoot wheel's arrow: swings between _minAngle and _maxAngle on unscaled time, since the game
/// is in slow motion while the wheel shows.
/// </summary>
public class InGameReshooter : MonoBehaviour {
    [SerializeField] private float _minAngle;
    [SerializeField] private float _maxAngle;
    [SerializeField] private float _rotationSpeed; // Degrees per real second

    private float _angle;
    private bool _rotatingClockwise;

    private void Awake() {
        _angle = _minAngle;
    }

    private void Update() {
        _angle += _rotationSpeed * Time.unscaledDeltaTime * (_rotatingClockwise ? -1.0f : 1.0f);
        if (_angle > _maxAngle || _angle < _minAngle) {
            _rotatingClockwise = !_rotatingClockwise;
        }
        transform.localRotation = Quaternion.Euler(0, 0, _angle);
    }

    public Quaternion GetCurrentRotation() {
        return transform.rotation;
    }
}
