// Stand-in for the web sites aniworld.to, s.to and bs.to, which can't be reached from here.
// It renders invented shows from catalog.json with just the markup that the handlers read and
// serves them as an HTTPS proxy on loopback: it runs the command given in its arguments with
// HTTPS_PROXY and SSL_CERT_FILE pointing at itself and exits with that command's exit code.
using System.Diagnostics;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Text.Json;
using System.Text.RegularExpressions;

if (args.Length == 0)
{
    Console.Error.WriteLine("usage: SiteStandIn COMMAND [ARGS...]");
    return 2;
}

var catalog = JsonSerializer.Deserialize<Dictionary<string, List<Show>>>(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "catalog.json")))!;
var pages = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
var covers = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
// A blank 1x1 image, served for every cover.
var cover = Convert.FromBase64String("R0lGODlhAQABAIAAAP///wAAACwAAAAAAQABAAACAkQBADs=");
foreach (var (host, shows) in catalog)
{
    if (host == "bs.to")
    {
        AddBsPages(shows);
    }
    else
    {
        AddAniworldPages(host, shows);
    }
}

using var key = RSA.Create(2048);
var request = new CertificateRequest("CN=SiteStandIn", key, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
var names = new SubjectAlternativeNameBuilder();
foreach (var host in catalog.Keys)
{
    names.AddDnsName(host);
}
request.CertificateExtensions.Add(names.Build());
// Unlike the real sites, whose certificates come from a public authority, this certificate is
// self-signed, valid from a day back to a week ahead, and made known to the command through
// SSL_CERT_FILE.
using var certificate = request.CreateSelfSigned(DateTimeOffset.Now.AddDays(-1), DateTimeOffset.Now.AddDays(7));
var certFile = Path.GetTempFileName();
File.WriteAllText(certFile, certificate.ExportCertificatePem());

var listener = new TcpListener(IPAddress.Loopback, 0);
listener.Start();
_ = Task.Run(async () =>
{
    while (true)
    {
        var client = await listener.AcceptTcpClientAsync();
        _ = Task.Run(() => Serve(client));
    }
});

var start = new ProcessStartInfo(args[0], args.Skip(1)) { UseShellExecute = false };
start.Environment["HTTPS_PROXY"] = "http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port;
start.Environment["SSL_CERT_FILE"] = certFile;
using var command = Process.Start(start)!;
command.WaitForExit();
File.Delete(certFile);
return command.ExitCode;

// Answers one CONNECT to a catalog host, takes the TLS side and serves one request on it.
async Task Serve(TcpClient client)
{
    using var _ = client;
    try
    {
        var stream = client.GetStream();
        var connect = (await ReadHead(stream)).Split(' ');
        var host = connect.Length > 1 ? connect[1].Split(':')[0] : "";
        if (connect[0] != "CONNECT" || !catalog.ContainsKey(host))
        {
            await stream.WriteAsync(Encoding.ASCII.GetBytes("HTTP/1.1 403 Forbidden\r\nContent-Length: 0\r\n\r\n"));
            return;
        }
        await stream.WriteAsync(Encoding.ASCII.GetBytes("HTTP/1.1 200 Connection Established\r\n\r\n"));
        using var tls = new SslStream(stream);
        await tls.AuthenticateAsServerAsync(certificate);
        // Unlike a usual HTTPS site, the request method and the query string are ignored, and each
        // connection serves one request and then closes.
        var path = Uri.UnescapeDataString((await ReadHead(tls)).Split(' ')[1].Split('?')[0]).TrimEnd('/');
        var status = "200 OK";
        var type = "text/html; charset=utf-8";
        byte[] body;
        if (covers.Contains(host + path))
        {
            (type, body) = ("image/gif", cover);
        }
        else if (pages.TryGetValue(host + path, out var page))
        {
            body = Encoding.UTF8.GetBytes("<!DOCTYPE html>\n<html><body>\n" + page + "\n</body></html>\n");
        }
        else
        {
            (status, body) = ("404 Not Found", Encoding.UTF8.GetBytes("Not found"));
        }
        await tls.WriteAsync(Encoding.ASCII.GetBytes($"HTTP/1.1 {status}\r\nContent-Type: {type}\r\nContent-Length: {body.Length}\r\nConnection: close\r\n\r\n"));
        await tls.WriteAsync(body);
    }
    catch (Exception e)
    {
        Console.Error.WriteLine("SiteStandIn: " + e.Message);
    }
}

// Reads a request line and its headers, byte by byte so that nothing after them is taken.
static async Task<string> ReadHead(Stream stream)
{
    var head = new StringBuilder();
    var one = new byte[1];
    while (!head.ToString().EndsWith("\r\n\r\n") && await stream.ReadAsync(one) == 1)
    {
        head.Append((char)one[0]);
    }
    return head.ToString();
}

// aniworld.to and s.to: show, season, episode and numbered genre pages (two shows a page).
void AddAniworldPages(string host, List<Show> shows)
{
    var prefix = host == "s.to" ? "/serie/stream/" : "/anime/stream/";
    foreach (var show in shows)
    {
        var showPath = prefix + show.Slug;
        var seasonLinks = new StringBuilder();
        foreach (var season in show.Seasons)
        {
            var isMovie = season.Name == "Filme";
            var seasonPath = showPath + (isMovie ? "/filme" : "/staffel-" + season.Name);
            seasonLinks.Append($"<li><a href=\"{seasonPath}\" title=\"{(isMovie ? "Alle Filme" : "Staffel " + season.Name)}\">{season.Name}</a></li>\n");
            var rows = new StringBuilder();
            for (int nr = 1; nr <= season.Episodes.Count; nr++)
            {
                var episode = season.Episodes[nr - 1];
                var episodePath = seasonPath + (isMovie ? "/film-" : "/episode-") + nr;
                var flags = string.Concat(episode.Languages.Select(x => $"<img class=\"flag\" src=\"/public/img/{x}.svg\">"));
                rows.Append($"<tr itemprop=\"episode\"><td><meta itemprop=\"episodeNumber\" content=\"{nr}\"><a href=\"{episodePath}\">Folge {nr}</a></td>"
                    + $"<td class=\"seasonEpisodeTitle\"><a href=\"{episodePath}\"><strong>{episode.Title}</strong> - <span>{episode.AltTitle}</span></a></td><td>{flags}</td></tr>\n");
                pages[host + episodePath] = $"<p itemprop=\"description\" class=\"descriptionSpoiler\">{episode.Description}</p>";
            }
            pages[host + seasonPath] = $"<table class=\"seasonEpisodesList\">\n{rows}</table>";
        }
        covers.Add($"{host}/public/img/cover/{show.Slug}.jpg");
        pages[host + showPath] = $"<div class=\"series-title\"><h1><span>{show.Title}</span></h1></div>\n"
            + $"<div class=\"seriesCoverBox\"><img data-src=\"/public/img/cover/{show.Slug}.jpg\"></div>\n"
            + $"<p class=\"seri_des\" data-full-description=\"{show.Description}\">{show.Description}</p>\n"
            + $"<span itemprop=\"startDate\"><a href=\"/jahr/{show.Start}\">{show.Start}</a></span> - <span itemprop=\"endDate\"><a href=\"/jahr/{show.End}\">{show.End}</a></span>\n"
            + People("director", show.Directors) + People("actor", show.Actors) + People("creator", show.Producers)
            + string.Concat(show.Genres.Select(x => $"<a href=\"/genre/{x}\" itemprop=\"genre\">{x}</a>\n"))
            + $"<strong>Staffeln:</strong><ul>\n{seasonLinks}</ul>";
    }
    foreach (var genre in shows.SelectMany(x => x.Genres).Distinct())
    {
        var chunks = shows.Where(x => x.Genres.Contains(genre)).Chunk(2).ToList();
        for (int i = 0; i < chunks.Count; i++)
        {
            pages[$"{host}/genre/{genre}/{i + 1}"] = "<div class=\"seriesListContainer\">"
                + string.Concat(chunks[i].Select(x => $"<div><a href=\"{prefix}{x.Slug}\"><h3>{x.Title}</h3></a></div>")) + "</div>";
        }
    }
}

static string People(string role, List<string> names)
{
    return string.Concat(names.Select(x => $"<li itemprop=\"{role}\"><a><span itemprop=\"name\">{x}</span></a></li>\n"));
}

// bs.to: show page with seasons and the language select, a season page per language with the
// episodes that exist in it, and episode pages. Its links are relative without a leading slash.
void AddBsPages(List<Show> shows)
{
    foreach (var show in shows)
    {
        var showPath = "serie/" + show.Slug;
        var codes = show.Seasons.SelectMany(x => x.Episodes).SelectMany(x => x.Languages).Distinct().ToList();
        var seasonLinks = new StringBuilder();
        foreach (var season in show.Seasons)
        {
            var seasonNr = season.Name == "Specials" ? "0" : season.Name;
            seasonLinks.Append($"<li class=\"s{seasonNr}\"><a href=\"{showPath}/{seasonNr}/{codes[0]}\">{season.Name}</a></li>");
            foreach (var code in codes)
            {
                var rows = new StringBuilder();
                for (int nr = 1; nr <= season.Episodes.Count; nr++)
                {
                    var episode = season.Episodes[nr - 1];
                    if (!episode.Languages.Contains(code))
                    {
                        continue;
                    }
                    var episodePath = $"{showPath}/{seasonNr}/{nr}-{Regex.Replace(episode.Title, "[^A-Za-z0-9]+", "-")}/{code}";
                    rows.Append($"<tr><td><a href=\"{episodePath}\" title=\"{episode.Title}\">{nr}</a></td>"
                        + $"<td><a href=\"{episodePath}\"><strong>{episode.Title}</strong> <i>{episode.AltTitle}</i></a></td><td class=\"nowrap\"></td></tr>\n");
                    pages["bs.to/" + episodePath] = $"<section class=\"serie\"><div id=\"sp_left\"><h2>{episode.Title}</h2><p>{episode.Description}</p></div></section>";
                }
                pages[$"bs.to/{showPath}/{seasonNr}/{code}"] = $"<section class=\"serie\"><div id=\"sp_left\"><h2>{show.Title} <small>Staffel {seasonNr}</small></h2></div>\n<table class=\"episodes\">\n{rows}</table></section>";
            }
        }
        covers.Add($"bs.to/public/images/cover/{show.Slug}.jpg");
        pages["bs.to/" + showPath] = $"<section class=\"serie\"><div id=\"sp_left\"><h2>{show.Title} <small>Staffel 1</small></h2><p>{show.Description}</p><div class=\"infos\">\n"
            + Infos("Genres", show.Genres) + $"<div><span>Produktionsjahre</span><p><em>{show.Start} - {show.End}</em></p></div>\n"
            + Infos("Hauptdarsteller", show.Actors) + Infos("Regisseure", show.Directors) + Infos("Produzenten", show.Producers) + Infos("Autoren", show.Authors)
            + $"</div></div><div id=\"sp_right\"><img src=\"/public/images/cover/{show.Slug}.jpg\" alt=\"Cover\"></div>\n"
            + $"<div class=\"frame\" id=\"seasons\"><ul class=\"clearfix\">{seasonLinks}</ul></div>\n"
            + "<select class=\"series-language\">" + string.Concat(codes.Select(x => $"<option value=\"{x}\">{x}</option>")) + "</select></section>";
    }
}

static string Infos(string label, List<string> names)
{
    return $"<div><span>{label}</span><p>" + string.Join(" ", names.Select(x => $"<span>{x}</span>")) + "</p></div>\n";
}

record Episode(string Title, string AltTitle, string Description, List<string> Languages);
record Season(string Name, List<Episode> Episodes);
record Show(string Slug, string Title, string Description, string Start, string End, List<string> Genres,
    List<string> Directors, List<string> Actors, List<string> Producers, List<string> Authors, List<Season> Seasons);
