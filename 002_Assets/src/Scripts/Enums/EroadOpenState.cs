// 0:閉鎖中; 1:開放中
public enum EroadOpenState : int
{
    CLOSE = 0,
    OPEN = 1
};
