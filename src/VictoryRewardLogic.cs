/// <summary>
/// A class that only nests the VictoryReward enum, with values FastForward and DoubleMultiplier; it
/// has no logic.
/// </summary>
public class VictoryRewardLogic
{
    public enum VictoryReward
    {
        FastForward,
        DoubleMultiplier
    }
}
