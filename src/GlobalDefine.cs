/// <summary>
/// Flower colour and kind enums, store channels, purchase functions and this build's channel;
/// channel and function names must match the IAP table text, which is parsed into them by name.
/// </summary>
public enum EColorType
{
    Red,
    Blue,
    Yellow,
    Green
}

public enum EFlowerType
{
    Normal,
    Stone,
    BubbleFlower,
    SwitchFlower,
    LadyBugFlower
}

public class GlobalDefine
{
    public enum EChannel
    {
        GooglePlay,
        TapTap
    }

    public enum EIAPFunction
    {
        RemoveAd,
        Revival,
        UpgradeBottle,
        SuperFlower
    }
}

public class VersionInfo
{
    // The channel this build is made for.
    public static GlobalDefine.EChannel mCurChannel = GlobalDefine.EChannel.GooglePlay;
}
