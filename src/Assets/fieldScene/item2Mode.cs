// status_itemFor2のtype
public enum item2Mode{
	// テーブル（お皿）
	food = 1,
	// 部屋
	table = 2,
	// 敷地
	field = 3,
}
