/*
 * Restores the rotation captured in Awake every LateUpdate, cancelling any rotation applied during
 * the frame.
 */
using UnityEngine;

public class NonRotatingBehaviour : MonoBehaviour {

    private Quaternion _startingRotation;

    private void Awake() {
        _startingRotation = transform.rotation;
    }

    private void LateUpdate() {
        transform.rotation = _startingRotation;
    }
}
