/*
 * Checks SollaLor's pure helpers on small literal inputs. These cover enum description lookups in
 * both directions, MAC and IP checks, the HTML string rewriters on a shared NetHelper,
 * NearlyEqual, PagedList, ParallelForEachAsync, InfixToPostfix and the two shuffles.
 */
using SollaLor.Enums;
using SollaLor.Exceptions;
using SollaLor.Helper;
using Xunit;

public class HelperTests
{
    /// <summary>
    /// The HTML methods are instance members, while the MAC, IP and whitespace helpers are static.
    /// </summary>
    readonly NetHelper html = new NetHelper();

    [Fact]
    public void EnumDescriptionsAndValues()
    {
        Assert.Equal("Không tìm thấy đối tượng.", EnumDescConverter.GetEnumDescription(StatusCode.NOT_FOUND));
        Assert.Equal("Đang chạy", EnumDescConverter.GetEnumDescription(ProcessStatus.Running));
        // Lookup by member name is case-sensitive: "api" finds a description and "Api" throws.
        Assert.Equal("Xác thực qua Api", EnumDescConverter.GetEnumDescription(typeof(AuthenticationMethod), "api"));
        Assert.ThrowsAny<Exception>(() => EnumDescConverter.GetEnumDescription(typeof(AuthenticationMethod), "Api"));
        // GetEnumValue maps a description back to its member and also accepts the member name. It
        // hands back any string it cannot match unchanged.
        Assert.Equal(StatusCode.INTERNAL, EnumDescConverter.GetEnumValue(typeof(StatusCode), "Lỗi hệ thống."));
        Assert.Equal(ProcessStatus.Stop, EnumDescConverter.GetEnumValue(typeof(ProcessStatus), "Stop"));
        Assert.Equal("nothing", EnumDescConverter.GetEnumValue(typeof(StatusCode), "nothing"));
        Assert.Equal(new[] { ("Xác thực local tại AP - Cotroller", "standard"), ("Xác thực qua Api", "api"), ("Xác thực qua Radius", "radius") },
            AuthenticationMethodClass.ListAll().Select(a => (a.Name, a.Value)));
        // The exception keeps the status code it is given.
        var exception = new ValratorException(StatusCode.PERMISSION_DENIED, "denied");
        Assert.Equal("Người dùng không có quyền thực hiện hành động.", EnumDescConverter.GetEnumDescription(exception.StatusCode));
    }

    [Fact]
    public void MacAndIpChecks()
    {
        // Bare, colon and dash forms all become upper-case hex pairs joined by dashes; null stays
        // null and an empty string stays empty.
        Assert.Equal("AA-BB-CC-DD-EE-0F", NetHelper.FormatMacAddress("aabbccddee0f"));
        Assert.Equal("AA-BB-CC-DD-EE-0F", NetHelper.FormatMacAddress("aa:bb:cc:dd:ee:0f"));
        Assert.Equal("AA-BB-CC-DD-EE-0F", NetHelper.FormatMacAddress("aa-bb-cc-dd-ee-0f"));
        Assert.Null(NetHelper.FormatMacAddress(null));
        Assert.Equal("", NetHelper.FormatMacAddress(""));
        // Validation accepts the formatted form but not the same address in lower case.
        Assert.False(NetHelper.ValidateMacAddress("aa-bb-cc-dd-ee-0f"));
        Assert.True(NetHelper.ValidateMacAddress(NetHelper.FormatMacAddress("aa-bb-cc-dd-ee-0f")));
        Assert.All(new[] { "127.0.0.1", "10.1.2.3", "172.16.0.1", "172.24.9.9", "172.31.255.1", "192.168.1.1" },
            ip => Assert.True(NetHelper.IsPrivateIpAddress(ip)));
        Assert.False(NetHelper.IsPrivateIpAddress("172.32.0.1"));
        Assert.False(NetHelper.IsPrivateIpAddress("8.8.8.8"));
    }

