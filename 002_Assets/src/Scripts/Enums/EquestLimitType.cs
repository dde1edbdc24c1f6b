public enum EquestLimitType : int
{
    None = 1, //制限無
    PlayTimes = 2, //クエスト回数に制限あり
    PlayDuration = 3, // 時間に制限あり
};
