/*
 * A serializable login record that can be copied, written as a comma-joined string, and compared
 * by name and password.
 */
using System;

namespace cyleLio.Model
{
    [Serializable]
    public class LoginAccount
    {
        public string log_name { get; set; }

        public string pwd { get; set; }

        public string token { get; set; }

        public string language { get; set; }

        public bool selected { get; set; }

        /// <summary>
        /// The copy takes only name, password and token; language and selected keep their default
        /// values.
        /// </summary>
        public LoginAccount Clone()
        {
            var item = new LoginAccount
            {
                log_name = log_name,
                pwd = pwd,
                token = token
            };
            return item;
        }

        public override string ToString()
        {
            // The fields are joined in this order with no escaping, so a comma inside any field
            // also reads as a separator.
            return string.Format("{0},{1},{2},{3}", log_name, pwd,token ,language);
        }

        public bool Equals(LoginAccount obj)
        {
            if (obj == null)
            {
                return false;
            }
            // Both fields are compared ignoring case, and token and language are not compared.
            if (string.Compare(obj.log_name, this.log_name, true) == 0
            && string.Compare(obj.pwd, this.pwd, true) == 0)
            {
                return true;
            }
            return false;
        }
    }
}
