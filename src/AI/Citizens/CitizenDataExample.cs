/*
 * Serializable sample citizen record holding first name, middle initial, surname, gender and
 * national ID.
 */
using System;
using BigAmbitions.Characters;

namespace AI.Citizens {
    [Serializable]
    public class CitizenDataExample {
        public string name;
        public string middleInitial;
        public string surname;
        public Gender gender;
        public string nationalID;
    }
}
