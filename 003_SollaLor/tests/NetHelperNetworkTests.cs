/*
 * Each server test starts a real server on a port that FreePort picks, runs the NetHelper calls
 * against it and shuts it down afterwards. The cookie test needs no server; it inspects the
 * Set-Cookie header written into a DefaultHttpContext. The HTTP listener echoes each request's
 * method and body, so every HTTP assertion checks both the verb NetHelper sent and the body it
 * returned.
 */
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using Microsoft.AspNetCore.Http;
using SollaLor.Helper;
using Xunit;

// NetHelper's network calls against real servers on 127.0.0.1: the test's own HttpListener, and
// Debian's pyftpdlib as the FTP server.
public class NetHelperNetworkTests
{
    /// <summary>
    /// Binding to port 0 lets the system choose a free port, which is read back and released for
    /// the server to use.
    /// </summary>
    static int FreePort()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }

    [Fact]
    public void HttpCallsReturnTheBodyAndApplyTheTimeout()
    {
        var url = $"http://127.0.0.1:{FreePort()}/";
        using var listener = new HttpListener();
        listener.Prefixes.Add(url);
        listener.Start();
        // Accepts requests in a loop and serves each one on its own task, so a delayed /slow
        // request does not hold up the others.
        _ = Task.Run(async () =>
        {
            while (listener.IsListening)
            {
                var context = await listener.GetContextAsync();
                _ = Task.Run(async () =>
                {
                    var body = await new StreamReader(context.Request.InputStream).ReadToEndAsync();
                    // The 3-second delay outlasts the timeout of 1 used below, so that call must
                    // throw.
                    if (context.Request.Url.AbsolutePath == "/slow") await Task.Delay(3000);
                    using var writer = new StreamWriter(context.Response.OutputStream);
                    await writer.WriteAsync($"{context.Request.HttpMethod} {body}");
                });
            }
        });

        Assert.Equal("POST {\"a\":1}", NetHelper.Post(url, "{\"a\":1}"));
        Assert.Equal("PUT {\"b\":2}", NetHelper.Put(url, "{\"b\":2}", 5));
        // Calls without a body echo an empty body after the space.
        Assert.Equal("DELETE ", NetHelper.Delete(url));
        Assert.Equal("GET ", NetHelper.Get(url, 5));
        Assert.ThrowsAny<Exception>(() => NetHelper.Get(url + "slow", 1));
    }

    [Fact]
    public void FtpCallsWorkAgainstARealServer()
    {
        var folder = Directory.CreateTempSubdirectory().FullName;
        var port = FreePort();
        // pyftpdlib serves the temp folder with write access (-w) for user tester.
        using var server = Process.Start("/usr/bin/python3", $"-m pyftpdlib -i 127.0.0.1 -p {port} -w -d {folder} -u tester -P secret");
        try
        {
            // Polls up to 100 times, 100 ms apart, until the server accepts TCP connections, so
            // the FTP calls do not race its start.
            for (var tries = 0; tries < 100; tries++)
            {
                try
                {
                    new TcpClient("127.0.0.1", port).Dispose();
                    break;
                }
                catch (SocketException)
                {
                    Thread.Sleep(100);
                }
            }
            var ftp = $"ftp://127.0.0.1:{port}/";
            var credential = new NetworkCredential("tester", "secret");
            var local = Path.Combine(folder, "local.bin");
            // Includes a byte above 127, so comparing the downloaded copy at the end shows that
            // the transfer keeps every byte.
            File.WriteAllBytes(local, new byte[] { 1, 2, 3, 250 });

            Assert.True(NetHelper.FtpMakeDirectory(ftp + "docs", credential));
            Assert.True(NetHelper.FtpCheckIsExistedDirectory(ftp + "docs", credential));
            Assert.False(NetHelper.FtpCheckIsExistedDirectory(ftp + "missing", credential));
            NetHelper.FtpUpload(ftp + "docs/a.bin", local, credential);
            Assert.True(NetHelper.FtpCheckIsExistedFile(ftp + "docs/a.bin", credential));
            Assert.False(NetHelper.FtpCheckIsExistedFile(ftp + "docs/none.bin", credential));
            Assert.Contains("a.bin", NetHelper.GetFilesFtp(ftp + "docs/", credential));
            Assert.True(NetHelper.FtpDownload(ftp + "docs/a.bin", local + ".back", credential));
            Assert.Equal(new byte[] { 1, 2, 3, 250 }, File.ReadAllBytes(local + ".back"));
            // Downloading a missing file gives false rather than throwing.
            Assert.False(NetHelper.FtpDownload(ftp + "docs/none.bin", local + ".none", credential));

            // A port with no server behind it also gives false.
            Assert.False(NetHelper.FtpCheckIsExistedFile($"ftp://127.0.0.1:{FreePort()}/docs/a.bin", credential));
        }
        finally
        {
            // Killing the server in finally stops it even when an assertion fails.
            server.Kill();
        }
    }

    [Fact]
    public void CookiesAreSetAndRemoved()
    {
        // Reads the expires attribute out of the Set-Cookie header.
        DateTimeOffset Expiry(HttpContext context) => DateTimeOffset.Parse(context.Response.Headers.SetCookie.ToString().Split("expires=")[1].Split(';')[0]);
        var timed = new DefaultHttpContext();
        // 120 is a lifetime in seconds, so the expiry must fall 100 to 120 seconds ahead.
        NetHelper.SetCookie(timed, "example.test", "k", "v", 120, sameSiteMode: SameSiteMode.Strict);
        var header = timed.Response.Headers.SetCookie.ToString();
        Assert.StartsWith("k=v;", header);
        Assert.Contains("domain=example.test", header);
        // secure and httponly appear even though they are not passed here.
        Assert.Contains("secure", header);
        Assert.Contains("samesite=strict", header);
        Assert.Contains("httponly", header);
        Assert.InRange(Expiry(timed) - DateTimeOffset.Now, TimeSpan.FromSeconds(100), TimeSpan.FromSeconds(120));

        var plain = new DefaultHttpContext();
        // Without a lifetime the cookie expires about 30 minutes ahead.
        NetHelper.SetCookie(plain, "example.test", "k", "v", null);
        Assert.InRange(Expiry(plain) - DateTimeOffset.Now, TimeSpan.FromMinutes(29), TimeSpan.FromMinutes(30));

        var removed = new DefaultHttpContext();
        NetHelper.RemoveCookie(removed, "example.test", "k");
        // Removal writes an empty value with an expiry that has already passed.
        Assert.StartsWith("k=;", removed.Response.Headers.SetCookie.ToString());
        Assert.True(Expiry(removed) < DateTimeOffset.Now);
    }
}
