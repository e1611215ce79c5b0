using UnityEngine;

/// <summary>
/// The wind's volume follows the ball's speed, full from _fullVolumeSpeed on.
/// </summary>
public class WindSoundManager : MonoBehaviour {
    [SerializeField] private float _fullVolumeSpeed;

    private AudioSource _audioSource;
    private Rigidbody2D _playerBody;

    private void Awake() {
        _audioSource = GetComponent<AudioSource>();
    }

    public void SetPlayer(PlayerManager player) {
        _playerBody = player.GetComponent<Rigidbody2D>();
    }

    private void Update() {
        if (_playerBody == null) {
            return;
        }
        _audioSource.volume = Mathf.Min(_playerBody.velocity.magnitude / _fullVolumeSpeed, 1.0f);
    }
}
