/*
 * Holds a contact's name and email; the constructor stores its _isPublicUser argument in
 * IsAddress.
 */
namespace dratavo.app.connection.manager
{
    #region Contact Definitions

    #region Contact

    public sealed class Contact
    {
        public string Name;
        public string Email;
        public bool IsAddress;

        public Contact(string _name, string _email, bool _isPublicUser)
        {
            this.Name = _name;
            this.Email = _email;
            this.IsAddress = _isPublicUser;
        }
    }
    #endregion

    #endregion	// Contact Definitions
}
