using UnityEngine;

namespace Gameplay.World {
    /// <summary>
    /// Each world's background and Perfect-shot background; the current world is
    /// PlayerData.CurrentWorld.
    /// </summary>
    public class ThemeManager : MonoBehaviour {
        public static ThemeManager Instance;

        [SerializeField] private GameObject[] _backgrounds;
        [SerializeField] private GameObject[] _perfectBackgrounds;

        private static int CurrentWorld => Data.PlayerProgress.Instance.GetPlayerData().CurrentWorld;

        private void Awake() {
            Instance = this;
            // Only the current world's background shows; the Perfect ones wait for a Perfect shot.
            for (int i = 0; i < _backgrounds.Length; i++) {
                _backgrounds[i].SetActive(i == CurrentWorld);
                _perfectBackgrounds[i].SetActive(false);
            }
        }

        public GameObject GetBg() {
            return _backgrounds[CurrentWorld];
        }

        public GameObject GetPerfectBg() {
            return _perfectBackgrounds[CurrentWorld];
        }
    }
}
