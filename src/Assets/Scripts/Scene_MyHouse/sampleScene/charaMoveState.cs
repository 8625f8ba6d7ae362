//おすもうさんのアニメーション
public enum charaMoveState
{
    idle,
    walk,
    eat,
}
