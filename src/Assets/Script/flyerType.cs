//チラシの種類
public enum flyerType
{
    //無料
    free,
    //課金
    buy,
}
