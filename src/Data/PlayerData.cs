namespace Data {
    /// <summary>
    /// What is kept of the player between runs.
    /// </summary>
    public class PlayerData {
        public float BestHeight;
        public int TotalPerfectsCount;
        public int CurrentWorld;
    }
}
