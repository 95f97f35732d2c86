/// <summary>
/// Lock codes of ship parts and controls, as stored in PlayerBinary.PlayerLock (0 is no lock). The
/// code picks the lock text in GameManager.SetLockText (codes 2 to 12).
/// </summary>
public static class ShipDetails
{
    public enum ShipModels
    {
        Small1 = 1,
        SmallA,
        Joystick1Green,
        Large1,
        MediumA,
        MouseWhite,
        Medium1,
        Huge1,
        LargeA,
        HugeA,
        Keyboard,
        Joystick2Black
    }
}
