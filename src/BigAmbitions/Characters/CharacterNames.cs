/*
 * Lazily loads the CitizenDataExamples asset through Addressables and splits its entries into male
 * first names, female first names and surnames. It then serves random picks from those pools.
 * Every public method calls Init first, and the load blocks on WaitForCompletion, so the first
 * call stalls until the asset is ready. The static pools are then shared for the rest of the
 * process.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AI.Citizens;
using Extensions;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;
using Random = System.Random;

namespace BigAmbitions.Characters {
    public static class CharacterNames {
        const string AddressableLabel = "CitizenDataExamples";
        static string[] MaleNames;
        static string[] FemaleNames;
        static string[] LastNames;
        static bool Initialized;

        static void Init() {
            if (Initialized) return;
            AsyncOperationHandle<CitizenDataExamples> namesHandle =
                Addressables.LoadAssetAsync<CitizenDataExamples>(AddressableLabel);

            // Blocks the calling thread so the pools are filled before Init returns.
            namesHandle.WaitForCompletion();
            CitizenDataExample[] examples = namesHandle.Result.examples;
            List<string> maleNames = new List<string>(), femaleNames = new List<string>(), lastNames = new List<string>();
            for (int i = 0; i < examples.Length; i++) {
                switch (examples[i].gender) {
                    case Gender.Male:
                        maleNames.Add(examples[i].name);
                        break;
                    case Gender.Female:
                        femaleNames.Add(examples[i].name);
                        break;
                    // Entries of any other gender are skipped entirely and contribute no surname
                    // either.
                    default: continue;
                }
                // Surnames come from both genders, so 3 male, 2 female and 1 other example give 5
                // surnames.
                lastNames.Add(examples[i].surname);
            }
            MaleNames = maleNames.ToArray();
            FemaleNames = femaleNames.ToArray();
            LastNames = lastNames.ToArray();
            // The names are copied, so the asset is no longer needed.
            Addressables.Release(namesHandle);
            // Set last, so an exception during loading leaves the flag false and the next call
            // tries again.
            Initialized = true;
        }

        /// <summary>
        /// Uses the caller's Random, so seeded callers get repeatable names. Any gender other than
        /// Male draws from the female pool, and an empty pool makes the index throw.
        /// </summary>
        public static string GetRandomFirstName(Gender gender, Random random) {
            Init();
            return
                gender == Gender.Male
                ? MaleNames[random.Next(0, MaleNames.Length)]
                : FemaleNames[random.Next(0, FemaleNames.Length)];
        }

        public static string GetRandomLastName(Random random) {
            Init();
            return LastNames[random.Next(0, LastNames.Length)];
        }

        /// <summary>
        /// Draws through the GetRandom extension instead of a supplied Random, so a caller cannot
        /// seed the result.
        /// </summary>
        public static string GetRandomNameForGender(Gender gender) {
            Init();
            string firstName = gender == Gender.Male ? MaleNames.GetRandom() : FemaleNames.GetRandom();
            string lastName = LastNames.GetRandom();
            return firstName + " " + lastName;
        }
    }
}
