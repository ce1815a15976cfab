using ViewerUI.Models;
using ViewerUI.Services.Communication;
using ViewerUI.Services.Communication.Formatter;
using ViewerUI.ViewModels.Commands;
using Xunit;

namespace ViewerUI.Tests
{
    public class ApplyCredentialsCommandTests
    {
        [Fact]
        public void TheCredentialNameIsSplitIntoDomainAndUser()
        {
            var Session = new EngineSession();
            var ApplyCredentials = new ApplyCredentialsCommand(new ChauffeurToRenderingEngine(Session.Processor), new CommToRenderingEngineFormatter(), new ViewerPermissions(Session.Processor), null, null, Session.SessionDetails);

            // With a backslash, the part before it is the domain and the part after it is the
            // user.
            ApplyCredentials.SetCredentialNameAndPassword("CORP\\bob", "secret");
            Assert.Equal(("CORP", "bob", "secret"), (ApplyCredentials.DomainName, ApplyCredentials.UserName, ApplyCredentials.Password));

            // With an at sign, the order flips: the user comes before it and the domain after it.
            ApplyCredentials.SetCredentialNameAndPassword("alice@corp.example", "secret");
            Assert.Equal(("corp.example", "alice"), (ApplyCredentials.DomainName, ApplyCredentials.UserName));

            // With neither separator, the domain is null and the whole name is the user.
            ApplyCredentials.SetCredentialNameAndPassword("administrator", "secret");
            Assert.Equal((null, "administrator"), (ApplyCredentials.DomainName, ApplyCredentials.UserName));
        }
    }
}
