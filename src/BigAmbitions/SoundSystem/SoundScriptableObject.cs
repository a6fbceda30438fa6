/*
 * Defines two integer-backed enums: the surface kinds used for footsteps, and the full list of
 * sound identifiers. Each footstep surface value uses the same number as its footstep sound entry.
 * Because of this, a plain cast from a surface value to SoundType lands on the matching footstep
 * sound.
 */
using System;
using UnityEngine;
using Random = UnityEngine.Random;

namespace BigAmbitions.SoundSystem
{
    /// <summary>
    /// Number 3 is skipped here because SoundType uses 3 for WallPainting; Tile = 4 keeps every
    /// surface equal to its Footstep entry, e.g. Grass 5 casts to FootstepGrass 5.
    /// </summary>
    public enum FootStepSoundType
    {
        Asphalt = 0,
        Wood = 1,
        Carpet = 2,
        Tile = 4,
        Grass = 5
    }

    /// <summary>
    /// Every member has an explicit number, and Unity serializes enum fields as integers, so
    /// renumbering an entry remaps already-saved references; append new entries after 58.
    /// </summary>
    public enum SoundType
    {
        FootstepAsphalt = 0,
        FootstepWood = 1,
        FootstepCarpet = 2,
        WallPainting = 3,
        FootstepTile = 4,
        FootstepGrass = 5,
        ObjectPickup = 6,
        ObjectPutDown = 7,
        ObjectRotate = 8,
        ObjectSnap = 9,
        ElevatorDoorClose = 10,
        ShoppingStoreEnter = 11,
        DoorOpen = 12,
        DoorClose = 13,
        PaperbagGrabbed = 14,
        ShoppingBasketPickup = 15,
        PurchaseSuccess = 16,
        MopOneShot = 17,
        Eating = 18,
        MopPickup = 19,
        ElevatorDoorOpen = 20,
        NpcWhistle = 21,
        NpcFemaleCough = 22,
        NpcMaleCough = 23,
        BedLayDown = 24,
        BedStandUp = 25,
        ChairSitDown = 26,
        ChairStandUp = 27,
        GlassDoorOpen = 28,
        GlassDoorClose = 29,
        MetroAmbience = 30,
        CardboardBoxPutDown = 31,
        HandTruckEnter = 32,
        HandTruckExit = 33,
        CarDoorOpenClose = 34,
        CarRefuel = 35,
        CarRepair = 36,
        GarageDoorOpen = 37,
        GarageDoorClose = 38,
        BlackJackStart = 39,
        RouletteStart = 40,
        SlotMachineStart = 41,
        SlotMachineJackpot = 42,
        SlotMachineWin = 43,
        SlotMachineLoose = 44,
        BlackJackCard = 45,
        NpcMaleYawn = 46,
        NpcFemaleYawn = 47,
        NpcMaleDisappointed = 48,
        NpcFemaleDisappointed = 49,
        NpcMaleProducerInteraction = 50,
        NpcFemaleProducerInteraction = 51,
        DrinkingSoda = 52,
        AddProductToBasket = 53,
        CarBrokenStartupSmall = 54,
        CarBrokenStartupBig = 55,
        CarFuelEmptyStartupSmall = 56,
        CarFuelEmptyStartupBig = 57,
        HandTruckAddBox = 58,
    }
}
