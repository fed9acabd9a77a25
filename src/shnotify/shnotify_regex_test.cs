/*
 * Debug-only assertions that pin down the expected behaviour of shnotify_regex: HTML detection,
 * extraction of a URL, web address, email address or phone number from surrounding text, and
 * conversion of plain text to HTML. Every method carries Conditional("DEBUG"), so calls to them
 * are compiled away in builds without that symbol, and Debug.Assert is likewise active only in
 * debug builds. TestALL runs each group in turn.
 */
namespace Imps.Client.Mobile.Api.shnotify
{
	/// <summary>
	/// Summary description for shnotify_regex_test.
	/// </summary>
	public class shnotify_regex_test
	{
		[System.Diagnostics.Conditional("DEBUG")]
		public static void CheckHtml (string s)
		{
			System.Diagnostics.Debug.Assert(shnotify_regex.IsHtml(s));
		}

		[System.Diagnostics.Conditional("DEBUG")]
		public static void CheckNotHtml (string s)
		{
			System.Diagnostics.Debug.Assert(!shnotify_regex.IsHtml(s));
		}

		[System.Diagnostics.Conditional("DEBUG")]
		public static void Test_CheckURL()
		{
			System.Diagnostics.Debug.Assert(shnotify_regex.GetURL("http://www.163.com")
				== "http://www.163.com");

			System.Diagnostics.Debug.Assert(shnotify_regex.GetURL("a http://www.163.com a")
				== "http://www.163.com");

			System.Diagnostics.Debug.Assert(shnotify_regex.GetURL("http://www.163.com/dir1/dir2")
				== "http://www.163.com/dir1/dir2");

			System.Diagnostics.Debug.Assert(shnotify_regex.GetURL("http://www.163.com/a.html")
				== "http://www.163.com/a.html");

			System.Diagnostics.Debug.Assert(shnotify_regex.GetURL("http://www.163.com\\a.asp")
				== "http://www.163.com\\a.asp");

			System.Diagnostics.Debug.Assert(shnotify_regex.GetURL("https://www.163.com")
				== "https://www.163.com");

			System.Diagnostics.Debug.Assert(shnotify_regex.GetURL("\r\n http://www.163.com")
				== "http://www.163.com");

			System.Diagnostics.Debug.Assert(shnotify_regex.GetURL("www.163.com")
				== "");
		}

