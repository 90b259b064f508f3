/*
 * Checks Url's validation and query parsing.
 */
using Xunit;

public class UrlTests
{
    [Fact]
    public void ValidUrlNeedsSchemeAndNoTrailingDot()
    {
        Assert.True(Url.isValidUrl("http://example.com/a?b=1"));
        Assert.False(Url.isValidUrl("example.com"));
        Assert.False(Url.isValidUrl("http://example.com."));
    }

    [Fact]
    public void QueryStringKeepsPairsWithOneEquals()
    {
        // "b" has no '=', and "c=2=3" has two, so only a and d are kept.
        var q = Url.getQueryString("http://h/p?a=1&b&c=2=3&d=4");
        Assert.Equal(2, q.Count);
        Assert.Equal("1", q["a"]);
        Assert.Equal("4", q["d"]);
    }
}
