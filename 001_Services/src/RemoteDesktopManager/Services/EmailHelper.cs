/*
 * Sends a validation code by SMTP as plain text or HTML, and sends a two-factor request only when
 * a user name, secret and code are all present. The public send methods build a body string and
 * pass it to SendEmail, which builds the MailMessage. SendMail then sets up a new SmtpClient for
 * that one call and sends the message. No state is kept between calls.
 */
using Daldevel.RemoteDesktopManager.Business;
using System;
using System.Net.Mail;

namespace App
{
    public static class EmailNotifier
    {
        public static bool SendValidationCode(string SmtpServer, int Port, bool Ssl, string SmtpLogin, string SmtpPassword, string ValidationCode, string EmailDestination, string EmailOrigin)
        {
            // The code is put into the localized Messages format string, and the body is always
            // sent as plain text.
            String message = string.Format(Messages.YourValidationCodeIsX, ValidationCode);
            return SendEmail(SmtpServer, Port, Ssl, SmtpLogin, SmtpPassword, EmailDestination, message, false, EmailOrigin);
        }

        public static TwoFactorResult BuildTwoFactorResult(
            string userName,
            string secret,
            string code,
            TwoFactorInfo twoFactorInfo)
        {
            // A null or empty user name, secret or code returns the error result without calling
            // TwoFactorService.
            if (!string.IsNullOrEmpty(userName))
            {
                if (!string.IsNullOrEmpty(secret))
                {
                    if (!string.IsNullOrEmpty(code))
                    {
                        return TwoFactorService.Send(userName, secret, code, twoFactorInfo);
                    }
                }
            }

            return new TwoFactorResult { ErrorMessage = "No destination has been set." };
        }

        public static bool SendLocalizedEmail(
            string smtpServer,
            int port,
            bool ssl,
            string smtpLogin,
            string smtpPassword,
            string validationCode,
            string emailDestination,
            string emailOrigin,
            bool plainText)
        {
            string htmlTemplate = StringTable.DecodeString(919096);
            string textTemplate = StringTable.DecodeString(919444);
            // plainText picks which template gets the code, and the next call passes !plainText as
            // the HTML flag, so true sends text and false sends HTML.
            string body = string.Format(plainText ? textTemplate : htmlTemplate, validationCode);
            return SendEmail(smtpServer, port, ssl, smtpLogin, smtpPassword, emailDestination, body, !plainText, emailOrigin);
        }

        private static bool SendEmail(
            string smtpServer,
            int port,
            bool ssl,
            string smtpLogin,
            string smtpPassword,
            string emailDestination,
            string body,
            bool bodyIsHtml,
            string emailOrigin)
        {
            // A missing destination returns false before any message or SMTP client is created.
            if (string.IsNullOrEmpty(emailDestination))
            {
                return false;
            }

            // When no origin is given, a fixed default sender address is used.
            MailMessage mail = new MailMessage
            {
                From = new MailAddress(string.IsNullOrEmpty(emailOrigin) ? "noreply@mail.example" : emailOrigin),
            };

            if (!string.IsNullOrEmpty(emailDestination))
            {
                mail.To.Add(new MailAddress(emailDestination));
            }

            mail.Subject = "Remote Desktop Manager";
            mail.IsBodyHtml = bodyIsHtml;
            mail.Body = body;

            return SendMail(mail, smtpServer, port, ssl, smtpLogin, smtpPassword);
        }

        private static bool SendMail(MailMessage mail, string smtpServer, int port, bool ssl, string smtpLogin, string smtpPassword)
        {
            System.Net.Mail.SmtpClient client = new System.Net.Mail.SmtpClient(smtpServer, port);
            client.UseDefaultCredentials = false;
            client.EnableSsl = ssl;

            // With no login the client sends without credentials, because default credentials are
            // turned off.
            if (!string.IsNullOrEmpty(smtpLogin))
            {
                // Credentials
                client.Credentials = new System.Net.NetworkCredential(smtpLogin, smtpPassword);
            }

            client.Send(mail);

            // Send errors are thrown by client.Send, so this method returns true or throws and
            // never returns false.
            return true;
        }
    }
}