		[System.Diagnostics.Conditional("DEBUG")]
		public static void Test_Http()
		{
			System.Diagnostics.Debug.Assert(shnotify_regex.GetHttp("http://www.163.com")
				== "http://www.163.com");

			System.Diagnostics.Debug.Assert(shnotify_regex.GetHttp(" http://www.163.com\r\n")
				== "http://www.163.com");

			System.Diagnostics.Debug.Assert(shnotify_regex.GetHttp("   http://www.163.com\n")
				== "http://www.163.com");

			System.Diagnostics.Debug.Assert(shnotify_regex.GetHttp("a http://www.163.com a")
				== "http://www.163.com");

			// Punctuation on either side, including commas, dots, brackets, parentheses, $ and ?,
			// is left out of the result, so a trailing dot after the host is dropped.
			System.Diagnostics.Debug.Assert(shnotify_regex.GetHttp(",http://www.163.com,")
				== "http://www.163.com");

			System.Diagnostics.Debug.Assert(shnotify_regex.GetHttp(".http://www.163.com.")
				== "http://www.163.com");

			System.Diagnostics.Debug.Assert(shnotify_regex.GetHttp("[http://www.163.com]")
				== "http://www.163.com");

			System.Diagnostics.Debug.Assert(shnotify_regex.GetHttp("(http://www.163.com)")
				== "http://www.163.com");

			System.Diagnostics.Debug.Assert(shnotify_regex.GetHttp("$http://www.163.com$")
				== "http://www.163.com");

			System.Diagnostics.Debug.Assert(shnotify_regex.GetHttp("?http://www.163.com?")
				== "http://www.163.com");

			// A host label made only of digits is still accepted.
			System.Diagnostics.Debug.Assert(shnotify_regex.GetHttp("http://12345678.qzone.qq.com")
				== "http://12345678.qzone.qq.com");

			System.Diagnostics.Debug.Assert(shnotify_regex.GetHttp("http://www.163.com/dir1/dir2")
				== "http://www.163.com/dir1/dir2");

			System.Diagnostics.Debug.Assert(shnotify_regex.GetHttp("http://www.163.com/a.html")
				== "http://www.163.com/a.html");

			System.Diagnostics.Debug.Assert(shnotify_regex.GetHttp("http://www.163.com\\a.asp")
				== "http://www.163.com\\a.asp");

			// Query strings with ?, & and percent escapes, and fragments after #, are kept whole.
			System.Diagnostics.Debug.Assert(shnotify_regex.GetHttp("http://www.163.com/dir1/dir2/a.asp?id=1")
				== "http://www.163.com/dir1/dir2/a.asp?id=1");

			System.Diagnostics.Debug.Assert(shnotify_regex.GetHttp("http://www.163.com/dir1/dir2/a.asp?id=1&name=%66%20")
				== "http://www.163.com/dir1/dir2/a.asp?id=1&name=%66%20");

			// Non-ASCII characters end the match on both sides.
			System.Diagnostics.Debug.Assert(shnotify_regex.GetHttp("你http://www.163.com/dir1/dir2/a.asp?id=1&name=%66%20好")
				== "http://www.163.com/dir1/dir2/a.asp?id=1&name=%66%20");

			System.Diagnostics.Debug.Assert(shnotify_regex.GetHttp("\r\n http://www.163.com")
				== "http://www.163.com");

			System.Diagnostics.Debug.Assert(shnotify_regex.GetHttp("http://www.163.com/index.html#anchor01")
				== "http://www.163.com/index.html#anchor01");

			{
				// Long search URLs whose query carries percent-encoded punctuation must come back
				// unchanged, so none of those characters may end the match.
				string url = "http://www.google.cn/search?client=aff-cs-maxthon&forid=1&ie=utf-8&oe=UTF-8&hl=zh-CN&q=C%23+html+%E7%BC%96%E7%A0%81";
				System.Diagnostics.Debug.Assert(shnotify_regex.GetHttp(url)
					== url);
			}

			{
				string url = "http://www.google.cn/search?complete=1&hl=zh-CN&newwindow=1&client=aff-cs-maxthon&hs=2RR&q=%7E%21%23%24%25%5E%26%28%29_%2B%7C%7B%7D%3A%22%3C%3E%3F%3B%27%2C%2F%5B%5D%3D-%5C.@*%60&btnG=Google+%E6%90%9C%E7%B4%A2&meta=&aq=f";
				System.Diagnostics.Debug.Assert(shnotify_regex.GetHttp(url)
					== url);
			}

			{
				string url = "http://www.baidu.com/baidu?word=%7E%21%40%23%24%25%5E%26*%28%29_%2B%7C%60-%3D%5C%5B%5D%7B%7D%3B%27%3A%22%2C.%2F%3C%3E%3F&tn=myie2dg";
				System.Diagnostics.Debug.Assert(shnotify_regex.GetHttp(url)
					== url);
			}

			{
				// Empty input yields an empty string rather than null.
				string url = "";
				System.Diagnostics.Debug.Assert(shnotify_regex.GetHttp(url)
					== url);
			}

			{
				string url = "";
				System.Diagnostics.Debug.Assert(shnotify_regex.GetHttp(url)
					== url);
			}

			System.Diagnostics.Debug.Assert(shnotify_regex.GetHttp("www.163.com")
				== "www.163.com");

			System.Diagnostics.Debug.Assert(shnotify_regex.GetHttp("a www.163.com a")
				== "www.163.com");

			System.Diagnostics.Debug.Assert(shnotify_regex.GetHttp("wap.163.com/dir1/dir2")
				== "wap.163.com/dir1/dir2");

			System.Diagnostics.Debug.Assert(shnotify_regex.GetHttp("www.163.com/a.html")
				== "www.163.com/a.html");

			System.Diagnostics.Debug.Assert(shnotify_regex.GetHttp("wap.163.com\\a.asp")
				== "wap.163.com\\a.asp");

			System.Diagnostics.Debug.Assert(shnotify_regex.GetHttp("WWW.163.com\\a.asp")
				== "WWW.163.com\\a.asp");

			System.Diagnostics.Debug.Assert(shnotify_regex.GetHttp("http://abc.xyz")
				== "http://abc.xyz");

			System.Diagnostics.Debug.Assert(shnotify_regex.GetHttp("www.abc")
				== "www.abc");

			System.Diagnostics.Debug.Assert(shnotify_regex.GetHttp("xxx.163.com\\a.asp")
				== "");

			System.Diagnostics.Debug.Assert(shnotify_regex.GetHttp("www")
				== "");

			System.Diagnostics.Debug.Assert(shnotify_regex.GetHttp("http://")
				== "");

			System.Diagnostics.Debug.Assert(shnotify_regex.GetHttp("http://www")
				== "http://www");
		}

