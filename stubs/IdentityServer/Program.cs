// Stand-in for the identity server that the program talks to (the real one is a sign-in service
// that cannot be had here). HTTPS on localhost: POST /ElleBexAppApi takes and answers gzip(DER),
// as the program's network layer sends it; /portal/... does what the web portal would: it starts
// sign-ins and portal sessions, shows their state and the e-mail code of a restoration.
// Start: dotnet run --project stubs/IdentityServer -- --urls https://localhost:5443
// The certificate is certs/localhost.crt and .key, made by stubs/make-certs.sh (or the folder in CERTS).
using System.Security.Cryptography.X509Certificates;
using IdentityServerStandIn;

var builder = WebApplication.CreateBuilder(args);
string certs = Environment.GetEnvironmentVariable("CERTS") ?? Path.Combine(AppContext.BaseDirectory, "../../../certs");
var certificate = X509Certificate2.CreateFromPemFile(Path.Combine(certs, "localhost.crt"), Path.Combine(certs, "localhost.key"));
certificate = X509CertificateLoader.LoadPkcs12(certificate.Export(X509ContentType.Pfx), null);
builder.WebHost.ConfigureKestrel(kestrel => kestrel.ConfigureHttpsDefaults(https => https.ServerCertificate = certificate));
builder.Logging.SetMinimumLevel(LogLevel.Warning);

var app = builder.Build();
var store = new IdentityStore();

app.MapPost("/ElleBexAppApi", async (HttpRequest request, HttpResponse response) =>
{
    var body = new MemoryStream();
    await request.Body.CopyToAsync(body);
    byte[] reply = store.Handle(body.ToArray(), request.HttpContext.Connection.RemoteIpAddress?.ToString());
    response.ContentType = request.ContentType;
    await response.Body.WriteAsync(reply);
});

app.MapPost("/portal/signin", (string user, string service, bool? showIcons, string message, string metaInfo) =>
    store.NewSignIn(user, service, showIcons ?? true, message, metaInfo) is { } signIn ? Results.Ok(signIn) : Results.NotFound());
app.MapGet("/portal/signin/{id}", (long id, string user) =>
    store.SignInState(user, id) is { } state ? Results.Ok(new { state }) : Results.NotFound());
app.MapPost("/portal/session", (string user, string service, string browser, HttpContext context) =>
    store.NewSession(user, service, browser, context.Connection.RemoteIpAddress?.ToString()) is { } session ? Results.Ok(session) : Results.NotFound());
app.MapGet("/portal/sessions", (string user) => store.Sessions(user) is { } sessions ? Results.Ok(sessions) : Results.NotFound());
app.MapGet("/portal/mail", (string user) => store.MailCode(user) is { } code ? Results.Ok(new { code }) : Results.NotFound());

app.Run();
