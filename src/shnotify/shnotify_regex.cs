/*
 * Finds e-mail addresses, links and runs of seven or more digits in plain text, and turns that
 * text into a small HTML page. Text2Html splits the input at the matches of the combined pattern,
 * escapes the text between them with TextEncode, and wraps each match in an anchor. ConvertToHtml
 * then adds the html and body tags. The Get methods return only the first match of a single
 * pattern.
 */
using System;
using System.Text;
using System.Text.RegularExpressions;

namespace Imps.Client.Mobile.Api.shnotify
{
    public class shnotify_regex
    {
        public const string RegexString_Email = @"[a-zA-Z0-9][-_\.a-zA-Z0-9]*@[-_a-zA-Z0-9]+(\.[-_a-zA-Z0-9]+)*";
        public const string RegexString_URL = @"([a-zA-Z]+://)[-_\.\\/a-zA-Z0-9]+";
        public const string RegexString_Http = @"((http://)|(www\.)|(wap\.)|(https://)|(ftp://)|(file://)|(rtsp://))[-_\\/a-zA-Z0-9=#%&\*\+@]+((\.|\?)[-_\\/a-zA-Z0-9=#%&\*\+@]+)*";
        /// <summary>
        /// Digits must be consecutive, so "138-0013-8000" has no run of seven and gives no match.
        /// </summary>
        public const string RegexString_PhoneNumber = @"\d{7,}";
        public const string RegexString_Email_Http_URL_PhoneNumber = @"([a-zA-Z0-9][-_\.a-zA-Z0-9]*@[-_a-zA-Z0-9]+(\.[-_a-zA-Z0-9]+)*)|(((http://)|(www\.)|(wap\.)|(https://)|(ftp://)|(file://)|(rtsp://))[-_\\/a-zA-Z0-9=#%&\*\+@]+((\.|\?)[-_\\/a-zA-Z0-9=#%&\*\+@]+)*)|(([a-zA-Z]+://)[-_\.\\/a-zA-Z0-9]+)|(\d{7,})";

        public static bool IsHtml( string s )
        {
            // Without Singleline the dot stops at a line break, so "<a" and "href=" must be on the
            // same line. IgnoreCase lets "<A HREF=" match.
            Regex r = new Regex("(<html>)|(<wml>)|(<a.*\\shref=)", RegexOptions.Multiline|RegexOptions.IgnoreCase );
            return r.IsMatch(s);
        }

        // 遍历符合RegexString_Email_Http_URL_PhoneNumber的子串
        public static string Get_Email_Http_URL_PhoneNumber( string s )
        {
            Regex r = new Regex(RegexString_Email_Http_URL_PhoneNumber, RegexOptions.Multiline|RegexOptions.IgnoreCase);
            // Returns the first match or an empty string. A null s throws ArgumentNullException
            // from Regex.Match.
            Match m = r.Match( s );
            if( m.Success )
                return m.ToString();
            else
                return "";
        }

        // 遍历符合Email的子串
        public static string GetEmail(string s)
        {
            Regex r = new Regex(RegexString_Email, RegexOptions.Multiline|RegexOptions.IgnoreCase);
            Match m = r.Match(s);
            if (m.Success)
                return m.ToString();
            else
                return "";
        }
        // 遍历符合URL的子串
        public static string GetURL(string s)
        {
            Regex r = new Regex(RegexString_URL, RegexOptions.Multiline|RegexOptions.IgnoreCase);
            Match m = r.Match(s);
            if (m.Success)
                return m.ToString();
            else
                return "";
        }
        // 遍历符合 Http 的子串
        public static string GetHttp(string s)
        {
            Regex r = new Regex(RegexString_Http, RegexOptions.Multiline|RegexOptions.IgnoreCase);
            Match m = r.Match(s);
            if (m.Success)
                return m.ToString();
            else
                return "";
        }

        // 遍历符合PhoneNumber的子串
        public static string GetPhoneNumber( string s )
        {
            // "tel 123456" has only six digits and gives "", while "tel 12345678" gives
            // "12345678".
            Regex r = new Regex( RegexString_PhoneNumber, RegexOptions.Multiline|RegexOptions.IgnoreCase);
            Match m = r.Match( s );
            if( m.Success )
                return m.ToString();
            else
                return "";
        }

        public static string ConvertToHtml( string s )
        {
            // Text2Html encodes the text between the links itself, so nothing is encoded twice.
            return HtmlWrap(Text2Html(s));
        }
        public static string HtmlWrap( string s )
        {
            return "<html><body>" + s + "</body></html>";
        }
        public static string HtmlEncode( string s )
        {
            // Unlike TextEncode, spaces are left as they are; only tabs, angle brackets and line
            // breaks change.
            StringBuilder sb = new StringBuilder(s, s.Length*2+32);
            sb.Replace('\t', ' ');
            sb.Replace( "<", "&lt;");
            sb.Replace( ">", "&gt;");
            // CRLF and a lone CR become LF first so that each line break turns into exactly one br.
            sb.Replace("\r\n", "\n");
            sb.Replace('\r', '\n');
            sb.Replace("\n", "<br>");
            return sb.ToString();
        }
        public static string Text2Html(string s)
        {
            // Regex matches do not overlap and come in ascending order, so the text between them
            // can be encoded and copied in sequence, while the links stay as they are.
            StringBuilder sb = new StringBuilder(s.Length*2+256);
            Regex r = new Regex(RegexString_Email_Http_URL_PhoneNumber, RegexOptions.Multiline|RegexOptions.IgnoreCase);
            MatchCollection mc = r.Matches( s );
            if( mc.Count==0 )
                sb.Append( TextEncode( s ) );
            else
            {
                int nBeginIndex = 0;
                foreach( Match m in mc )
                {
                    sb.Append( TextEncode( s.Substring( nBeginIndex, m.Index-nBeginIndex)));
                    // None of the character classes includes quotes or angle brackets, so a match
                    // cannot end the href attribute or open a tag.
                    sb.Append( "<a href=\"" + m.Value + "\">" + m.Value + "</a>" );
                    nBeginIndex = m.Index+m.Length;
                }
                sb.Append( TextEncode( s.Substring( nBeginIndex, s.Length-nBeginIndex ) ) );
            }
            return sb.ToString();
        }
        private static string TextEncode( string s )
        {
            // Spaces first, as the replacements bring spaces of their own; the breaks last, so
            // that their tags are not escaped.
            StringBuilder sb = new StringBuilder(s, s.Length*8+16);
            // A space grows to the eight characters " &nbsp; ", the longest replacement, which is
            // why the capacity allows eight per input character. For example, "a b" gives "a
            // &nbsp; b".
            sb.Replace(" ", " &nbsp; ");
            sb.Replace("<", " &lt; ");
            sb.Replace(">", " &gt; ");
            sb.Replace("\r\n", "\n");
            sb.Replace('\r', '\n');
            sb.Replace("\n", " <br> ");
            return sb.ToString();
        }
    }

}
