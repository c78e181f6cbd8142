/*
 * Declares ten vendor types with explicit integer values 0 through 9, with naming-style warnings
 * suppressed.
 */
#pragma warning disable IDE1006 // Naming Styles

namespace AlriNo;

#region Enums
public enum VendorTypes
{
    /// <summary>
    /// Zero is also the value an uninitialized VendorTypes field or variable holds.
    /// </summary>
    Solvimex = 0,
    Intel = 1,
    Torritix = 2,
    Nec = 3,
    Briveria = 4,
    Evritra = 5,
    Waves = 6,
    drateNex = 7,
    Pelvitia = 8,
    Alririo = 9
}
#endregion
