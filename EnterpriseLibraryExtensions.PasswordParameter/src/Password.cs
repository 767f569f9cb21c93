/*
 * Wraps a password string so that ToString shows asterisks while Value still returns the original
 * text.
 */
namespace EnterpriseLibraryExtensions.PasswordParameter
{
    public class Password
    {
        private string value;

        public Password(string value)
        {
            this.value = value;
        }

        public string Value
        {
            get { return this.value; }
        }

        public override string ToString()
        {
            return "***********";
        }
    }
}
