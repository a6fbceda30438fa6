/*
 * Exercises character generation and appearance validation, using citizen examples loaded once
 * through Addressables. Seeded random extensions must give repeatable rivals whose names come from
 * those examples. Skill data is looked up by name, and appearance variants are checked by sending
 * OnValidate and reading the error log. Variant builds a small Head/Hats/name hierarchy and
 * Validate captures the log lines, so each validation test only varies which parts a variant or
 * its renderer gets.
 */
using System;
using System.Linq;
using AI.Citizens;
using BA_Packages.Rivals.Scripts;
using BigAmbitions.Characters;
using BigAmbitions.Characters.Appearance;
using BigAmbitions.Characters.Skills;
using UnityEngine;
using UnityEngine.AddressableAssets;
using Xunit;
using static Game.Tests.Logs;
using Random = System.Random;

namespace Game.Tests
{
    public class CharactersTests
    {
        /// <summary>
        /// Loaded synchronously once through WaitForCompletion and shared by all tests as the
        /// source of valid first names and surnames.
        /// </summary>
        static readonly CitizenDataExample[] Citizens =
            Addressables.LoadAssetAsync<CitizenDataExamples>("CitizenDataExamples").WaitForCompletion().examples;

        public CharactersTests()
        {
            // Each test starts from a reset, started player.
            Player.Reset();
            Player.Start();
        }

        /// <summary>
        /// First names of the example citizens of one gender, used to check that a generated first
        /// name matches the generated gender.
        /// </summary>
        static string[] FirstNames(Gender gender) => Citizens.Where(c => c.gender == gender).Select(c => c.name).ToArray();

        [Fact]
        public void SeedGivesTheSameRivalEveryTime()
        {
            (Gender, string, int) Rival(int seed)
            {
                // Gender, name and age are drawn in that order from one generator, so the same
                // seed must reproduce the whole tuple.
                var random = new Random(seed);
                Gender gender = random.GetGender();
                return (gender, random.GetFullName(gender), random.GetAge());
            }

            var (gender, fullName, age) = Rival(7);
            Assert.Equal((gender, fullName, age), Rival(7));
            // A full name is a first name and a surname separated by one space, and the first part
            // must belong to the drawn gender.
            string[] parts = fullName.Split(' ');
            Assert.Contains(parts[0], FirstNames(gender));
            Assert.Contains(parts[1], Citizens.Select(c => c.surname));
            // InRange is inclusive, so 18 and 64 are both allowed ages.
            Assert.InRange(age, 18, 64);
            // Without a gender, the gender is drawn first from the same sequence.
            Assert.Equal(fullName, new Random(7).GetFullName());
        }

        [Fact]
        public void RandomNameForGenderIsDrawnFromThatGender()
        {
            foreach (Gender gender in new[] { Gender.Male, Gender.Female })
            {
                // Unseeded, so only membership of each part is checked, not a particular name.
                string[] parts = CharacterNames.GetRandomNameForGender(gender).Split(' ');
                Assert.Contains(parts[0], FirstNames(gender));
                Assert.Contains(parts[1], Citizens.Select(c => c.surname));
            }
        }

        [Fact]
        public void SkillsAreFoundByNameAndValuesFloor()
        {
            SkillData cleaning = SkillHelper.GetData("Cleaning");
            Assert.Equal(10f, cleaning.baseHourlyWage);
            // The Skill overload finds the data by the skill's name and returns the same SkillData
            // instance; an unknown name gives null.
            Assert.Same(cleaning, SkillHelper.GetData(new Skill { name = "Cleaning", value = 3f }));
            Assert.Null(SkillHelper.GetData("Juggling"));
            // Rounding floors: 4.9 gives 4 and -0.5 gives -1, where truncation would give 0.
            Assert.Equal(4, new Skill { value = 4.9f }.GetRoundedValue());
            Assert.Equal(-1, new Skill { value = -0.5f }.GetRoundedValue());
        }

        /// <summary>
        /// Parents the variant under Hats, itself under Head, which is why the messages read Cap
        /// (Hats/Head); complete adds an icon and a Casual tag so only renderer errors can remain.
        /// </summary>
        static T Variant<T>(string name, bool complete) where T : AppearanceElementVariant
        {
            var slot = new GameObject("Hats");
            slot.transform.parent = new GameObject("Head").transform;
            var go = new GameObject(name);
            go.transform.parent = slot.transform;
            var variant = go.AddComponent<T>();
            if (complete)
            {
                variant.elementIcon = new Sprite();
                variant.tags = new[] { AppearanceTag.Casual };
            }
            return variant;
        }

        static string[] Validate(Component variant)
        {
            // SendMessage reaches OnValidate by name; the captured log is split into trimmed,
            // non-empty lines so tests can compare whole message lists.
            return Log(() => variant.SendMessage("OnValidate")).Split('\n', StringSplitOptions.RemoveEmptyEntries).Select(l => l.Trim()).ToArray();
        }

        [Fact]
        public void VariantValidationLogsMissingPartsAndFillsEmptyIds()
        {
            var variant = Variant<AppearanceElementVariant>("Cap", false);
            // The first colour has no id and must get one; the second keeps its given id.
            variant.colors = new[] { new AppearanceElementColor(), new AppearanceElementColor { id = "kept" } };
            Assert.Equal(new[]
            {
                "Error: Cap (Hats/Head) needs an icon",
                "Error: Cap (Hats/Head) needs tag options",
                "Error: Cap (Hats/Head) needs a SkinnedMeshRenderer"
            }, Validate(variant));
            // Validation fills empty ids with 22-character strings, for the variant and its
            // colours alike.
            Assert.Equal(22, variant.id.Length);
            Assert.Equal(22, variant.colors[0].id.Length);
            Assert.Equal("kept", variant.colors[1].id);

            string id = variant.id;
            // Validating again keeps an existing id; only SetNewId replaces it.
            Validate(variant);
            Assert.Equal(id, variant.id);
            variant.SendMessage("SetNewId");
            Assert.NotEqual(id, variant.id);

            var data = new AppearanceElementData { type = AppearanceElementType.Hair, variantId = "v", colorId = "c" };
            var copy = new AppearanceElementData();
            // Copy transfers the type, the variant id and the colour id.
            copy.Copy(data);
            Assert.Equal((AppearanceElementType.Hair, "v", "c"), (copy.type, copy.variantId, copy.colorId));
        }

        [Fact]
        public void RendererChecksNeedBoneAndMeshExceptForNoneAndBlendshapes()
        {
            var variant = Variant<AppearanceElementVariant>("Cap", true);
            var renderer = variant.gameObject.AddComponent<SkinnedMeshRenderer>();
            // With a SkinnedMeshRenderer present but empty, only the missing root bone and mesh
            // are reported.
            Assert.Equal(new[]
            {
                "Error: Cap (Hats/Head) needs a root bone",
                "Error: Cap (Hats/Head) needs a mesh"
            }, Validate(variant));
            renderer.rootBone = variant.transform;
            renderer.sharedMesh = new Mesh();
            Assert.Empty(Validate(variant));
            // A variant named None and a blendshape variant pass without any renderer at all.
            Assert.Empty(Validate(Variant<AppearanceElementVariant>("None", true)));
            Assert.Empty(Validate(Variant<AppearanceBlendshapeVariant>("Smile", true)));
        }
    }
}
