/*
 * Prints one line per helper call so their output can be checked by eye. The calls cover MAC
 * formatting and validation, a private IP check, HTML stripping and image lookup, enum
 * descriptions, infix to postfix, paging, a shuffle and a near-equality test.
 */
using System;
using System.Linq;
using SollaLor.Enums;
using SollaLor.Helper;

// A short tour of the SollaLor helpers on input of its own.
internal class Program
{
    static void Main(string[] args)
    {
        // Validation runs on the formatted form, since the tests show it accepts the formatted
        // upper-case dash form but not the lower-case one.
        Console.WriteLine($"MAC: {NetHelper.FormatMacAddress("00:1a:2b:3c:4d:5e")}, valid: {NetHelper.ValidateMacAddress(NetHelper.FormatMacAddress("001a2b3c4d5e"))}");
        Console.WriteLine($"192.168.1.20 is private: {NetHelper.IsPrivateIpAddress("192.168.1.20")}");

        // The HTML helpers are instance methods, while the MAC and IP helpers are static.
        var html = new NetHelper();
        Console.WriteLine($"Text: {html.RemoveAllTag("<p>Hello <b>world</b></p>")}");
        Console.WriteLine($"First image: {html.GetFirstImg("<div><img src=\"logo.png\" alt=\"logo\"></div>")}");

        Console.WriteLine($"{StatusCode.NOT_FOUND}: {EnumDescConverter.GetEnumDescription(StatusCode.NOT_FOUND)}");
        foreach (var method in AuthenticationMethodClass.ListAll())
        {
            Console.WriteLine($"{method.Value}: {method.Name}");
        }

        Console.WriteLine($"Postfix of a&(b|!c): {RuleExpressionUtils.InfixToPostfix("a&(b|!c)")}");

        // Page index 1 is zero-based: with 25 items and size 10 this is items 11 to 20 of
        // PageCount 3, with a next page.
        var page = Enumerable.Range(1, 25).ToPagedList(1, 10);
        Console.WriteLine($"Page {page.PageNumber} of {page.PageCount}: {string.Join(",", page.Items)}, next: {page.HasNextPage}");

        var cards = Enumerable.Range(1, 10).ToList();
        cards.ShuffleByCryptography();
        Console.WriteLine($"Shuffled: {string.Join(",", cards)}");
        Console.WriteLine($"1000000 ~ 1000005: {NumberHelper.NearlyEqual(1000000, 1000005)}");
    }
}
