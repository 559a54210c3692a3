/*
 * Rewrites HTML held as plain text using regular expressions and index searches, and also offers
 * MAC and IP string checks, blocking HTTP and FTP calls, and cookie writing. Most instance HTML
 * methods load their input into the _fHtml buffer, run it through the private Replace(pattern,
 * replacer) as often as needed, and return the trimmed buffer, so calls on one instance share that
 * buffer. Tag and attribute names go into the pattern builders as regex text, not as literal text.
 * GetContentInNode, RemoveContentInNode and RemoveTagAndContentInTags work on local strings and
 * leave _fHtml alone. The static members keep no state between calls.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.AspNetCore.Http;
using Newtonsoft.Json;

namespace SollaLor.Helper
{
    /// <summary>
    /// Because instances carry a working buffer, one instance should serve only one HTML call at a
    /// time. The static helpers need no instance.
    /// </summary>
    public class NetHelper
    {
        #region Constructor

        /// <summary>
        /// Every HTML method except the public Remove(pattern) overwrites the buffer before using
        /// it, so leftovers from an earlier call do not reach a later result.
        /// </summary>
        public NetHelper()
        {
            _fHtml = string.Empty;
        }

        #region Methods

        /// <summary>
        /// Null or empty input is returned unchanged. Text that already has dashes is only
        /// uppercased. Colons are turned into dashes. Any other text gets a dash after every second
        /// character, so "aabbccddeeff" becomes "AA-LORNEREX-CC-DD-EE-FF" and "abc" becomes "AB-C".
        /// </summary>
        public static string FormatMacAddress(string mac)
        {
            if (string.IsNullOrEmpty(mac))
                return mac;

            if (mac.Contains("-"))
                return mac.ToUpper();

            if (mac.Contains(":"))
                return mac.Replace(":", "-").ToUpper();

            var macStr = "";
            for (var i = 0; i < mac.Length; i++)
            {
                macStr += mac[i];
                // i % 2 == 1 puts a dash after positions 1, 3, 5 and so on, and the length check
                // stops a dash after the last character. For example, "abcdef" becomes "ab-cd-ef"
                // and then "AB-CD-EF".
                if (i % 2 == 1 && i < mac.Length - 1)
                    macStr += "-";
            }

            return macStr.ToUpper();
        }

        public static bool ValidateMacAddress(string macAddress)
        {
            if (string.IsNullOrEmpty(macAddress))
                return false;

            // There is no IgnoreCase, so only uppercase hex with dashes passes.
            // "aa-bb-cc-dd-ee-ff" fails unless it goes through FormatMacAddress first.
            var regex = new Regex(@"^([0-9A-F]{2}[-]){5}([0-9A-F]{2})$");
            return regex.IsMatch(macAddress);
        }

        public static bool IsPrivateIpAddress(string ipAddress)
        {
            var privateIp = new Regex(@"(^127\.)|(^10\.)|(^172\.1[6-9]\.)|(^172\.2[0-9]\.)|(^172\.3[0-1]\.)|(^192\.168\.)");
            return privateIp.IsMatch(ipAddress);
        }
        #endregion

        #endregion

        #region Properties

        /// <summary>
        /// This is the text being rewritten. The private Replace reads and writes it, and each
        /// public HTML method returns it trimmed.
        /// </summary>
        private string _fHtml;
        /// <summary>
        /// The first "(" and the first ")" in a node marker get a backslash in GetContentInNode, so
        /// the marker can be used as a regex when counting nested nodes.
        /// </summary>
        private readonly string[] _fixedTemplates = { "(", ")" };

        #endregion

        #region Patterns

        /// <summary>
        /// These are regex patterns and their replacements, used by the rewriting methods and by
        /// ReplaceMultiSpace.
        /// </summary>
        public class Patterns
        {
            public const string CommentPattern = "<\\!\\-\\-(.*?)\\-\\->";
            /// <summary>
            /// This collapses any run of whitespace, line breaks included, into one space. After
            /// that, an opening tag that spanned lines sits on one line, where the (.*?) in the tag
            /// patterns can reach its "&gt;".
            /// </summary>
            public const string MultiSpacePattern = "(\\s|$)+";
            public const string SINGLE_SPACE = " ";
            /// <summary>
            /// Removed closing and single tags become this line break, so the text around them
            /// stays on separate lines.
            /// </summary>
            public const string NEW_LINE = "\r\n";
            public const string BREAK = "(\\r\\n|\\r|\\n|\\t)";
            public const string TAB = "\t";
            /// <summary>
            /// The \1 back-references require the same tag text three times in a row, with optional
            /// whitespace between. "&lt;br&gt;&lt;br&gt;&lt;br&gt;" matches, but
            /// "&lt;br&gt;&lt;br/&gt;&lt;br&gt;" does not.
            /// </summary>
            public const string Break3Tags = "(<br\\s*[\\/]?>)\\s*\\1\\s*\\1";
            public const string BreakTagReplacer = "<br /><br />";
        }

        #endregion

        #region Replacing

        /// <summary>
        /// The buffer is replaced with html, one regex pass is applied, and the result is trimmed.
        /// RemoveBreak3Tag and RemoveAllTag are built on this method.
        /// </summary>
        public string Replace(string html, string pattern, string replacer)
        {
            _fHtml = html;
            Replace(pattern, replacer);
            return _fHtml.Trim();
        }

        /// <summary>
        /// Each attribute named in propertyName, from the name through its closing quote, is
        /// replaced by replacer[i], or removed when replacer is shorter. For example, "&lt;img
        /// src='a' alt='b'&gt;" with ["alt"] and no replacers gives "&lt;img src='a'&gt;".
        /// </summary>
        public string ReplaceProperty(string html, string[] propertyName, string[] replacer)
        {
            // Non-breaking spaces become plain spaces before matching, so they come out as
            // ordinary spaces.
            _fHtml = html.Replace("\u00A0", " ");
            for (var i = 0; i < propertyName.Length; i++)
            {
                Replace(GetProperty(propertyName[i]),
                    replacer.Length > i ? replacer[i] : "");
            }

            return _fHtml.Trim();
        }

        /// <summary>
        /// One regex pass cannot finish a long run, because each replacement leaves two breaks that
        /// can join the breaks after them. For example, six "&lt;br&gt;" become four "&lt;br
        /// /&gt;", then three, then two, and then the loop stops.
        /// </summary>
        public string RemoveBreak3Tag(string html)
        {
            _fHtml = Replace(html, Patterns.Break3Tags, Patterns.BreakTagReplacer);

            while (Matched(_fHtml, Patterns.Break3Tags))
            {
                _fHtml = Replace(_fHtml, Patterns.Break3Tags, Patterns.BreakTagReplacer);
            }

            return _fHtml;
        }
        #endregion

        /// <summary>
        /// An empty property array makes every sNewProperties[i] lookup throw, which sends
        /// ReplacePropertiesInTag to its fallback. As a result, every listed opening tag loses all
        /// its attributes.
        /// </summary>
        public string RemoveRedundantTag(string html, string[] sTag)
        {
            return ReplacePropertiesInTag(html, sTag, new string[] { });
        }

        /// <summary>
        /// Each opening tag of sTag[i] is replaced whole by "&lt;tag props&gt;", where the
        /// properties come from sNewProperties[i]. Closing tags are left as they are.
        /// </summary>
        public string ReplacePropertiesInTag(string html, string[] sTag, string[] sNewProperties)
        {

            _fHtml = html.Replace("\u00A0", " ");
            // Whitespace is collapsed first, so an opening tag that spans lines can still be
            // matched and rewritten.
            Replace(Patterns.MultiSpacePattern, Patterns.SINGLE_SPACE);

            var i = 0;
            while (i < sTag.Length)
            {
                try
                {
                    // If sNewProperties has fewer entries than sTag, the index throws
                    // IndexOutOfRangeException. The catch then writes the bare tag instead.
                    Replace(GetOpeningTagPattern(sTag[i]), "<" + sTag[i] + " " + sNewProperties[i] + ">");
                }
                catch
                {
                    Replace(GetOpeningTagPattern(sTag[i]), "<" + sTag[i] + ">");
                }
                i++;
            }

            return _fHtml.Trim();
        }

        /// <summary>
        /// The first pass rewrites opening and closing tags with regex. The second pass works on
        /// lowercased text and rewrites any "&lt;tag" occurrences that are still left, including
        /// self-closing ones. An empty replacer removes the tag but still leaves a line break after
        /// each closing tag.
        /// </summary>
        public string ReplaceTag(string html, string[] sTag, string[] sReplacer)
        {
            // If any tag has no replacer, html comes back unchanged: it is not trimmed and not
            // normalised.
            if (sTag.Length > sReplacer.Length) return html;

            _fHtml = html.Replace("\u00A0", " ");
            Replace(Patterns.MultiSpacePattern, Patterns.SINGLE_SPACE);

            for (var i = 0; i < sTag.Length; i++)
            {
                var beginReplacer = sReplacer[i] == "" ? "" : "<" + sReplacer[i] + ">";
                var endReplacer = sReplacer[i] == "" ? "" : "</" + sReplacer[i] + ">";
                // A line break follows each closing replacement, so block-level results start on
                // new lines.
                endReplacer += Patterns.NEW_LINE;

                Replace(GetOpeningTagPattern(sTag[i]), beginReplacer);
                Replace(GetClosingTagPattern(sTag[i]), endReplacer);
            }

            // The second pass searches by index and uses lowercased copies only to find positions.
            // result keeps the original casing.
            var result = _fHtml;

            for (var i = 0; i < sTag.Length; i++)
            {
                var beginIndex = 0;
                var endIndex = 0;

                var strBeginTag = "<" + sTag[i].ToLower();
                const string strEndTag = ">";

                var strEndOfEndTag = "</" + sTag[i].ToLower() + ">";
                var beginReplacer = sReplacer[i] == "" ? "" : "<" + sReplacer[i].ToLower() + ">";
                var endReplacer = sReplacer[i] == "" ? "" : "</" + sReplacer[i].ToLower() + ">";
                var singleReplacer = sReplacer[i] == "" ? "" : "<" + sReplacer[i].ToLower() + "/>";
                endReplacer = endReplacer + Patterns.NEW_LINE;

                var strReplacer = "";

                // For each tag found, the text from "<tag" to the next ">" is cut out and then
                // rewritten according to its form.
                beginIndex = result.ToLower().IndexOf(strBeginTag);
                while (beginIndex != -1)
                {
                    endIndex = result.ToLower().IndexOf(strEndTag, beginIndex);
                    if (endIndex != -1)
                    {
                        //endIndex is index of ">" character in a html tag (<b> / <b class=...>)

                        //add ">" length
                        endIndex += strEndTag.Length;

                        //Get the opening tag, e.g. <span color="" id="">
                        strReplacer = result.Substring(beginIndex, endIndex - beginIndex);

                        var lastIndex = 1;

                        //the html tag closing is "/>"
                        if (strReplacer[strReplacer.Length - 2] == '/' && strReplacer.ToLower() != endReplacer)
                        {
                            // String.Replace rewrites every identical copy of this tag text at
                            // once, not only the one at beginIndex. The search then resumes just
                            // before the inserted text.
                            result = result.Replace(strReplacer, singleReplacer);
                            lastIndex = beginIndex + singleReplacer.Length;
                            //Get new beginIndex
                            beginIndex = result.ToLower().IndexOf(strBeginTag, lastIndex - 1);
                        }
                        else
                        {
                            // If the tag already reads as the replacer, for example "<h1>" when h1
                            // maps to h1, the scan for this tag stops there.
                            if (strReplacer.ToLower() != beginReplacer)
                            {
                                result = result.Replace(strReplacer, beginReplacer);
                                lastIndex = beginIndex + beginReplacer.Length;
                                //Get new beginIndex
                                beginIndex = result.ToLower().IndexOf(strBeginTag, lastIndex - 1);
                            }
                            else
                            {
                                //Ignore the tag like this <h1></h1>, find another <h1>
                                beginIndex = -1;
                            }
                        }
                    }
                    else
                        break;

                }

                // The remaining closing tags get the closing replacer, followed by a line break.
                result = result.Replace(strEndOfEndTag, endReplacer);
            }
            return result.Trim();
        }
        #region Removing Methods

        /// <summary>
        /// The lazy match removes everything from a "&lt;" to the nearest "&gt;" on the same line,
        /// so "&lt;b&gt;x&lt;/b&gt;" becomes "x". Because "." does not cross line breaks, a tag
        /// split over lines is kept.
        /// </summary>
        public string RemoveAllTag(string html)
        {
            return Replace(html, @"(<(.*?)>|<(.*?)/>)", string.Empty);
        }

        /// <summary>
        /// The regex pass deletes the listed tags and keeps their content. A second, index-based
        /// pass turns any "&lt;tag...&gt;" or "&lt;/tag&gt;" still present into line breaks. Null
        /// and empty names are skipped in both passes.
        /// </summary>
        public string RemoveTagOnly(string html, string[] sTag)
        {
            _fHtml = html.Replace("\u00A0", " ");
            foreach (var tag in sTag)
            {
                if (tag != null && tag != "")
                {

                    // The opening, closing and single-tag patterns are removed in that order, on
                    // the buffer that each step has already shortened.
                    Remove(GetOpeningTagPattern(tag));
                    Remove(GetClosingTagPattern(tag));
                    Remove(GetSingleTagPattern(tag));
                }
            }

            var result = _fHtml;
            var beginIndex = 0;
            var endIndex = 0;
            var strReplacer = "";
            // A line break is used instead of an empty string, so the words on either side of a
            // removed tag stay apart.
            var reseverTag = Patterns.NEW_LINE;

            foreach (var tag in sTag)
            {
                // Null and empty entries are skipped here as in the loop above.
                if (tag == null || tag == "") continue;

                var strBeginTag = "<" + tag.ToLower();
                const string strEndTag = ">";
                var strEndOfEndTag = "</" + tag.ToLower() + ">";
                beginIndex = result.ToLower().IndexOf(strBeginTag);

                while (beginIndex != -1)
                {
                    endIndex = result.ToLower().IndexOf(strEndTag, beginIndex);
                    if (endIndex != -1)
                    {
                        //endIndex is index of ">" character in a html tag (<b> / <b class=...>)

                        //add ">" length
                        endIndex += strEndTag.Length;

                        //Get the opening tag, e.g. <span color="" id="">
                        strReplacer = result.Substring(beginIndex, endIndex - beginIndex);

                        // Every identical copy of this tag text becomes a line break, and then the
                        // search starts again from the beginning. The loop ends because each pass
                        // removes at least one "<tag".
                        result = result.Replace(strReplacer, reseverTag);

                        //Get another tag
                        beginIndex = result.ToLower().IndexOf(strBeginTag);
                    }
                    else
                        beginIndex = -1;

                }

                // Any closing tags that are still left become line breaks as well.
                result = result.Replace(strEndOfEndTag, reseverTag);

            }
            return result.Trim();
        }

        /// <summary>
        /// Opening tags are removed and closing tags become line breaks. For example,
        /// "&lt;p&gt;a&lt;/p&gt;&lt;p&gt;b&lt;/p&gt;" gives "a" and "b" on separate lines.
        /// </summary>
        public string RemoveCloseableTags(string html, string[] sTag)
        {
            _fHtml = html.Replace("\u00A0", " ");
            Replace(Patterns.MultiSpacePattern, Patterns.SINGLE_SPACE);

            foreach (var tag in sTag)
            {
                Remove(GetOpeningTagPattern(tag));
                // Because whitespace was collapsed first, the only line breaks in the result are
                // the ones written here.
                Replace(GetClosingTagPattern(tag), Patterns.NEW_LINE);
            }

            return _fHtml.Trim();
        }

        /// <summary>
        /// Each tag that matches the pattern becomes a line break, and the text between tags stays.
        /// </summary>
        public string RemoveSingleTags(string html, string[] sTag)
        {
            _fHtml = html.Replace("\u00A0", " ");
            Replace(Patterns.MultiSpacePattern, Patterns.SINGLE_SPACE);

            foreach (var tag in sTag)
            {
                Replace(GetSingleTagPattern(tag), Patterns.NEW_LINE);
            }

            return _fHtml.Trim();
        }

        /// <summary>
        /// Removes whole elements, meaning the tags together with their content, for each listed
        /// tag name. The work is case-insensitive and searches backwards from the last opening tag.
        /// </summary>
        public string RemoveTagAndContentInTags(string sContent, string[] sTag)
        {
            // An empty array, or one whose first entry is "", returns the input untouched, and
            // non-breaking spaces are not converted.
            if (sTag.Length == 0 || sTag[0] == "") return sContent;

            try
            {
                var result = sContent.Replace("\u00A0", " ");

                var lowerResult = result.ToLower();
                foreach (var temp in sTag)
                {
                    var tag = temp.ToLower();
                    var beginTagIndex = 0;
                    var endIndex = 0;

                    // Starting from the last "<tag" means the first "</tag>" after it closes that
                    // same element, even when elements of this tag are nested.
                    beginTagIndex = lowerResult.LastIndexOf("<" + tag);

                    while (beginTagIndex >= 0)
                    {
                        var endTagIndex = lowerResult.IndexOf("</" + tag + ">", beginTagIndex);

                        if (endTagIndex == -1)
                        {
                            // If an opening tag has no closing tag after it, the loop for this tag
                            // stops, and any earlier elements of this tag remain.
                            break;
                        }

                        // tag.Length + 3 covers "</", the name and ">". For example, "x<p>a</p>y"
                        // with tag "p" removes 5 - 1 + 1 + 3 = 8 characters from index 1 and gives
                        // "xy".
                        result = result.Remove(beginTagIndex, endTagIndex - beginTagIndex + tag.Length + 3);
                        // The lowercase copy is rebuilt after each removal so that its indexes
                        // match result again.
                        lowerResult = result.ToLower();
                        beginTagIndex = lowerResult.LastIndexOf("<" + tag);
                    }
                }

                return result;
            }
            catch
            {
                // Any exception returns the original content, including its non-breaking spaces.
                return sContent;
            }
        }

        //Content in Tag
        public string RemoveContentInNode(string html, string[] sBeginNode, string[] sEndNode,
           string matchedKeys = null)
        {
            // For each begin/end marker pair, the blocks found by GetContentInNode are deleted
            // from result one by one. When matchedKeys is given, only the blocks that match that
            // regex are deleted.
            var result = html;

            for (var i = 0; i < sBeginNode.Length; i++)
            {
                var beginNode = sBeginNode[i].ToLower();
                // sEndNode is indexed in step with sBeginNode, so it needs at least as many
                // entries.
                var endNode = sEndNode[i].ToLower();

                var removedNodes = GetContentInNode(result, beginNode, endNode);

                foreach (var node in removedNodes)
                {
                    if (matchedKeys != null)
                    {
                        // Only the first case-insensitive occurrence of the block's text is
                        // removed.
                        if (Matched(node, matchedKeys)) result = Remove(result, node);
                    }
                    else
                    {
                        result = Remove(result, node);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Deletes the first case-insensitive occurrence of sRemove. If it is absent, html is
        /// returned unchanged.
        /// </summary>
        private string Remove(string html, string sRemove)
        {
            var n = html.IndexOf(sRemove, StringComparison.OrdinalIgnoreCase);
            if (n >= 0)
            {
                return html.Remove(n, sRemove.Length);
            }

            return html;
        }
        /// <summary>
        /// Returns the blocks that run from sBeginNode to a balancing sEndNode, in document order,
        /// optionally filtered by the matchPattern regex. It searches from the last begin marker
        /// backwards, and removes each block from a working copy so that the next search finds the
        /// one before it.
        /// </summary>
        public List<string> GetContentInNode(string html, string sBeginNode, string sEndNode, string matchPattern = null)
        {
            var result = html;
            var removedNodes = new List<string>();

            try
            {
                var beginNode = sBeginNode;
                var endNode = sEndNode;

                // A begin marker that contains "<" is cut to its first word for counting. For
                // example, "<div class='x'" counts every "<div", including plain nested ones.
                if (sBeginNode.IndexOf("<") >= 0)
                {
                    var tempRow = sBeginNode.Split(' ');
                    beginNode = tempRow[0];
                }

                // Only the first "(" and the first ")" in each marker are escaped. The markers are
                // then used as regex patterns when counting.
                foreach (var characterOld in _fixedTemplates)
                {
                    var index = beginNode.IndexOf(characterOld);
                    if (index >= 0)
                    {
                        beginNode = beginNode.Insert(index, "\\");
                    }

                    index = endNode.IndexOf(characterOld);
                    if (index >= 0)
                    {
                        endNode = endNode.Insert(index, "\\");
                    }
                }

                var lastBeginNodeIndex = result.LastIndexOf(sBeginNode, StringComparison.OrdinalIgnoreCase);
                while (lastBeginNodeIndex >= 0)
                {
                    // The end marker is looked for after the begin marker. If there is none,
                    // scanning stops and the blocks collected so far are returned.
                    var endNodeIndex = result.IndexOf(sEndNode, lastBeginNodeIndex + beginNode.Length,
                        StringComparison.OrdinalIgnoreCase);

                    if (endNodeIndex >= 0)
                    {
                        while (true)
                        {
                            // The end is moved forward until the begin and end counts inside the
                            // slice agree. For example, "<div class='x'><div>a</div></div>" first
                            // gives two begins and one end, then two and two, so the whole outer
                            // block is taken.
                            endNodeIndex += sEndNode.Length;
                            var output = result.Substring(lastBeginNodeIndex, endNodeIndex - lastBeginNodeIndex);

                            var tagBeginNumber = Regex.Matches(output, beginNode, RegexOptions.IgnoreCase).Count;
                            var tagEndNumber = Regex.Matches(output, endNode, RegexOptions.IgnoreCase).Count;

                            if (tagBeginNumber == tagEndNumber)
                            {
                                if (!string.IsNullOrEmpty(matchPattern))
                                {
                                    // Insert(0) is used because the search runs backwards, which
                                    // leaves the list in document order.
                                    if (Matched(output, matchPattern)) removedNodes.Insert(0, output);
                                }
                                else
                                    removedNodes.Insert(0, output);

                                // Removing the block from the working copy means LastIndexOf now
                                // finds the previous begin marker, and an outer block no longer
                                // contains the inner blocks already taken.
                                result = result.Remove(lastBeginNodeIndex, output.Length);
                                break;

                            }

                            endNodeIndex = result.IndexOf(sEndNode, endNodeIndex,
                                StringComparison.OrdinalIgnoreCase);

                            // If no balancing end exists, the slice up to the last end found is
                            // taken as the block.
                            if (endNodeIndex < 0)
                            {
                                if (!string.IsNullOrEmpty(matchPattern))
                                {
                                    if (Matched(output, matchPattern)) removedNodes.Insert(0, output);
                                }
                                else
                                    removedNodes.Insert(0, output);

                                result = result.Remove(lastBeginNodeIndex, output.Length);
                                break;
                            }
                        }

                        lastBeginNodeIndex = result.LastIndexOf(sBeginNode, StringComparison.OrdinalIgnoreCase);
                    }
                    else
                        break;

                }
            }
            catch
            {
            }


            // The empty catch means a regex or index error returns only the blocks collected
            // before it.
            return removedNodes;
        }

        #endregion

        #region Get Values

        /// <summary>
        /// Uses a separate NetHelper so that this instance's buffer is not touched. It returns ""
        /// when there is no "&lt;img " or no src attribute.
        /// </summary>
        public string GetFirstImg(string sContent)
        {
            var helper = new NetHelper();
            var imgs = helper.GetContentInNode(sContent, "<img ", ">");
            if (imgs.Count > 0)
            {
                var imageProperties = helper.GetProperty(imgs[0], "src");
                if (imageProperties.Count > 0)
                {
                    // Group 4 of the GetProperty pattern is the text between the quotes. For
                    // example, "<img src='a.png'>" gives "a.png".
                    return imageProperties[0].Groups[4].Value;
                }
            }

            return "";
        }

        /// <summary>
        /// Lazy opening, content and closing matching, case-insensitive. Because there is no
        /// Singleline option, a match cannot span lines.
        /// </summary>
        public MatchCollection GetBetweenTag(string sSource, string sTag)
        {
            var regex = new Regex(GetBetweenTagsPattern(sTag),
                RegexOptions.IgnoreCase);
            return regex.Matches(sSource);
        }

        public MatchCollection GetBetweenSingleTags(string sSource, string sTag)
        {
            var regex = new Regex(GetSingleTagPattern(sTag),
                RegexOptions.IgnoreCase);
            return regex.Matches(sSource);
        }

        /// <summary>
        /// Each match is one name="value" attribute, and Groups[4] holds the value.
        /// </summary>
        public MatchCollection GetProperty(string sSource, string propertyName)
        {
            var regex = new Regex(GetProperty(propertyName),
                RegexOptions.IgnoreCase);
            return regex.Matches(sSource);
        }

        //gan 1 tap thuoc tinh ("" , "") => keo thare loai thuoc tinh param, img, a , img, table,tr, td
        public string RemoveProperties(string html, string[] sNewProperties)
        {
            // With no replacers, ReplaceProperty removes every attribute named in sNewProperties.
            return ReplaceProperty(html, sNewProperties, new string[] { });
        }

        #endregion

        #region Checking Methods

        /// <summary>
        /// Builds a new Regex on each call, case-insensitive, multiline and culture-invariant, and
        /// reports whether the pattern matches anywhere in sources.
        /// </summary>
        public bool Matched(string sources, string pattern)
        {
            var regex = new Regex(pattern,
                RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.CultureInvariant);
            return regex.Matches(sources).Count > 0;
        }

        #endregion

        #region Pattern

        /// <summary>
        /// Groups 1 to 3 capture the whitespace around the name and the "=", and group 4 lazily
        /// captures the value up to the next quote character.
        /// </summary>
        public string GetProperty(string propertyName)
        {
            return $"(\\s*){propertyName}(\\s*)=(\\s*)[\\\"|\\'](.*?)[\\\"|\\']";
        }

        /// <summary>
        /// The tag is inserted as raw regex, and (.*?) stops at the first "&gt;", which captures
        /// the attributes as group 2.
        /// </summary>
        public string GetOpeningTagPattern(string tag)
        {
            return $"<(\\s*){tag}(.*?)>";
        }

        public string GetClosingTagPattern(string tag)
        {
            // Matches only the exact "</tag>" form, without spaces or attributes.
            return $"</{tag}>";
        }

        public string GetBetweenTagsPattern(string tag)
        {
            return $"{GetOpeningTagPattern(tag)}(.*?){GetClosingTagPattern(tag)}";
        }

        /// <summary>
        /// This yields the same pattern text as GetOpeningTagPattern.
        /// </summary>
        public string GetSingleTagPattern(string tag)
        {
            return $"<(\\s*){tag}(.*?)>";
        }

        #endregion

        #region Support Methods

        /// <summary>
        /// Acts on whatever the buffer holds, so it only makes sense after a method has loaded it.
        /// </summary>
        public void Remove(string pattern)
        {
            Replace(pattern, string.Empty);
        }

        /// <summary>
        /// The only place that rewrites the buffer. IgnoreCase lets "P" match "p", and Multiline
        /// changes how "$" in MultiSpacePattern matches.
        /// </summary>
        private void Replace(string pattern, string replacer)
        {
            _fHtml = Regex.Replace(_fHtml, pattern, replacer,
                RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.CultureInvariant);
        }

        #endregion

        /// <summary>
        /// Same whitespace collapse as in the HTML methods, but without using the buffer.
        /// </summary>
        public static string ReplaceMultiSpace(string sources)
        {
            return Regex.Replace(sources, Patterns.MultiSpacePattern, Patterns.SINGLE_SPACE,
                 RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.CultureInvariant);
        }

        /// <summary>
        /// Blocks on .Result and returns the response body for any status code. Transport failures
        /// and timeouts come out wrapped in an AggregateException. A timeout of 0 or below keeps
        /// HttpClient's default of 100 seconds, and 30 becomes 30000 ms.
        /// </summary>
        public static string Post(string url, string jsonData, int customTimeoutInseconds = 0)
        {
            using (var client = new HttpClient())
            {
                //if custom timeout (seconds > 0) => add to httpClient
                if (customTimeoutInseconds > 0)
                    client.Timeout = TimeSpan.FromMilliseconds(customTimeoutInseconds * 1000);

                var content = new StringContent(jsonData, Encoding.UTF8, "application/json");
                // The body is sent as UTF-8 with the application/json content type.
                var result = client.PostAsync(url, content).Result;
                var resultData = result.Content.ReadAsStringAsync().Result;

                return resultData;
            }
        }

        /// <summary>
        /// Works like Post but with PUT, including the same timeout rule and the same return of the
        /// body text.
        /// </summary>
        public static string Put(string url, string jsonData, int customTimeoutInseconds = 0)
        {
            using (var client = new HttpClient())
            {
                //if custom timeout (seconds > 0) => add to httpClient
                if (customTimeoutInseconds > 0)
                    client.Timeout = TimeSpan.FromMilliseconds(customTimeoutInseconds * 1000);

                var content = new StringContent(jsonData, Encoding.UTF8, "application/json");
                var result = client.PutAsync(url, content).Result;
                var resultData = result.Content.ReadAsStringAsync().Result;

                return resultData;
            }
        }

        /// <summary>
        /// Works like Get but with DELETE. The body text is returned whatever the status.
        /// </summary>
        public static string Delete(string url, int customTimeoutInseconds = 0)
        {
            using (var client = new HttpClient())
            {
                //if custom timeout (seconds > 0) => add to httpClient
                if (customTimeoutInseconds > 0)
                    client.Timeout = TimeSpan.FromMilliseconds(customTimeoutInseconds * 1000);

                var result = client.DeleteAsync(url).Result;
                var resultData = result.Content.ReadAsStringAsync().Result;

                return resultData;
            }
        }

        /// <summary>
        /// A blocking GET. The body is returned whether or not the status indicates success.
        /// </summary>
        public static string Get(string url, int customTimeoutInseconds = 0)
        {
            using (var client = new HttpClient())
            {
                //if custom timeout (seconds > 0) => add to httpClient
                if (customTimeoutInseconds > 0)
                    client.Timeout = TimeSpan.FromMilliseconds(customTimeoutInseconds * 1000);

                var result = client.GetAsync(url).Result;
                var resultData = result.Content.ReadAsStringAsync().Result;

                return resultData;
            }
        }

        /// <summary>
        /// Uploads the whole local file in one write. A missing file or any FTP failure throws to
        /// the caller.
        /// </summary>
        public static void FtpUpload(string uriUpload, string fileInput, NetworkCredential networkCredential)
        {
            var request = (FtpWebRequest)WebRequest.Create(uriUpload);
            request.Method = WebRequestMethods.Ftp.UploadFile;
            request.Credentials = networkCredential;
            request.KeepAlive = true;

            // The file is read fully into memory so that ContentLength can be set before the
            // stream is opened.
            var fileContents = System.IO.File.ReadAllBytes(fileInput);
            request.ContentLength = fileContents.Length;

            using var writer = request.GetRequestStream();
            writer.Write(fileContents, 0, fileContents.Length);
            // The request stream is closed before GetResponse, because FtpWebRequest finishes the
            // upload only once that stream is closed.
            writer.Close();

            using var response = (FtpWebResponse)request.GetResponse();
            response.Close();
        }

        /// <summary>
        /// Returns true after the whole remote file has been copied, and false on any WebException.
        /// Errors from the local file itself are thrown to the caller.
        /// </summary>
        public static bool FtpDownload(string uri, string localFileOutput, NetworkCredential networkCredential)
        {
            var request = (FtpWebRequest)WebRequest.Create(uri);
            request.Method = WebRequestMethods.Ftp.DownloadFile;
            request.Credentials = networkCredential;
            request.KeepAlive = true;

            try
            {
                using var response = (FtpWebResponse)request.GetResponse();
                using var stream = response.GetResponseStream();

                // The local file is opened only after the server answers, so a refused request
                // does not create or truncate it. FileMode.Create overwrites any existing file.
                using var fileStream = new System.IO.FileStream(localFileOutput, System.IO.FileMode.Create);
                // Copies the data in 2048-byte chunks until Read returns 0.
                var byteBuffer = new byte[2048];
                var bytesRead = stream.Read(byteBuffer, 0, byteBuffer.Length);

                while (bytesRead > 0)
                {
                    fileStream.Write(byteBuffer, 0, bytesRead);
                    bytesRead = stream.Read(byteBuffer, 0, byteBuffer.Length);
                }

                fileStream.Close();
                stream.Close();
                response.Close();
                return true;
            }
            catch (WebException)
            {
                // A missing file (ActionNotTakenFileUnavailable), any other refusal and no answer
                // at all end alike, in the false below.
            }

            return false;

        }

        /// <summary>
        /// Returns true once the server accepts MKD. Any failure, including an existing directory,
        /// throws instead of returning false.
        /// </summary>
        public static bool FtpMakeDirectory(string ftpDirectoryPath, NetworkCredential networkCredential)
        {
            // A trailing slash is added so that the URI names a directory.
            if (!ftpDirectoryPath.EndsWith("/")) ftpDirectoryPath += "/";
            var request = (FtpWebRequest)WebRequest.Create(new Uri(ftpDirectoryPath));
            request.Method = WebRequestMethods.Ftp.MakeDirectory;
            request.Timeout = 10000;
            request.KeepAlive = false;
            request.Credentials = networkCredential;

            // The response is disposed at once, because only its arrival matters.
            using (request.GetResponse()) { }

            return true;
        }

        /// <summary>
        /// Listing the directory's contents serves as the existence test. Any WebException gives
        /// false, while other errors, such as a malformed URI, are thrown.
        /// </summary>
        public static bool FtpCheckIsExistedDirectory(string uriDirectory, NetworkCredential networkCredential)
        {
            if (!uriDirectory.EndsWith("/")) uriDirectory += "/";
            var request = (FtpWebRequest)WebRequest.Create(new Uri(uriDirectory));
            request.Method = WebRequestMethods.Ftp.ListDirectoryDetails;
            request.Credentials = networkCredential;
            request.Timeout = 10000;
            request.KeepAlive = false;

            try
            {
                using (request.GetResponse())
                {
                    return true;
                }
            }
            catch (WebException e)
            {
                var response = (FtpWebResponse)e.Response;
                // Both the status checks and a missing response end in false, the same as the
                // fall-through below.
                if (response == null || response.StatusCode == FtpStatusCode.Undefined) return false;
                if (response.StatusCode == FtpStatusCode.ActionNotTakenFileUnavailable)
                {
                    return false;
                }
            }
            return false;
        }

        public static bool FtpCheckIsExistedFile(string uriFile, NetworkCredential networkCredential)
        {
            var request = (FtpWebRequest)WebRequest.Create(uriFile);
            request.Credentials = networkCredential;
            request.Method = WebRequestMethods.Ftp.GetDateTimestamp;

            try
            {
                // The server answers GetDateTimestamp for a missing file with
                // ActionNotTakenFileUnavailable. GetFileSize is not asked: its SIZE goes out in ASCII
                // mode, where some servers answer the same for a file that exists. Only an answer
                // confirms the file; any failure returns false.
                var response = (FtpWebResponse)request.GetResponse();
                response.Close();
                return true;
            }
            catch (WebException)
            {
                // A missing file (ActionNotTakenFileUnavailable), any other refusal and no answer
                // at all end alike, in the false below.
            }

            return false;
        }

        /// <summary>
        /// Lists the entries of a remote directory, one name per line. Failures are thrown to the
        /// caller.
        /// </summary>
        public static List<string> GetFilesFtp(string uri, NetworkCredential networkCredential)
        {
            var resultTables = new List<string>();

            var request = (FtpWebRequest)WebRequest.Create(uri);
            request.Method = WebRequestMethods.Ftp.ListDirectory;
            request.Credentials = networkCredential;
            request.UseBinary = true;
            request.KeepAlive = true;
            using var response = (FtpWebResponse)request.GetResponse();
            using var streamReader = new System.IO.StreamReader(response.GetResponseStream());

            var line = streamReader.ReadLine();
            // Reading stops at the first empty line or at the end of the stream.
            while (!string.IsNullOrEmpty(line))
            {
                resultTables.Add(line);
                line = streamReader.ReadLine();
            }

            streamReader.Close();
            response.Close();

            return resultTables;
        }

        #region Cookie

        /// <summary>
        /// expireTime is a number of seconds: 3600 gives one hour from now. The Expires value is
        /// taken from local time.
        /// </summary>
        public static void SetCookie(HttpContext httpContext, string domain, string key, string value, int? expireTime, bool httpOnly = true, bool isSecure = true, SameSiteMode sameSiteMode = SameSiteMode.Lax)
        {
            // expired after 30 mins
            var option = new CookieOptions
            {
                Domain = domain
            };
            option.HttpOnly = httpOnly;
            option.Secure = isSecure;
            option.SameSite = sameSiteMode;
            if (expireTime != null)
                option.Expires = DateTime.Now.AddSeconds(Convert.ToInt32(expireTime));
            else
                option.Expires = DateTime.Now.AddMinutes(30);
            // Append adds a Set-Cookie header to the response. The browser stores the cookie under
            // the key and domain given here.
            httpContext.Response.Cookies.Append(key, value, option);
        }

        /// <summary>
        /// Overwrites the cookie with an empty value that expired in the past, which makes the
        /// browser delete it. The domain has to match the one used when the cookie was set.
        /// </summary>
        public static void RemoveCookie(HttpContext httpContext, string domain, string key)
        {
            var option = new CookieOptions
            {
                Domain = domain,
                Expires = DateTime.Now.AddYears(-10),
                HttpOnly = true,
                IsEssential = true
            };
            // IsEssential lets this header through even when the cookie policy blocks
            // non-essential cookies.
            httpContext.Response.Cookies.Append(key, "", option);
        }

        #endregion
    }
}