		/// <summary>
		/// IsHtml must find an opening html or wml tag in any letter case, or an a tag with an href
		/// attribute, anywhere in the text.
		/// </summary>
		[System.Diagnostics.Conditional("DEBUG")]
		public static void Test_CheckHtml()
		{
			// true
			System.Diagnostics.Debug.Assert(shnotify_regex.IsHtml("<html>"));

			System.Diagnostics.Debug.Assert(shnotify_regex.IsHtml("aaa<html>bbb"));

			System.Diagnostics.Debug.Assert(shnotify_regex.IsHtml("<wMl>"));

			System.Diagnostics.Debug.Assert(shnotify_regex.IsHtml("<A href=''>"));

			System.Diagnostics.Debug.Assert(shnotify_regex.IsHtml("aa<a href=''>bbb"));

			System.Diagnostics.Debug.Assert(shnotify_regex.IsHtml("a<html>b<wml>c<a href=''></html></wml></a>"));

			// false
			System.Diagnostics.Debug.Assert(!shnotify_regex.IsHtml("<xhtml>"));

			// Near misses must fail: a longer tag name, a missing < or >, an a tag without href,
			// and href with no tag name.
			System.Diagnostics.Debug.Assert(!shnotify_regex.IsHtml("aaahtml>bbb"));

			System.Diagnostics.Debug.Assert(!shnotify_regex.IsHtml("<wMl"));

			System.Diagnostics.Debug.Assert(!shnotify_regex.IsHtml("<A ref=''>"));

			System.Diagnostics.Debug.Assert(!shnotify_regex.IsHtml("aa< href=''>bbb"));

			// Closing tags alone do not count, since none of the opening tags here is well formed.
			System.Diagnostics.Debug.Assert(!shnotify_regex.IsHtml("a<htl>b<wmsl>c<a  dhref=''></html></wml></a>"));
		}

