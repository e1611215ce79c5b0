using UnityEngine;

/// <summary>
/// The best-height marker: it stands at the best height saved before this run and rises with the
/// ball once the ball is above it.
/// </summary>
public class BestScoreManager : MonoBehaviour {
    private Transform _player;
    private float _bestHeight;

    private void Awake() {
        _bestHeight = Data.PlayerProgress.Instance.GetPlayerData().BestHeight;
    }

    public void SetPlayer(PlayerManager player) {
        _player = player.transform;
    }

    private void Update() {
        float height = _player == null ? _bestHeight : Mathf.Max(_bestHeight, _player.position.y);
        transform.position = new Vector3(transform.position.x, height, transform.position.z);
    }
}
