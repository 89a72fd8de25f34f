// Stand-in for the game's web server: answers the scripts' funcs/*.php requests (sent to it as an HTTP proxy) from reply files.
using System;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;

var builder = WebApplication.CreateSlimBuilder(args);
builder.Logging.SetMinimumLevel(LogLevel.Warning);
var app = builder.Build();
string dir = app.Configuration["replies"] ?? Path.Combine(AppContext.BaseDirectory, "replies");
byte[] png = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAIAAACQd1PeAAAADElEQVR42mP4//8/AAX+Av4zEpUUAAAAAElFTkSuQmCC");

app.Run(async ctx => {
	var req = ctx.Request;
	Console.WriteLine("[server] " + req.Path + req.QueryString);
	var m = Regex.Match(req.Path.Value ?? "", @"/funcs/([^/]+)\.php$");
	if (m.Success) {
		string op = req.Query["op"];
		// GetFileName keeps an op containing '/' inside the replies folder.
		string f = Path.Combine(dir, Path.GetFileName(m.Groups[1].Value + "." + op + ".txt"));
		if (string.IsNullOrEmpty(op) || !File.Exists(f))
			f = Path.Combine(dir, m.Groups[1].Value + ".txt");
		ctx.Response.ContentType = "text/plain; charset=utf-8";
		if (File.Exists(f))
			await ctx.Response.WriteAsync(File.ReadAllText(f).TrimEnd('\r', '\n'), Encoding.UTF8);
	} else if (req.Path.Value.Contains("/picture")) {
		ctx.Response.ContentType = "image/png";
		await ctx.Response.Body.WriteAsync(png);
	}
});
app.Run();
