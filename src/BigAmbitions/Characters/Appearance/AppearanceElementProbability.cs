/*
 * Names steps on a 0–100 scale, from Never at 0 to ReallyHigh at 100.
 */
namespace BigAmbitions.Characters.Appearance
{
    public enum AppearanceElementProbability
    {
        Never = 0,
        ReallyLow = 5,
        Low = 25,
        Average = 50,
        High = 75,
        ReallyHigh = 100,
    }
}
