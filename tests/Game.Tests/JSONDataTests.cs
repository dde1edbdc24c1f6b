/*
 * Checks the JSONData reader and writer: nested objects and arrays, typed getters with their
 * defaults, text round trips, refusal of non-object input, quotes and brackets inside strings, and
 * numbers under a culture that writes decimal commas. Each test builds its own instance; the
 * culture test restores the culture it changes.
 */
using Daldatra;
using Xunit;

public class JSONDataTests
{
    [Fact]
    public void ParsesNestedObjectsAndArrays()
    {
        var json = new JSONData("{ \"name\": \"Alto, the first\", \"level\": 12,\n \"party\": {\"leader\": \"7\", \"cost\": 30},"
            + " \"units\": [{\"id\": 1}, {\"id\": 2}], \"ids\": [4,5,6], \"tags\": [\"a\",\"b\"],\"none\":[]}");

        Assert.Equal("Alto, the first", json.getString("name"));
        Assert.Equal(12, json.getInt("level"));
        Assert.Equal(30, json.getJSON("party").getInt("cost"));
        JSONData[] units = json.getJSONArray("units");
        Assert.Equal(2, units.Length);
        Assert.Equal(2, units[1].getInt("id"));
        Assert.Equal(new[] { 4, 5, 6 }, json.getArrayInt("ids"));
        Assert.Equal(new[] { "a", "b" }, json.getArrayString("tags"));
        // "none" holds an empty array and does not count as a key.
        Assert.False(json.hasKey("none"));
    }

    [Fact]
    public void TypedGettersFallBackToTheirDefaults()
    {
        var json = new JSONData();
        json.setData("on", true);
        json.setData("rate", 1.5f);
        json.setData("big", 5000000000L);
        json.setData("word", "abc");
        json.setArray("flags", new[] { true, false });

        Assert.True(json.getBool("on"));
        Assert.Equal(1.5f, json.getFloat("rate"));
        Assert.Equal(5000000000L, json.getLong("big"));
        // A value that cannot be read as an int gives the passed default, 7, as a missing key
        // gives -1.
        Assert.Equal(7, json.getInt("word", 7));
        Assert.Equal(-1, json.getInt("missing", -1));
        Assert.Equal(new[] { true, false }, json.getArrayBool("flags"));
        // A scalar read as an array gives null.
        Assert.Null(json.getArrayInt("word"));

        // Setting an empty string removes the key.
        json.setData("word", string.Empty);
        Assert.False(json.hasKey("word"));
    }

    [Fact]
    public void ToStringRoundTrips()
    {
        var json = new JSONData("{\"a\":\"1\",\"o\":{\"x\":\"y\"},\"l\":[{\"k\":\"v\"}],\"n\":[1,2]}");
        // Parsing the written text again gives the same key count, the same nested values and the
        // same text.
        var copy = new JSONData(json.toString());

        Assert.Equal(json.length(), copy.length());
        Assert.Equal("y", copy.getJSON("o").getString("x"));
        Assert.Equal("v", copy.getJSONArray("l")[0].getString("k"));
        Assert.Equal(new[] { 1, 2 }, copy.getArrayInt("n"));
        Assert.Equal(json.toString(), copy.toString());
    }

    [Fact]
    public void EmptyOrNonObjectStringsGiveNoData()
    {
        Assert.Equal(0, new JSONData("").length());
        // An array or plain text gives zero keys, as does empty text.
        Assert.Equal(0, new JSONData("[1,2]").length());
        Assert.Equal(0, new JSONData("plain text").length());

        var json = new JSONData("{\"a\":\"1\"}");
        // Text that is not an object is ignored; an object's keys are merged in and earlier keys
        // are kept.
        json.addJSON("not json");
        json.addJSON("{\"b\":\"2\"}");
        Assert.Equal("1", json.getString("a"));
        Assert.Equal("2", json.getString("b"));
        // A string value read as an object gives null.
        Assert.Null(json.getJSON("a"));
    }

    [Fact]
    public void EscapedQuotesAndEmptyObjectsKeepTheOtherKeys()
    {
        var json = new JSONData("{\"story\": \"say \\\"{hi\\\", then go\", \"dir\": \"C:\\\\\", \"none\":{},"
            + " \"units\": [{\"name\": \"the \\\"[A\\\" team\"}], \"level\": 3}");

        // Escapes come back as written, and the quote, brace and bracket inside strings end
        // neither the value nor the object.
        Assert.Equal("say \\\"{hi\\\", then go", json.getString("story"));
        Assert.Equal("C:\\\\", json.getString("dir"));
        Assert.False(json.hasKey("none"));
        Assert.Equal("the \\\"[A\\\" team", json.getJSONArray("units")[0].getString("name"));
        Assert.Equal(3, json.getInt("level"));
        Assert.Equal(0, new JSONData("{}").length());
    }

    [Fact]
    public void NumbersKeepTheirDotOnADeviceThatWritesDecimalCommas()
    {
        var culture = System.Globalization.CultureInfo.CurrentCulture;
        // de-DE writes one and a half as 1,5, so this checks that reading and writing use a dot
        // whatever the current culture; finally restores the culture for later tests.
        System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
        try
        {
            var json = new JSONData("{\"rate\": 1.5, \"speeds\": [0.25, 2.5]}");
            json.setData("scale", 0.75);

            Assert.Equal(1.5f, json.getFloat("rate"));
            Assert.Equal(new[] { 0.25f, 2.5f }, json.getArrayFloat("speeds"));
            Assert.Equal("0.75", json.getString("scale"));
        }
        finally
        {
            System.Globalization.CultureInfo.CurrentCulture = culture;
        }
    }
}
