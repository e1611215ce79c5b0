using UnityEngine;

namespace Gameplay {
    /// <summary>
    /// The upgrade level and the money, kept in PlayerPrefs. The tables hold one entry a level; level 0
    /// leaves the shot and the ball as they are.
    /// </summary>
    public class Upgrades {
        public static readonly Upgrades Instance = new Upgrades();

        private static readonly float[] ThrowForceIncrements = { 0f, 2f, 4f, 6f, 8f };
        private static readonly float[] ForceFactors = { 1f, 1.05f, 1.1f, 1.15f, 1.2f };
        private static readonly float[] LinearDragFactors = { 1f, 0.9f, 0.8f, 0.7f, 0.6f };
        private static readonly float[] BouncinessIncrements = { 0f, 0.05f, 0.1f, 0.15f, 0.2f };

        private static int Level => Mathf.Clamp(PlayerPrefs.GetInt("UpgradeLevel"), 0, ThrowForceIncrements.Length - 1);

        public float GetThrowForceIncrementForCurrentLevel() {
            return ThrowForceIncrements[Level];
        }

        public float GetForceFactorForCurrentLevel() {
            return ForceFactors[Level];
        }

        public float GetLinearDragForCurrentLevel() {
            return LinearDragFactors[Level];
        }

        public float GetBouncinessIncrementForCurrentLevel() {
            return BouncinessIncrements[Level];
        }

        public int GetMoney() {
            return PlayerPrefs.GetInt("Money");
        }

        public void AddMoney(int amount) {
            PlayerPrefs.SetInt("Money", GetMoney() + amount);
        }
    }
}
