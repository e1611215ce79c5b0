using DG.Tweening;
using UnityEngine;

namespace Gameplay.World {
    /// <summary>
    /// A background layer that moves by _factor of the camera's movement; in fever the factor eases to
    /// _feverFactor.
    /// </summary>
    public class Parallax : MonoBehaviour {
        [SerializeField] private float _factor;
        [SerializeField] private float _feverFactor;

        private Transform _camera;
        private Vector3 _startPosition;
        private Vector3 _cameraStartPosition;

        private void Start() {
            _camera = Camera.main.transform;
            _startPosition = transform.position;
            _cameraStartPosition = _camera.position;
        }

        private void LateUpdate() {
            transform.position = _startPosition + (_camera.position - _cameraStartPosition) * _factor;
        }

        public void EnterFever(float duration) {
            DOTween.To(() => _factor, x => _factor = x, _feverFactor, duration);
        }
    }
}
