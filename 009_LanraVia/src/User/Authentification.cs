using System;
using System.Text;

namespace LanraVia.User
{
    /// <summary>
    /// The shop login. UserPassword64 holds both parts as one base64 string ("user\tpassword"),
    /// the form the settings store.
    /// </summary>
    public class Authentification
    {
        public string Username { get; set; } = "";
        public string Password { get; set; } = "";

        public bool IsOk { get { return !string.IsNullOrEmpty(Username) && !string.IsNullOrEmpty(Password); } }

        public string UserPassword64
        {
            get
            {
                // A login with both parts empty is stored as "", not as an encoded lone tab.
                if (string.IsNullOrEmpty(Username) && string.IsNullOrEmpty(Password))
                    return "";
                // The properties accept null from their setters, hence ?? "".
                return Convert.ToBase64String(Encoding.UTF8.GetBytes((Username ?? "") + "\t" + (Password ?? "")));
            }
            set
            {
                // Cleared first, so bad base64 leaves an empty login rather than the previous one.
                Username = "";
                Password = "";
                if (string.IsNullOrEmpty(value))
                    return;
                try
                {
                    // A limit of two parts keeps any tab inside the password. Text without a tab
                    // becomes the user name with an empty password.
                    var parts = Encoding.UTF8.GetString(Convert.FromBase64String(value)).Split(new[] { '\t' }, 2);
                    Username = parts[0];
                    Password = parts.Length > 1 ? parts[1] : "";
                }
                catch (FormatException)
                {
                }
            }
        }
    }
}
