/// <summary>
/// Identifier kinds, grouped as 0–3 and 100–103, with INVALID as -1.
/// </summary>
public enum UserIDType
{
    Facebook = 0,
    GooglePlayGames = 1,
    GCID = 2,
    GameCenter = 3,
    AdvertiserID = 100,
    VendorID = 101,
    DeviceID = 102,
    UserGUID = 103,
    INVALID = -1,
}
