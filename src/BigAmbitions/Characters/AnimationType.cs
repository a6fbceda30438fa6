/*
 * Lists one-off character animations as a plain enum numbered by position from 0.
 * PermanentAnimationType keeps a separate list of permanent states.
 */
namespace BigAmbitions.Characters
{
    public enum AnimationType
    {
        UsingCashRegister,
        ConsumeFood,
        ThrowingTrash,
        UsingProducer,
        /// <summary>
        /// Holds position 4, so UsingCashRegister through UsingProducer stay at 0–3 and every later
        /// member keeps its number.
        /// </summary>
        Unused4,
        Faint,
        UsingDesktopComputer,
        BoxingPunch,
        PressAction,
        SweatRemove,
        EatIceCream,
        SquatAction,
        StretchArms,
        PushUpJump,
        Drink,
        DJEncouraging,
        StoringAJacket,
        ShampooHair,
        ChemsHair,
        CutHair,
        StyleHair,
        ShampooHairExit,
        ChemsHairExit,
        CutHairExit,
        StyleHairExit,
        ConsumeDrink,
        UsingLaptop,
        UsingScorpioGaming,
        VictoryStanding,
        DefeatStanding,
        VictorySitting,
        DefeatSitting,
        DealerBlackjack,
        DealerRoulette,
        /// <summary>
        /// None is 34, not 0, so default(AnimationType) is UsingCashRegister rather than None.
        /// </summary>
        None,
        GymTrainerCheering,
        IDontThinkSo,
        Calisthenics04,
        Calisthenics0501,
        Calisthenics0502,
        Calisthenics0601,
        Calisthenics0602,
        HammerHitting,
        RidingAttraction,
    }
}
