/*
 * Scales this object uniformly by height: y at or below _minSizeY gives _minSize, y at or above
 * _maxSizeY gives _maxSize, and values between are linear, so halfway up gives the midpoint.
 */
using UnityEngine;

namespace Gameplay.Player {
    public class ScaleWithY : MonoBehaviour {
        
        [SerializeField] private float _minSize;
        [SerializeField] private float _maxSize;
        [SerializeField] private float _minSizeY;
        [SerializeField] private float _maxSizeY;

        private void Update() {
            float size = _minSize + Mathf.Clamp((transform.position.y - _minSizeY) / (_maxSizeY - _minSizeY), 0.0f, 1.0f) * (_maxSize - _minSize);
            transform.localScale = new Vector3(size, size, size);
        }
    }
}
