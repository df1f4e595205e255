/// <summary>
/// Names the anticipation outcome: none, bonus or free spin.
/// </summary>
public enum AnticipationResultType
{
    None,
    Bonus,
    Freespin
}
