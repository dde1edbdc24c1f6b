/// <summary>
/// /info/get_home_banners のレスポンス
/// </summary>
public class HomeBannersRes : BaseMsgPackDataRes {

    /// <summary>
    /// One entry per banner; order is kept as received.
    /// </summary>
    public BannerInfoModel[] homeBanners;
}
