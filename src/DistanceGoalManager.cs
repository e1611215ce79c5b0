/// <summary>
/// The height in ft that unlocks the next world.
/// </summary>
public static class DistanceGoalManager {
    public const int DistanceToUnlockNewWorld = 1000;
}
