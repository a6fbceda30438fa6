/*
 * Checks that legacy saves, which stored enum-typed members as integers, are read into string
 * members. Each test builds a JSON save and passes it through LegacySaveReader.Deserialize with
 * LegacyEnumMapper instances keyed by member name, scoped name or dictionary part (".key",
 * ".value"). One Load overload also captures what was logged meanwhile, so warnings can be
 * asserted. A mapper turns a stored number into the matching Paint or Size name, leaves names and
 * null alone, and gives an empty string for an out-of-range number. One test drives the reader's
 * binder directly, to show that legacy enum type names bind to string-based types.
 */
using System;
using System.Collections.Generic;
using BigAmbitions.SaveSystem.Legacy;
using OdinSerializer;
using Xunit;
using static Game.Tests.Logs;

namespace Game.Tests
{
    public class LegacyTests
    {
        /// <summary>
        /// Stored numbers map to these members by their order: the tests read 1 as Red, 2 as Green
        /// and 3 as Blue.
        /// </summary>
        public enum Paint
        {
            None,
            Red,
            Green,
            Blue
        }

        /// <summary>
        /// Used only through a scoped key, to show which mapper wins: under Size a stored 1 reads
        /// as Medium, under Paint as Red.
        /// </summary>
        public enum Size
        {
            Small,
            Medium,
            Large
        }

        public class Save
        {
            public string Color;
            public int Level;
            public object Extra;
            public List<string> Colors;
            public Dictionary<string, int> Stock;
            public Dictionary<int, string> Labels;
            public Shop Shop;
        }

        public class ShopBase
        {
        }

        /// <summary>
        /// Derives from ShopBase, so a key scoped by the base class name can be checked alongside
        /// the type's own name.
        /// </summary>
        public class Shop : ShopBase
        {
            public string Color;
        }

        // The legacy enum no longer exists; saves name it with Unity's assembly.
        const string OldPaint = "Game.Tests.OldPaint";
        /// <summary>
        /// Root type tag, for the tests that scope by type or check the logged path, which begins
        /// with Save.
        /// </summary>
        const string Root = "\"$type\": \"Game.Tests.LegacyTests+Save\"";
        /// <summary>
        /// A dictionary as the legacy save wrote it: its key type and comparer name the legacy
        /// enum, and its entries sit under an empty-named member as $k/$v pairs, here key 3 with
        /// value 5.
        /// </summary>
        const string Stock = "\"Stock\": { \"$type\": \"System.Collections.Generic.Dictionary`2[[" + OldPaint
            + ", Assembly-CSharp],[System.Int32, mscorlib]], mscorlib\", \"comparer\": { \"$type\": "
            + "\"OdinSerializer.Utilities.EnumEqualityComparer`1[[" + OldPaint + ", Assembly-CSharp]], OdinSerializer\" }, "
            + "\"\": [ { \"$k\": 3, \"$v\": 5 } ] }";

        /// <summary>
        /// Builds a Paint mapper for the given member keys and registers OldPaint as a legacy enum
        /// type name.
        /// </summary>
        static LegacyEnumMapper Paints(params string[] keys)
        {
            return new LegacyEnumMapper(typeof(Paint), keys, new[] { OldPaint });
        }

        static Save Load(string json, params ILegacyMapper[] mappers)
        {
            return LegacySaveReader.Deserialize<Save>(new JsonDataReader(json), mappers);
        }

        /// <summary>
        /// Load, with what the engine stand-in logged to the console meanwhile.
        /// </summary>
        static Save Load(string json, out string log, params ILegacyMapper[] mappers)
        {
            // Needs an initial value, because it is assigned only inside the lambda, which the
            // compiler cannot prove has run.
            Save save = null;
            log = Log(() => save = Load(json, mappers));
            return save;
        }

        [Fact]
        public void LegacySaveReadsEnumIntsAsNames()
        {
            // Color 2 reads as Green, the list [1, 3] as Red and Blue, and Stock's key 3 as Blue,
            // while Level, which no key names, stays 7.
            var save = Load("{ " + Root + ", \"Color\": 2, \"Level\": 7, \"Colors\": [1, 3], " + Stock + " }",
                out var log, Paints("Color", "Colors", "Stock.key"));

            // An empty log shows that no warnings were raised, not even for Stock's legacy type
            // names.
            Assert.Equal("", log);

            Assert.Equal("Green", save.Color);
            Assert.Equal(7, save.Level);
            Assert.Equal(new[] { "Red", "Blue" }, save.Colors);
            Assert.Equal(new Dictionary<string, int> { { "Blue", 5 } }, save.Stock);
        }

