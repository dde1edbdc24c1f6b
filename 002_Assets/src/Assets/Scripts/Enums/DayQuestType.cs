// dayQuestType values of DayQuestDataModel (1-7: weekdays, 8: event quest).
public static class DayQuestType
{
    public const int EventQuest = 8;
}
