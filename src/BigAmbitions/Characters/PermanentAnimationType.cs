/*
 * Lists permanent character animation states, numbered by position from 0 and kept apart from the
 * one-off AnimationType list.
 */
namespace BigAmbitions.Characters
{
    public enum PermanentAnimationType
    {
        /// <summary>
        /// Drunk is 0 and there is no None member, so default(PermanentAnimationType) means Drunk.
        /// </summary>
        Drunk,
        TalkingPhone,
        TextingPhone,
        Squats,
        Crunches,
        Boxing,
        Press,
        Running,
        PushUpIdle,
        DJ,
        Sitting,
        SittingOnHairdresserWashChair,
        SittingOnHairdresserChair,
        Laying,
        /// <summary>
        /// These hair idle states share names with the ShampooHair, ChemsHair, CutHair and
        /// StyleHair members of AnimationType, but the two enums number their members separately.
        /// </summary>
        ShampooHairIdle,
        ChemsHairIdle,
        CutHairIdle,
        StyleHairIdle,
        SitDeliveryTruck,
        UsingRoulette,
        UsingBlackjack,
        UsingSlotMachine,
        ReadingABook,
        DealerBlackjackIdle,
        DealerRouletteIdle,
        JumpingOnTrampoline,
        CrunchesOnFitBall,
        KettlebellPull,
        Deadlift,
        CleaningIdle,
        Cleaning,
        HoldingIceCream,
        ConsumingFoodSitting,
        Showering,
        UsingSink,
        Calisthenics02,
        Calisthenics03,
        /// <summary>
        /// Suffixes such as 04 and 0501 match the Calisthenics names in AnimationType only by name,
        /// because the numeric values differ between the two enums.
        /// </summary>
        CalisthenicsIdle04,
        CalisthenicsIdle0501,
        CalisthenicsIdle0502,
        CalisthenicsIdle0601,
        CalisthenicsIdle0602,
        LayingInDeckChair,
        HammerIdle,
        Bathing,
        PlayingGuitar,
        Singing,
        PlayingBucketDrums,
        Juggling,
        CaricaturePainting,
        HoldingAnItem,
        FactoryWorking,
        SittingOnCinemaChair,
    }
}