        /// <summary>
        /// Both numbers and numeric strings are mapped, 9 falls past the last member and reads as
        /// empty, a name passes through and null stays null.
        /// </summary>
        [Theory]
        [InlineData("1", "Red")]
        [InlineData("\"2\"", "Green")]
        [InlineData("9", "")]
        [InlineData("\"9\"", "")]
        [InlineData("\"Blue\"", "Blue")]
        [InlineData("null", null)]
        public void StoredMemberReadsAs(string stored, string expected)
        {
            Assert.Equal(expected, Load("{ \"Color\": " + stored + " }", Paints("Color")).Color);
        }

        [Fact]
        public void IntsInAMappedListBecomeNames()
        {
            // Each element is mapped on its own: 3 is Blue, and 7, past the last Paint member,
            // becomes an empty string.
            Assert.Equal(new[] { "Blue", "" }, Load("{ \"Colors\": [3, 7] }", Paints("Colors")).Colors);
        }

        [Fact]
        public void DictionaryKeysAndValuesAreMapped()
        {
            // Stock names its legacy type and comparer; Labels has no type, so its owner is the member name.
            var save = Load("{ " + Stock + ", \"Labels\": { \"\": [ { \"$k\": 4, \"$v\": 2 } ] } }",
                Paints("Stock.key", "Labels.value"));

            Assert.Equal(new Dictionary<string, int> { { "Blue", 5 } }, save.Stock);
            // Only the value of Labels is mapped: key 4 stays an int and value 2 becomes Green.
            Assert.Equal(new Dictionary<int, string> { { 4, "Green" } }, save.Labels);
        }

        [Theory]
        [InlineData("Shop.Color")]
        [InlineData("ShopBase.Color")]
        [InlineData("Game.Tests.LegacyTests+Shop.Color")]
        public void ScopedKeyWinsOverBareName(string scopedKey)
        {
            // Both Colors are stored as 1. The root's matches only the bare Paint key, while the
            // shop's also matches the Size mapper's scoped key, which is preferred.
            var save = Load("{ " + Root + ", \"Color\": 1, \"Shop\": { \"$type\": \"Game.Tests.LegacyTests+Shop\", \"Color\": 1 } }",
                Paints("Color"), new LegacyEnumMapper(typeof(Size), new[] { scopedKey }));

            Assert.Equal("Red", save.Color);
            Assert.Equal("Medium", save.Shop.Color);
        }

        [Fact]
        public void SkippedMappedListLeavesNoMapperForLaterValues()
        {
            // "Gone" is no member of Save any more; the boxed string after it is read as stored.
            var save = Load("{ \"Gone\": [1, 2], \"Extra\": { \"$type\": \"System.String\", \"\": \"2\" } }", Paints("Gone"));

            // Once the unknown member is skipped, no mapper carries over, so Extra's boxed "2" is
            // not turned into Green.
            Assert.Equal("2", save.Extra);
        }

        [Fact]
        public void UnmappedIntMemberStaysInt()
        {
            // A JSON number in an object member with no mapping is read as a long.
            Assert.Equal(7L, Load("{ \"Extra\": 7 }", Paints("Color")).Extra);
        }

        public static readonly TheoryData<string, Type> LegacyTypeNames = new TheoryData<string, Type>
        {
            { OldPaint, typeof(string) },
            { OldPaint + ", Assembly-CSharp", typeof(string) },
            { OldPaint + "[], Assembly-CSharp", typeof(string[]) },
            { "System.Collections.Generic.List`1[[" + OldPaint + "]]", typeof(List<string>) },
            { "OdinSerializer.Utilities.EnumEqualityComparer`1[[" + OldPaint + "]]", StringComparer.Ordinal.GetType() },
        };

        [Theory]
        [MemberData(nameof(LegacyTypeNames))]
        public void LegacyEnumTypeNamesBindToString(string typeName, Type expected)
        {
            // The reader gets no mappers, only the legacy type name, so binding alone is
            // exercised.
            var reader = new IntToStringMigratingDataReader(new JsonDataReader("{}"),
                new Dictionary<string, ILegacyMapper>(), new[] { OldPaint });

            Assert.Equal(expected, reader.Binder.BindToType(typeName));
        }

        [Fact]
        public void UnboundTypeNameLogsWarningWithPath()
        {
            // Game.Tests.Gone names no type, so binding the shop's $type fails and a warning is
            // logged.
            Load("{ " + Root + ", \"Shop\": { \"$type\": \"Game.Tests.Gone\", \"Color\": 1 } }", out var log, Paints("Color"));

            Assert.Contains("'Game.Tests.Gone'", log);
            Assert.Contains("Path=Save.Shop", log);
        }
    }
}
