/*
 * A user account model has four properties, and each one raises a property-changed notification
 * through ModelBase only when the new value differs from the stored one. A single shared System
 * account is built once in the static constructor with the system user type. VerifyPassword
 * compares the given text with the stored Password using ordinal string equality, so case matters
 * and two nulls match.
 */
using cyleLio.Core.Model;

namespace cyleLio.Model
{
    public class UserAccount : ModelBase
    {
        private string _Username;
        public string Username
        {
            get
            {
                return _Username;
            }
            set
            {
                // Equal assignments are ignored, so listeners get no notification for a value that
                // did not change.
                if (value != _Username)
                {
                    _Username = value;
                    OnPropertyChanged(nameof(Username));
                }
            }
        }

        private string _Password;
        public string Password
        {
            get
            {
                return _Password;
            }
            set
            {
                if (_Password != value)
                {
                    _Password = value;
                    OnPropertyChanged(nameof(Password));
                }
            }
        }

        private UserType _UserType;
        public UserType UserType
        {
            get
            {
                return _UserType;
            }
            set
            {
                if (_UserType != value)
                {
                    _UserType = value;
                    OnPropertyChanged(nameof(UserType));
                }
            }
        }

        private string _UserId;
        public string UserId
        {
            get
            {
                return _UserId;
            }
            set
            {
                if (_UserId != value)
                {
                    _UserId = value;
                    OnPropertyChanged(nameof(UserId));
                }
            }
        }

        public UserAccount()
        {
        }

        /// <summary>
        /// The static constructor sets this once, before any member of the type is used; the
        /// reference is readonly, but its properties can still be changed.
        /// </summary>
        public static readonly UserAccount System;

        public bool VerifyPassword(string password)
        {
            return Password == password;
        }

        static UserAccount()
        {
            System = new UserAccount()
            {
                Username = "<SYSTEM_USER_NAME>",
                Password = "<SYSTEM_USER_PASSWORD>",
                UserType = UserType.System
            };
        }
    }

}