		/// <summary>
		/// GetEmail requires text on both sides of @; the local part may hold _, - and dots, the
		/// domain may hold - and _, and all-digit parts are allowed.
		/// </summary>
		[System.Diagnostics.Conditional("DEBUG")]
		public static void Test_CheckEmail()
		{
			System.Diagnostics.Debug.Assert(shnotify_regex.GetEmail("a_b-c.d8@x-y_z8.com.cn")
				== "a_b-c.d8@x-y_z8.com.cn");

			System.Diagnostics.Debug.Assert(shnotify_regex.GetEmail("a abc@xyz.com.cn a")
				== "abc@xyz.com.cn");

			System.Diagnostics.Debug.Assert(shnotify_regex.GetEmail("abc@xyz.com.cn")
				== "abc@xyz.com.cn");

			System.Diagnostics.Debug.Assert(shnotify_regex.GetEmail("[abc@xyz.com.cn]")
				== "abc@xyz.com.cn");

			System.Diagnostics.Debug.Assert(shnotify_regex.GetEmail("(abc@xyz.com.cn)")
				== "abc@xyz.com.cn");

			System.Diagnostics.Debug.Assert(shnotify_regex.GetEmail(";abc@xyz.com.cn;")
				== "abc@xyz.com.cn");

			System.Diagnostics.Debug.Assert(shnotify_regex.GetEmail(",abc@xyz.com.cn,")
				== "abc@xyz.com.cn");

			System.Diagnostics.Debug.Assert(shnotify_regex.GetEmail("?abc@xyz.com.cn?")
				== "abc@xyz.com.cn");

			System.Diagnostics.Debug.Assert(shnotify_regex.GetEmail(".abc@xyz.com.cn.")
				== "abc@xyz.com.cn");

			// A dot inside the local part is kept while the trailing one is dropped.
			System.Diagnostics.Debug.Assert(shnotify_regex.GetEmail("ab.c@xyz.com.cn.")
				== "ab.c@xyz.com.cn");

			System.Diagnostics.Debug.Assert(shnotify_regex.GetEmail("1234@qq.com")
				== "1234@qq.com");

			System.Diagnostics.Debug.Assert(shnotify_regex.GetEmail("你abc@xyz.com.cn好")
				== "abc@xyz.com.cn");

			System.Diagnostics.Debug.Assert(shnotify_regex.GetEmail("111@222.com.cn")
				== "111@222.com.cn");

			// A preceding line break does not stop the address being found.
			System.Diagnostics.Debug.Assert(shnotify_regex.GetEmail("a \r\nabc@xyz.com.cn a ")
				== "abc@xyz.com.cn");

			System.Diagnostics.Debug.Assert(shnotify_regex.GetEmail("a \r\nabcxyz.com.cn a ")
				== "");

			System.Diagnostics.Debug.Assert(shnotify_regex.GetEmail("a @ a ")
				== "");

			System.Diagnostics.Debug.Assert(shnotify_regex.GetEmail("a a@ a ")
				== "");

			System.Diagnostics.Debug.Assert(shnotify_regex.GetEmail("a @a a ")
				== "");
		}

		/// <summary>
		/// GetPhoneNumber returns a run of seven or more digits bounded by non-digits, so six
		/// digits, or eight split by a space, yield empty.
		/// </summary>
		[System.Diagnostics.Conditional("DEBUG")]
		public static void Test_PhoneNumber()
		{
			System.Diagnostics.Debug.Assert(shnotify_regex.GetPhoneNumber("1234567")
				== "1234567");

			System.Diagnostics.Debug.Assert(shnotify_regex.GetPhoneNumber("01234567890")
				== "01234567890");

			System.Diagnostics.Debug.Assert(shnotify_regex.GetPhoneNumber("13612345678")
				== "13612345678");

			System.Diagnostics.Debug.Assert(shnotify_regex.GetPhoneNumber("a12345678b")
				== "12345678");

			System.Diagnostics.Debug.Assert(shnotify_regex.GetPhoneNumber("你12345678好")
				== "12345678");

			System.Diagnostics.Debug.Assert(shnotify_regex.GetPhoneNumber("321 12345678 123")
				== "12345678");

			System.Diagnostics.Debug.Assert(shnotify_regex.GetPhoneNumber("123456")
				== "");

			System.Diagnostics.Debug.Assert(shnotify_regex.GetPhoneNumber("1234 5678")
				== "");
		}

