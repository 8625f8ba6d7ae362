//status_itemFor2のtype
public enum interiorType
{
    //部屋（置き換えできる）
    TABLE = 2,
}
