/// <summary>
/// Identifies each character emoji: player need changes and warnings, customer complaints and
/// demands, and general moods. The trailing comments record each member's integer value. No member
/// has an explicit value, so each number comes from declaration order alone. CharacterEmoji assets
/// store this enum, and Unity serializes enums as integers, so inserting or removing a member would
/// change the meaning of every later stored value. Unused29 takes value 29 so later members keep
/// their numbers. Grouping comments mark the gym, bathroom and theater or cinema members at the
/// end.
/// </summary>
public enum CharacterEmojiName
{
    PlayerHappinessIncrease, // 0
    PlayerHappinessLow, // 1
    PlayerHappinessTooLow, // 2
    PlayerHungerIncrease, // 3
    PlayerHungerLow, // 4
    PlayerHungerTooLow, // 5
    PlayerEnergyIncrease, // 6
    PlayerEnergyLow, // 7
    PlayerEnergyTooLow, // 8
    PlayerEnergyCritical, // 9
    CustomerTooHighPrice, // 10
    CustomerCantFindItem, // 11
    CustomerCantFindEmployeeOrRegister, // 12
    CustomerBadService, // 13
    CustomerGoodService, // 14
    CustomerCantFindShoppingBasket, // 15
    CustomerCantFindPlaceToSitDown, // 16
    CustomerCantFindPlaceToThrowTrash, // 17
    CustomerCantFindScale, // 18
    CustomerCantFindCoatCheck, // 19
    CustomerCantFindDanceFloor, // 20
    CustomerCantFindHeadWasher, // 21
    CustomerCantFindHairdresserChair, // 22
    CustomerDanceFloorsFull, // 23
    CustomerCashRegistersFull, // 24
    CustomerCoatChecksFull, // 25
    CustomerCantReachItem, // 26
    CustomerNoPaperbags, // 27
    CustomerNoPath, // 28
	Unused29, // 29
    CustomerNoHairCareProducts, // 30
    CustomerDemandMusic, // 31
    CustomerDemandSeating, // 32
    CustomerDemandEmployeeUniforms, // 33
    CustomerDemandInteriorDesign, // 34
    CommonGreenHappy, // 35
    CommonYellowNeutral, // 36
    CommonRedAngry, // 37
    
    // Gym
    CustomerDemandWorkoutExerciseVariety, // 38
    CustomerNoGymTrainers, // 39
    
    // Bathroom
    CustomerDemandToilets, // 40
    CustomerDemandToiletStalls, // 41
    CustomerDemandSinks, // 42
    
    // Theater/Cinema
    CustomerCantFindCinemaSeat, // 43
    CustomerCantFindTheaterSeat, // 44
    CustomerCantFindEmployeeOrTicketBooth, // 45
}
