//イベント時のコメント
public enum commentEvent
{
	buyItem,
	setItem,
	removeItem,
	levelUp,
	flyerStart,
	flyerEnd,
	thanksShare,
	thanksHyouka,
}
