/*
 * Checks an email address against a Unicode-aware regular expression and treats any error as an
 * invalid address.
 */
using System;
using System.Text.RegularExpressions;
using ViewerUI.Services.Logging;

namespace ViewerUI.Services.Mail
{
    public class MailService : IMailService
    {
        public bool IsEmailValid(string Email)
        {
            try
            {
                string RegexEmailMatcher = @"^[\p{L}\p{M}\p{N}_]([-_+\.'&!\p{L}\p{M}\p{N}])+@(?=.{4,256}$)([\p{L}\p{N}\p{M}]+([-_][\p{L}\p{N}\p{M}]+)*[.])+[\p{L}\p{M}]{2,22}$";

                // A match that exceeds 10 ms throws RegexMatchTimeoutException, and a null address
                // throws ArgumentNullException; the catch turns both into false.
                return Regex.IsMatch(Email, RegexEmailMatcher, RegexOptions.None, TimeSpan.FromMilliseconds(10));
            }
            catch (Exception Ex)
            {
                Logger.Fatal($"Fatal Error: {Ex.StackTrace}\nErrorMessage: {Ex.Message}");
                return false;
            }
        }
    }
}
