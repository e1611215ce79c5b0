/*
 * Sets this object's z rotation each frame from the player in one of three modes chosen in the
 * inspector: facing the Rigidbody2D's velocity, copying the player transform's rotation, or adding
 * the player's per-frame spin scaled by _factor. Awake records the starting rotation, which the
 * velocity mode adds as an offset. For the factor mode, Awake also records the player's rotation
 * as the first reference.
 */
using UnityEngine;

namespace Gameplay.Player {
    public class RotationController : MonoBehaviour {

        public enum Type {
            WithVelocity,
            WithPhysics,
            WithFactor
        }
        
        [SerializeField] private Type _type;
        [SerializeField] private Rigidbody2D _playerBody;
        [SerializeField] private Transform _playerTransform;
        [SerializeField] private float _factor = 1.0f;

        private Quaternion _startRotation;
        private Quaternion _previousRotation;

        private void Awake() {
            _startRotation = transform.rotation;
            if (_type == Type.WithFactor) {
                _previousRotation = _playerTransform.rotation;
            }
        }

        private void Update() {
            if (_type == Type.WithVelocity) {
                float angle;
                // Mathf.Atan2 accounts for the negative x cases, and Mathf.Rad2Deg converts the result to degrees
                if (_playerBody.velocity.x >= 0) {
                    angle = Mathf.Atan2(_playerBody.velocity.y, _playerBody.velocity.x);   
                }
                else {
                    angle = Mathf.Atan2(-_playerBody.velocity.y, -_playerBody.velocity.x);
                }
                transform.rotation = Quaternion.Euler(0, 0, angle * Mathf.Rad2Deg + _startRotation.eulerAngles.z);
            }
            else if (_type == Type.WithPhysics) {
                transform.rotation = _playerTransform.rotation;
            }
            else if (_type == Type.WithFactor) {
                // Three candidate differences cover wrap-around at 0/360, and the smallest in
                // magnitude wins, with ties going to the minus-turn one; from 350 to 10 degrees,
                // diff is -340, plus-turn is -700 and minus-turn is 20, so 20 is used.
                var diff = _playerTransform.rotation.eulerAngles.z - _previousRotation.eulerAngles.z;
                var diffWithTurnP = _playerTransform.rotation.eulerAngles.z - (_previousRotation.eulerAngles.z + 360.0f);
                var diffWithTurnM = _playerTransform.rotation.eulerAngles.z - (_previousRotation.eulerAngles.z - 360.0f);

                float diffToUse;
                if (Mathf.Abs(diff) < Mathf.Abs(diffWithTurnP) && Mathf.Abs(diff) < Mathf.Abs(diffWithTurnM)) {
                    diffToUse = diff;
                }
                else if (Mathf.Abs(diffWithTurnP) < Mathf.Abs(diff) && Mathf.Abs(diffWithTurnP) < Mathf.Abs(diffWithTurnM)) {
                    diffToUse = diffWithTurnP;
                }
                else {
                    diffToUse = diffWithTurnM;
                }
                
                transform.rotation = Quaternion.Euler(0, 0, transform.rotation.eulerAngles.z + diffToUse * _factor);
                // The reference is stored after applying, so the next frame measures only the new
                // spin.
                _previousRotation = _playerTransform.rotation;
            }
        }
    }
}
