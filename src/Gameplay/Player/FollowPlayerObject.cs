/*
 * Each LateUpdate, copies the position of the object carrying PlayerManager, found once in Awake,
 * onto this object.
 */
using UnityEngine;

namespace Gameplay.Player {
    public class FollowPlayerObject : MonoBehaviour {

        private Transform _playerTransform;

        private void Awake() {
            _playerTransform = FindObjectOfType<PlayerManager>().transform;
        }

        private void LateUpdate() {
            transform.position = _playerTransform.position;
        }
    }
}
