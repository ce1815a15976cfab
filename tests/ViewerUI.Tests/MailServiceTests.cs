using ViewerUI.Services.Mail;
using Xunit;

namespace ViewerUI.Tests
{
    public class MailServiceTests
    {
        /// <summary>
        /// A non-ASCII address passes. A host without a dot, no at sign, a digit in the top-level
        /// label, or null all fail.
        /// </summary>
        [Theory]
        [InlineData("jane.doe+support@example.com", true)]
        [InlineData("jürgen@beispiel.de", true)]
        [InlineData("jane@localhost", false)]
        [InlineData("jane.example.com", false)]
        [InlineData("jane@example.c0m", false)]
        [InlineData(null, false)]
        public void OnlyAnAddressWithADomainAndALetterTopLevelLabelIsValid(string Email, bool IsValid)
        {
            Assert.Equal(IsValid, new MailService().IsEmailValid(Email));
        }
    }
}
