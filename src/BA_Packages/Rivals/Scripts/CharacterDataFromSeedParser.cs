/*
 * Extension methods that draw a character's gender, full name and age from a caller's
 * System.Random, with names taken from CharacterNames pools. Each call consumes random values in a
 * fixed order, so a seeded generator gives repeatable characters only while that order stays the
 * same.
 */
using System;
using BigAmbitions.Characters;

namespace BA_Packages.Rivals.Scripts {
    public static class CharacterDataFromSeedParser {
        public static Gender GetGender(this Random random) {
            return random.Next(0, 2) == 0 ? Gender.Male : Gender.Female;
        }

        public static string GetFullName(this Random random) {
            // Gender is drawn first, then the first name and the last name, one value each.
            return GetFullName(random, GetGender(random));
        }

        public static string GetFullName(this Random random, Gender gender) {
            string firstName = CharacterNames.GetRandomFirstName(gender, random);
            string lastName = CharacterNames.GetRandomLastName(random);
            return firstName + " " + lastName;
        }
        
        public static int GetAge(this Random random) {
            // The upper bound is exclusive, so ages run from 18 to 64.
            return random.Next(18, 65);
        }
    }
}
