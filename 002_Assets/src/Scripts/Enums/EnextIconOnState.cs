// 0:off; 1:on;
public enum EnextIconOnState : int
{
    OFF = 0,
    ON = 1
};
