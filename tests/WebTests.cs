/*
 * Checks update checking, the help menu and RawHttpClient against an HttpListener that the test
 * starts. Serve takes one request at a time and re-arms itself before answering, so requests are
 * accepted until the listener is stopped or closed. /moved answers with a redirect, /length also
 * sets a content type and a length, and every path gets Reply as its body, or "ok" when Reply is
 * null.
 */
using System;
using System.Net;
using System.Text;
using System.Windows.Forms;
using Xunit;

/// <summary>A local web server at the addresses of the tests' .config file: /update.xml serves Reply, /moved redirects.</summary>
public sealed class WebTests : UiTest
{
	private const string ErrorMessage = "Sorry. We are unable to check it due to Internet connection issues right now. Please try again later.";
	private const string Latest = "You are using the latest version.";
	private readonly HttpListener listener = new HttpListener();
	private string Reply;

	public WebTests()
	{
		listener.Prefixes.Add("http://127.0.0.1:18080/");
		listener.Start();
		Serve();
	}

	private void Serve()
	{
		listener.BeginGetContext(result =>
		{
			HttpListenerContext context;
			try
			{
				// Once the listener is stopped or closed, EndGetContext throws and the callback
				// returns without re-arming, which ends the chain of accepts.
				context = listener.EndGetContext(result);
			}
			catch (Exception)
			{
				return;
			}
			// Re-armed before the reply is written, so the next request can be accepted while this
			// one is still being answered.
			Serve();
			if (context.Request.Url.AbsolutePath == "/moved")
				context.Response.Redirect("http://127.0.0.1:18080/there");
			byte[] body = Encoding.UTF8.GetBytes(Reply ?? "ok");
			if (context.Request.Url.AbsolutePath == "/length")
			{
				context.Response.ContentType = "text/html";
				// Only this path gets a fixed length; the others are sent without one, which is
				// why the last test expects them to be chunked.
				context.Response.ContentLength64 = body.Length;
			}
			context.Response.OutputStream.Write(body, 0, body.Length);
			context.Response.Close();
		}, null);
	}

	public override void Dispose()
	{
		// Closed before the base cleanup so the pending accept ends and the port is free for the
		// next test.
		listener.Close();
		base.Dispose();
	}

	private static string Update(int major, int minor)
	{
		return "<Update><Version Major=\"" + major + "\" Minor=\"" + minor + "\"/><Text>New things</Text><Url>http://127.0.0.1:18080/get</Url></Update>";
	}

	[Fact]
	public void CheckForUpdatesShowsANewerVersionAndRefusesTheRest()
	{
		Open();
		string alert = null;
		OnDialog = dialog =>
		{
			alert = Get<Label>(dialog, "text").Text + " " + Get<LinkLabel>(dialog, "link").Text;
			dialog.Close();
		};
		// Both 2.0 and 1.1 count as newer, while 1.0 and 0.5 below give the latest-version box. So
		// the version the program compares with is at least 1.0 and below 1.1.
		foreach (string newer in new[] { Update(2, 0), Update(1, 1) })
		{
			alert = null;
			Reply = newer;
			Click(Menu("Check for &updates"));
			Assert.Equal("New things http://127.0.0.1:18080/get", alert);
		}
		foreach (string refused in new[] { Update(1, 0), Update(0, 5), "<Update><Text>t</Text></Update>", "not xml" })
		{
			Reply = refused;
			Click(Menu("Check for &updates"));
		}
		listener.Stop();
		Click(Menu("Check for &updates"));
		// The two older versions give the latest-version box. A reply with no Version, text that
		// is not XML and the stopped listener each give the connection error box.
		Assert.Equal(new[] { Latest, Latest, ErrorMessage, ErrorMessage, ErrorMessage }, Boxes);
	}

	[Fact]
	public void HelpMenuOpensPagesOrWarnsAboutShowsTheVersionAndExitCloses()
	{
		Open();
		foreach (string page in new[] { "&Homepage", "&Support", "&Website" })
			Click(Menu(page));
		string warning = ResourceStrings.Get(-1138354868);
		// Each page gives a box: the same warning text followed by that page's address, and
		// Homepage and Website share one address.
		Assert.Equal(new[] { warning + "http://127.0.0.1:18080/", warning + "http://127.0.0.1:18080/support", warning + "http://127.0.0.1:18080/" }, Boxes);
		string about = null;
		OnDialog = dialog =>
		{
			about = Find<Label>(dialog).Text;
			dialog.Close();
		};
		Click(Menu("&About"));
		// The About dialog reaches OnDialog through a posted call, so events are pumped until it
		// has reported its label.
		Pump(() => about != null);
		Assert.Equal("EmailExtractor 1.0", about);
		Click(Menu("E&xit"));
		Assert.False(Form.Visible);
	}

	[Fact]
	public void RawHttpClientReadsTheResponseHeadAndFollowsARedirect()
	{
		foreach (string path in new[] { "/update.xml", "/moved", "/length" })
		{
			RawHttpClient client = new RawHttpClient();
			RequestInfo request = new RequestInfo(new Uri("http://127.0.0.1:18080" + path));
			client.Connect(request);
			client.SetTimeout(10);
			client.SendRequest(request);
			client.ReadResponse();
			client.Disconnect();
			// After the redirect, RequestUri holds the target address instead of the requested
			// one.
			Assert.Equal(path == "/moved" ? "http://127.0.0.1:18080/there" : request.Uri.ToString(), client.RequestUri.ToString());
			Assert.StartsWith(path == "/moved" ? "HTTP/1.1 302" : "HTTP/1.1 200", client.RawResponse);
			// The /length body is "ok", 2 bytes, sent with a type and a fixed length. The other
			// paths carry no content type and are chunked, so the length reads 0.
			Assert.Equal(path == "/length" ? "text/html 2 False" : " 0 True", client.ContentType + " " + client.ContentLength + " " + client.IsChunked);
		}
	}
}
