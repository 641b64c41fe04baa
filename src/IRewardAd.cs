/// <summary>
/// Reward ad contract: a readiness flag, setup with a first request, and showing.
/// </summary>
public interface IRewardAd
{
    bool IsReady { get; }
    void InitializeAndRequest();
    void ShowRewardAd();
}
