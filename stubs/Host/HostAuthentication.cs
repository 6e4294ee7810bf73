// Host stand-in: the ERP host signs its users in before the plug-in pages open; here every request is the
// signed-in user of the company, so that pages marked [Authorize] open.
using System.Security.Claims;
using System.Text.Encodings.Web;
using Microsoft.AspNetCore.Authentication;
using Microsoft.Extensions.Options;

namespace Host;

public sealed class HostAuthenticationHandler(IOptionsMonitor<AuthenticationSchemeOptions> options, ILoggerFactory logger, UrlEncoder encoder)
    : AuthenticationHandler<AuthenticationSchemeOptions>(options, logger, encoder)
{
    public const string Scheme = "Host";

    protected override Task<AuthenticateResult> HandleAuthenticateAsync()
    {
        var user = Context.RequestServices.GetRequiredService<IConfiguration>()["UserId"] ?? "ADM";
        var identity = new ClaimsIdentity([new Claim(ClaimTypes.Name, user)], Scheme);
        return Task.FromResult(AuthenticateResult.Success(new AuthenticationTicket(new ClaimsPrincipal(identity), Scheme)));
    }
}
