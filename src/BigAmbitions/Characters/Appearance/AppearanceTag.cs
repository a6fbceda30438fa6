/*
 * Lists clothing-style categories with fixed numbers. All is the plain value 1, not a combination
 * of flags.
 */
namespace BigAmbitions.Characters.Appearance
{
    public enum AppearanceTag
    {
        None = 0,
        All = 1,
        Casual = 2,
        Formal = 3,
        Uniform = 4,
        Sport = 5,
        Party = 6,
        SwimmingPool = 7,
        Homeless = 8,
    }
}
