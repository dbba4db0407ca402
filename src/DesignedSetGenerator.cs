/*
 * Builds a premade level from a text layout when the world is empty. The valley1 resource is read
 * as lines of digits, randomised and capped by sanitizeChunkBlock, then each digit becomes a
 * block, with the bottom line at y = 0 and columns centred on x = 0. Digit 1 is breakable (1–3
 * hits), 2 is traversable, 9 is a plain Block, and anything else leaves the cell empty.
 */
using System.Linq;
using System;

public static class DesignedSetGenerator
{
    private enum types
    {
        random, valley
    }


    public static void UpdateChunk(World _ch)
    {
        if (_ch.Blocks.Count == 0)
            fillChunk(_ch, types.valley);
    }

    private static void fillChunk(World _ch, types _type = types.random)
    {
        switch (_type)
        {
            case types.valley:
                fillChunkWithValley(_ch, getStringChunkForType(types.valley));
                break;
            case types.random:
                // Chooses among every type except random itself; with two members, that is always
                // valley.
                var allTypes = Enum.GetValues(typeof(types)).Cast<types>().Where(t => t != types.random).ToList();
                fillChunk(_ch, allTypes[UnityEngine.Random.Range(0, allTypes.Count)]);
                break;
        }
    }

    private static void fillChunkWithValley(World _chunk, string _textChunk)
    {
        // Lines are reversed so the last text line becomes y = 0. Width comes from that line, so x
        // - width / 2 maps a width of 9 to -4..4.
        var bLines = _textChunk.Split(new[] { Environment.NewLine }, StringSplitOptions.None).Reverse().ToArray();
        var width = bLines[0].Count();
        for (uint y = 0; y < bLines.Length; y++)
        {
            for (var x = 0; x < width; x++)
            {
                int bl = int.Parse(bLines[y][x].ToString());
                var toAdd = getTypeFromNumber(bl, x - width / 2, y);
                if (toAdd != null)
                    _chunk.AddBlock(toAdd);
            }
        }
    }


    private static Block getTypeFromNumber(int _number, int _x, uint _y)
    {
        if (_number == 1) return new BreakableBlock(_x, _y, (uint)UnityEngine.Random.Range(1, 4));
        if (_number == 2) return new TraversableBlock(_x, _y);
        if (_number == 9) return new Block(_x, _y);
        return null;
    }

    private static string getStringChunkForType(types _t)
    {
        // Loads the Chunks/valley1 asset whatever _t is.
        var bLinesAll = UnityEngine.Resources.Load("Chunks/valley1") as UnityEngine.TextAsset;
        return sanitizeChunkBlock(bLinesAll.text);
    }

    private static string sanitizeChunkBlock(string _text)
    {
        string[] bLines = _text.Split(new[] { Environment.NewLine }, StringSplitOptions.None);
        covertVariableHeightToFixedHeight(bLines);
        capBreakableWithTraversable(bLines);
        return string.Join(Environment.NewLine, bLines);
    }

    /// <summary>
    /// Turns the exposed top of each run of 1s into a 2: any 1 with a 0 on the line above it, and
    /// any 1 on the first (highest) line.
    /// </summary>
    private static void capBreakableWithTraversable(string[] lines)
    {
        var width = lines[0].Count();

        for (var x = 0; x < width; x++)
        {
            for (var y = lines.Count() - 2; y >= 0; y--)
            {
                if (y == 0)
                {
                    if (lines[y][x] == '1')
                    {
                        changeValueAtIndex(lines, x, (uint)y, '2');
                    }
                }
                if (lines[y][x] == '0' && lines[y + 1][x] == '1')
                {
                    changeValueAtIndex(lines, x, (uint)y + 1, '2');
                }
            }
        }
    }

    /// <summary>
    /// A '*' marks the top of a gap that fills randomly. It becomes '0', and the same cell is
    /// re-read, counting 0s downward. At the first non-0 (or the last line), a random 1..count of
    /// the cells just above turn to '1'. A column of '*','0','0','1' counts 3 and fills 1–3 cells
    /// upward from the row above the '1'.
    /// </summary>
    private static void covertVariableHeightToFixedHeight(string[] lines)
    {
        var width = lines[0].Count();

        for (var x = 0; x < width; x++)
        {
            uint y = 0;
            var hasOne = false;
            var oneStreak = 0;
            while (y < lines.Count())
            {
                if (hasOne)
                {
                    if (lines[y][x] == '0' && y < lines.Count() - 1)
                    {
                        oneStreak++;
                    }
                    else
                    {
                        var fill = UnityEngine.Random.Range(1, oneStreak + 1);
                        for (var s = 1; s <= fill; s++)
                        {
                            changeValueAtIndex(lines, x, (uint)((int)y - s), '1');
                        }
                        oneStreak = 0;
                        hasOne = false;
                    }
                    y++;
                }
                else if (lines[y][x] == '*')
                {
                    hasOne = true;
                    var tmp = lines[y].ToCharArray();
                    tmp[x] = '0';
                    lines[y] = new string(tmp);
                }
                else
                {
                    y++;
                }
            }
        }
    }

    /// <summary>
    /// Strings are immutable, so the line is rebuilt with the one character replaced.
    /// </summary>
    private static void changeValueAtIndex(string[] lines, int _x, uint _y, char val)
    {
        var arr = lines[_y].ToCharArray();
        arr[_x] = val;
        lines[_y] = new string(arr);
    }
}