    [Fact]
    public void HtmlReplacing()
    {
        // The surrounding spaces are gone and every "b>" becomes "i>", the closing tag included.
        Assert.Equal("<i>x</i>", html.Replace(" <b>x</b> ", "b>", "i>"));
        // Both named attributes are removed and the single replacement is put in their place.
        Assert.Equal("<img src=\"b.png\">", html.ReplaceProperty("<img src=\"a.png\" alt='x'>", new[] { "src", "alt" }, new[] { " src=\"b.png\"" }));
        // A run of three or more breaks, in either spelling, collapses to exactly two "<br />".
        Assert.Equal("a<br /><br />b", html.RemoveBreak3Tag("a<br><br><br>b"));
        Assert.Equal("a<br /><br />b", html.RemoveBreak3Tag("a<br /><br /><br /><br /><br />b"));
        // All attributes of the tag are replaced, even across a line break and double spaces.
        Assert.Equal("<p class=\"z\">t</p>", html.ReplacePropertiesInTag("<p  class='x'\n id='y'>t</p>", new[] { "p" }, new[] { "class=\"z\"" }));
        Assert.Equal("<p>t</p>", html.RemoveRedundantTag("<p class='x'>t</p>", new[] { "p" }));
        Assert.Equal("<strong>t</strong>", html.ReplaceTag("<b class='x'>t</b>", new[] { "b" }, new[] { "strong" }));
        // Tag and replacement arrays of different lengths leave the input unchanged.
        Assert.Equal("<b>t</b>", html.ReplaceTag("<b>t</b>", new[] { "b", "i" }, new[] { "strong" }));
    }

    [Fact]
    public void HtmlRemoving()
    {
        Assert.Equal("ab", html.RemoveAllTag("<p>a<br/>b</p>"));
        Assert.Equal("<div class='a'>xy</div>", html.RemoveTagOnly("<div class='a'>x<span id='s'>y</span></div>", new[] { "span" }));
        Assert.Equal("<div class='a'>xy</div>", html.RemoveTagOnly("<div class='a'>x<span id='s'>y</span></div>", new[] { "span", "", null }));
        // Removed tags become CRLF line breaks between the text parts.
        Assert.Equal("a\r\nb", html.RemoveCloseableTags("<p>a</p><p class='c'>b</p>", new[] { "p" }));
        Assert.Equal("a\r\nb\r\nc", html.RemoveSingleTags("a<br/>b<hr>c", new[] { "br", "hr" }));
        // Nested and differently cased div tags are removed together with everything inside the
        // outer one.
        Assert.Equal("ae", html.RemoveTagAndContentInTags("a<div>b<DIV>c</div>d</div>e", new[] { "div" }));
        Assert.Equal("a<div>b</div>", html.RemoveTagAndContentInTags("a<div>b</div>", new string[0]));
        Assert.Equal("y", html.RemoveContentInNode("<script>x</script>y<script>ad()</script>", new[] { "<script" }, new[] { "</script>" }));
        // With a pattern, only the spans whose text matches it are removed: the one calling ad(
        // goes and the first script stays.
        Assert.Equal("<script>x</script>y", html.RemoveContentInNode("<script>x</script>y<script>ad()</script>", new[] { "<script" }, new[] { "</script>" }, "ad\\("));
        // The start marker matches case-insensitively, so "<img " finds "<IMG".
        Assert.Equal("a<p>after</p>", html.RemoveContentInNode("a<IMG src='x'><p>after</p>", new[] { "<img " }, new[] { ">" }));
    }

    [Fact]
    public void HtmlGetting()
    {
        // Each returned span includes its start and end markers.
        Assert.Equal(new[] { "<img src='a'>", "<img src='b'>" }, html.GetContentInNode("<img src='a'><p><img src='b'></p>", "<img ", ">"));
        Assert.Equal("a.png", html.GetFirstImg("<p><img alt='x' src=\"a.png\" /></p>"));
        Assert.Equal(new[] { "<b>x</b>", "<B>y</B>" }, html.GetBetweenTag("<b>x</b><B>y</B>", "b").Select(m => m.Value));
        Assert.Equal(2, html.GetBetweenSingleTags("a<br/>b<BR>", "br").Count);
        // Group 4 of the match holds the attribute value.
        Assert.Equal("/x", html.GetProperty("<a title='t' href=\"/x\">", "href")[0].Groups[4].Value);
        Assert.Equal("<a href='x'>l</a>", html.RemoveProperties("<a href='x' title='t'>l</a>", new[] { "title" }));
        // Matching is case-insensitive, and ^ also matches after a line break.
        Assert.True(html.Matched("Hello\nWorld", "^world"));
        Assert.False(html.Matched("Hello", "^world"));
        Assert.Equal("a b c", NetHelper.ReplaceMultiSpace("a  \n\tb c").Trim());
    }

