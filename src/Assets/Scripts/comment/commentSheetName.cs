//コメントのシート名（commentのsheets[].nameと同じ名前）
public enum commentSheetName
{
	hanyou,
	defaultTolk,
	story,
	aisatsu,
}

//メルトリプル・カオス発言のシート名（comment_maltipleのsheets[].nameと同じ名前）
public enum commentSheetName_maltiple
{
	osumousan,
	items,
}
