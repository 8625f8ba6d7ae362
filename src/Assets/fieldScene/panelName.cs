//メニューパネルの名前
public enum panelName {
	/// <summary>
	/// empty is 0, the default of an unset panelName field.
	/// </summary>
	empty,
	store,
	chara,
	story,
	flyer,
	level,
	info,
	buyCoin,
}
