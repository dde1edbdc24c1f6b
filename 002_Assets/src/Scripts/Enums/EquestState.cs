// クエストの状態
public enum EquestState : int
{
    New = 1, //未プレイ
    Trying = 2, //プレイ中
    Cleared = 3 //クリア済
};
