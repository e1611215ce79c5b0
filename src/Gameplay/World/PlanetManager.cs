using UnityEngine;

namespace Gameplay.World {
    /// <summary>
    /// Keeps its planets (its children) around the climbing ball: a planet the ball has left _distance
    /// below is moved _distance above it.
    /// </summary>
    public class PlanetManager : MonoBehaviour {
        [SerializeField] private float _distance;

        private Transform _player;

        public void SetPlayer(Transform player) {
            _player = player;
        }

        private void Update() {
            if (_player == null) {
                return;
            }
            foreach (Transform planet in transform) {
                if (planet.position.y < _player.position.y - _distance) {
                    planet.position = new Vector3(planet.position.x, _player.position.y + _distance, planet.position.z);
                }
            }
        }
    }
}
