/// <summary>
/// The five submarines, in menu order. The names are Data.SubDatas keys, Profile keys and prefab
/// names ("Prefabs/" + name).
/// </summary>
public enum SubmarineType
{
    Kiwitiki,
    Nautilus,
    Barracuda,
    Kraken,
    Ultimate
}

/// <summary>
/// Torpedo kinds; the numbers are those of the Torpedos column of SubDatas.
/// </summary>
public enum BombType
{
    Classic = 0,
    Fast = 1,
    Seeking = 2,
    Triple = 3,
    Big = 4
}

public enum PageTransitionType
{
    Immediate,
    SlideX
}
