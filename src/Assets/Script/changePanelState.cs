//前に出ているパネル
public enum changePanelState
{
    chara,
    help,
}
