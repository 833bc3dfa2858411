/*
 * The relaunch argument: resume info survives Encode and TryDecode, and a payload whose token is
 * not 32 lowercase hex characters, or that is no Base64 JSON object at all, is refused.
 */
using System;
using System.Linq;
using System.Text;
using RemoteSupport.Agent.Features;
using Xunit;

namespace RemoteAgent.Tests;

public class ResumeArgsTests
{
    [Fact]
    public void GoodInfoRoundTripsAndBadTokensOrPayloadsAreRefused()
    {
        const string token = "0123456789abcdef0123456789abcdef";
        string good = ResumeArgs.Encode(new ResumeInfo { Token = token, TechName = "김 \"Kim\" 철수", TechOrg = "A & B" });
        Assert.True(ResumeArgs.TryDecode(good, out var info));
        Assert.Equal((token, "김 \"Kim\" 철수", "A & B"), (info.Token, info.TechName, info.TechOrg));

        string With(string? t) => ResumeArgs.Encode(new ResumeInfo { Token = t! });
        var bad = new[] { null, "" }
            .Concat(new[] { token.Substring(1), token + "0", token.ToUpperInvariant(), token.Replace('a', 'g'), "", null }.Select(With))
            .Concat(new[] { "not base64!", good.Substring(0, good.Length / 2), Convert.ToBase64String(Encoding.UTF8.GetBytes("[\"" + token + "\"]")) });
        foreach (var arg in bad)
            Assert.False(ResumeArgs.TryDecode(arg!, out _), arg);
    }
}
