// クエストの種類
public enum EquestType : int
{
    MainStory = 1, //メインストーリー
    UnitQuest = 2, //ユニットクエスト
    FreeQuest = 3, //フリークエスト
    FreeEventQuest = 4, //フリーイベントQ
};
