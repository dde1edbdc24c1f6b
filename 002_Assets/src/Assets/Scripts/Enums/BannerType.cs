// Kinds of banner (BannerInfoModel.type) that pages look up.
public enum BannerType
{
    EventTop = 8,
}
