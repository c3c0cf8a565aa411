/*
 * Tests ChatFilter's static Filter against one shared instance, checking both the masked text and
 * the result's bool, which is true only when something was masked. Both tests get the same filter
 * through _globalReference, so filterMode and replacementChar set in one test carry into later
 * calls; each check sets its mode first.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class ChatFilterTests
{
    // Built as the scene holds it: the list is set on the inactive object, so Awake builds the tree on activation.
    private static ChatFilter MakeFilter()
    {
        // Later calls reuse the instance in _globalReference, so only the first call creates the
        // GameObject and sets the word list.
        if (ChatFilter._globalReference) return ChatFilter._globalReference;
        var go = new GameObject("ChatFilter");
        go.SetActive(false);
        var filter = go.AddComponent<ChatFilter>();
        filter.dirtyWordList = new System.Collections.Generic.List<string> { "shit", "ass", "" };
        go.SetActive(true);
        return filter;
    }

    [Fact]
    public void FilterMasksDirtyWordsByTheTreeRules()
    {
        ChatFilter filter = MakeFilter();
        filter.filterMode = ChatFilter.FilterMode.Asterisk;

        ChatFilter.FilterResult clean = ChatFilter.Filter("hello there");
        Assert.Equal("hello there", (string)clean);
        Assert.False(clean);

        ChatFilter.FilterResult alone = ChatFilter.Filter("a shit b");
        Assert.Equal("a **** b", (string)alone);
        Assert.True(alone);
        // Matches are masked inside longer words too, and symbols or repeated letters still count
        // as the word, as the next four lines show.
        Assert.Equal("cl***", (string)ChatFilter.Filter("class"));
        Assert.Equal("*****y", (string)ChatFilter.Filter("shitty"));
        Assert.Equal("****", (string)ChatFilter.Filter("sh!t"));
        Assert.Equal("***", (string)ChatFilter.Filter("a$$"));
        Assert.Equal("*******", (string)ChatFilter.Filter("shiiiit"));

        ChatFilter.FilterResult empty = ChatFilter.Filter("");
        Assert.Equal("", (string)empty);
        Assert.False(empty);
    }

    [Fact]
    public void EachFilterModeMasksItsOwnWay()
    {
        ChatFilter filter = MakeFilter();

        filter.filterMode = ChatFilter.FilterMode.SingleChar;
        filter.replacementChar = '#';
        Assert.Equal("a #### b", (string)ChatFilter.Filter("a shit b"));

        filter.filterMode = ChatFilter.FilterMode.StretchWord;
        Assert.Equal("bleep", (string)ChatFilter.Filter("shit"));
        // The number of e's follows the matched length: four letters give bleep, seven give
        // bleeeep.
        Assert.Equal("a bleeeep", (string)ChatFilter.Filter("a shiiiit"));

        filter.filterMode = ChatFilter.FilterMode.BleepSymbols;
        // Seeding makes the symbol choice repeatable; the checks cover only length, the symbol set
        // and no two equal symbols in a row.
        Random.InitState(7);
        string bleeped = ChatFilter.Filter("shit");
        Assert.Equal(4, bleeped.Length);
        Assert.All(bleeped, c => Assert.Contains(c, "!@#$%*"));
        Assert.DoesNotContain(bleeped.Zip(bleeped.Skip(1)), pair => pair.First == pair.Second);

        // Sets the default mode back, since the filter is shared with the other test.
        filter.filterMode = ChatFilter.FilterMode.Asterisk;
        Assert.Equal("a **** b", (string)ChatFilter.Filter("a shit b"));
    }
}