		/// <summary>
		/// Text2Html escapes the text and wraps found phone numbers, emails and web addresses in a
		/// tags whose href and text are the match itself.
		/// </summary>
		[System.Diagnostics.Conditional("DEBUG")]
		public static void Test_Text2Html()
		{
			System.Diagnostics.Debug.Assert(shnotify_regex.Text2Html("abc")
				== "abc");

			// Each space becomes " &nbsp; " with padding spaces on both sides, so "a bc" gains two
			// characters per space.
			System.Diagnostics.Debug.Assert(shnotify_regex.Text2Html("a bc")
				== "a &nbsp; bc");

			System.Diagnostics.Debug.Assert(shnotify_regex.Text2Html("")
				== "");

			// \r, \n and the pair \r\n each become a single padded <br>.
			System.Diagnostics.Debug.Assert(shnotify_regex.Text2Html("\r")
				== " <br> ");

			System.Diagnostics.Debug.Assert(shnotify_regex.Text2Html("\n")
				== " <br> ");

			System.Diagnostics.Debug.Assert(shnotify_regex.Text2Html("\r\n")
				== " <br> ");

			System.Diagnostics.Debug.Assert(shnotify_regex.Text2Html("a b\rc")
				== "a &nbsp; b <br> c");

			// < and > are escaped with the same padding spaces as line breaks and spaces.
			System.Diagnostics.Debug.Assert(shnotify_regex.Text2Html("a<b>c")
				== "a &lt; b &gt; c");

			// A link adds no padding of its own: a number directly between letters is wrapped with
			// nothing inserted around it.
			System.Diagnostics.Debug.Assert(shnotify_regex.Text2Html("a12345678bc")
				== "a<a href=\"12345678\">12345678</a>bc");

			System.Diagnostics.Debug.Assert(shnotify_regex.Text2Html("a abc@163.com a")
				== "a &nbsp; <a href=\"abc@163.com\">abc@163.com</a> &nbsp; a");

			System.Diagnostics.Debug.Assert(shnotify_regex.Text2Html("a www.sina.com a")
				== "a &nbsp; <a href=\"www.sina.com\">www.sina.com</a> &nbsp; a");

			System.Diagnostics.Debug.Assert(shnotify_regex.Text2Html("a HTTp://abc.xyz.net a")
				== "a &nbsp; <a href=\"HTTp://abc.xyz.net\">HTTp://abc.xyz.net</a> &nbsp; a");

			System.Diagnostics.Debug.Assert(shnotify_regex.Text2Html("a https://x.y.z a")
				== "a &nbsp; <a href=\"https://x.y.z\">https://x.y.z</a> &nbsp; a");

			System.Diagnostics.Debug.Assert(shnotify_regex.Text2Html("a wap.carrier.example a")
				== "a &nbsp; <a href=\"wap.carrier.example\">wap.carrier.example</a> &nbsp; a");

			// A bare www is not linked, matching GetHttp's empty result for it.
			System.Diagnostics.Debug.Assert(shnotify_regex.Text2Html("a www a")
				== "a &nbsp; www &nbsp; a");

			// Several matches separated by line breaks are each linked on their own.
			System.Diagnostics.Debug.Assert(shnotify_regex.Text2Html("a 13666668888\r\nabc@163.com\nwww.sina.com a")
				== "a &nbsp; <a href=\"13666668888\">13666668888</a> <br> <a href=\"abc@163.com\">abc@163.com</a> <br> <a href=\"www.sina.com\">www.sina.com</a> &nbsp; a");
		}

		/// <summary>
		/// Runs every group; with DEBUG undefined the call itself disappears.
		/// </summary>
		[System.Diagnostics.Conditional("DEBUG")]
		public static void TestALL()
		{
			Test_CheckHtml();
			Test_CheckEmail();
			Test_CheckURL();
			Test_Http();
			Test_PhoneNumber();
			Test_Text2Html();
		}
	}

}
