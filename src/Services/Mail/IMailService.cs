/*
 * Declares one check of whether an email address string is valid, returning a bool.
 */
namespace ViewerUI.Services.Mail
{
    public interface IMailService
    {
        bool IsEmailValid(string Email);
    }
}