    [Fact]
    public void NearlyEqualScalesWithX()
    {
        // At 100000 a difference of 0.9 passes and 1.1 fails, so the tolerance scales with the
        // size of x.
        Assert.True(NumberHelper.NearlyEqual(100000, 100000.9));
        Assert.False(NumberHelper.NearlyEqual(100000, 100001.1));
        Assert.True(NumberHelper.NearlyEqual(0, 0));
        // At zero any nonzero difference fails, however small.
        Assert.False(NumberHelper.NearlyEqual(0, 1e-12));
    }

    [Fact]
    public void PagedListPages()
    {
        var items = Enumerable.Range(1, 25).ToList();
        // Page index 2 is zero-based and is the last of ceil(25 / 10) = 3 pages, holding items 21
        // to 25.
        var last = items.ToPagedList(2, 10);
        Assert.Equal((25, 3, 2, 10), (last.TotalItemCount, last.PageCount, last.PageNumber, last.PageSize));
        Assert.Equal(new[] { 21, 22, 23, 24, 25 }, last.Items);
        Assert.Equal((true, false), (last.HasPreviousPage, last.HasNextPage));
        var middle = new PagedList<int>(items, 1, 10);
        Assert.Equal(Enumerable.Range(11, 10), middle.Items);
        Assert.Equal((true, true), (middle.HasPreviousPage, middle.HasNextPage));
        // This constructor takes an already sliced page plus the total count, so 10 items with a
        // total of 25 still give 3 pages.
        var given = new PagedList<int>(items.Take(10), 0, 10, 25);
        Assert.Equal((25, 3, 10), (given.TotalItemCount, given.PageCount, given.Items.Count()));
        Assert.Equal((false, true), (given.HasPreviousPage, given.HasNextPage));
        Assert.Throws<ArgumentOutOfRangeException>(() => items.ToPagedList(-1, 10));
        Assert.Throws<ArgumentOutOfRangeException>(() => new PagedList<int>(items, 0, 0, 25));
    }

    [Fact]
    public async Task ParallelForEachRunsEveryItemAndFaultsOnThrow()
    {
        foreach (var maxDop in new[] { 1, -1 })
        {
            var seen = new System.Collections.Concurrent.ConcurrentBag<int>();
            // Every item must run exactly once, both with a degree of parallelism of 1 and with
            // -1.
            await Enumerable.Range(1, 50).ParallelForEachAsync(async i => { await Task.Yield(); seen.Add(i); }, maxDop);
            Assert.Equal(Enumerable.Range(1, 50), seen.OrderBy(i => i));
        }
        // A throwing body faults the returned task, and awaiting it surfaces the thrown exception
        // type.
        await Assert.ThrowsAsync<InvalidOperationException>(() =>
            new[] { 1, 2 }.ParallelForEachAsync(i => throw new InvalidOperationException()));
    }

    [Fact]
    public void InfixToPostfixOrdersOperators()
    {
        // Spaces are dropped, and & comes after | here because the parentheses group b | c first.
        Assert.Equal("abc|&", RuleExpressionUtils.InfixToPostfix("a & (b | c)"));
        Assert.Equal("a!b&", RuleExpressionUtils.InfixToPostfix("!a&b"));
        // Without parentheses, & binds tighter than |.
        Assert.Equal("ab&c|", RuleExpressionUtils.InfixToPostfix("a&b|c"));
        // An unmatched closing parenthesis throws.
        Assert.Throws<InvalidOperationException>(() => RuleExpressionUtils.InfixToPostfix("a)"));
    }

    [Fact]
    public void ShufflesKeepTheSameItems()
    {
        foreach (var shuffle in new Action<IList<int>>[] { l => l.Shuffle(), l => l.ShuffleByCryptography() })
        {
            var list = Enumerable.Range(1, 30).ToList();
            shuffle(list);
            // Sorting the shuffled list must give back the same 30 items.
            Assert.Equal(Enumerable.Range(1, 30), list.OrderBy(i => i));
            var one = new List<int> { 7 };
            var none = new List<int>();
            shuffle(one);
            shuffle(none);
            Assert.Equal(new[] { 7 }, one);
            Assert.Empty(none);
        }
    }
}
