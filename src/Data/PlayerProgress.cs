/*
 * A single shared instance reads the three values from PlayerPrefs when the class is first used.
 * Every caller gets the same PlayerData object, so changes are seen by every reader but only reach
 * PlayerPrefs when Save runs.
 */
using UnityEngine;

namespace Data {
    /// <summary>
    /// Loads the player's data from PlayerPrefs on first use and saves it back there.
    /// </summary>
    public class PlayerProgress {
        public static readonly PlayerProgress Instance = new PlayerProgress();

        /// <summary>
        /// Keys that were never saved read as 0.
        /// </summary>
        private readonly PlayerData _playerData = new PlayerData {
            BestHeight = PlayerPrefs.GetFloat("BestHeight"),
            TotalPerfectsCount = PlayerPrefs.GetInt("TotalPerfectsCount"),
            CurrentWorld = PlayerPrefs.GetInt("CurrentWorld")
        };

        public PlayerData GetPlayerData() {
            return _playerData;
        }

        public void Save() {
            PlayerPrefs.SetFloat("BestHeight", _playerData.BestHeight);
            PlayerPrefs.SetInt("TotalPerfectsCount", _playerData.TotalPerfectsCount);
            PlayerPrefs.SetInt("CurrentWorld", _playerData.CurrentWorld);
        }
    }
}
