/// <summary>
/// Lists spin outcome categories: tiers from UtterLoss up to EpicWin, most also paired with wilds
/// or an anticipated bonus or free spin, plus Bonus, Freespin3 to Freespin5 and FiveOfAKind
/// variants.
/// </summary>
public enum ResultType { UtterLoss, UtterLossWithWilds, LossWDiamonds, LossWAnticipatedBonus, LossWAnticipatedFreespin, LossWin, LossWinWithWilds, LossWinWAnticipatedBonus, LossWinWAnticipatedFreespin, StandardWin, StandardWinWithWilds, StandardWinWAnticipatedBonus, StandardWinWAnticipatedFreespin, StandardHighWin, StandardHighWinWithWilds, StandardHighWinWAnticipatedBonus, StandardHighWinWAnticipatedFreespin, BigWin, BigWinWithWilds, BigWinWAnticipatedBonus, BigWinWAnticipatedFreespin, MegaWin, MegaWinWithWilds, EpicWin, EpicWinWithWilds, Bonus, Freespin3, Freespin4, Freespin5, FiveOfAKind, FiveOfAKindWithWilds }
