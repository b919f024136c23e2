/*
 * Tests LevelData on its own, without a running scene. It maps between internal and global types
 * and parses coord text. It writes level files keyed by that text, and renumbers types by row
 * height. The assembly attribute here makes every test class run one test at a time. Tests share
 * singletons, PlayerPrefs and the redirected console, so running them in parallel would mix their
 * state.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Assets.Scripts;
using Newtonsoft.Json;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// The level data rules: the type mapping, the renumbering by height and the coord keys of a
/// level file.
/// </summary>
public class LevelDataTests
{
    [Fact]
    public void GetInternalTypeByGlobalType_FindsMissesAndInserts()
    {
        // With mapping [4, 7], internal 1 is global 7. A miss on 9 throws unless insertion is
        // asked for, which appends 9 as internal 2. Internal 3 is past the list's end.
        var data = new LevelData(new Vector3Int(2, 2, 2));
        data.InternalTypeToGlobalTypeMapping.AddRange(new[] { 4, 7 });

        Assert.Equal(1, data.GetInternalTypeByGlobalType(7));
        Assert.Throws<Exception>(() => data.GetInternalTypeByGlobalType(9));
        Assert.Equal(2, data.GetInternalTypeByGlobalType(9, insertIfDoesntExist: true));
        Assert.Equal(9, data.GetGlobalTypeByInternalType(2));
        Assert.Throws<ArgumentOutOfRangeException>(() => data.GetGlobalTypeByInternalType(3));
    }

    [Fact]
    public void Vector3IntParse_ReadsCoordsAndRejectsBadText()
    {
        // Spaces and brackets around the text are accepted. Two parts fail on the missing third
        // part, and a letter fails parsing.
        Assert.Equal(new Vector3Int(1, -2, 3), (Vector3Int)" (1, -2, 3) ");
        Assert.Throws<IndexOutOfRangeException>(() => (Vector3Int)"(1, 2)");
        Assert.Throws<FormatException>(() => (Vector3Int)"(1, a, 3)");
    }

    [Fact]
    public void LevelFile_KeysTilesByCoordText()
    {
        // A level file keys each tile by coord text such as (1, 0, 0), and the same text is
        // written back on save.
        var json = "{\"InternalTypeToGlobalTypeMapping\":[3],\"Size\":{\"x\":2,\"y\":2,\"z\":1},"
            + "\"TileInternalTypeCoords\":{\"(1, 0, 0)\":0}}";

        var data = JsonConvert.DeserializeObject<LevelData>(json);

        Assert.Equal(0, data.TileInternalTypeCoords[new Vector3Int(1, 0, 0)]);
        Assert.Contains("\"(1, 0, 0)\":0", JsonConvert.SerializeObject(data));
    }

    /// <summary>
    /// Decorations are held back and mapped last; a later paid decoration goes before the held
    /// ones, and the first one held is put back after it.
    /// </summary>
    [Fact]
    public void OrderInternalTypesByHeight_LowerRowsFirstDecorationsLast()
    {
        // The folder reset and reflection give TileManager metadata where the list index is the
        // global type. Types 0 to 2 are plain tiles. 3, 4 and 5 are decorations priced 100, 0 and
        // 50.
        UnityEngine.Host.Reset(Path.Combine(Path.GetTempPath(), "tests-order"));
        var tiles = new List<TileData>
        {
            new TileData(), new TileData(), new TileData(),
            new TileData { IsDecoration = true, price = 100 },
            new TileData { IsDecoration = true, price = 0 },
            new TileData { IsDecoration = true, price = 50 }
        };
        var metadata = UnityEngine.ScriptableObject.CreateInstance<TileMetadata>();
        typeof(TileMetadata).GetField("_tiles", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(metadata, tiles);
        var manager = new UnityEngine.GameObject("Board").AddComponent<TileManager>();
        typeof(TileManager).GetField("_metadata", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(manager, metadata);

        var data = new LevelData(new Vector3Int(3, 3, 1));
        // Before: internal 2 (global 1) is in row 0, internals 1 and 3 (globals 2 and 0) in row 1,
        // and internals 0, 4 and 5 (globals 3, 4 and 5) are decorations in row 2.
        data.InternalTypeToGlobalTypeMapping.AddRange(new[] { 3, 2, 1, 0, 4, 5 });
        data.TileInternalTypeCoords[new Vector3Int(0, 2, 0)] = 0;
        data.TileInternalTypeCoords[new Vector3Int(1, 2, 0)] = 4;
        data.TileInternalTypeCoords[new Vector3Int(2, 2, 0)] = 5;
        data.TileInternalTypeCoords[new Vector3Int(0, 1, 0)] = 1;
        data.TileInternalTypeCoords[new Vector3Int(1, 1, 0)] = 3;
        data.TileInternalTypeCoords[new Vector3Int(0, 0, 0)] = 2;

        data.OrderInternalTypesByHeight();

        // Plain types by row come first: global 1, then 2 and 0. Then come decorations 5, 4 and 3.
        // So (0, 1, 0), global 2, becomes internal 1, and (0, 2, 0), global 3, becomes internal 5.
        Assert.Equal(new[] { 1, 2, 0, 5, 4, 3 }, data.InternalTypeToGlobalTypeMapping);
        Assert.Equal(1, data.TileInternalTypeCoords[new Vector3Int(0, 1, 0)]);
        Assert.Equal(5, data.TileInternalTypeCoords[new Vector3Int(0, 2, 0)]);
    }
}
