/// <summary>
/// One ranking entry, holding a 64-bit score.
/// </summary>
public struct RankingData
{
    public long m_score;
}
